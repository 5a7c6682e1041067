// Stand-in for the NativeWifi library, the managed wrapper of the Windows WLAN service (a device
// interface, not rebuilt): there is no WLAN service here, so the client has no interfaces.
using System;

namespace NativeWifi
{
    public class WlanClient
    {
        /// <summary>
        /// This is always empty in this stub, unlike NativeWifi, which lists the machine's WLAN
        /// interfaces.
        /// </summary>
        public WlanInterface[] Interfaces { get; } = new WlanInterface[0];

        public class WlanInterface
        {
            private WlanInterface()
            {
            }

            public Wlan.WlanInterfaceState InterfaceState { get; private set; }

            public Wlan.WlanConnectionAttributes CurrentConnection { get; private set; }

            public Wlan.WlanAvailableNetwork[] GetAvailableNetworkList(Wlan.WlanGetAvailableNetworkFlags flags)
            {
                // This stub always returns an empty list and ignores the flags, unlike the
                // library, which asks the WLAN service for visible networks.
                return new Wlan.WlanAvailableNetwork[0];
            }
        }
    }

    public static class Wlan
    {
        public enum WlanInterfaceState { Connected = 1 }

        [Flags]
        public enum WlanGetAvailableNetworkFlags { IncludeAllAdhocProfiles = 1 }

        public enum Dot11BssType { Infrastructure = 1, Independent = 2 }

        public enum Dot11AuthAlgorithm { }

        public struct Dot11Ssid
        {
            public uint SSIDLength;
            public byte[] SSID;
        }

        public struct WlanAssociationAttributes
        {
            public uint wlanSignalQuality;
        }

        public struct WlanSecurityAttributes
        {
            public Dot11AuthAlgorithm dot11AuthAlgorithm;
        }

        public struct WlanConnectionAttributes
        {
            public WlanInterfaceState isState;
            public string profileName;
            public WlanAssociationAttributes wlanAssociationAttributes;
            public WlanSecurityAttributes wlanSecurityAttributes;
        }

        public struct WlanAvailableNetwork
        {
            public string profileName;
            public Dot11Ssid dot11Ssid;
            public Dot11BssType dot11BssType;
            public uint wlanSignalQuality;
            public bool securityEnabled;
            public Dot11AuthAlgorithm dot11DefaultAuthAlgorithm;
        }
    }
}
