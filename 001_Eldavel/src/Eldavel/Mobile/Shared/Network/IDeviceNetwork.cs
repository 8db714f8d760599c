/*
 * Lists the network states (none, WiFi, mobile) and declares device queries for WiFi and
 * mobile-data status.
 */
namespace Eldavel.Mobile.Shared.Network
{
    public enum NetworkState
    {
        NoNetwork,
        WiFi,
        Mobile
    }

    public interface IDeviceNetwork
    {
        bool IsWifiEnabled();
        bool IsWifiConnected();
        NetworkState GetNetworkState();
        bool IsMobileDataEnabled();
    }
}
