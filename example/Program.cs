// Plays the desktop client's part: dotnet run --project example -- HOST PORT USER PASSWORD
using System;
using KNmRdepcBD;

// Connects to the application server given by the first two arguments and logs in with the last
// two. On a failed login it prints the error and exits with 1. Otherwise it prints the session
// user, the server date, the provider names, every record of empleados and the programas rows
// whose codigo is NOMINA, then exits with 0.
using (KNmRdepc servidor = new KNmRdepc())
{
    servidor.Set_Appserver(args[0], args[1]);
    // A nonzero return means the login failed, with the reason in error; usuario holds the user
    // row, such as { "ana", "Ana Gómez" }.
    if (servidor.ProgramLogin(new object[] { args[2], args[3] }, out object usuario, out string error) != 0)
    {
        Console.WriteLine(error);
        return 1;
    }
    Console.WriteLine("Usuario: " + string.Join(" ", (object[])usuario));
    Console.WriteLine("Fecha del servidor: " + servidor.BuscarFechaServidor());
    Console.WriteLine("Proveedores: " + servidor.AS_GetProviderNames());

    object parametros = DBNull.Value;
    object owner = null;
    // A count of -1 sets no row limit, and an empty command text reads the whole table that the
    // provider names.
    object[] registros = (object[])servidor.AS_GetRecords("empleados", -1, out int leidos, 0, "", ref parametros, ref owner);
    Console.WriteLine("empleados (" + leidos + "):");
    // The first element of registros is the row of column names, so it is printed too; leidos
    // counts only the data rows after it.
    foreach (object[] fila in registros)
    {
        Console.WriteLine("  " + string.Join(" | ", fila));
    }

    // The first element is the SQL, and each following value binds in turn as @p1, @p2 and so on;
    // the rows come back without a header.
    servidor.EjecutarSQL(new object[] { "select codigo, ruta from programas where codigo = @p1", "NOMINA" }, out object filas, out error);
    Console.WriteLine("programas con codigo NOMINA:");
    foreach (object[] fila in (object[])filas)
    {
        Console.WriteLine("  " + string.Join(" | ", fila));
    }
}
return 0;
