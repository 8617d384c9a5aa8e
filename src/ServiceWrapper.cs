using System.ServiceModel;
namespace KactusDiscovery
{
    /// <summary>
    /// Builds the WCF channel to the application server at the host and port that the client
    /// program passes. The contract requires a session, so the binding is net.tcp; the endpoint
    /// is named after the contract.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name);
            Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
}
