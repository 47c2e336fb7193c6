// Stands in for Xam.Plugin.Connectivity (namespaces Plugin.Connectivity and
// Plugin.Connectivity.Abstractions), which no registry serves: whether the machine has a network,
// read from its network interfaces. Loopback counts, since the web server stand-in is on 127.0.0.1.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        static readonly Lazy<IConnectivity> Implementation = new Lazy<IConnectivity>(() => new ConnectivityImplementation());

        public static IConnectivity Current => Implementation.Value;
    }

    public class ConnectivityImplementation : IConnectivity
    {
        /// <summary>
        /// True when any interface is up. Linux reports its loopback as "unknown" rather than up, so a
        /// loopback interface counts unless it is down.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                try
                {
                    return NetworkInterface.GetAllNetworkInterfaces().Any(i =>
                        i.OperationalStatus == OperationalStatus.Up ||
                        (i.NetworkInterfaceType == NetworkInterfaceType.Loopback && i.OperationalStatus != OperationalStatus.Down));
                }
                catch (NetworkInformationException)
                {
                    return false;
                }
            }
        }
    }
}
