// Stand-in for the application server's service: each operation of IKNmRdepcWCF over one
// in-memory SQLite database, values bound as @p1, @p2, ... and the session's company as @empresa.
namespace AppServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using KNmRdepcBD.ServiceReference;
    using Mono.Data.Sqlite;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class Servicio : IKNmRdepcWCF
    {
        private static SqliteConnection bd;
        private string usuario;
        private string empresa;

        public static void Iniciar(string semilla)
        {
            bd = new SqliteConnection("Data Source=:memory:");
            bd.Open();
            using (SqliteCommand comando = new SqliteCommand(semilla, bd))
            {
                comando.ExecuteNonQuery();
            }
        }

        // Corre sql con sus valores; un error llega al cliente como fault (Errores).
        private T Correr<T>(string sql, object[] valores, Func<SqliteCommand, T> accion)
        {
            lock (bd)
            {
                using (SqliteCommand comando = new SqliteCommand(sql, bd))
                {
                    comando.Parameters.AddWithValue("@empresa", empresa);
                    for (int i = 0; valores != null && i < valores.Length; i++)
                    {
                        comando.Parameters.AddWithValue("@p" + (i + 1), valores[i]);
                    }
                    return accion(comando);
                }
            }
        }

        private object Escalar(string sql, object[] valores)
        {
            object valor = Correr(sql, valores, comando => comando.ExecuteScalar());
            return valor is DBNull ? null : valor;
        }

        // Registros: { columnas, fila, ... }, a lo sumo max filas cuando max >= 0.
        private object[] Registros(string sql, object[] valores, int max)
        {
            return Correr(sql, valores, comando =>
            {
                List<object> filas = new List<object>();
                using (SqliteDataReader lector = comando.ExecuteReader())
                {
                    object[] columnas = new object[lector.FieldCount];
                    for (int i = 0; i < columnas.Length; i++)
                    {
                        columnas[i] = lector.GetName(i);
                    }
                    filas.Add(columnas);
                    while ((max < 0 || filas.Count <= max) && lector.Read())
                    {
                        object[] fila = new object[lector.FieldCount];
                        lector.GetValues(fila);
                        filas.Add(Array.ConvertAll(fila, valor => valor is DBNull ? null : valor));
                    }
                }
                return filas.ToArray();
            });
        }

        private static string Nombre(object nombre)
        {
            return "\"" + ((string)nombre).Replace("\"", "\"\"") + "\"";
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object[] filas = (object[])Delta;
            object[] columnas = (object[])filas[0];
            string sql = "insert or replace into " + Nombre(ProviderName) + " (" + string.Join(", ", columnas.Select(Nombre))
                + ") values (" + string.Join(", ", columnas.Select((columna, i) => "@p" + (i + 1))) + ")";
            List<object> errores = new List<object>();
            for (int i = 1; i < filas.Length; i++)
            {
                try
                {
                    Correr(sql, (object[])filas[i], comando => comando.ExecuteNonQuery());
                }
                catch (SqliteException ex)
                {
                    errores.Add(ex.Message);
                }
            }
            ErrorCount = errores.Count;
            return errores.Count == 0 ? null : errores.ToArray();
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            string sql = string.IsNullOrEmpty(CommandText) ? "select * from " + Nombre(ProviderName) : CommandText;
            object[] registros = Registros(sql, Params, Count);
            RecsOut = registros.Length - 1;
            return registros;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Escalar((string)Data[0], Data.Skip(1).ToArray());
        }

        public object AS_GetProviderNames()
        {
            object[] filas = Registros("select name from sqlite_master where type = 'table' order by name", null, -1);
            return string.Join(",", filas.Skip(1).Select(fila => ((object[])fila)[0]));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return string.Join(",", (object[])Registros("select * from " + Nombre(ProviderName), null, 0)[0]);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Registros("select * from " + Nombre(ProviderName) + " where rowid = @p1", new[] { Row }, -1);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Correr(CommandText, Params as object[] ?? new[] { Params }, comando => comando.ExecuteNonQuery());
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            object[] filas = Registros("select usuario, nombre from usuarios where usuario = @p1 and clave = @p2", pDataIN, 1);
            if (filas.Length == 1)
            {
                pDataOUT = null;
                pStError = "Usuario o clave no válidos";
                return 1;
            }
            pDataOUT = (object[])filas[1];
            pStError = null;
            usuario = (string)pDataOUT[0];
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = new object[] { usuario, empresa }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Correr("insert into salidas (programa, usuario, fecha) values (@p1, @p2, @p3)", new object[] { pStCodProg, usuario, DateTime.Now }, comando => comando.ExecuteNonQuery());
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(programa => Escalar("select ruta from programas where codigo = @p1", new[] { programa })).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            object id = Escalar("insert into rmt (usuario, empresa, datos) values (@p1, @empresa, @p2); select last_insert_rowid()", new object[] { usuario, string.Join("|", pDataIN) });
            return Convert.ToInt32(id);
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            try
            {
                pDataOUT = Registros((string)pDataIN[0], pDataIN.Skip(1).ToArray(), -1).Skip(1).ToArray();
                pStError = null;
                return 0;
            }
            catch (SqliteException ex)
            {
                pDataOUT = null;
                pStError = ex.Message;
                return 1;
            }
        }
    }
}
