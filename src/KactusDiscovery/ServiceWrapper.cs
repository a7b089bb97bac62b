namespace KactusDiscovery
{
    using System;
    using System.ServiceModel;

    /// <summary>
    /// Opens a session channel of T to the application server at valueA (net.tcp://host:port),
    /// on the endpoint named after the region valueB (net.tcp://host:port/REGION).
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            var address = new EndpointAddress(valueA.TrimEnd('/') + "/" + valueB);
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }
    }
}
