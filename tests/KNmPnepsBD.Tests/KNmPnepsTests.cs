/*
 * Tests drive KNmPneps against a GatewayService host that each test instance opens in its
 * constructor on its own localhost port and aborts in Dispose. Conecta builds a client, points it
 * at that host and logs in, returning the client even when the login fails. Expected values are
 * traced through GatewayService: its static packet store outlives a host restart while the user
 * and company live per session, and its FaultException messages must reappear as COMException
 * messages.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using GatewayServer;
using KNmPnepsBD;
using Xunit;

namespace KNmPnepsBD.Tests
{
    public class KNmPnepsTests : IDisposable
    {
        private const string Servicio = "KNmPnepsWCF";
        /// <summary>
        /// Incremented before use, so the first instance listens on port 18524, the next on 18525.
        /// </summary>
        private static int siguientePuerto = 18523;
        private readonly string servidor = "localhost:" + Interlocked.Increment(ref siguientePuerto);
        private ServiceHost host;

        public KNmPnepsTests()
        {
            host = GatewayService.Abrir(servidor, Servicio);
        }

        public void Dispose()
        {
            // Aborts whatever host the field holds at the end, which may be the one reopened in
            // the middle of a test.
            host.Abort();
        }

        private KNmPneps Conecta(string usuario, out int resultado, out object datos, out string error)
        {
            KNmPneps kactus = new KNmPneps();
            kactus.Set_Appserver(servidor, Servicio);
            resultado = kactus.ProgramLogin(new object[] { usuario }, out datos, out error);
            return kactus;
        }

        private KNmPneps Conecta(string usuario)
        {
            int resultado;
            object datos;
            string error;
            return Conecta(usuario, out resultado, out datos, out error);
        }

        [Fact]
        public void ProgramLogin_DevuelveElUsuario_YRechazaElUsuarioVacio()
        {
            int resultado;
            object datos;
            string error;
            Conecta("admin", out resultado, out datos, out error);
            Assert.Equal(0, resultado);
            Assert.Equal(new object[] { "admin" }, (object[])datos);

            // An empty user makes the stub return 1 before it stores any session user.
            Conecta("", out resultado, out datos, out error);
            Assert.Equal(1, resultado);
            Assert.Equal("Usuario requerido", error);
        }

        [Fact]
        public void LlamadasDelProveedor_LleganAlServidorYVuelven()
        {
            KNmPneps kactus = Conecta("admin");
            int errores, registros;
            object owner = null, parametros = DBNull.Value;

            // The stub returns null here, so this expects KNmPneps to hand it back as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, kactus.AS_ApplyUpdates("Nomina", new byte[] { 1, 2, 3 }, 0, out errores, ref owner));
            // Count 0 takes every stored packet for the provider, concatenated; the single packet
            // gives RecsOut 1.
            Assert.Equal(new byte[] { 1, 2, 3 }, kactus.AS_GetRecords("Nomina", 0, out registros, 0, null, ref parametros, ref owner));
            Assert.Equal(1, registros);
            Assert.Equal("", parametros);
            Assert.Contains("Nomina", ((string)kactus.AS_GetProviderNames()).Split(','));
            // The stub answers AS_GetParams with the number of packets stored for the provider.
            Assert.Equal(1, kactus.AS_GetParams("Nomina", ref owner));
            Assert.Equal(new byte[] { 4 }, kactus.AS_RowRequest("Nomina", new byte[] { 4 }, 0, ref owner));
            Assert.Equal(1, kactus.AS_DataRequest("Nomina", DBNull.Value));
            object comando = null;
            kactus.AS_Execute("Nomina", "DELETE", ref comando, ref owner);
            Assert.Equal("DELETE", comando);
        }

        [Fact]
        public void LlamadasKactus_LleganAlServidorYVuelven()
        {
            KNmPneps kactus = Conecta("admin");
            object datos;
            string error;

            kactus.AsignaEmpresa(new object[] { "EMP1" });
            // The stub returns the input length and puts the company first, so 1 and {"EMP1", ""}
            // mean DBNull arrived as a one-element array holding an empty string.
            Assert.Equal(1, kactus.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "EMP1", "" }, (object[])datos);
            Assert.InRange(kactus.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            kactus.ActualizarSalidas("NM001");
            kactus.BuscarPathProgramaArreglo(new object[] { "NM001" }, "", "A", "admin", out datos);
            Assert.Equal(new object[] { "NM001.exe" }, (object[])datos);
            Assert.Equal(2, kactus.GenerarRMT(new object[] { "a", "b" }));
            Assert.Equal(0, kactus.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])datos);
            Assert.Equal(1, kactus.EjecutarSQL(new object[] { "" }, out datos, out error));
            Assert.Equal("Sentencia vacia", error);
        }

        [Fact]
        public void FallaDelServidor_LlegaComoCOMException()
        {
            // Without a login the stub rejects every operation except ProgramLogin.
            KNmPneps kactus = new KNmPneps();
            kactus.Set_Appserver(servidor, Servicio);
            Assert.Equal("Sesion no iniciada", Assert.Throws<COMException>(() => kactus.AS_GetProviderNames()).Message);

            kactus = Conecta("admin");
            int registros;
            object owner = null, parametros = "";
            Assert.Equal("Proveedor no existe: Nada", Assert.Throws<COMException>(() => kactus.AS_GetRecords("Nada", 0, out registros, 0, "", ref parametros, ref owner)).Message);
        }

        [Fact]
        public void ConexionPerdida_ReconectaYReintentaDondeElCodigoLoHace()
        {
            KNmPneps kactus = Conecta("admin");
            KNmPneps sinReintento = Conecta("admin");
            KNmPneps rechazado = Conecta("");
            KNmPneps sinSesion = Conecta("admin");
            int errores, registros;
            object owner = null, parametros = "", datos;
            string error;
            // Stored in the stub's static dictionary, so the packet is still there after the host
            // restart below.
            kactus.AS_ApplyUpdates("Vacaciones", new byte[] { 7 }, 0, out errores, ref owner);

            // Aborting drops every session; the reopened host starts each new session without a
            // user.
            host.Abort();
            host = GatewayService.Abrir(servidor, Servicio);

            Assert.Equal(new byte[] { 7 }, kactus.AS_GetRecords("Vacaciones", 0, out registros, 0, "", ref parametros, ref owner));
            Assert.Throws<COMException>(() => sinReintento.Generic(new object[] { "x" }, out datos));
            // Only the stub's ProgramLogin gives this message, so the test expects the retry to
            // log in again with the empty user.
            Assert.Equal("Usuario requerido", Assert.Throws<COMException>(() => rechazado.AS_GetRecords("Vacaciones", 0, out registros, 0, "", ref parametros, ref owner)).Message);
            // The stub gives 1 only for an empty user, so this 1 is expected from KNmPneps itself
            // after the lost connection.
            Assert.Equal(1, sinSesion.ProgramLogin(new object[] { "admin" }, out datos, out error));
        }

        [Fact]
        public void Dispose_CierraLaConexion_YNoFallaSiSePerdio()
        {
            KNmPneps kactus = Conecta("admin");
            kactus.Dispose();
            Assert.Throws<COMException>(() => kactus.BuscarFechaServidor());

            kactus = Conecta("admin");
            // Dispose after the host is gone must return without throwing.
            host.Abort();
            Assert.Throws<COMException>(() => kactus.BuscarFechaServidor());
            kactus.Dispose();
        }
    }
}
