using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        private ChannelFactory<T> factory;

        public ServiceWrapper(string server, string service)
        {
            // The binding uses transport security, so it has to match the binding the server
            // listens with.
            factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), new EndpointAddress("net.tcp://" + server + "/" + service));
        }

        public T Channel
        {
            // Each read creates a new channel, so keep the one returned instead of reading the
            // property per call.
            get { return factory.CreateChannel(); }
        }
    }
}
