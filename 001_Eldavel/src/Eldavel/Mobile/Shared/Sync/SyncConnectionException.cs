/*
 * Signals that sync stopped because connectivity was lost, carrying the NetworkState seen at that
 * moment; the one-argument constructor leaves State at its default.
 */
using System;
using Eldavel.Mobile.Shared.Network;

namespace Eldavel.Mobile.Shared.Sync
{
    public class SyncConnectionException : Exception
    {
        public NetworkState State { get; set; }

        public SyncConnectionException(string message)
            : base(message)
        { }

        public SyncConnectionException(string message, NetworkState networkState)
            : base(message)
        {
            State = networkState;
        }
    }
}
