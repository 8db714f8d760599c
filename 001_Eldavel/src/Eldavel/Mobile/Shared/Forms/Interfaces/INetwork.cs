/*
 * Exposes the current network state as a read-only property.
 */
namespace Eldavel.Mobile.Shared.Forms.Interfaces
{
    public interface INetwork
    {
        Shared.Network.NetworkState NetworkState { get; }
    }
}
