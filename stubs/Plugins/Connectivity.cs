// Stand-in for Plugin.Connectivity: the device's network state, set by the phone.
using System;

namespace Plugin.Connectivity
{
    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public interface IConnectivity
    {
        bool IsConnected { get; }
        event ConnectivityChangedEventHandler ConnectivityChanged;
    }

    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new ConnectivityImplementation();
    }

    /// <summary>Connected at start; SetConnected raises ConnectivityChanged, on the caller's thread, when the state changes.</summary>
    public class ConnectivityImplementation : IConnectivity
    {
        private readonly object _gate = new object();
        /// <summary>
        /// IsConnected starts true and changes only through SetConnected, unlike the plugin, which
        /// reports the device's actual network state.
        /// </summary>
        private bool _isConnected = true;

        public bool IsConnected
        {
            get { lock (_gate) return _isConnected; }
        }

        public event ConnectivityChangedEventHandler ConnectivityChanged;

        public void SetConnected(bool connected)
        {
            lock (_gate)
            {
                if (_isConnected == connected)
                    return;
                _isConnected = connected;
            }
            ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = connected });
        }
    }
}
