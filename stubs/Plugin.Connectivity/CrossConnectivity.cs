// Stand-in for the Xam.Plugin.Connectivity package: the device start and tests switch the connection
// with CrossConnectivity.Current.IsConnected = false/true, which raises ConnectivityChanged.
using System;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);
}

namespace Plugin.Connectivity
{
    public class ConnectivityImplementation
    {
        private bool _isConnected = true;

        /// <summary>Settable by the device: a change raises ConnectivityChanged.</summary>
        public bool IsConnected
        {
            get => _isConnected;
            set
            {
                if (_isConnected == value)
                    return;
                _isConnected = value;
                ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = value });
            }
        }

        public event ConnectivityChangedEventHandler ConnectivityChanged;
    }

    public static class CrossConnectivity
    {
        private static readonly ConnectivityImplementation Implementation = new ConnectivityImplementation();

        public static ConnectivityImplementation Current => Implementation;
    }
}
