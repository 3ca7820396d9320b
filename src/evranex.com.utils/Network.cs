using System.Linq;
using System.Net.NetworkInformation;

namespace evranex.com.utils
{
    public static class Network
    {
        /// <summary>
        /// Whether the network can be reached; ServiceManager updates it when the availability changes.
        /// </summary>
        public static bool IsAvailable { get; set; } = NetworkInterface.GetIsNetworkAvailable();

        /// <summary>
        /// Physical address of the first network interface that has one: the device's id for the server.
        /// </summary>
        public static string MACAddress
        {
            get
            {
                return NetworkInterface.GetAllNetworkInterfaces()
                    .Where(objNic => objNic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .Select(objNic => objNic.GetPhysicalAddress().ToString())
                    .FirstOrDefault(strAddress => !string.IsNullOrEmpty(strAddress)) ?? string.Empty;
            }
        }
    }
}
