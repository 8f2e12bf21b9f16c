using System.ServiceModel;

namespace KactusDiscovery
{
    // Opens a WCF channel of contract T to the Kactus application server at host:port.
    public class ServiceWrapper<T>
    {
        public T Channel { get; }

        public ServiceWrapper(string host, string port)
        {
            // Substring(1) drops the contract's first letter, so IKNmEmrecWCF gives the path
            // /KNmEmrecWCF.
            EndpointAddress address = new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name.Substring(1));
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }
    }
}
