using System.ServiceModel;
namespace KactusDiscovery
{
    /// <summary>
    /// Builds the WCF channel to the application server. valueA is the server's host name and
    /// valueB its port, as the client program passes them. The contract requires a session, so
    /// the binding is net.tcp; the endpoint is named after the contract.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name);
            Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
}
