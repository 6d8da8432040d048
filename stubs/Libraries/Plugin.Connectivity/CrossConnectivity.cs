// Stand-in for Plugin.Connectivity (Xam.Plugin.Connectivity, not served by NuGet): a device
// stand-in, called members only. Connected while a network interface is up; the environment
// variable RALDETIA_OFFLINE=1 makes the device offline.
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static Connectivity Current { get; } = new Connectivity();
    }

    public class Connectivity
    {
        public bool IsConnected =>
            Environment.GetEnvironmentVariable("RALDETIA_OFFLINE") != "1" &&
            NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up || n.NetworkInterfaceType == NetworkInterfaceType.Loopback);
    }
}
