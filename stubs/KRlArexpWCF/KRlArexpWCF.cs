// Stand-in for the Kactus application server: one instance per client session, on one in-memory
// SQLite database per process. A database error in an AS_* operation reaches the client as a fault.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Mono.Data.Sqlite;
using KRlArexpBD.ServiceReference;

namespace KRlArexpWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class KRlArexpWCF : IKRlArexpWCF
    {
        static readonly SqliteConnection bd = Abrir();
        string usuario;
        string empresa;

        static SqliteConnection Abrir()
        {
            SqliteConnection conexion = new SqliteConnection("Data Source=:memory:");
            conexion.Open();
            return conexion;
        }

        static SqliteCommand Comando(string sql, object[] parametros)
        {
            SqliteCommand cmd = new SqliteCommand(sql, bd);
            foreach (object valor in parametros ?? new object[0])
            {
                cmd.Parameters.Add(new SqliteParameter { Value = valor });
            }
            return cmd;
        }

        static object[] Consultar(string sql, object[] parametros, int maximo = -1)
        {
            lock (bd)
            {
                using (SqliteCommand cmd = Comando(sql, parametros))
                using (SqliteDataReader lector = cmd.ExecuteReader())
                {
                    List<object> filas = new List<object>();
                    while ((maximo < 0 || filas.Count < maximo) && lector.Read())
                    {
                        object[] fila = new object[lector.FieldCount];
                        lector.GetValues(fila);
                        filas.Add(fila.Select(v => (v is DBNull) ? null : v).ToArray());
                    }
                    return filas.ToArray();
                }
            }
        }

        static int Ejecutar(string sql, object[] parametros)
        {
            lock (bd)
            {
                using (SqliteCommand cmd = Comando(sql, parametros))
                {
                    return cmd.ExecuteNonQuery();
                }
            }
        }

        static string[] Columnas(string tabla)
        {
            lock (bd)
            {
                using (SqliteCommand cmd = Comando("select * from " + tabla + " limit 0", null))
                using (SqliteDataReader lector = cmd.ExecuteReader())
                {
                    return Enumerable.Range(0, lector.FieldCount).Select(lector.GetName).ToArray();
                }
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string solicitado = (pDataIN == null || pDataIN.Length == 0) ? null : Convert.ToString(pDataIN[0]);
            Console.WriteLine("ProgramLogin: usuario '" + solicitado + "'");
            pDataOUT = new object[0];
            if (string.IsNullOrEmpty(solicitado))
            {
                pStError = "Usuario no informado";
                return 1;
            }
            usuario = solicitado;
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            empresa = Convert.ToString(pDataIN[0]);
            Console.WriteLine("AsignaEmpresa: empresa '" + empresa + "', usuario '" + usuario + "'");
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Console.WriteLine("ActualizarSalidas: programa '" + pStCodProg + "', usuario '" + usuario + "'");
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            string carpeta = Path.GetDirectoryName(typeof(KRlArexpWCF).Assembly.Location);
            pDataOUT = pArrPrograma.Select(p => (object)Path.Combine(carpeta, p + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            try
            {
                pDataOUT = Consultar((string)pDataIN[0], pDataIN.Skip(1).ToArray());
                pStError = "";
                return 0;
            }
            catch (SqliteException ex)
            {
                pDataOUT = new object[0];
                pStError = ex.Message;
                return 1;
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            object[] filas = Consultar(string.IsNullOrEmpty(CommandText) ? "select * from " + ProviderName : CommandText, Params, Count);
            RecsOut = filas.Length;
            return filas;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            List<object> fallidas = new List<object>();
            foreach (object[] fila in (object[])Delta)
            {
                try
                {
                    Ejecutar("insert into " + ProviderName + " values (" + string.Join(",", fila.Select(v => "?")) + ")", fila);
                }
                catch (SqliteException)
                {
                    fallidas.Add(fila);
                }
            }
            ErrorCount = fallidas.Count;
            return (fallidas.Count == 0) ? null : fallidas.ToArray();
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = Ejecutar(CommandText, (object[])Params);
        }

        public object AS_GetProviderNames()
        {
            return Consultar("select name from sqlite_master where type = 'table'", null).Select(f => ((object[])f)[0]).ToArray();
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Columnas(ProviderName).Cast<object>().ToArray();
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Consultar("select * from " + ProviderName + " where " + Columnas(ProviderName)[0] + " = ?", new object[] { Row }, 1).FirstOrDefault();
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Data;
        }
    }
}
