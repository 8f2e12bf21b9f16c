using System.ServiceModel;

namespace KactusDiscovery
{
    // Opens a WCF channel of contract T to the Kactus application server at host valueA, port valueB.
    public class ServiceWrapper<T>
    {
        public T Channel { get; }

        public ServiceWrapper(string valueA, string valueB)
        {
            EndpointAddress address = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name.Substring(1));
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }
    }
}
