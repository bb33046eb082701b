/*
 * xUnit tests that run a KNmIcblu client against ServidorKNmIcblu hosted in-process. The server
 * builds each answer from the call's arguments and the session, so the expected strings show how
 * the client converts arguments and results, turns server faults into COMException, and reconnects
 * and logs in again after the host restarts. xUnit creates a new instance for each test: the
 * constructor opens the host and client, and Dispose tears them down, client first.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmIcbluServidor;
using Xunit;

namespace KNmIcbluBD.Tests
{
    // Each test hosts the stand-in's service on its own port and joins a KNmIcblu to it, logged in as "ana".
    public class KNmIcbluTests : IDisposable
    {
        /// <summary>
        /// The counter is static and bumped once per instance, so the tests use 18731, 18732 and so
        /// on, each on a port of its own.
        /// </summary>
        private static int siguientePuerto = 18731;
        private readonly string puerto = (siguientePuerto++).ToString();
        private ServiceHost host;
        private readonly KNmIcblu servidor;

        public KNmIcbluTests()
        {
            host = ServidorKNmIcblu.Abrir(puerto);
            servidor = Conectar("ana", "clave");
        }

        public void Dispose()
        {
            servidor.Dispose();
            // Abort closes the host at once, without waiting for the client's session to end.
            host.Abort();
        }

        /// <summary>
        /// The login answer is ignored, so empty credentials yield a client whose login was
        /// refused, which the no-session tests need.
        /// </summary>
        private KNmIcblu Conectar(string usuario, string clave)
        {
            KNmIcblu cliente = new KNmIcblu();
            cliente.Set_Appserver("127.0.0.1", puerto);
            object salida;
            string error;
            cliente.ProgramLogin(new object[] { usuario, clave }, out salida, out error);
            return cliente;
        }

        private void ReiniciarServidor()
        {
            // Reopening on the same port gives new per-session service instances, so the old
            // session's user, company and providers are lost.
            host.Abort();
            host = ServidorKNmIcblu.Abrir(puerto);
        }

        [Fact]
        public void ProgramLogin_DevuelveLaRespuestaDelServidor()
        {
            KNmIcblu cliente = new KNmIcblu();
            cliente.Set_Appserver("127.0.0.1", puerto);
            object salida;
            string error;

            // An empty password is refused with 1; the retry as "luis" on the same client
            // succeeds, and Generic shows the session text "luis" + "@" + an empty company.
            Assert.Equal(1, cliente.ProgramLogin(new object[] { "luis", "" }, out salida, out error));
            Assert.Equal("Usuario o clave vacíos", error);

            Assert.Equal(0, cliente.ProgramLogin(new object[] { "luis", "clave" }, out salida, out error));
            Assert.Equal(new object[] { "luis" }, (object[])salida);
            cliente.Generic(new object[] { "" }, out salida);
            Assert.Equal("luis@", ((object[])salida)[0]);
            cliente.Dispose();
        }

        [Fact]
        public void ProgramLogin_ConElServidorCaido_DevuelveCeroYElError()
        {
            host.Abort();
            object salida;
            string error;

            // With the host down, the client is expected to return 0 and the boxed int 0 as
            // output, and to report the failure only through a non-empty error text.
            Assert.Equal(0, servidor.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
            Assert.Equal(0, salida);
            Assert.False(string.IsNullOrEmpty(error));
        }

        [Fact]
        public void LecturaDeProveedores()
        {
            int registros;
            // A single non-array value is expected to travel as a one-element list: it is echoed
            // as "(10)" with 1 record, and the ref value comes back as an empty string.
            object parametros = "10";
            object propietario = null;
            Assert.Equal("ana@ dspEmpleados SELECT (10)", servidor.AS_GetRecords("dspEmpleados", -1, out registros, 0, "SELECT", ref parametros, ref propietario));
            Assert.Equal(1, registros);
            Assert.Equal("", parametros);

            propietario = "p";
            Assert.Equal("ana@ dspCargos p", servidor.AS_GetParams("dspCargos", ref propietario));
            Assert.Equal("ana@ dspCargos 2 (a,b)", servidor.AS_DataRequest("dspCargos", new object[] { "a", "b" }));
            Assert.Equal("ana@ dspCargos 7 3", servidor.AS_RowRequest("dspCargos", 7, 3, ref propietario));
            // Names appear in order of first use with no repeats: dspCargos was used three times
            // but is listed once.
            Assert.Equal("dspEmpleados,dspCargos", servidor.AS_GetProviderNames());
        }

        [Fact]
        public void ConversionesDeNullYDBNull()
        {
            int registros;
            object parametros = DBNull.Value;
            object propietario = null;
            // The double space shows the null command text arrives empty (the server calls Trim on
            // it), and DBNull becomes one element that prints as "()" and counts 1 record.
            Assert.Equal("ana@ dspEmpleados  ()", servidor.AS_GetRecords("dspEmpleados", -1, out registros, 0, null, ref parametros, ref propietario));
            Assert.Equal(1, registros);
            Assert.Equal("", parametros);

            parametros = new object[] { "a", "b" };
            servidor.AS_GetRecords("dspEmpleados", -1, out registros, 0, "", ref parametros, ref propietario);
            Assert.Equal(2, registros);

            // DBNull as Data or as Generic's input likewise becomes one empty element, with length
            // 1 and empty joined text.
            Assert.Equal("ana@ dspEmpleados 1 ()", servidor.AS_DataRequest("dspEmpleados", DBNull.Value));

            object salida;
            Assert.Equal(1, servidor.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "ana@", "" }, (object[])salida);

            int errores;
            // The server returns null for a byte[] delta; the client is expected to hand that back
            // as DBNull.Value.
            Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates("dspEmpleados", new byte[] { 1 }, 0, out errores, ref propietario));
            Assert.Equal(0, errores);
        }

        [Fact]
        public void EscrituraDeProveedores()
        {
            int errores;
            object propietario = null;
            // A delta that is not a byte[] counts as one error, and OwnerData comes back as the
            // session and provider text.
            Assert.Equal("Delta sin paquete de datos para dspEmpleados", servidor.AS_ApplyUpdates("dspEmpleados", "x", 0, out errores, ref propietario));
            Assert.Equal(1, errores);
            Assert.Equal("ana@ dspEmpleados", propietario);

            object parametros = 5;
            servidor.AS_Execute("dspCargos", "DELETE", ref parametros, ref propietario);
            // AS_Execute's only result is the rewritten ref Params, here the boxed 5 folded into
            // the server's text.
            Assert.Equal("ana@ dspCargos DELETE (5)", parametros);
        }

        [Fact]
        public void Generic_DevuelveLaRespuestaDelServidor()
        {
            object salida;
            Assert.Equal(2, servidor.Generic(new object[] { "a", 3 }, out salida));
            Assert.Equal(new object[] { "ana@", "a,3" }, (object[])salida);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
        {
            // The time is read from the server clock, so only a window of one minute on each side
            // is checked.
            Assert.InRange(servidor.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_LlegaAlServidor()
        {
            servidor.ActualizarSalidas("NMICBLU");

            KNmIcblu sinSesion = Conectar("", "");
            // With no session the server faults, and the client is expected to throw a
            // COMException carrying the fault's text.
            COMException ex = Assert.Throws<COMException>(() => sinSesion.ActualizarSalidas("NMICBLU"));
            Assert.Equal("No hay una sesión iniciada", ex.Message);
            sinSesion.Dispose();
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveLasRutas()
        {
            object salida;
            servidor.BuscarPathProgramaArreglo(new object[] { "NMICBLU", "NMLIQUI" }, "-p", "A", "7", out salida);
            // Each path is "/" + session + "/" + user type + "/" + program + ".exe " + params + "
            // " + user code.
            Assert.Equal(new object[] { "/ana@/A/NMICBLU.exe -p 7", "/ana@/A/NMLIQUI.exe -p 7" }, (object[])salida);
        }

        [Fact]
        public void GenerarRMT_DevuelveLaRespuestaDelServidor()
        {
            Assert.Equal(3, servidor.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void AsignaEmpresa_CambiaLaEmpresaDeLaSesion()
        {
            servidor.AsignaEmpresa(new object[] { "01" });
            object salida;
            servidor.Generic(new object[] { "" }, out salida);
            // The assigned company follows the @, so "ana@" becomes "ana@01".
            Assert.Equal("ana@01", ((object[])salida)[0]);
        }

        [Fact]
        public void EjecutarSQL_DevuelveLaRespuestaDelServidor()
        {
            object salida;
            string error;
            Assert.Equal(0, servidor.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Assert.Equal(new object[] { "ana@", "SELECT 1" }, (object[])salida);
            Assert.Equal("", error);
        }

        [Fact]
        public void TrasReiniciarElServidor_ReconectaIniciaSesionYRepite()
        {
            // The company is set before the restart, yet the answers show "ana@": the client logs
            // in again as ana and repeats the call, but the new session starts with an empty
            // company.
            servidor.AsignaEmpresa(new object[] { "01" });
            int numero;
            object parametros = "x";
            object propietario = null;

            ReiniciarServidor();
            Assert.Equal("ana@ dspEmpleados q (x)", servidor.AS_GetRecords("dspEmpleados", -1, out numero, 0, "q", ref parametros, ref propietario));

            ReiniciarServidor();
            object salida;
            string error;
            Assert.Equal(0, servidor.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Assert.Equal(new object[] { "ana@", "SELECT 1" }, (object[])salida);

            ReiniciarServidor();
            servidor.AS_ApplyUpdates("dspCargos", new byte[0], 0, out numero, ref propietario);
            Assert.Equal("ana@ dspCargos", propietario);
        }

        [Fact]
        public void TrasReiniciarElServidor_SiElInicioDeSesionSeRechaza_LanzaCOMException()
        {
            // The refused credentials are reused after the restart, so the expected error is the
            // login text, not the no-session fault.
            KNmIcblu rechazado = Conectar("ana", "");
            ReiniciarServidor();
            object salida;
            string error;

            COMException ex = Assert.Throws<COMException>(() => rechazado.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Assert.Equal("Usuario o clave vacíos", ex.Message);
            rechazado.Dispose();
        }

        [Fact]
        public void UnFalloDelServidor_LlegaComoCOMExceptionConSuTexto()
        {
            KNmIcblu sinSesion = Conectar("", "");
            object salida;
            Assert.Equal("No hay una sesión iniciada", Assert.Throws<COMException>(() => sinSesion.AS_GetProviderNames()).Message);
            Assert.Equal("No hay una sesión iniciada", Assert.Throws<COMException>(() => sinSesion.Generic(new object[] { "" }, out salida)).Message);
            sinSesion.Dispose();
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            // Disposing a client that never connected must not throw; the fixture's client is
            // disposed here and again in Dispose.
            new KNmIcblu().Dispose();

            servidor.Dispose();
            Assert.Throws<COMException>(() => servidor.BuscarFechaServidor());
        }

        [Fact]
        public void ExposicionCOM_QuedaComoEstaEscrita()
        {
            Type tipo = typeof(KNmIcblu);
            // Fixes the ProgID, dual class interface, COM visibility and CLSID through which COM
            // clients find and bind the class.
            Assert.Equal("KNmIcbluBD.KNmIcblu", ((ProgIdAttribute)Attribute.GetCustomAttribute(tipo, typeof(ProgIdAttribute))).Value);
            Assert.Equal(ClassInterfaceType.AutoDual, ((ClassInterfaceAttribute)Attribute.GetCustomAttribute(tipo, typeof(ClassInterfaceAttribute))).Value);
            Assert.True(((ComVisibleAttribute)Attribute.GetCustomAttribute(tipo, typeof(ComVisibleAttribute))).Value);
            Assert.Equal("DF06D43B-89FC-40D4-AF15-885C7798DA66", tipo.GUID.ToString().ToUpper());
        }
    }
}
