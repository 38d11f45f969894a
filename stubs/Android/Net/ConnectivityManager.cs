// Stand-in for the Android platform: Android.Net.ConnectivityManager and NetworkInfo (the device's network state).
using System;
using Android.App;

namespace Android.Net
{
    /// <summary>
    /// The connectivity service: the active network is there while the device's network is on.
    /// </summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo ActiveNetworkInfo
        {
            get { return DeviceHost.NetworkAvailable ? new NetworkInfo() : null; }
        }

        public Network ActiveNetwork
        {
            get { return DeviceHost.NetworkAvailable ? new Network() : null; }
        }

        public NetworkCapabilities GetNetworkCapabilities(Network network)
        {
            return network == null || !DeviceHost.NetworkAvailable ? null : new NetworkCapabilities();
        }
    }

    /// <summary>
    /// A connected network.
    /// </summary>
    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected
        {
            get { return DeviceHost.NetworkAvailable; }
        }

        public bool IsConnectedOrConnecting
        {
            get { return DeviceHost.NetworkAvailable; }
        }

        public bool IsAvailable
        {
            get { return DeviceHost.NetworkAvailable; }
        }

        public ConnectivityType Type
        {
            get { return ConnectivityType.Wifi; }
        }
    }

    /// <summary>
    /// A network.
    /// </summary>
    public class Network : Java.Lang.Object
    {
    }

    /// <summary>
    /// What a network can do.
    /// </summary>
    public class NetworkCapabilities : Java.Lang.Object
    {
        public bool HasCapability(NetCapability capability)
        {
            return DeviceHost.NetworkAvailable;
        }

        public bool HasTransport(TransportType transportType)
        {
            return transportType == TransportType.Wifi;
        }
    }

    /// <summary>Network capabilities.</summary>
    public enum NetCapability
    {
        Internet = 12,
        Validated = 16
    }

    /// <summary>Network transports.</summary>
    public enum TransportType
    {
        Cellular = 0,
        Wifi = 1
    }

    /// <summary>Network types.</summary>
    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1
    }
}
