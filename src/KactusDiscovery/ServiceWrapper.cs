namespace KactusDiscovery
{
    using System;
    using System.ServiceModel;

    /// <summary>
    /// Opens a session channel of T to the application server at appserver (net.tcp://host:port),
    /// on the endpoint named after the region (net.tcp://host:port/REGION).
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string appserver, string region)
        {
            var address = new EndpointAddress(appserver.TrimEnd('/') + "/" + region);
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }
    }
}
