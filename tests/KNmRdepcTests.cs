/*
 * Runs xUnit tests of KNmRdepc against the AppServer process, which one shared Servidor fixture
 * starts for the whole class. Each test opens its own session with Servidor.Conectar, logged in as
 * admin unless another user is given. The tests cover login, SQL with @p values and SQL errors,
 * the AS_* provider calls, filtering by the session's company, and how server errors, timeouts and
 * calls after Dispose reach the caller as COMException. Two tests push a slow statement past a
 * one-second timeout, then check through a second session that the statement ran exactly once.
 * RecuperaLaSesionPerdida restarts its own server under a live client.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using KNmRdepcBD;
using Xunit;

public class KNmRdepcTests : IClassFixture<Servidor>
{
    private readonly Servidor servidor;
    /// <summary>
    /// This is passed by ref as OwnerData to the AS_* calls and starts as null in each test.
    /// </summary>
    private object owner;

    // Una instrucción que ocupa la base unos segundos.
    private const string Lenta = "with recursive c(x) as (select 1 union all select x + 1 from c where x < 15000000) ";

    public KNmRdepcTests(Servidor servidor)
    {
        this.servidor = servidor;
    }

    private static object[] Filas(KNmRdepc com, string sql, params object[] valores)
    {
        object[] pDataIN = new object[valores.Length + 1];
        pDataIN[0] = sql;
        valores.CopyTo(pDataIN, 1);
        Assert.Equal(0, com.EjecutarSQL(pDataIN, out object filas, out string error));
        return (object[])filas;
    }

    // Cuánto espera el cliente cada respuesta; el canal es privado de KNmRdepc.
    private static void Esperar(KNmRdepc com, double segundos)
    {
        // This reads the private field named com by reflection and casts it to IContextChannel. A
        // later call that waits longer than the given seconds then fails on the client side.
        object canal = typeof(KNmRdepc).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(com);
        ((IContextChannel)canal).OperationTimeout = TimeSpan.FromSeconds(segundos);
    }

    [Fact]
    public void ConectaYEntraConUsuarioYClave()
    {
        using KNmRdepc com = new KNmRdepc();
        // This test calls Set_Appserver and ProgramLogin itself instead of Conectar, because the
        // login is what it checks.
        com.Set_Appserver("localhost", servidor.Puerto);
        Assert.Equal(0, com.ProgramLogin(new object[] { "ana", "secreta" }, out object datos, out string error));
        Assert.Equal(new object[] { "ana", "Ana Gómez" }, datos);
        // A wrong password gives 1 and the message in error rather than an exception.
        Assert.Equal(1, com.ProgramLogin(new object[] { "ana", "mala" }, out datos, out error));
        Assert.Equal("Usuario o clave no válidos", error);
    }

    [Fact]
    public void FechaDelServidor()
    {
        using KNmRdepc com = servidor.Conectar();
        // Client and server run on the same machine, so a minute of slack either way covers the
        // call's own delay.
        Assert.InRange(com.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void EjecutarSQLConValorYConError()
    {
        using KNmRdepc com = servidor.Conectar();
        object[] filas = Filas(com, "select nombre, salario from empleados where id = @p1", 1);
        // The result holds a single row with no header, and the salary comes back as a double.
        Assert.Equal(new object[] { new object[] { "Carlos Ruiz", 2500.5 } }, filas);
        // A SQL syntax error returns 1 with the SQLite message rather than throwing.
        Assert.Equal(1, com.EjecutarSQL(new object[] { "selec mal" }, out object datos, out string error));
        Assert.Contains("syntax error", error);

        // La respuesta tarda más que la espera, con el servidor ya corriéndola: no se repite.
        using KNmRdepc otra = servidor.Conectar();
        // This applies only to com; otra keeps its normal timeout and is used below to inspect the
        // database.
        Esperar(com, 1);
        // The recursive count runs first, so the insert finishes only after the one-second wait
        // has already ended on the client.
        COMException ex = Assert.Throws<COMException>(() => com.EjecutarSQL(new object[] { Lenta + "insert into salidas (programa) select @p1 from c where x = 1", "LENTO" }, out datos, out error));
        Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
        // A count of 1 shows that the insert still completed on the server after the client gave
        // up, and that it was not sent a second time.
        Assert.Equal(new object[] { new object[] { 1L } }, Filas(otra, "select count(*) from salidas where programa = @p1", "LENTO"));
    }

    [Fact]
    public void LeeDatosDelProveedor()
    {
        using KNmRdepc com = servidor.Conectar();
        // The table names come back sorted and joined by commas.
        Assert.Equal("empleados,programas,rmt,salidas,usuarios", com.AS_GetProviderNames());
        Assert.Equal("id,empresa,nombre,salario", com.AS_GetParams("empleados", ref owner));

        object parametros = DBNull.Value;
        // A count of 2 limits the reply to two data rows, and a null command text reads the whole
        // provider table.
        object[] registros = (object[])com.AS_GetRecords("empleados", 2, out int leidos, 0, null, ref parametros, ref owner);
        Assert.Equal(2, leidos);
        Assert.Equal(new object[] { "id", "empresa", "nombre", "salario" }, registros[0]);
        // Index 2 is the second data row, because index 0 holds the column names.
        Assert.Equal(new object[] { 2L, "01", "Lucía Pérez", 3100.0 }, registros[2]);
        // The DBNull parameters are expected back as an empty string.
        Assert.Equal("", parametros);

        parametros = new object[] { "02" };
        // The command text takes the place of the provider's table, and "02" binds as @p1.
        registros = (object[])com.AS_GetRecords("empleados", -1, out leidos, 0, "select id, salario from empleados where empresa = @p1", ref parametros, ref owner);
        // A NULL salary comes back as null, not DBNull.
        Assert.Equal(new object[] { new object[] { "id", "salario" }, new object[] { 3L, 1800.0 }, new object[] { 4L, null } }, registros);

        registros = (object[])com.AS_RowRequest("empleados", 3, 0, ref owner);
        Assert.Equal(new object[] { 3L, "02", "Jorge Díaz", 1800.0 }, registros[1]);
        // The first element of Data is the SQL and the rest bind as @p values; the single value
        // comes back as a long.
        Assert.Equal(2L, com.AS_DataRequest("empleados", new object[] { "select count(*) from empleados where empresa = @p1", "01" }));
    }

    [Fact]
    public async Task EscribeDatosDelProveedor()
    {
        using KNmRdepc com = servidor.Conectar();
        object parametros = new object[] { 50, "05", "Uno", 10 };
        // Each element of the array binds in order as @p1 to @p4.
        com.AS_Execute("empleados", "insert into empleados values (@p1, @p2, @p3, @p4)", ref parametros, ref owner);
        object[] columnas = { "id", "empresa", "nombre", "salario" };
        // The first element holds the column names and each later element is one row; because rows
        // are inserted or replaced, id 50 is overwritten.
        object delta = new object[] { columnas, new object[] { 50, "05", "Uno cambiado", 15 }, new object[] { 51, "05", "Dos", 20 } };
        // When no row fails, the result is expected to be DBNull.Value and the error count 0.
        Assert.Equal(DBNull.Value, com.AS_ApplyUpdates("empleados", delta, 0, out int errores, ref owner));
        Assert.Equal(0, errores);
        object[] filas = Filas(com, "select id, nombre, salario from empleados where empresa = @p1 order by id", "05");
        Assert.Equal(new object[] { new object[] { 50L, "Uno cambiado", 15.0 }, new object[] { 51L, "Dos", 20.0 } }, filas);

        delta = new object[] { columnas, new object[] { "no es id", "05", "Mala", 1 }, new object[] { 52, "05", "Tres", 30 } };
        // The row with a text id is expected to fail; the result is then an array of messages and
        // the count is 1.
        Assert.IsType<object[]>(com.AS_ApplyUpdates("empleados", delta, 0, out errores, ref owner));
        Assert.Equal(1, errores);

        // A single value that is not an array binds as @p1.
        parametros = "05";
        com.AS_Execute("empleados", "delete from empleados where empresa = @p1", ref parametros, ref owner);
        Assert.Empty(Filas(com, "select id from empleados where empresa = @p1", "05"));

        // Otra sesión ocupa la base y la respuesta tarda más que la espera: el delta no se reenvía.
        using KNmRdepc otra = servidor.Conectar();
        // Another session holds the server with the slow query, and the half-second sleep lets it
        // start before com calls.
        Task ocupada = Task.Run(() => Filas(otra, Lenta + "select max(x) from c"));
        Thread.Sleep(500);
        Esperar(com, 1);
        delta = new object[] { new object[] { "programa" }, new object[] { "APLICADO" } };
        COMException ex = Assert.Throws<COMException>(() => com.AS_ApplyUpdates("salidas", delta, 0, out errores, ref owner));
        Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
        // Waiting for the busy task frees the database before the count below.
        await ocupada;
        // Exactly one APLICADO row shows the delta was applied once and not resent after the
        // timeout.
        Assert.Equal(new object[] { new object[] { 1L } }, Filas(otra, "select count(*) from salidas where programa = @p1", "APLICADO"));
    }

    [Fact]
    public void EmpresaFiltraLasConsultas()
    {
        using KNmRdepc com = servidor.Conectar();
        // The company set here is what @empresa binds to in this session's later SQL, so switching
        // it changes the rows: 02 gives ids 3 and 4, and 01 gives 1 and 2.
        com.AsignaEmpresa(new object[] { "02" });
        Assert.Equal(new object[] { new object[] { 3L }, new object[] { 4L } }, Filas(com, "select id from empleados where empresa = @empresa order by id"));
        com.AsignaEmpresa(new object[] { "01" });
        Assert.Equal(new object[] { new object[] { 1L }, new object[] { 2L } }, Filas(com, "select id from empleados where empresa = @empresa order by id"));
    }

    [Fact]
    public void RutasYSalidasDeProgramas()
    {
        using KNmRdepc com = servidor.Conectar("ana", "secreta");
        // An unknown code gives null in its place, so the result lines up with the input codes.
        com.BuscarPathProgramaArreglo(new object[] { "NOMINA", "NOEXISTE" }, "", "", "ana", out object rutas);
        Assert.Equal(new object[] { @"C:\Programas\Nomina.exe", null }, rutas);
        // The exit is recorded under the logged-in user, which is ana here.
        com.ActualizarSalidas("PRUEBA7");
        Assert.Equal(new object[] { new object[] { "ana" } }, Filas(com, "select usuario from salidas where programa = @p1", "PRUEBA7"));
    }

    [Fact]
    public void GenerarRMTGuardaUsuarioEmpresaYDatos()
    {
        using KNmRdepc com = servidor.Conectar("ana", "secreta");
        com.AsignaEmpresa(new object[] { "02" });
        // The result is the new rmt row's id, and the values are stored joined by "|", so {
        // "vacaciones", 5 } becomes "vacaciones|5", next to the session's user and company.
        int id = com.GenerarRMT(new object[] { "vacaciones", 5 });
        Assert.Equal(new object[] { new object[] { "ana", "02", "vacaciones|5" } }, Filas(com, "select usuario, empresa, datos from rmt where id = @p1", id));
    }

    [Fact]
    public void GenericConDBNull()
    {
        using KNmRdepc com = servidor.Conectar();
        com.AsignaEmpresa(new object[] { "01" });
        // With DBNull.Value as input, the test expects a return of 1 and data of admin, 01 and ""
        // after the user and company.
        Assert.Equal(1, com.Generic(DBNull.Value, out object datos));
        Assert.Equal(new object[] { "admin", "01", "" }, datos);
    }

    [Fact]
    public void RecuperaLaSesionPerdida()
    {
        using Servidor propio = new Servidor();
        KNmRdepc com = propio.Conectar();
        // Restarting the process drops the session and the in-memory data, yet the next calls are
        // expected to work as admin again with the seeded 4 employees.
        propio.Detener();
        propio.Iniciar();

        object parametros = DBNull.Value;
        object[] registros = (object[])com.AS_GetRecords("empleados", -1, out int leidos, 0, "", ref parametros, ref owner);
        Assert.Equal(4, leidos);
        com.Generic(DBNull.Value, out object datos);
        Assert.Equal("admin", ((object[])datos)[0]);

        propio.Detener();
        propio.Iniciar();
        // After a second restart, the test expects the call to fail with the timeout message.
        COMException ex = Assert.Throws<COMException>(() => com.BuscarFechaServidor());
        Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
    }

    [Fact]
    public void ErrorDelServidorLlegaComoCOMException()
    {
        using KNmRdepc com = servidor.Conectar();
        object parametros = DBNull.Value;
        // The SQLite error on the server reaches the caller as a COMException that carries its
        // message.
        COMException ex = Assert.Throws<COMException>(() => com.AS_GetRecords("noexiste", -1, out int leidos, 0, "", ref parametros, ref owner));
        Assert.Contains("no such table", ex.Message);
    }

    [Fact]
    public void TrasDisposeLaLlamadaFalla()
    {
        KNmRdepc com = servidor.Conectar();
        com.Dispose();
        // After Dispose, any call is expected to throw a COMException.
        Assert.Throws<COMException>(() => com.AS_GetProviderNames());
    }
}
