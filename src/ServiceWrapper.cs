namespace KactusDiscovery
{
    using System.ServiceModel;

    // Abre el canal WCF hacia el servidor de aplicaciones.
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string servidor, string puerto)
        {
            // The path is the contract's type name, so the server must host its endpoint under
            // that same name.
            EndpointAddress direccion = new EndpointAddress(string.Format("net.tcp://{0}:{1}/{2}", servidor, puerto, typeof(T).Name));
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), direccion).CreateChannel();
        }
    }
}
