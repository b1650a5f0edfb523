using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Creates the session channel of contract T to the application server at
    /// net.tcp://valueA:valueB/name of T, where valueA is the host name and valueB the port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            var l_binding = new NetTcpBinding(SecurityMode.None);
            var l_address = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name);
            Channel = new ChannelFactory<T>(l_binding, l_address).CreateChannel();
        }
    }
}
