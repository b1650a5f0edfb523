using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Creates the session channel of contract T to the application server at
    /// net.tcp://pStServidor:pStPuerto/name of T, given the server's host name and port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string pStServidor, string pStPuerto)
        {
            var l_binding = new NetTcpBinding(SecurityMode.None);
            var l_address = new EndpointAddress("net.tcp://" + pStServidor + ":" + pStPuerto + "/" + typeof(T).Name);
            Channel = new ChannelFactory<T>(l_binding, l_address).CreateChannel();
        }
    }
}
