/*
 * Classifies the device's connection from Xamarin.Essentials Connectivity. Every method re-reads
 * NetworkAccess and ConnectionProfiles into the two fields before using them. Because of that, no
 * call depends on an earlier one and the fields carry nothing between calls. Each decision looks
 * only at the first connection profile.
 */
using System.Linq;
using Eldavel.Mobile.Shared.Network;
using Xamarin.Essentials;

namespace Eldavel.Mobile.Shared.Forms.Components.Network
{
    public class NetworkStatus : IDeviceNetwork
    {
        private NetworkAccess current;
        private System.Collections.Generic.IEnumerable<ConnectionProfile> profiles;

        public NetworkState GetNetworkState()
        {
            current = Connectivity.NetworkAccess;
            profiles = Connectivity.ConnectionProfiles;
            // Unknown, None and ConstrainedInternet all map to NoNetwork, so a captive-portal
            // style limited connection counts as offline here.
            if (current == NetworkAccess.Unknown || current == NetworkAccess.None || current == NetworkAccess.ConstrainedInternet)
            {
                return NetworkState.NoNetwork;
            }
            else
            {
                // Only the first profile is checked. If WiFi and cellular are both present but
                // cellular is listed first, the result is Mobile. An empty list gives the enum's
                // default value, which matches neither branch.
                if (profiles.FirstOrDefault() == ConnectionProfile.WiFi)
                {
                    return NetworkState.WiFi;
                }
                else if (profiles.FirstOrDefault() == ConnectionProfile.Cellular)
                {
                    return NetworkState.Mobile;
                }
                else
                {
                    // Access is available here, but the first profile is something like Ethernet
                    // or Bluetooth, and that is still reported as NoNetwork.
                    return NetworkState.NoNetwork;
                }
            }
        }

        public bool IsMobileDataEnabled()
        {
            current = Connectivity.NetworkAccess;
            profiles = Connectivity.ConnectionProfiles;
            // NetworkAccess is read but not tested, so this returns true whenever cellular is the
            // first profile, even without access.
            if (profiles.FirstOrDefault() == ConnectionProfile.Cellular)
            {
                return true;
            }

            return false;
        }

        public bool IsWifiConnected()
        {
            current = Connectivity.NetworkAccess;
            profiles = Connectivity.ConnectionProfiles;
            // Unlike GetNetworkState, this accepts ConstrainedInternet, so WiFi with limited
            // access still returns true.
            if (current == NetworkAccess.Unknown || current == NetworkAccess.None)
            {
                return false;
            }
            else
            {
                if (profiles.FirstOrDefault() == ConnectionProfile.WiFi)
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsWifiEnabled()
        {
            current = Connectivity.NetworkAccess;
            profiles = Connectivity.ConnectionProfiles;
            // This is the same first-profile WiFi check as IsWifiConnected, but without the
            // NetworkAccess test.
            if (profiles.FirstOrDefault() == ConnectionProfile.WiFi)
            {
                return true;
            }

            return false;
        }
    }
}
