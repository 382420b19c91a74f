using System.ServiceModel;

namespace KactusDiscovery
    {
    /// <summary>
    /// Opens a session channel of contract T to the app server at net.tcp://valueA:valueB/{name of T}.
    /// </summary>
    public class ServiceWrapper<T>
        {
        public T Channel { get; private set; }

        public ServiceWrapper (string valueA, string valueB)
            {
            EndpointAddress address = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name);
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
            }
        }
    }
