using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the channel to the application server. The contract requires a session, so the
    /// channel is net.tcp, to the endpoint named after the contract less its leading I.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private readonly ChannelFactory<T> factory;

        /// <summary>
        /// host is the server's name or address and port its port.
        /// </summary>
        public ServiceWrapper(string host, string port)
        {
            string address = "net.tcp://" + host + ":" + port + "/" + typeof(T).Name.Substring(1);
            this.factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(address));
        }

        /// <summary>
        /// A new channel of the factory.
        /// </summary>
        public T Channel
        {
            get
            {
                return this.factory.CreateChannel();
            }
        }
    }
}
