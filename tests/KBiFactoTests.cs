/*
 * Runs every public KBiFacto call against ServidorAplicaciones, hosted in the same process over
 * net.tcp, so each result can be traced to what that server echoes, counts or stores. xUnit builds
 * a new instance for each test: the field initializers pick a free port and create the client,
 * then the constructor opens the host on that port and points the client at it. Most tests log in
 * first as "ana" with "secreta", because the server faults every other call on a session that has
 * not logged in. Provider packets live in a static dictionary of the server, so they outlive
 * Reiniciar and are shared between tests.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KBiFactoBD;
using Xunit;

namespace KBiFactoBD.Tests
{
    /// <summary>
    /// Each test hosts the stand-in application server on a free loopback port and connects a
    /// KBiFacto to it as a COM caller does.
    /// </summary>
    public class KBiFactoTests : IDisposable
    {
        private readonly int g_puerto = PuertoLibre();
        private readonly KBiFacto g_kbi = new KBiFacto();
        private ServiceHost g_host;

        public KBiFactoTests()
        {
            // Abrir also sets the static user and password that every later ProgramLogin on this
            // server is checked against.
            g_host = ServidorAplicaciones.Abrir(g_puerto, "ana", "secreta");
            g_kbi.Set_Appserver("localhost", g_puerto.ToString());
        }

        public void Dispose()
        {
            // The client goes first: closing the host under an open session can crash Mono's listener.
            g_kbi.Dispose();
            g_host.Close();
        }

        private static int PuertoLibre()
        {
            // Port 0 lets the system choose a free loopback port, and the listener is stopped at
            // once so the host can bind that port next.
            var l_listener = new TcpListener(IPAddress.Loopback, 0);
            l_listener.Start();
            int l_puerto = ((IPEndPoint)l_listener.LocalEndpoint).Port;
            l_listener.Stop();
            return l_puerto;
        }

        private void Login()
        {
            // The server returns 0 only for the user and password that Abrir got, and 1 for
            // anything else.
            Assert.Equal(0, g_kbi.ProgramLogin(new object[] { "ana", "secreta" }, out object l_out, out string l_error));
        }

        private void Reiniciar(string clave)
        {
            // Closing the host ends the client's session, and the new host checks logins against
            // clave, so Reconexion can see what KBiFacto does on its next call.
            g_host.Close();
            g_host = ServidorAplicaciones.Abrir(g_puerto, "ana", clave);
        }

        [Fact]
        public void ProgramLogin_DevuelveCeroConLaClaveCorrectaYElErrorDelServidorConOtra()
        {
            Assert.Equal(0, g_kbi.ProgramLogin(new object[] { "ana", "secreta" }, out object l_out, out string l_error));
            Assert.Equal(new object[] { "ana" }, (object[])l_out);
            // A wrong password gives 1 with the server's text in pStError, and it also leaves this
            // session logged out.
            Assert.Equal(1, g_kbi.ProgramLogin(new object[] { "ana", "mala" }, out l_out, out l_error));
            Assert.Equal("Usuario o clave incorrectos", l_error);
        }

        [Fact]
        public void Generic_DevuelveLosItemsYSuCuenta()
        {
            Login();
            // The server echoes pDataIN and returns its length, so two items give 2.
            Assert.Equal(2, g_kbi.Generic(new object[] { "a", "b" }, out object l_out));
            Assert.Equal(new object[] { "a", "b" }, (object[])l_out);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaHoraDelServidor()
        {
            Login();
            // Client and server read the same machine clock, so a window of one minute either way
            // is enough.
            Assert.InRange(g_kbi.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasYAsignaEmpresa_LleganAlServidorTrasElLogin()
        {
            Login();
            // There are no asserts, so the test passes as long as neither call throws, which after
            // Login means the server took both without a fault.
            g_kbi.ActualizarSalidas("PRG01");
            g_kbi.AsignaEmpresa(new object[] { "01" });
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveLosProgramas()
        {
            Login();
            g_kbi.BuscarPathProgramaArreglo(new object[] { "PRG01", "PRG02" }, "", "A", "ana", out object l_out);
            // The server hands pArrPrograma back unchanged as pDataOUT.
            Assert.Equal(new object[] { "PRG01", "PRG02" }, (object[])l_out);
        }

        [Fact]
        public void GenerarRMT_DevuelveLaCuentaDeLosItems()
        {
            Login();
            // GenerarRMT returns pDataIN.Length, which is 3 here.
            Assert.Equal(3, g_kbi.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void EjecutarSQL_DevuelveLosItemsSinErrorYSuCuenta()
        {
            Login();
            // EjecutarSQL echoes the items, returns an empty error and gives their count, 1.
            Assert.Equal(1, g_kbi.EjecutarSQL(new object[] { "SELECT 1" }, out object l_out, out string l_error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])l_out);
            Assert.Equal("", l_error);
        }

        [Fact]
        public void LlamadasDelProveedor_GuardanYDevuelvenElPaquete()
        {
            Login();
            object l_owner = "dueño";
            object l_params = new object[] { "p" };
            // The server stores the delta under "dspPedidos" and returns null, which the test
            // expects KBiFacto to hand back as DBNull.Value.
            Assert.Equal(DBNull.Value, g_kbi.AS_ApplyUpdates("dspPedidos", new byte[] { 1, 2, 3 }, 0, out int l_errores, ref l_owner));
            Assert.Equal(0, l_errores);
            // The same bytes come back, and RecsOut is the Count sent, 5. Params is expected back
            // as "" even though { "p" } went in.
            Assert.Equal(new byte[] { 1, 2, 3 }, g_kbi.AS_GetRecords("dspPedidos", 5, out int l_recs, 0, "", ref l_params, ref l_owner));
            Assert.Equal(5, l_recs);
            Assert.Equal("", l_params);
            // Contains is used rather than Equal because the store is static and other tests may
            // already have added providers. The names come joined by ';'.
            Assert.Contains("dspPedidos", ((string)g_kbi.AS_GetProviderNames()).Split(';'));
            // AS_GetParams returns OwnerData, AS_RowRequest returns the row and AS_DataRequest
            // returns the item count, 2.
            Assert.Equal("dueño", g_kbi.AS_GetParams("dspPedidos", ref l_owner));
            Assert.Equal("fila", g_kbi.AS_RowRequest("dspPedidos", "fila", 0, ref l_owner));
            Assert.Equal(2, g_kbi.AS_DataRequest("dspPedidos", new object[] { "a", "b" }));
            g_kbi.AS_Execute("dspPedidos", "DELETE", ref l_params, ref l_owner);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            Login();
            g_kbi.Dispose();
            // Once the channel is closed, a call is expected to fail with COMException, the same
            // type a server fault gives.
            Assert.Throws<COMException>(() => g_kbi.BuscarFechaServidor());
        }

        [Fact]
        public void FallosDelServidor_LleganComoCOMExceptionConSuTexto()
        {
            object l_out, l_owner = "", l_params = "";
            string l_error;
            int l_count;
            // With no Login, Recibir throws FaultException "Sesión no iniciada" for every call,
            // and the test expects each KBiFacto method to pass it on as a COMException with that
            // text.
            var l_llamadas = new Action[]
            {
                () => g_kbi.Generic(new object[] { "a" }, out l_out),
                () => g_kbi.BuscarFechaServidor(),
                () => g_kbi.ActualizarSalidas("PRG01"),
                () => g_kbi.BuscarPathProgramaArreglo(new object[] { "PRG01" }, "", "A", "ana", out l_out),
                () => g_kbi.GenerarRMT(new object[] { "a" }),
                () => g_kbi.AsignaEmpresa(new object[] { "01" }),
                () => g_kbi.EjecutarSQL(new object[] { "SELECT 1" }, out l_out, out l_error),
                () => g_kbi.AS_ApplyUpdates("dsp", new byte[] { 1 }, 0, out l_count, ref l_owner),
                () => g_kbi.AS_GetRecords("dsp", 1, out l_count, 0, "", ref l_params, ref l_owner),
                () => g_kbi.AS_DataRequest("dsp", new object[] { "a" }),
                () => g_kbi.AS_GetProviderNames(),
                () => g_kbi.AS_GetParams("dsp", ref l_owner),
                () => g_kbi.AS_RowRequest("dsp", "fila", 0, ref l_owner),
                () => g_kbi.AS_Execute("dsp", "DELETE", ref l_params, ref l_owner),
            };
            foreach (Action l_llamada in l_llamadas)
                Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(l_llamada).Message);
        }

        [Fact]
        public void ParametrosDBNull_SeEnvianComoCadenaVacia()
        {
            Login();
            object l_owner = "", l_params = DBNull.Value;
            // AS_DataRequest returns Data.Length, so a result of 1 shows that DBNull.Value went
            // out as a one-item array. Generic then echoes that array back as { "" }.
            Assert.Equal(1, g_kbi.AS_DataRequest("dspPedidos", DBNull.Value));
            Assert.Equal(1, g_kbi.Generic(DBNull.Value, out object l_out));
            Assert.Equal(new object[] { "" }, (object[])l_out);
            // The stand-in prints what it receives: that shows what KBiFacto sent.
            TextWriter l_consola = Console.Out;
            // The server runs in this process and Recibir writes through Console.WriteLine, so its
            // log lands in this StringWriter.
            var l_servidor = new StringWriter();
            Console.SetOut(l_servidor);
            try
            {
                // No test stores "dspVacio", so the server finds no packet for it and the client
                // is expected to give null.
                Assert.Null(g_kbi.AS_GetRecords("dspVacio", 1, out int l_recs, 0, null, ref l_params, ref l_owner));
            }
            finally
            {
                Console.SetOut(l_consola);
            }
            // Formato quotes strings and puts arrays in braces, so this line shows that the null
            // CommandText arrived as "", the DBNull Params as { "" } and OwnerData as "". Count 1
            // and Options 0 pass through unchanged.
            Assert.Contains("AS_GetRecords(\"dspVacio\", 1, 0, \"\", { \"\" }, \"\")", l_servidor.ToString());
            Assert.Equal("", l_params);
        }

        private int ConexionesAbiertasDelCliente()
        {
            int l_cuenta = 0;
            foreach (var l_conexion in IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections())
                if (l_conexion.RemoteEndPoint.Port == g_puerto && l_conexion.State == TcpState.Established) l_cuenta++;
            return l_cuenta;
        }

        [Fact]
        public void Reconexion_CreaUnCanalNuevoYRepiteElLogin()
        {
            Login();
            // A new channel releases the previous one.
            g_kbi.Set_Appserver("localhost", g_puerto.ToString());
            Login();
            // After the second Set_Appserver and Login, exactly one client connection is expected
            // to stay established.
            Assert.Equal(1, ConexionesAbiertasDelCliente());
            object l_owner = "", l_params = "";
            // Each restart ends the session, yet the next call is expected to succeed without
            // Login: the test expects KBiFacto to open a new channel and repeat the login with the
            // earlier user and password.
            Reiniciar("secreta");
            Assert.Equal(DBNull.Value, g_kbi.AS_ApplyUpdates("dspReconexion", new byte[] { 7 }, 0, out int l_errores, ref l_owner));
            Reiniciar("secreta");
            // The byte 7 stored before the restart is still read after it, because g_paquetes is
            // static.
            Assert.Equal(new byte[] { 7 }, g_kbi.AS_GetRecords("dspReconexion", 1, out int l_recs, 0, "", ref l_params, ref l_owner));
            Reiniciar("secreta");
            Assert.Equal(1, g_kbi.EjecutarSQL(new object[] { "SELECT 1" }, out object l_out, out string l_error));
            // The new host expects "otra", so the repeated login with "secreta" fails, and its
            // error text is expected as the COMException message.
            Reiniciar("otra");
            var l_ex = Assert.Throws<COMException>(() => g_kbi.AS_GetRecords("dspReconexion", 1, out l_recs, 0, "", ref l_params, ref l_owner));
            Assert.Equal("Usuario o clave incorrectos", l_ex.Message);
        }
    }
}
