/*
 * Tests KRlArexp end to end against the SQLite-backed server that KRlArexpWCF.Program starts in
 * this process on a free loopback port. That server is shared by every test of the class. Each
 * test opens its own KRlArexp through Abrir or Conectar, which records it so that Dispose closes
 * it. Tables get distinct names because the database is static and outlives each test and each
 * host restart. Salida captures what the in-process server writes to the console, and Reiniciar
 * drops every session to test how KRlArexp recovers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KRlArexpBD;
using Xunit;

namespace KRlArexpBD.Tests
{
    // Each test goes through KRlArexp as the COM host does, against the stand-in server started in-process.
    public class KRlArexpTests : IDisposable
    {
        static readonly int puerto = PuertoLibre();
        /// <summary>
        /// Static initializers run in text order, so puerto already holds the free port when this
        /// line starts the host; this field must stay below it.
        /// </summary>
        static ServiceHost host = KRlArexpWCF.Program.Iniciar(puerto);
        readonly List<KRlArexp> abiertos = new List<KRlArexp>();

        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards, so every KRlArexp
        /// a test opened is disposed once that test ends.
        /// </summary>
        public void Dispose()
        {
            abiertos.ForEach(servidor => servidor.Dispose());
        }

        /// <summary>
        /// Binding to port 0 makes the system choose an unused loopback port. Stopping the listener
        /// releases the port so the host can bind it.
        /// </summary>
        static int PuertoLibre()
        {
            TcpListener escucha = new TcpListener(IPAddress.Loopback, 0);
            escucha.Start();
            int libre = ((IPEndPoint)escucha.LocalEndpoint).Port;
            escucha.Stop();
            return libre;
        }

        KRlArexp Abrir()
        {
            KRlArexp servidor = new KRlArexp();
            servidor.Set_Appserver("localhost", puerto.ToString());
            abiertos.Add(servidor);
            return servidor;
        }

        /// <summary>
        /// The login result is ignored; tests that depend on it call ProgramLogin themselves and
        /// check it.
        /// </summary>
        KRlArexp Conectar(string usuario)
        {
            KRlArexp servidor = Abrir();
            object datos;
            string error;
            servidor.ProgramLogin(new object[] { usuario }, out datos, out error);
            return servidor;
        }

        /// <summary>
        /// Abort ends the host abruptly, so every open session and its per-session server object is
        /// lost, while the static database survives. The new host listens on the same port, so
        /// clients reach it with sessions that have no user set.
        /// </summary>
        static void Reiniciar()
        {
            host.Abort();
            host = KRlArexpWCF.Program.Iniciar(puerto);
        }

        /// <summary>
        /// Console.Out is swapped for the whole process, which also captures the server's logging
        /// because it runs here; finally restores it even if accion throws.
        /// </summary>
        static string Salida(Action accion)
        {
            TextWriter anterior = Console.Out;
            StringWriter salida = new StringWriter();
            Console.SetOut(salida);
            try
            {
                accion();
            }
            finally
            {
                Console.SetOut(anterior);
            }
            return salida.ToString();
        }

        /// <summary>
        /// Asserts a return of 0, so any SQL error fails the calling test; each returned row is
        /// itself an object[].
        /// </summary>
        static object[] Sql(KRlArexp servidor, params object[] datos)
        {
            object filas;
            string error;
            Assert.Equal(0, servidor.EjecutarSQL(datos, out filas, out error));
            return (object[])filas;
        }

        [Fact]
        public void ProgramLogin_devuelve_el_usuario_o_el_error()
        {
            KRlArexp servidor = Abrir();
            object datos;
            string error;
            Assert.Equal(0, servidor.ProgramLogin(new object[] { "ana" }, out datos, out error));
            Assert.Equal(new object[] { "ana" }, datos);
            Assert.Equal(1, servidor.ProgramLogin(new object[] { "" }, out datos, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void BuscarFechaServidor_da_la_hora_del_servidor()
        {
            // The server shares this process's clock, so a one-second margin on either side of the
            // call is enough.
            DateTime antes = DateTime.Now.AddSeconds(-1);
            DateTime fecha = Conectar("ana").BuscarFechaServidor();
            Assert.InRange(fecha, antes, DateTime.Now.AddSeconds(1));
        }

        [Fact]
        public void AsignaEmpresa_llega_al_servidor_con_el_usuario()
        {
            KRlArexp servidor = Conectar("ana");
            // The server logs the user from the earlier login, which shows that the session keeps
            // its state between calls.
            Assert.Contains("AsignaEmpresa: empresa 'EMP1', usuario 'ana'", Salida(() => servidor.AsignaEmpresa(new object[] { "EMP1" })));
        }

        [Fact]
        public void ActualizarSalidas_llega_al_servidor_con_el_usuario()
        {
            KRlArexp servidor = Conectar("ana");
            Assert.Contains("ActualizarSalidas: programa 'NM001', usuario 'ana'", Salida(() => servidor.ActualizarSalidas("NM001")));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_da_una_ruta_por_programa()
        {
            object rutas;
            Conectar("ana").BuscarPathProgramaArreglo(new object[] { "nomina", "kactus" }, "", "1", "ana", out rutas);
            // The stub builds each path from its own assembly's folder, and that assembly is
            // loaded here, so the expected folder matches.
            string carpeta = Path.GetDirectoryName(typeof(KRlArexpWCF.Program).Assembly.Location);
            Assert.Equal(new object[] { Path.Combine(carpeta, "nomina.exe"), Path.Combine(carpeta, "kactus.exe") }, rutas);
        }

        [Fact]
        public void GenerarRMT_cuenta_lo_enviado()
        {
            Assert.Equal(3, Conectar("ana").GenerarRMT(new object[] { 1, "a", 2.5 }));
        }

        [Fact]
        public void Generic_devuelve_lo_enviado()
        {
            object[] enviado = { 1, "a", new object[] { 2, "b" } };
            object recibido;
            Assert.Equal(3, Conectar("ana").Generic(enviado, out recibido));
            Assert.Equal(enviado, recibido);
        }

        [Fact]
        public void EjecutarSQL_devuelve_filas_o_el_error()
        {
            KRlArexp servidor = Conectar("ana");
            Sql(servidor, "create table sql1 (id integer, nombre text)");
            Sql(servidor, "insert into sql1 values (?, ?), (?, ?)", 1, "uno", 2, "dos");
            // Only the row with id 2 passes id > 1, and SQLite integers come back as long, hence
            // 2L.
            Assert.Equal(new object[] { new object[] { 2L, "dos" } }, Sql(servidor, "select * from sql1 where id > ?", 1));
            object filas;
            string error;
            // The misspelt keyword makes SQLite report a syntax error, which EjecutarSQL returns
            // as code 1 with the message instead of throwing.
            Assert.Equal(1, servidor.EjecutarSQL(new object[] { "selec 1" }, out filas, out error));
            Assert.Contains("syntax error", error);
        }

        [Fact]
        public void AS_ApplyUpdates_escribe_y_AS_GetRecords_lee()
        {
            KRlArexp servidor = Conectar("ana");
            Sql(servidor, "create table reg1 (id integer, nombre text)");
            object dueno = null;
            int errores;
            // The third row has one value for two columns, so its insert fails: errores is 1 and
            // only that row comes back, while rows 1 and 2 are stored.
            object fallidas = servidor.AS_ApplyUpdates("reg1", new object[] { new object[] { 1, "uno" }, new object[] { 2, "dos" }, new object[] { 3 } }, -1, out errores, ref dueno);
            Assert.Equal(1, errores);
            Assert.Equal(new object[] { new object[] { 3 } }, fallidas);
            object parametros = new object[0];
            int leidas;
            // Count 1 stops after the first row even though two are stored; an empty CommandText
            // reads the whole table.
            object filas = servidor.AS_GetRecords("reg1", 1, out leidas, 0, "", ref parametros, ref dueno);
            Assert.Equal(1, leidas);
            Assert.Equal(new object[] { new object[] { 1L, "uno" } }, filas);
            // A single non-array value is expected to travel as the only query parameter,
            // selecting the row with id 2.
            parametros = 2;
            filas = servidor.AS_GetRecords("reg1", -1, out leidas, 0, "select nombre from reg1 where id = ?", ref parametros, ref dueno);
            Assert.Equal(new object[] { new object[] { "dos" } }, filas);
        }

        [Fact]
        public void AS_Execute_devuelve_las_filas_afectadas()
        {
            KRlArexp servidor = Conectar("ana");
            Sql(servidor, "create table eje1 (id integer, nombre text)");
            Sql(servidor, "insert into eje1 values (1, 'a'), (2, 'b'), (3, 'c')");
            object parametros = new object[] { "z", 2 };
            object dueno = null;
            servidor.AS_Execute("eje1", "update eje1 set nombre = ? where id >= ?", ref parametros, ref dueno);
            // Ids 2 and 3 satisfy id >= 2, so the affected-row count returned through Params is 2.
            Assert.Equal(2, parametros);
            Assert.Equal(new object[] { new object[] { 2L } }, Sql(servidor, "select count(*) from eje1 where nombre = 'z'"));
        }

        [Fact]
        public void AS_GetProviderNames_lista_las_tablas()
        {
            KRlArexp servidor = Conectar("ana");
            Sql(servidor, "create table prov1 (id integer)");
            // Contains rather than Equal, since other tests' tables live in the same database.
            Assert.Contains("prov1", (object[])servidor.AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetParams_da_las_columnas()
        {
            KRlArexp servidor = Conectar("ana");
            Sql(servidor, "create table par1 (codigo text, valor real)");
            object dueno = null;
            Assert.Equal(new object[] { "codigo", "valor" }, servidor.AS_GetParams("par1", ref dueno));
        }

        [Fact]
        public void AS_RowRequest_da_la_fila_de_la_clave()
        {
            KRlArexp servidor = Conectar("ana");
            Sql(servidor, "create table fila1 (id integer, nombre text)");
            Sql(servidor, "insert into fila1 values (1, 'uno'), (2, null)");
            object dueno = null;
            // A null column comes back as null; key 9 matches no row, so the result is null.
            Assert.Equal(new object[] { 2L, null }, servidor.AS_RowRequest("fila1", 2, 0, ref dueno));
            Assert.Null(servidor.AS_RowRequest("fila1", 9, 0, ref dueno));
        }

        [Fact]
        public void AS_DataRequest_devuelve_lo_enviado()
        {
            Assert.Equal(new object[] { 1, "a" }, Conectar("ana").AS_DataRequest("datos", new object[] { 1, "a" }));
        }

        [Fact]
        public void Dispose_cierra_la_sesion()
        {
            KRlArexp servidor = Conectar("ana");
            servidor.Dispose();
            Assert.Throws<COMException>(() => servidor.BuscarFechaServidor());
        }

        [Fact]
        public void Sesion_caida_se_reabre_con_el_ultimo_ingreso()
        {
            KRlArexp servidor = Conectar("bea");
            Reiniciar();
            object[] filas = null;
            // After the restart, the query is expected to succeed on a new session that KRlArexp
            // reopened by repeating the last login, which the server logs with 'bea'.
            string salida = Salida(() => filas = Sql(servidor, "select 7"));
            Assert.Equal(new object[] { new object[] { 7L } }, filas);
            Assert.Contains("ProgramLogin: usuario 'bea'", salida);
        }

        [Fact]
        public void Sesion_caida_con_ingreso_rechazado_da_el_error_del_ingreso()
        {
            KRlArexp servidor = Abrir();
            object datos;
            string error;
            Assert.Equal(1, servidor.ProgramLogin(new object[] { "" }, out datos, out error));
            string errorIngreso = error;
            Reiniciar();
            // When the last login was rejected, reopening the session fails too, and that login's
            // error becomes the exception message.
            Assert.Equal(errorIngreso, Assert.Throws<COMException>(() => servidor.EjecutarSQL(new object[] { "select 1" }, out datos, out error)).Message);
        }

        [Fact]
        public void Sesion_caida_sin_reconexion_da_el_aviso_de_inactividad()
        {
            KRlArexp servidor = Conectar("ana");
            Reiniciar();
            // Unlike EjecutarSQL above, BuscarFechaServidor on a dropped session is expected to
            // fail with the inactivity notice.
            Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => servidor.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void ProgramLogin_con_la_sesion_caida_devuelve_1_y_el_error()
        {
            KRlArexp servidor = Conectar("ana");
            Reiniciar();
            object datos;
            string error;
            // A login on a dropped session reports failure through its return code and error text,
            // not through an exception.
            Assert.Equal(1, servidor.ProgramLogin(new object[] { "ana" }, out datos, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void AS_GetRecords_con_error_de_la_base_lanza_su_mensaje()
        {
            object parametros = DBNull.Value;
            object dueno = null;
            int leidas;
            KRlArexp servidor = Conectar("ana");
            // A null CommandText makes the server read the table named by ProviderName, so
            // SQLite's missing-table message is expected in the COMException.
            Assert.Contains("no such table: nada", Assert.Throws<COMException>(() => servidor.AS_GetRecords("nada", -1, out leidas, 0, null, ref parametros, ref dueno)).Message);
        }

        [Fact]
        public void DBNull_se_envia_como_texto_vacio()
        {
            KRlArexp servidor = Conectar("ana");
            Sql(servidor, "create table nulo1 (id integer)");
            object parametros = DBNull.Value;
            object dueno = null;
            int cuenta;
            // The server returns null when no row fails, which the client is expected to give as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates("nulo1", new object[] { new object[] { 1 } }, -1, out cuenta, ref dueno));
            Assert.Equal(new object[] { new object[] { 1L } }, servidor.AS_GetRecords("nulo1", -1, out cuenta, 0, null, ref parametros, ref dueno));
            // DBNull.Value sent as data is expected to arrive as a one-element array holding an
            // empty string, so Generic counts 1 and echoes that array.
            Assert.Equal(new object[] { "" }, servidor.AS_DataRequest("nulo1", DBNull.Value));
            object recibido;
            Assert.Equal(1, servidor.Generic(DBNull.Value, out recibido));
            Assert.Equal(new object[] { "" }, recibido);
        }
    }
}
