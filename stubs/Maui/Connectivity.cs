// Stand-in for .NET MAUI Essentials (Microsoft.Maui.Networking): only the members the pages call.
// NetworkAccess is read from this machine's network interfaces each time it is asked.
using System.Net.NetworkInformation;

namespace Microsoft.Maui.Networking
{
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public interface IConnectivity
    {
        NetworkAccess NetworkAccess { get; }
    }

    public class Connectivity : IConnectivity
    {
        /// <summary>
        /// Tests may set another implementation.
        /// </summary>
        public static IConnectivity Current { get; set; } = new Connectivity();

        /// <summary>
        /// Internet when an interface other than loopback is up, Local when only loopback is.
        /// </summary>
        public NetworkAccess NetworkAccess
        {
            get
            {
                var up = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.OperationalStatus == OperationalStatus.Up || n.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    .ToList();
                if (up.Any(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback))
                    return NetworkAccess.Internet;
                return up.Count > 0 ? NetworkAccess.Local : NetworkAccess.None;
            }
        }
    }
}
