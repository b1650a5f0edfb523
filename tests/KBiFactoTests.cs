using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using AppServer;
using KBiFactoBD;
using Xunit;

namespace KBiFactoBD.Tests
{
    public class KBiFactoTests
    {
        private static int PuertoLibre()
        {
            var l_listener = new TcpListener(IPAddress.Loopback, 0);
            l_listener.Start();
            int l_puerto = ((IPEndPoint)l_listener.LocalEndpoint).Port;
            l_listener.Stop();
            return l_puerto;
        }

        [Fact]
        public void ProgramLogin_DevuelveCeroConLaClaveCorrectaYElErrorDelServidorConOtra()
        {
            int l_puerto = PuertoLibre();
            ServiceHost l_host = ServidorAplicaciones.Abrir(l_puerto, "ana", "secreta");
            try
            {
                using (var l_kbi = new KBiFacto())
                {
                    l_kbi.Set_Appserver("localhost", l_puerto.ToString());
                    Assert.Equal(0, l_kbi.ProgramLogin(new object[] { "ana", "secreta" }, out object l_out, out string l_error));
                    Assert.Equal(new object[] { "ana" }, (object[])l_out);
                    Assert.Equal(1, l_kbi.ProgramLogin(new object[] { "ana", "mala" }, out l_out, out l_error));
                    Assert.Equal("Usuario o clave incorrectos", l_error);
                }
            }
            finally
            {
                l_host.Close();
            }
        }
    }
}
