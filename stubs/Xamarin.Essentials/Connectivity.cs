// Stand-in for the Xamarin.Essentials package (not served by the NuGet registry here; the
// real one only throws off a phone): network state read on each call from the device's
// network setting, the environment variable IM_DEVICE_NETWORK = wifi (default), cellular or none;
// any other value reads as Unknown.

using System;
using System.Collections.Generic;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public enum ConnectionProfile
    {
        Unknown,
        Bluetooth,
        Cellular,
        Ethernet,
        WiFi
    }

    public static class Connectivity
    {
        public const string NetworkVariable = "IM_DEVICE_NETWORK";

        public static NetworkAccess NetworkAccess
        {
            get
            {
                switch (ReadSetting())
                {
                    case "none":
                        return NetworkAccess.None;
                    case "wifi":
                    case "cellular":
                        return NetworkAccess.Internet;
                    default:
                        return NetworkAccess.Unknown;
                }
            }
        }

        public static IEnumerable<ConnectionProfile> ConnectionProfiles
        {
            get
            {
                switch (ReadSetting())
                {
                    case "none":
                        return new ConnectionProfile[0];
                    case "cellular":
                        return new[] { ConnectionProfile.Cellular };
                    case "wifi":
                        return new[] { ConnectionProfile.WiFi };
                    default:
                        return new[] { ConnectionProfile.Unknown };
                }
            }
        }

        private static string ReadSetting()
        {
            string value = (Environment.GetEnvironmentVariable(NetworkVariable) ?? string.Empty).Trim().ToLowerInvariant();
            return value.Length == 0 ? "wifi" : value;
        }
    }
}
