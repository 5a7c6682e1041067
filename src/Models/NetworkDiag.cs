/*
 * Diagnoses and repairs the machine's network connection and exposes what it finds as read-only
 * properties. UpdateStatus gathers the local state: EnumerateAdapters picks the active adapter,
 * then hardware addresses, wireless link details, the public IP from a web check, the ISP from
 * reverse DNS and router details over UPnP are read. It runs again after each successful repair
 * and whenever the OS reports an availability change. RunScan drives a session: it refreshes
 * status or runs a consented repair, may inject simulated root causes from the registry, then
 * repeats NDF diagnosis and automatic repairs until connectivity returns or no repair applies.
 * Root causes, their repairs and the incident flags persist across scans until ResetCauses clears
 * them.
 */
using System;
using System.Collections;
using System.IO;
using System.Management; // needed for win32 classes
using Microsoft.VisualBasic;
using Microsoft.Win32;
using System.Net; // needed for IP address bytes
using System.Net.Sockets; // NetworkStream class
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Xml;
using NativeWifi;
using HP.WiFiTroubleshooter;
using System.Collections.Generic;
using System.Linq;

//---------------------------------------------------------------------------------------------------------------------------
namespace NorlaFen.Models
{
    /// <summary>
    /// One instance carries a whole session: values cached by the last status update, the
    /// root-cause collection, and flags that decide whether the next NDF diagnosis opens a new
    /// incident. The finalizer closes any NDF incident still open.
    /// </summary>
    internal class NetworkDiag
    {
        /// <summary>
        /// Subscribers are notified around the long-running steps: status updates are bracketed by
        /// the UpdateStatus Begin and End events, each performed repair by RepairBegin (description
        /// and cost) and RepairEnd (result), and each NDF diagnosis pass by DiagnoseBegin.
        /// </summary>
        public delegate void OnUpdateStatusBeginEventHandler();
        public delegate void OnUpdateStatusEndEventHandler();
        public delegate void OnRepairCheckEventHandler();
        public delegate void OnRepairBeginEventHandler(string repairDesc, int repairCost);
        public delegate void OnRepairEndEventHandler(bool succes);
        /// <summary>
        /// IsFreshDiag receives _isNewIncident at each raise, so it is true on the first pass of an
        /// incident and false on later passes that reuse it.
        /// </summary>
        public delegate void OnDiagnoseBeginEventHandler(bool IsFreshDiag);
        public delegate void OnDiagnoseEndEventHandler(bool succes);

        /// <summary>
        /// Every event is null-checked before it is raised, so having no subscribers is allowed;
        /// handlers run synchronously on the thread that called RunScan or RunRepair, or on the
        /// thread that raised the availability change.
        /// </summary>
        public event OnUpdateStatusBeginEventHandler OnUpdateStatusBegin;
        public event OnUpdateStatusEndEventHandler OnUpdateStatusEnd;
        public event OnRepairCheckEventHandler OnRepairCheck;
        public event OnRepairBeginEventHandler OnRepairBegin;
        public event OnRepairEndEventHandler OnRepairEnd;
        public event OnDiagnoseBeginEventHandler OnDiagnoseBegin;
        public event OnDiagnoseEndEventHandler OnDiagnoseEnd;

        /// <summary>
        /// Stays null when the WLAN client cannot be created; the wireless lookups test for null
        /// and fall back to empty defaults.
        /// </summary>
        private NativeWifi.WlanClient _wifi;
        /// <summary>
        /// Supplies the machine name, the current availability flag and the availability-changed
        /// event that triggers UpdateStatus.
        /// </summary>
        private Microsoft.VisualBasic.Devices.Computer _mycomputer;
        /// <summary>
        /// _activeOnlineNic is the best-ranked up adapter that has a usable gateway. _activeNic is
        /// the last adapter EnumerateAdapters examined in rank order: it equals _activeOnlineNic
        /// when one was found, and otherwise it is the up adapter with the highest rank number.
        /// </summary>
        private NetworkInterface _activeOnlineNic;
        private NetworkInterface _activeNic;
        /// <summary>
        /// Set by EnumerateAdapters when any non-loopback, non-tunnel adapter looks wireless,
        /// whether up or not; the WLAN enable repairs are marked not applicable without it.
        /// </summary>
        private bool _wirelessAdapterPresent;
        /// <summary>
        /// Opened read-only in the constructor and null when the key is absent. It holds test
        /// switches read here: SimulateErrorN, PerformRepairs, FirstRepairOnly and NoDelayRepair.
        /// The same path is reopened writable to record UrlTest.
        /// </summary>
        private Microsoft.Win32.RegistryKey _networkCheckCurrentUserKey;
        private string _networkCheckRegistryPath = @"Software\MellaDor\NorlaFen\";
        /// <summary>
        /// True until a diagnosis pass completes or a simulated cause is added. It is passed to NDF
        /// so that the first DiagnoseIncident opens a new incident and later passes reuse it;
        /// ResetCauses sets it back to true.
        /// </summary>
        private bool _isNewIncident = true;
        /// <summary>
        /// True until the first UpdateStatus completes, and it gates the UPnP router lookup, so
        /// that lookup runs once after construction or after ResetCauses.
        /// </summary>
        private bool _isFreshStatusCheck = true;

        private string _computerName;
        private string _wanIP;
        private string _ISP;
        private string _gatewayIPAddress;
        private string _routerSSID;

        /// <summary>
        /// Starts empty and is refreshed from DNS; it is blanked whenever the network is reported
        /// unavailable.
        /// </summary>
        private string _IPAddress = "";
        /// <summary>
        /// The router fields stay empty until a UPnP internet gateway device is found on a fresh
        /// status check, and later updates keep the values found then.
        /// </summary>
        private string _routerName = "";
        private string _routerCompany = "";
        private string _routerSupportUrl = "";
        private int _signalStrength;
        private string _security;
        
        /// <summary>
        /// Follows the adapter UpdateStatus picked and decides whether wireless details are read;
        /// it is Disconnected when no adapter is up and during simulated scans.
        /// </summary>
        private connectionType _networkType;
        private string _adapter;
        /// <summary>
        /// Holds the picked adapter's NetworkInterface.Id, and is empty when no adapter is up.
        /// </summary>
        private string _adapterGUID;
        private string _macAddress;
        private string _routerMac;
        private string _topImageName;
        private string _bottomImageName;
        /// <summary>
        /// Keyed by SSID, so each network name appears once even when several interfaces or
        /// profiles report it; ScanWirelessForNetworks replaces the whole collection on each scan.
        /// </summary>
        private Collection _wirelessNetworks = new Collection();
        private bool _isInternetConnected;
        /// <summary>
        /// Root causes are keyed by their description text, or by their title for simulated causes
        /// that have no description, so repeated diagnosis passes update an existing entry instead
        /// of adding a duplicate.
        /// </summary>
        private ObservableCollectionKeys<RootCause> m_NDFRootCauses;

        /// <summary>
        /// Set once any repair succeeds, and cleared only by ResetCauses.
        /// </summary>
        private bool m_RepairsDone;

        /// <summary>
        /// True while the current scan runs on registry-injected root causes. It suppresses real
        /// NDF diagnosis and stops UpdateConnectionStatus from overwriting the connected flag.
        /// Unless PerformRepairs is set, it also turns repairs into timed waits.
        /// </summary>
        private bool _simulateError;
        public bool ErrorsReported = false;
            
        /// <summary>
        /// Callers set hostOrURLToTest to a full URL. UpdateStatus reduces it to scheme plus host
        /// in hostOnlyUrl, which is probed with TestUrl and handed to NDF as the target. A
        /// non-empty value also forces NDF diagnosis even when the internet is reachable.
        /// </summary>
        public string hostOrURLToTest = "";
        public string hostOnlyUrl = "";

        /// <summary>
        /// Rule document loaded from an embedded resource; it stays empty when the resource is
        /// missing, and it is passed by reference to each RootCause this class creates.
        /// </summary>
        private System.Xml.XmlDocument HPResolutionXMLDoc = new System.Xml.XmlDocument();

        /// <summary>
        /// Cached WMI objects for the adapter and its configuration: IsAdapterDisabled and
        /// IsDHCPEnabled fill them, ResetAdapter and RenewDHCP act on them, and ResetCauses clears
        /// them.
        /// </summary>
        private ManagementObject _win32_NetworkAdapterObj;
        private ManagementObject _win32_NetworkAdapterConfigurationObj;
        /// <summary>
        /// Holds the repair set through SetRepairToAttempt; while it is non-null, RunScan runs it
        /// instead of refreshing status.
        /// </summary>
        private Repair _repairObjToTry;
        
        /// <summary>
        /// Set by UpdateStatus from the hostOnlyUrl probe, and left unchanged on updates where no
        /// probe runs.
        /// </summary>
        public bool IsUrlTestSuccess = false;

        /// <summary>
        /// Created on RunScan's first call. RunRepair's WLAN enable cases call it, so a RunScan
        /// must come before those repairs run.
        /// </summary>
        private CaslWLAN caslAPI;
        
        // Win32 interface functions:
        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int Description, int ReservedValue);
        /// <summary>
        /// SendARP writes the resolved hardware address of DestIP into pMacAddr; PhyAddrLen carries
        /// the buffer size in and the byte count out. The IPv4 address is passed as its four
        /// address bytes read as one Int32.
        /// </summary>
        [DllImport("iphlpapi.dll", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int SendARP(int DestIP, int SrcIP, byte[] pMacAddr, ref int PhyAddrLen);
        //MAC address : A 48-bit identifier of the form aa-bb-cc-dd-ee-ff where aa:bb:cc is the hardware vendor’s identification number and dd-ee-ff must be unique for every single piece of hardware manufactured by that vendor.
        [DllImport("dnsapi.dll")]
        private static extern bool DnsFlushResolverCache();
        
        /// <summary>
        /// Disconnected is chosen when EnumerateAdapters finds no up adapter, and it is also forced
        /// during simulated scans.
        /// </summary>
        public enum connectionType
        {
            Wired,
            Wireless,
            Disconnected
        }
        /// <summary>
        /// TestUrl returns InvalidURL for any exception, whether the URL is malformed or the
        /// request fails, and returns Failure when a response arrives with a status other than OK.
        /// </summary>
        public enum testUrlStatus
        {
            Success,
            InvalidURL,
            Failure
        }

        
        //---------------------------------------------------------------------------------------------------------------------------
        public NetworkDiag()
        {
            if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("NetworkDiag inititalization");
            // Each dependency is created in its own try block, so a failure in one, such as the
            // WLAN client or the embedded XML, leaves the others usable.
            try
            {
                // A failure here leaves _wifi null, and the wireless lookups then return empty
                // defaults.
                _wifi = new WlanClient();
            }
            catch (Exception ex)
            {
                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exception instantiating WlanClient: " + ex.Message);
            }

            try
            {
                _mycomputer = new Microsoft.VisualBasic.Devices.Computer();
                // Every OS availability change runs a full UpdateStatus, including its network and
                // web probes.
                _mycomputer.Network.NetworkAvailabilityChanged += MyComputerNetwork_NetworkAvailabilityChanged;
            }
            catch (Exception ex)
            {
                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exception instantiating Computer: " + ex.Message);
            }

            m_NDFRootCauses = new ObservableCollectionKeys<RootCause>();
            try
            {
                // GetManifestResourceStream returns null when no embedded resource has this exact
                // name, and the document then stays empty.
                Stream str = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("NorlaFen.Resources.DefectCodes.NorlaFen_RCActions.xml");
                if (str != null)
                    HPResolutionXMLDoc.Load(str);
            }
            catch (Exception ex)
            {
                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exception loading NorlaFen_RCActions.xml: " + ex.Message);
            }
            // Opened read-only and kept open for the instance's lifetime; it is null when the key
            // does not exist, and RunScan then skips simulation.
            _networkCheckCurrentUserKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(_networkCheckRegistryPath, false);

            

        }
        //---------------------------------------------------------------------------------------------------------------------------
        ~NetworkDiag()
        {
            try
            {
                // The NDF interface library is called only after its signature check passes; any
                // exception is logged and swallowed, so the finalizer thread never sees it.
                if (HP.SupportFramework.Common.Security.Validation.VerifyHPSignature(AppDomain.CurrentDomain.BaseDirectory + "HPNDFInterface.dll"))
                    NDFInterface.CloseAndCleanupIncident();
            }
            catch (Exception ex)
            {
                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exception finalizing NetworkDiag instance: " + ex.Message);
            }
        }
        //---------------------------------------------------------------------------------------------------------------------------
        public void ResetCauses()
        {
            if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("ResetCauses begin");
            
            try
            {
                // Clears this instance's causes and the static repair set shared by all RootCause
                // objects, then closes the NDF incident so the next diagnosis starts over.
                m_NDFRootCauses.ClearAll();
                RootCause.UniqueHPRepairs.Clear();
                if (HP.SupportFramework.Common.Security.Validation.VerifyHPSignature(AppDomain.CurrentDomain.BaseDirectory + "HPNDFInterface.dll"))
                    NDFInterface.CloseAndCleanupIncident();
                m_RepairsDone = false;
                hostOrURLToTest = "";
                hostOnlyUrl = "";
                // Dropping the cached WMI objects makes ResetAdapter query afresh, and RenewDHCP
                // returns false until IsDHCPEnabled runs again.
                _win32_NetworkAdapterObj = null;
                _win32_NetworkAdapterConfigurationObj = null;
                // Restoring these flags makes the next RunScan open a new NDF incident, read the
                // simulated causes again and repeat the UPnP router lookup.
                _isNewIncident = true;
                _isFreshStatusCheck = true;
                ErrorsReported = false;
            }
            catch (Exception ex)
            {
                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("ResetCauses exception: " + ex.Message);
            }
            if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("ResetCauses end");
        }

        //---------------------------------------------------------------------------------------------------------------------------
        public string ComputerName
        {
            get
            {
                return _computerName;
            }
        }
        //---------------------------------------------------------------------------------------------------------------------------
        public string IPAddress
        {
            get
            {
                try
                {
                    // Resolved again on every read; if resolution throws, the previous value is
                    // returned. GetIPAddress returns empty instead of throwing, so an empty string
                    // is also possible.
                    _IPAddress = GetIPAddress(Dns.GetHostName());
                }
                catch (Exception ex)
                {
                    if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                        HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exception in IPAddress: " + ex.Message);
                }
                return _IPAddress;
            }
        }
        //---------------------------------------------------------------------------------------------------------------------------
        public string WanIP
        {
            get
            {
                return _wanIP;
            }
        }
        //---------------------------------------------------------------------------------------------------------------------------
        public string ISP
        {
            get
            {
                return _ISP;
            }
        }
        //---------------------------------------------------------------------------------------------------------------------------
        public string RouterName
        {
            get
            {
                return _routerName;
            }
        }
        //---------------------------------------------------------------------------------------------------------------------------
        public string RouterCompany
        {
            get
            {
                return _routerCompany;
            }
        }
        //---------------------------------------------------------------------------------------------------------------------------
        public string RouterSupportURL
        {
            get
            {
                return _routerSupportUrl;
            }
        }
        //---------------------------------------------------------------------------------------------------------------------------
        public string GatewayIPAddress
        {
            get
            {
                return _gatewayIPAddress;
            }
        }
        //---------------------------------------------------------------------------------------------------------------------------
        public string RouterSSID
        {
            get
            {
                return _routerSSID;
            }
        }
        //---------------------------------------------------------------------------------------------------------------------------
        public int SignalStrength
        {
            get
            {
                return _signalStrength;
            }
        }
        //---------------------------------------------------------------------------------------------------------------------------
        public string Security
        {
            get
            {
                return _security;
            }
        }
        //---------------------------------------------------------------------------------------------------------------------------
        public connectionType NetworkType
        {
            get
            {
                return _networkType;
            }
        }
        //---------------------------------------------------------------------------------------------------------------------------
        public string Adapter
        {
            get
            {
                return _adapter;
            }
        }
        //---------------------------------------------------------------------------------------------------------------------------
        public string AdapterGUID
        {
            get
            {
                return _adapterGUID;
            }
        }
        //---------------------------------------------------------------------------------------------------------------------------
        public string MacAddress
        {
            get
            {
                return _macAddress;
            }
        }
        //---------------------------------------------------------------------------------------------------------------------------
        public string RouterMacAddress
        {
            get
            {
                return _routerMac;
            }
        }
        //---------------------------------------------------------------------------------------------------------------------------
        public string TopImageName
        {
            get
            {
                return _topImageName;
            }
        }
        //---------------------------------------------------------------------------------------------------------------------------
        public string BottomImageName
        {
            get
            {
                return _bottomImageName;
            }
        }
        //---------------------------------------------------------------------------------------------------------------------------
        public bool IsConnected
        {
            get
            {
                return _isInternetConnected;
            }
        }
        //---------------------------------------------------------------------------------------------------------------------------
        public Collection WirelessNetworks
        {
            get
            {
                return _wirelessNetworks;
            }
        }
        //---------------------------------------------------------------------------------------------------------------------------
        public ObservableCollectionKeys<RootCause> RootCauses
        {
            get
            {
                return m_NDFRootCauses;
            }
        }
        //---------------------------------------------------------------------------------------------------------------------------
        public bool RepairsDone
        {
            get
            {
                return m_RepairsDone;
            }
        }
        //---------------------------------------------------------------------------------------------------------------------------
        public bool SimulateError
        {
            get
            {
                return _simulateError;
            }
        }
        //---------------------------------------------------------------------------------------------------------------------------
        private void MyComputerNetwork_NetworkAvailabilityChanged(object sender, Microsoft.VisualBasic.Devices.NetworkAvailableEventArgs e)
        {
            // e.IsNetworkAvailable decides whether the local IP is kept and whether the internet
            // checks run.
            UpdateStatus(e.IsNetworkAvailable);
        }
        //---------------------------------------------------------------------------------------------------------------------------
        private string GetIPAddress(string host) // Determines IP address the client uses from ISP's Domain Name Server
        {
            // Returns the first IPv4 non-loopback address the host name resolves to, or empty when
            // there is none or resolution fails; IPv6 entries are skipped, so a host that resolves
            // only to IPv6 yields empty.
            string str = "";
            try
            {
                foreach (IPAddress address in Dns.GetHostAddresses(host))
                {
                    if (address.AddressFamily == AddressFamily.InterNetwork && !System.Net.IPAddress.IsLoopback(address))
                    {
                        str = address.ToString();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exception in getIPAddress: " + ex.Message);
            }
            return str;
        }
        //---------------------------------------------------------------------------------------------------------------------------
        private string GetMacAddress(string remoteIP)
        {
            try
            {
                // Asks ARP for the hardware address of remoteIP and formats the six bytes as
                // upper-case hex pairs joined by colons; bytes 0A 1B 2C 3D 4E 5F become
                // 0A:1B:2C:3D:4E:5F. The buffer starts zeroed, so an unfilled reply formats as
                // 00:00:00:00:00:00, which UpdateStatus treats as unknown. An address that does
                // not parse throws, and the method returns empty.
                IPAddress remoteAddr = System.Net.IPAddress.Parse(remoteIP);
                byte[] pMacAddr = new byte[6];
                int len = pMacAddr.Length;
                int retValue = SendARP(BitConverter.ToInt32(remoteAddr.GetAddressBytes(), 0), 0, pMacAddr, ref len);

                string macAddr = "";
                foreach(Byte b in pMacAddr)
                {
                    if (!String.IsNullOrEmpty(macAddr)) 
                        macAddr += ":";
                    macAddr += (b.ToString("X2"));
                }
                return macAddr;
            }
            catch (Exception ex)
            {
                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exception in getMacAddress: " + ex.Message);
            }
            return "";
        }
        //---------------------------------------------------------------------------------------------------------------------------
        private Wlan.WlanConnectionAttributes GetCurrentWirelessConnection()
        {
            // Without a WLAN client there is nothing to query, so the default attributes are
            // returned, with a null profile name.
            if (_wifi is null)
                return default(Wlan.WlanConnectionAttributes);
            if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("In GetCurrentWirelessConnection: enumerating wireless interfaces: total: " + _wifi.Interfaces.Length.ToString());
            Wlan.WlanConnectionAttributes connectionAttributes = default(Wlan.WlanConnectionAttributes);
            // When several interfaces are connected, the last one in enumeration order wins; an
            // interface that throws when asked for its connection is logged and skipped.
            foreach (WlanClient.WlanInterface wifiInterface in _wifi.Interfaces)
            {
                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("wifiInterface.InterfaceState : " + wifiInterface.InterfaceState.ToString());
                try
                {
                    Wlan.WlanConnectionAttributes connection = wifiInterface.CurrentConnection;
                    if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                        HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("current connection: " + connection.profileName + ". isConnected: " + connection.isState.ToString());
                    if (connection.isState == Wlan.WlanInterfaceState.Connected)
                        connectionAttributes = connection;
                }
                catch (Exception ex)
                {
                    if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                        HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exception in getCurrentWirelessConnection: " + ex.Message);
                }

            }
            if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("exiting GetCurrentWirelessConnection");
            return connectionAttributes;
        }
        //---------------------------------------------------------------------------------------------------------------------------
        public void ScanWirelessForNetworks()
        {
            if (_wifi is null)
                return;
            try
            {
                // A new collection is built on each call, so networks that vanished drop out; if
                // enumeration throws partway, the partly filled collection stays in place.
                _wirelessNetworks = new Collection();
                // The profile name of the current connection, null or empty when there is none;
                // below it is compared with each network's profile name, not its SSID.
                string connectedSSID = GetCurrentWirelessConnection().profileName;
                foreach (WlanClient.WlanInterface wifiInterface in _wifi.Interfaces)
                {
                    foreach (var availableNetwork in wifiInterface.GetAvailableNetworkList(Wlan.WlanGetAvailableNetworkFlags.IncludeAllAdhocProfiles))
                    {
                        // Decodes only SSIDLength bytes of the fixed SSID buffer as UTF-8;
                        // networks with a zero-length SSID decode to empty and are skipped.
                        string wifiSSID = System.Text.Encoding.UTF8.GetString(availableNetwork.dot11Ssid.SSID, 0, (int)availableNetwork.dot11Ssid.SSIDLength);
                        // The key check keeps only the first entry for each SSID, so later entries
                        // with the same name, from another interface or profile, are ignored, and
                        // so is their connected state.
                        if (!String.IsNullOrEmpty(wifiSSID) && !_wirelessNetworks.Contains(wifiSSID))
                        {
                            WirelessAccessPoint ap = new WirelessAccessPoint();
                            // The access point is added before its fields are set; this works
                            // because the collection holds a reference to the same object.
                            _wirelessNetworks.Add(ap, wifiSSID);
                            ap._SSID = wifiSSID;
                            // The quality number is stored as text with a percent sign, so a
                            // quality of 72 becomes 72%.
                            ap._signalQuality = availableNetwork.wlanSignalQuality.ToString() + "%";
                            string authAlgorithm = availableNetwork.dot11DefaultAuthAlgorithm.ToString();
                            // Unsecured networks report N/A instead of the algorithm name.
                            if (availableNetwork.securityEnabled)
                            {
                                ap._isSecure = true;
                                ap._authentication = authAlgorithm;
                            }
                            else
                            {
                                ap._isSecure = false;
                                ap._authentication = "N/A";
                            }
                            // Infrastructure maps to Infrastructure, Independent maps to AdHoc,
                            // and any other BSS type maps to Any.
                            switch (availableNetwork.dot11BssType)
                            {
                                case Wlan.Dot11BssType.Infrastructure:
                                    ap._type = WirelessAccessPoint.wirelessNetworkType.Infrastructure;
                                    break;
                                case Wlan.Dot11BssType.Independent:
                                    ap._type = WirelessAccessPoint.wirelessNetworkType.AdHoc;
                                    break;
                                default:
                                    ap._type = WirelessAccessPoint.wirelessNetworkType.Any;
                                    break;
                            }
                            // A network counts as connected only when a current connection exists
                            // and its profile name equals this network's profile name.
                            if (connectedSSID == null)
                            {
                                ap._isConnected = false;
                            }
                            else if
                                (String.IsNullOrEmpty(connectedSSID))
                            {
                                ap._isConnected = false;
                            }
                            else if
                                (availableNetwork.profileName == connectedSSID)
                            {
                                ap._isConnected = true;
                            }
                            else
                            {
                                ap._isConnected = false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exception in ScanWirelessForNetworks: " + ex.Message);
            }
        }
        //---------------------------------------------------------------------------------------------------------------------------
        private bool IsInternetConnected()
        {
            int desc = 0;
            // Returns WinINet's verdict on whether the system has an internet connection.
            return InternetGetConnectedState(out desc, 0);
        }
        //---------------------------------------------------------------------------------------------------------------------------
        private bool IsNicWireless(NetworkInterface nic)
        {
            // An adapter counts as wireless when its name or description contains wireless or
            // mobile in any letter case, or when its type is 802.11 or one of the two WWAN types;
            // an adapter whose name contains Mobile therefore counts whatever its type.
            if (nic.Description.ToLower().Contains("wireless") || nic.Name.ToLower().Contains("wireless") || nic.Description.ToLower().Contains("mobile") || nic.Name.ToLower().Contains("mobile") || nic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 || nic.NetworkInterfaceType == NetworkInterfaceType.Wwanpp || nic.NetworkInterfaceType == NetworkInterfaceType.Wwanpp2)
                return true;
            else
                return false;

        }
        //---------------------------------------------------------------------------------------------------------------------------
        private class ExtendedNetworkInterface
        {
            /// <summary>
            /// Pairs an adapter with its wireless flag, its first gateway and a rank used to order
            /// adapters; lower ranks are preferred.
            /// </summary>
            public NetworkInterface adapter;
            public bool isWireless;
            public string gatewayIP;
            /// <summary>
            /// Adapters of type Unknown keep this value whether or not they are online, so they
            /// sort after online adapters of known types (5 to 7) and before offline ones (11 to
            /// 13).
            /// </summary>
            public int adapterRank = 10; // default for unknown type
            public ExtendedNetworkInterface(NetworkInterface adapterRef, bool isWirelessNic)
            {
                adapter = adapterRef;
                isWireless = isWirelessNic;
            }
            public bool isOnline
            {
                get
                {
                    if (gatewayIP == null)
                    {
                        return false;
                    }
                    if (!String.IsNullOrEmpty(gatewayIP) && gatewayIP!="0.0.0.0")
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }
        //---------------------------------------------------------------------------------------------------------------------------
        private void EnumerateAdapters()
        {
            if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("EnumerateAdapters begin");
            // Collects a per-adapter trace, written to the debug log once at the end when debug
            // logging is on.
            string str = "";
            try
            {
                // Reset before the scan so a previous run's gateway and wireless flag never
                // survive; if enumeration throws, they stay reset.
                _gatewayIPAddress = "";
                _wirelessAdapterPresent = false;

                // Keyed by rank, so adapters come out best first. Keys must be unique, so only the
                // first adapter met at each rank is kept; a second online wired adapter, also rank
                // 5, is not added.
                SortedList<int, ExtendedNetworkInterface> activeAdapters = new SortedList<int, ExtendedNetworkInterface>();
                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    str += "Name=" +  adapter.Name + "; Desc=" + adapter.Description + " (" + adapter.NetworkInterfaceType.ToString() + ")" + Environment.NewLine;
                    bool isWireless = false;
                    // Loopback and tunnel adapters are neither ranked nor checked for being
                    // wireless.
                    if (adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback && adapter.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                    {
                        if (IsNicWireless(adapter))
                        {
                            str += " (wireless detected)";
                            _wirelessAdapterPresent = true;
                            isWireless = true;
                        }
                        else
                        {
                            str += " (wireless not detected)";
                        }

                        if (adapter.OperationalStatus == OperationalStatus.Up)
                        {
                            str += "; OperationalStatus is up";
                            ExtendedNetworkInterface extendedNic = new ExtendedNetworkInterface(adapter, isWireless);
                            try
                                {
                                
                                    // Only the first gateway address is used; a failure while
                                    // reading IP properties is swallowed and leaves the adapter
                                    // without a gateway, so it counts as offline.
                                    GatewayIPAddressInformationCollection gw = adapter.GetIPProperties().GatewayAddresses;
                                    if (gw.Count>0)
                                        extendedNic.gatewayIP = gw[0].Address.ToString();
                                }
                                catch { }
                            // Rank is a base plus a type offset. The base is 4 when online and 10
                            // when offline; the offset is +2 for wireless, +3 for ATM, IP over
                            // ATM, PPP or SLIP, and +1 for other known types. Online Ethernet
                            // ranks 5, online Wi-Fi 6 and online PPP 7; offline Ethernet ranks 11,
                            // offline Wi-Fi 12 and offline PPP 13.
                            int rankFactor = 4;
                            if (extendedNic.isOnline)
                                str += "; is online";
                            else
                            {
                                str += "; is not online";
                                rankFactor = 10;
                            }
                            if (extendedNic.isWireless)
                                extendedNic.adapterRank = rankFactor + 2;
                            else if (extendedNic.adapter.NetworkInterfaceType != NetworkInterfaceType.Unknown || extendedNic.adapter.NetworkInterfaceType == NetworkInterfaceType.GenericModem)
                            {
                                if (extendedNic.adapter.NetworkInterfaceType == NetworkInterfaceType.Atm ||
                                    extendedNic.adapter.NetworkInterfaceType == NetworkInterfaceType.IPOverAtm ||
                                    extendedNic.adapter.NetworkInterfaceType == NetworkInterfaceType.Ppp ||
                                    extendedNic.adapter.NetworkInterfaceType == NetworkInterfaceType.Slip)
                                {
                                    extendedNic.adapterRank = rankFactor + 3;
                                }
                                else
                                    extendedNic.adapterRank = rankFactor + 1;
                            }
                            str += "; extendedNic.adapterRank=" + extendedNic.adapterRank.ToString();

                            if (activeAdapters.ContainsKey(extendedNic.adapterRank))
                            {
                                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage(extendedNic.adapter.Description + " is not added to activeadapters as another nic with same rank=" + extendedNic.adapterRank.ToString() + " already exists in the list");
                            }
                            else
                                activeAdapters.Add(extendedNic.adapterRank, extendedNic);
                        }
                    }
                        str += "\r\n";
                }
                // Both picks are cleared first, so with no up adapters UpdateStatus sees null and
                // reports Disconnected.
                _activeNic = null; _activeOnlineNic = null;
                str += "prioritizing activeAdapters.Count=" + activeAdapters.Count.ToString() + "\r\n" ;
                if (activeAdapters.Count > 0)
                {
                    // Walks up to 11 entries in rank order; ElementAt past the end throws, and the
                    // catch leaves ext null, so shorter lists work. Each examined adapter becomes
                    // _activeNic, and the first online one also becomes _activeOnlineNic, supplies
                    // the gateway and ends the walk. With ranks 10 (Unknown, no gateway) and 11
                    // (offline Ethernet), nothing is online and _activeNic ends as the Ethernet
                    // adapter.
                    for (int i = 0; i <= 10; i++)
                    {
                        ExtendedNetworkInterface ext = null;
                        try
                        {
                            ext = activeAdapters.Values.ElementAt(i);
                        }
                        catch { }
                        if (ext != null)
                        {
                            _activeNic = ext.adapter;
                            str += "k value adapter: " + _activeNic.Description + ", id=" + _activeNic.Id;
                            if (ext.isOnline)
                            {
                                str += "; adapter is online, assigning this to _activeOnlineNic";
                                _activeOnlineNic = ext.adapter;
                                _gatewayIPAddress = ext.gatewayIP;
                                break;
                            }
                            else
                                str += "; adapter is not online";
                        }
                        str += "\r\n";
                    }
                }
            }
            catch (Exception ex)
            {

                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("EnumerateAdapters exception: " + ex.Message);
            }
            if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
            {
                HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("adapters enumerated: \r\n" + str);
                HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("EnumerateAdapters end");
            }
        }
        //---------------------------------------------------------------------------------------------------------------------------
        private void UpdateStatus(bool isNetworkAvailable)
        {
            if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("entered updateStatus");
            // Raised before any probing, and OnUpdateStatusEnd is raised near the end; an
            // exception that escapes in between skips the End event.
            if (OnUpdateStatusBegin != null)
                OnUpdateStatusBegin();
            Dns.GetHostName();
            // The machine name and the local IPv4 address are refreshed first; EnumerateAdapters
            // then picks the adapters and fills _gatewayIPAddress for the steps below.
            _computerName = _mycomputer.Name;
            _IPAddress = GetIPAddress(Dns.GetHostName());
            EnumerateAdapters();
            // The online adapter is preferred. Without one, the fallback up adapter is described
            // even though it has no gateway; with neither, the type becomes Disconnected and the
            // adapter fields are emptied.
            if (_activeOnlineNic == null)
            {
                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("_activeOnlineNic is nothing");
                if (_activeNic == null)
                {
                    if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                        HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("_activeNic is nothing");
                    _networkType = connectionType.Disconnected;
                    _adapter = "";
                    _adapterGUID = "";
                }
                else
                {
                    _adapter = _activeNic.Description;
                    _adapterGUID = _activeNic.Id;
                    if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                        HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("activeNic desc: " + _adapter + "; Name=" + _activeNic.Name);
                    if (IsNicWireless(_activeNic))
                    {
                        if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                            HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("activeNic is detected to be wireless");
                        _networkType = connectionType.Wireless;
                    }
                    else
                    {
                        if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                            HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("activeNic is not detected to be wireless");
                        _networkType = connectionType.Wired;

                    }
                }
            }
            else
            {
                _adapter = _activeOnlineNic.Description;
                _adapterGUID = _activeOnlineNic.Id;
                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("activeOnlineNic desc: " + _adapter + "; Name=" + _activeOnlineNic.Name);
                if (IsNicWireless(_activeOnlineNic))
                {
                    if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                        HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("_activeOnlineNic is detected to be wireless");
                    _networkType = connectionType.Wireless;
                }
                else
                {
                    if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                        HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("_activeOnlineNic is not detected to be wireless");
                    _networkType = connectionType.Wired;
                }

            }
            string strmac = _macAddress;
            // The chosen adapter's hardware address is formatted as colon-separated hex pairs; if
            // reading it throws, _macAddress becomes empty instead of keeping its old value.
            string tmpStr = "";
            try
            {
                if (_activeOnlineNic == null)
                {
                    if (_activeNic != null)
                    {
                        foreach (Byte phyAddr in _activeNic.GetPhysicalAddress().GetAddressBytes())
                        {
                            if (!String.IsNullOrEmpty(tmpStr))
                                tmpStr += ":";
                            tmpStr += (phyAddr.ToString("X2"));
                        }
                    }
                }
                else
                {
                    foreach (Byte phyAddr in _activeOnlineNic.GetPhysicalAddress().GetAddressBytes())
                    {
                        if (!String.IsNullOrEmpty(tmpStr))
                            tmpStr += ":";
                        tmpStr += (phyAddr.ToString("X2"));
                    }
                }
            }
            catch (Exception e)
            {
                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exception in updateStatus, while attempting to get mac address of the nic: " + e.Message);
            }
            _macAddress = tmpStr;

            try
            {
                // With no gateway there is no router to query, and an all-zero ARP reply is also
                // treated as unknown.
                if (String.IsNullOrEmpty(_gatewayIPAddress))
                {
                    _routerMac = "";
                }
                else
                {
                    string mac = GetMacAddress(_gatewayIPAddress);
                    if (mac == "00:00:00:00:00:00")
                    {
                        _routerMac = "";
                    }
                    else
                    {
                        _routerMac = mac;
                    }
                }
            }
            catch (Exception ex)
            {
                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exception in updateStatus, while attempting to get mac address of gateway: " + ex.Message);
                _routerMac = "";
            }

            // Wireless details are reset on every update and filled only for a wireless
            // connection, so a wired connection reports a strength of 0 and an empty SSID and
            // security.
            _signalStrength = 0;
            _security = "";
            _routerSSID = "";
            if (_networkType == connectionType.Wireless)
            {
                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("About to get WlanConnectionAttributes since this is a wireless connection");
                Wlan.WlanConnectionAttributes conAtt = GetCurrentWirelessConnection();
                try
                {
                    // The connection's profile name is stored as the SSID; default attributes,
                    // from a missing WLAN client or no connected interface, give null here.
                    _routerSSID = conAtt.profileName;
                }
                catch (Exception ex)
                {
                    if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                        HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exception getting profileName: " + ex.Message);
                    _routerSSID = "";
                }
                try
                {
                    // The association's signal quality is cast to int without scaling.
                    _signalStrength = (int)conAtt.wlanAssociationAttributes.wlanSignalQuality;
                }
                catch (Exception ex)
                {
                    if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                        HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exception getting wlanSignalQuality: " + ex.Message);
                }
                try
                {
                    _security = conAtt.wlanSecurityAttributes.dot11AuthAlgorithm.ToString();
                }
                catch (Exception ex)
                {
                    if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                        HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exception getting dot11AuthAlgorithm: " + ex.Message);
                    _security = "";
                }
            }

            // When the OS reports no network, the local IP is blanked even if DNS returned one.
            if (!isNetworkAvailable)
            {
                _IPAddress = "";
            }

            // The WAN IP and ISP are cleared on every update and refilled only when the OS reports
            // a network and WinINet reports a connection; otherwise they stay empty, which
            // UpdateConnectionStatus reads as offline.
            _wanIP = "";
            _ISP = "";
            if (isNetworkAvailable && IsInternetConnected())
            {
                // With postMetrics false, CheckInternetIP performs the web request that returns
                // the public IP.
                CheckInternetIP(false);
                if (!string.IsNullOrEmpty(_wanIP))
                {
                    if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                        HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Attempting to get ISP name from hostname");

                    try
                    {
                        // Reverse-resolves the public IP and keeps the last two labels of the host
                        // name as the ISP, so a.b.c becomes b.c; a single-label name is kept
                        // whole, and a failed lookup leaves _ISP empty.
                        string[] ispNames = Dns.GetHostEntry(_wanIP).HostName.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                        if ((ispNames.Length > 0))
                        {
                            _ISP = ispNames[ispNames.Length - 1];
                            if ((ispNames.Length > 1))
                            {
                                _ISP = ispNames[ispNames.Length - 2] + "." + _ISP;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                            HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exception in updateStatus, while finding ISP host name: " + ex.Message);
                    }

                    Uri url = default(Uri);
                    if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                        HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("hostOrURLToTest=" + hostOrURLToTest);
                    if (!String.IsNullOrEmpty(hostOrURLToTest))
                    {
                        try
                        {
                            url = new Uri(hostOrURLToTest);
                            hostOnlyUrl = url.Scheme + Uri.SchemeDelimiter + url.DnsSafeHost;
                        }
                        catch (Exception ex)
                        {
                            if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                                HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exception parsing url " + hostOrURLToTest + ": " + ex.Message);
                        }
                    }
                    if (String.IsNullOrEmpty(hostOnlyUrl))
                    {
                        if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                            HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("hostOnlyUrl is empty");
                    }
                    else
                    {
                        if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                            HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Testing hostOnlyUrl...");
                        // A successful probe records UrlTest=Success under the application's HKCU
                        // key and under the matching key below each InternetRegistry user branch;
                        // keys that do not exist are skipped, and a registry error is logged
                        // without changing IsUrlTestSuccess.
                        if (TestUrl(hostOnlyUrl) == testUrlStatus.Success)
                        {
                            if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                                HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("hostOnlyUrl " + hostOnlyUrl + " succeeded.");
                            IsUrlTestSuccess = true;
                            try
                            {
                                Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(_networkCheckRegistryPath, true);
                                if (regKey != null)
                                {
                                    if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                                        HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Setting UrlTest to success under HKCU");
                                    regKey.SetValue("UrlTest", "Success");
                                    regKey.Close();
                                }
                                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Looking for internetregistry");
                                string internetRegistryPath = @"Software\Microsoft\Internet Explorer\InternetRegistry\Registry\User\";
                                RegistryKey hkcu = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(internetRegistryPath, false);
                                foreach (string subKeyName in hkcu.GetSubKeyNames())
                                {
                                    regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(internetRegistryPath + subKeyName + @"\" + _networkCheckRegistryPath, true);
                                    if (regKey != null)
                                    {
                                        if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                                            HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Setting UrlTest to success under InternetRegistry");
                                        regKey.SetValue("UrlTest", "Success");
                                        regKey.Close();
                                    }
                                }
                                hkcu.Close();
                            }
                            catch (Exception ex)
                            {
                                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exception setting UrlTest to success: " + ex.Message);
                            }
                        }
                        else
                        {
                            if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                                HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("hostOnlyUrl " + hostOnlyUrl + " failed.");
                            IsUrlTestSuccess = false;
                        }
                    }
                }
            }
            // Router details come from UPnP only on the first update after construction or
            // ResetCauses; later updates keep the router fields they already have.
            if (_isFreshStatusCheck)
                UpdateRouterInfoFromuPnP();
            if (OnUpdateStatusEnd != null)
                OnUpdateStatusEnd();
            _isFreshStatusCheck = false;
            if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("exiting updateStatus");
        }
        //---------------------------------------------------------------------------------------------------------------------------
        private string GetRouterProperty(dynamic upnpDevice, string property)
        {
            try
            {
                // Reads the named property late-bound through the UPnP device COM type; any
                // failure, including a missing property or a value that is not a string, returns
                // empty.
                return (string)Type.GetTypeFromProgID("UPNP.UPnPDevice").InvokeMember(property, System.Reflection.BindingFlags.GetProperty, null, upnpDevice, null);
            }
            catch (Exception ex)
            {
                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exception getting router " + property + ": " + ex.Message);
            }
            return String.Empty;
        }
        //---------------------------------------------------------------------------------------------------------------------------
        private void UpdateRouterInfoFromuPnP()
        {
            if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Entered UpdateRouterInfoFromuPnP");
            try
            {
                // Both COM types are resolved by ProgID; when the finder type is not available,
                // the router fields keep their previous values.
                Type upnpDeviceFinderType = Type.GetTypeFromProgID("UPNP.UPnPDeviceFinder");
                Type upnpDevicesType = Type.GetTypeFromProgID("UPNP.UPnPDevices");
                if (upnpDeviceFinderType == null)
                {
                    if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                        HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("UPNP.UPnPDeviceFinder is nothing");
                }
                else
                {
                    dynamic upnpDeviceFinder = Activator.CreateInstance(upnpDeviceFinderType);
                    // Asks for devices of the UPnP InternetGatewayDevice:1 type only.
                    dynamic foundDevices = upnpDevicesType.InvokeMember("FindByType", System.Reflection.BindingFlags.InvokeMethod, null, upnpDeviceFinder, new object[] { "urn:schemas-upnp-org:device:InternetGatewayDevice:1", 0 });
                    if (foundDevices != null)
                    {
                        if ((int)upnpDevicesType.InvokeMember("Count", System.Reflection.BindingFlags.GetProperty, null, foundDevices, null) > 0)
                        {
                            dynamic device = null;
                            // Only the first device returned is used, and any further gateways are
                            // ignored.
                            if ((foundDevices is System.Collections.IEnumerable))
                            {
                                foreach (object t in (System.Collections.IEnumerable)foundDevices)
                                {
                                    device = t;
                                    break;
                                }
                            }
                            if (device != null)
                            {
                                _routerName = GetRouterProperty(device, "ModelName");
                                _routerCompany = GetRouterProperty(device, "ManufacturerName");
                                _routerSupportUrl = GetRouterProperty(device, "ModelURL");
                                try
                                {
                                    // The model URL is kept only if it parses as an absolute URI;
                                    // otherwise it is cleared.
                                    Uri supUrl = new Uri(_routerSupportUrl);
                                }
                                catch (Exception ex)
                                {
                                    _routerSupportUrl = "";
                                    if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                                        HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exception getting router ModelURL: " + ex.Message);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("UpdateRouterInfoFromuPnP Exception: " + ex.Message);
            }
            if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exiting UpdateRouterInfoFromuPnP with _routerName=" + _routerName + ", _routerSupportUrl=" + _routerSupportUrl);

        }
        //---------------------------------------------------------------------------------------------------------------------------
        private void UpdateConnectionStatus()
        {
            // The local IP is blanked when the OS reports no network. Connectivity here means only
            // that the last CheckInternetIP obtained a public IP; during simulation the connected
            // flag keeps the value the simulation set.
            if (!_mycomputer.Network.IsAvailable)
            {
                _IPAddress = "";
            }
            if (!_simulateError)
            {
                if (String.IsNullOrEmpty(_wanIP))
                    _isInternetConnected = false;
                else
                    _isInternetConnected = true;
            }
        }
        //---------------------------------------------------------------------------------------------------------------------------
        public delegate void checkInternetIPDelegate();
        /// <summary>
        /// With postMetrics false, builds the network-check URL and fetches it to read the public
        /// IP into _wanIP. If the request fails, or the reply does not hold a parsable address,
        /// _wanIP ends empty.
        /// </summary>
        public void CheckInternetIP(bool postMetrics = true)
        {
            if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("entered checkInternetIP");
            string networkCheckASP = "https://redirectors.vendor.example/Common/networkCheck.asp?";
            try
            {
                Microsoft.Win32.RegistryKey rk = null;
                // The presence of notepad.exe under Windows\syswow64 selects the WOW6432Node view
                // for the HKLM override key.
                if (File.Exists(Path.GetPathRoot(Environment.SystemDirectory) + @"Windows\syswow64\notepad.exe"))
                    rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\MellaDor\\HPSATest");
                else
                    rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\MellaDor\\HPSATest");
                if (rk != null)
                {
                    // A non-empty NetworkCheckASP value replaces the default base URL, with "?"
                    // appended so the query parameters below attach to it.
                    string networkCheckASPInRegistry = rk.GetValue("NetworkCheckASP", "").ToString();
                    if (!string.IsNullOrEmpty(networkCheckASPInRegistry))
                    {
                        networkCheckASP = networkCheckASPInRegistry + "?";
                    }
                }
            }
            catch
            {
                // Any registry error restores the default base URL, discarding a partly applied
                // override.
                networkCheckASP = "https://redirectors.vendor.example/Common/networkCheck.asp?";
                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Get NetworkCheckASP from registry error: " + networkCheckASP);
            }
            networkCheckASP += "fromTool=00000000-0000-0000-0000-000000000000";
            // GBU carries the two-character code from GetProductLine, and is empty when that code
            // cannot be read.
            networkCheckASP += "&GBU=" + GetProductLine();
            if (postMetrics)
            {
                try
                {
                    Uri url = new Uri(networkCheckASP);
                }
                catch (Exception ex)
                {
                    if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                        HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exception in checkInternetIP, while navigating to url on webbrowser1: " + ex.Message);

                }
            }
            else
            {
                try
                {
                    // Enables TLS 1.0, 1.1 and 1.2 for the whole process before the request; the
                    // setting also applies to later requests made by the process.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    var wr = (HttpWebRequest)WebRequest.Create(networkCheckASP);
                    // Server certificates for this one request are judged by
                    // ValidateSSLCertificate.
                    wr.ServerCertificateValidationCallback = delegate (object target, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
                    {
                        return ValidateSSLCertificate(certificate, chain, errors);
                    };

                    using (var response = (HttpWebResponse)wr.GetResponse())
                    {
                        using (var sr = new StreamReader(response.GetResponseStream()))
                        {
                            _wanIP = sr.ReadToEnd();
                            // The public IP is expected on the line after the <BODY> tag: the
                            // start index skips the six-character tag plus two more characters,
                            // and the text runs up to the next CRLF. With the tag at index 6,
                            // reading starts at index 14. IPAddress.Parse below rejects any text
                            // that is not an address, and the catch then empties _wanIP.
                            int startIndex = _wanIP.IndexOf("<BODY>") + 8;
                            _wanIP = _wanIP.Substring(startIndex, _wanIP.IndexOf("\r\n", startIndex) - startIndex);
                            response.Close();
                            sr.Close();
                            IPAddress ip = System.Net.IPAddress.Parse(_wanIP);
                        }
                    }

                }
                catch (Exception ex)
                {
                    if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                        HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exception in checkInternetIP, while getting response from webrequest: " + ex.Message);
                    _wanIP = "";
                }
            }
            if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("exiting checkInternetIP with wanIP=" + _wanIP);
        }
        //---------------------------------------------------------------------------------------------------------------------------
        public static bool ValidateSSLCertificate(System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            try
            {
                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("ValidateSSLCertificate 1");
                // When policy errors are present, only chain errors get a second look, and the
                // certificate passes this stage only if every chain status reports NoError. Any
                // other policy error, such as a name mismatch without chain errors, is rejected
                // outright.
                if (sslPolicyErrors != System.Net.Security.SslPolicyErrors.None)
                {
                    if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                        HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("ValidateSSLCertificate: " + ((sslPolicyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors) != 0));
                    if ((sslPolicyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors) != 0)
                    {
                        if (chain != null && chain.ChainStatus != null)
                        {
                            foreach (System.Security.Cryptography.X509Certificates.X509ChainStatus chainStatus in chain.ChainStatus)
                            {
                                if (chainStatus.Status != System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.NoError)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }

                // After the error checks, acceptance depends on the certificate subject, which
                // must contain one of the listed organisation or domain substrings, compared in
                // lower case; any other subject, and any exception, ends in rejection.
                System.Security.Cryptography.X509Certificates.X509Certificate2 cert2 = new System.Security.Cryptography.X509Certificates.X509Certificate2(certificate);
                string certChain = cert2.Subject;
                
                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug && certChain.ToLowerInvariant().Contains("aws"))
                {
                    return true;
                }
                else if (certChain.ToLowerInvariant().Contains("vendor corporation") || 
                    certChain.ToLowerInvariant().Contains("vendor inc") ||
                    certChain.ToLowerInvariant().Contains(".vendor-corp.example") ||
                    certChain.ToLowerInvariant().Contains(".vendor.example") ||
                    certChain.ToLowerInvariant().Contains("cloud.vendor.example"))
                {
                    if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                        HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("App: ValidateSSLCertificate: 2: Current Time: " + DateTime.Now.Ticks);
                    return true;
                }
            }
            catch (Exception ex)
            {
                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("exception in ValidateSSLCertificate: " + ex.Message);
            }
            if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("App: ValidateSSLCertificate: 3: Current Time: " + DateTime.Now.Ticks);

            // Reject any other certificate
            return false;
        }
        //---------------------------------------------------------------------------------------------------------------------------
        private string GetProductLine()
        {
            string productLine = "";
            try
            {
                // Reads SystemFamily from the first MS_SystemInformation instance in root\wmi.
                string query = "Select SystemFamily from MS_SystemInformation";
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\wmi", query);
                foreach (ManagementBaseObject info in searcher.Get())
                {
                    productLine = (string)((ManagementObject)info)["SystemFamily"];
                    break;
                }

            }
            catch (Exception ex)
            {
                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exception in getProductLine: " + ex.Message);
            }
            // For a string of at least 11 characters, only the two characters at positions 9 and
            // 10 are returned, so ABCDEFGHIJKL gives JK; a shorter string is returned whole, and a
            // failure gives empty.
            if (!String.IsNullOrEmpty(productLine) && productLine.Length >= 11)
            {
                productLine = productLine.Substring(9, 2);
            }
            return productLine;
        }
        //---------------------------------------------------------------------------------------------------------------------------
        private static string EscapeWqlValue(string value)
        {
            // Prepares a value for a single-quoted WQL string by doubling backslashes first and
            // then escaping single quotes, so a'b\c becomes a\'b\\c. The order matters: escaping
            // quotes first would have the added backslashes doubled. Null passes through
            // unchanged.
            if (value == null)
                return null;
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }
        //---------------------------------------------------------------------------------------------------------------------------
        public static string GetAdapterName(string interfaceId)
        {
            string adapterName = "";
            try
            {
                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("GetAdapterName trying id=" + interfaceId + " in WMI");
                // First asks WMI for the Win32_NetworkAdapter whose GUID matches and takes its
                // Name. If that yields nothing, it falls back to the NetworkInterface whose Id
                // matches and takes its connection name. Returns empty when neither matches or on
                // error.
                string query = "Select * from Win32_NetworkAdapter where GUID='" + EscapeWqlValue(interfaceId) + "'";
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\cimv2", query);
                foreach (ManagementBaseObject info in searcher.Get())
                {
                    adapterName = (string)((ManagementObject)info)["Name"];
                    break;
                }
                if (String.IsNullOrEmpty(adapterName))
                {
                    if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                        HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("id is not found in WMI, trying it with .net NetworkInterface class");
                    foreach (NetworkInterface netIf in NetworkInterface.GetAllNetworkInterfaces())
                    {
                        if (netIf.Id == interfaceId)
                        {
                            adapterName = netIf.Name;
                            break;
                        }
                    }
                }
                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("returning " + adapterName );
            }
            catch (Exception ex)
            {
                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("NetworkDiag::GetAdapterName: Error: " + ex.Message);
            }
            return adapterName;
        }
        //---------------------------------------------------------------------------------------------------------------------------
        private bool IsAdapterDisabled(string adapterId)
        {
            // Caches the matching WMI adapter in _win32_NetworkAdapterObj even when it is not
            // disabled, so ResetAdapter can reuse it. A NetConnectionStatus of 0 returns true; no
            // match leaves the cache null and returns false.
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(new SelectQuery("Win32_NetworkAdapter", "GUID='" + EscapeWqlValue(adapterId) + "'"));
            _win32_NetworkAdapterObj = null;
            foreach (ManagementObject info in searcher.Get())
            {
                _win32_NetworkAdapterObj = info;
                if (Convert.ToInt32(_win32_NetworkAdapterObj["NetConnectionStatus"]) == 0)
                    return true;
            }
            return false;
        }
        //---------------------------------------------------------------------------------------------------------------------------
        private bool ResetAdapter(string adapterId)
        {
            ManagementBaseObject outParams = null;
            // Reuses the cached adapter only if its GUID equals adapterId; otherwise
            // IsAdapterDisabled is called only to refresh the cache.
            if (_win32_NetworkAdapterObj == null)
                IsAdapterDisabled(adapterId);
            else if (_win32_NetworkAdapterObj["GUID"].ToString() != adapterId)
                IsAdapterDisabled(adapterId);
            if (_win32_NetworkAdapterObj != null)
            {
                // Disables the adapter, waits 3 s, enables it and waits 10 s; a non-zero
                // ReturnValue from either WMI call returns false at once.
                if (Convert.ToUInt32(_win32_NetworkAdapterObj.InvokeMethod("Disable", outParams, null).Properties["ReturnValue"].Value) != 0)
                    return false;
                System.Threading.Thread.Sleep(3000);
                if (Convert.ToUInt32(_win32_NetworkAdapterObj.InvokeMethod("Enable", outParams, null).Properties["ReturnValue"].Value) != 0)
                    return false;
                System.Threading.Thread.Sleep(10000);
                return true;
            }
            return false;
        }
        //---------------------------------------------------------------------------------------------------------------------------
        private bool IsDHCPEnabled(string adapterId)
        {
            // Caches the first configuration whose SettingID matches and returns its DHCPEnabled
            // flag; with no match it returns false and leaves any previously cached object in
            // place.
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(new SelectQuery("Win32_NetworkAdapterConfiguration", "SettingID='" + EscapeWqlValue(adapterId) + "'"));
            foreach (ManagementObject info in searcher.Get())
            {
                _win32_NetworkAdapterConfigurationObj = info;
                if ((bool)_win32_NetworkAdapterConfigurationObj["DHCPEnabled"])
                    return true;
                return false;
            }
            return false;
        }
        //---------------------------------------------------------------------------------------------------------------------------
        public bool RenewDHCP(string adapterId)
        {
            // Works on the configuration cached by IsDHCPEnabled and does not look up adapterId,
            // so IsDHCPEnabled must run first for the intended adapter; without a cached object it
            // returns false. It releases the lease, waits 3 s, renews and waits 5 s; a non-zero
            // ReturnValue or an exception gives false.
            if (_win32_NetworkAdapterConfigurationObj == null)
                return false;
            try
            {
                ManagementBaseObject outParams = null;
                if (Convert.ToUInt32(_win32_NetworkAdapterConfigurationObj.InvokeMethod("ReleaseDHCPLease", outParams, null).Properties["ReturnValue"].Value) != 0)
                    return false;
                System.Threading.Thread.Sleep(3000);
                if (Convert.ToUInt32(_win32_NetworkAdapterConfigurationObj.InvokeMethod("RenewDHCPLease", outParams, null).Properties["ReturnValue"].Value) != 0)
                    return false;
                System.Threading.Thread.Sleep(5000);
                return true;
            }
            catch (Exception ex)
            {
                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exception in RenewDHCP: " + ex.Message);
                return false;
            }

        }
        //---------------------------------------------------------------------------------------------------------------------------
        public bool RunRepair(Repair repairObjToRun)
        {
            if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("In RunRepair");
            // Returns whether the repair worked. If the repair is still flagged applicable
            // afterwards, the attempt and its outcome are recorded on it, and a success also sets
            // RepairsDone and runs UpdateStatus again.
            bool isRepairSuccess = false;
            bool doRealRepair = true;
            // In simulation, real repairs run only when the PerformRepairs registry value converts
            // to true; otherwise every repair becomes the timed wait in SimulatedRepair.
            if(_simulateError)
                doRealRepair = Convert.ToBoolean(_networkCheckCurrentUserKey.GetValue("PerformRepairs", "False"));
            // A user action needs nothing done here and counts as a success.
            if (repairObjToRun.RepairType == ActionType.UserAction)
            {
                isRepairSuccess = true;
            }
            else if (repairObjToRun.IsHPRepair)
            {
                // For the application's own repairs, the target adapter comes from _activeNic
                // during simulation and otherwise from the interface ID NDF reported for the root
                // cause.
                string networkID = "";
                if (_simulateError)
                {
                    if (_activeNic != null)
                        networkID = _activeNic.Id;
                }
                else
                    networkID = repairObjToRun.RootCauseObj.ndfRootCauseInfoObj.networkInterfaceID.ToString();

                #region Replace WLan with SSID, NIC with adapter name
                // Placeholders are filled in before the repair is announced. %ws% becomes the
                // SSID, or the translated generic WLAN label when none is known. A quoted generic
                // WLAN label becomes the quoted SSID. %InterfaceName% or a quoted generic network
                // label becomes the adapter name from GetAdapterName. The changes are written back
                // to the RootCause and Repair objects, so they persist.
                string repairTitle = repairObjToRun.RootCauseObj.HPTitle;
                if(repairTitle != null)
                {
                    if (repairTitle.Contains("%ws%"))
                    {
                        if (!String.IsNullOrEmpty(_routerSSID))
                            repairObjToRun.RootCauseObj.HPTitle = repairTitle.Replace("%ws%", _routerSSID);
                        else
                            repairObjToRun.RootCauseObj.HPTitle = repairTitle.Replace("%ws%", HP.SupportFramework.Localization.Translations.Instance.GetTranslationFromKey("SEC_WLAN"));
                    }
                    if (!String.IsNullOrEmpty(_routerSSID))
                    {
                        repairObjToRun.RootCauseObj.HPTitle = repairObjToRun.RootCauseObj.HPTitle.Replace("\"" + HP.SupportFramework.Localization.Translations.Instance.GetTranslationFromKey("SEC_WLAN") + "\"", "\"" + _routerSSID + "\"");
                    }
                }
                string repairDesc = repairObjToRun.RootCauseObj.HPDescription;
                if(repairDesc != null)
                {
                    // The tests use the description as it was read before this block, but each
                    // Replace applies to the current property value, so earlier substitutions
                    // carry over.
                    if (repairDesc.Contains("\"" + HP.SupportFramework.Localization.Translations.Instance.GetTranslationFromKey("UEFI_HPAdvSysDiag_Network") + "\""))
                    {
                        string adapterName = GetAdapterName(networkID);
                        if (!String.IsNullOrEmpty(adapterName))
                            repairObjToRun.RootCauseObj.HPDescription = repairObjToRun.RootCauseObj.HPDescription.Replace("\"" + HP.SupportFramework.Localization.Translations.Instance.GetTranslationFromKey("UEFI_HPAdvSysDiag_Network") + "\"", "\"" + adapterName + "\"");
                    }
                    if (repairDesc.Contains("%ws%"))
                    {
                        if (!String.IsNullOrEmpty(_routerSSID))
                            repairObjToRun.RootCauseObj.HPDescription = repairObjToRun.RootCauseObj.HPDescription.Replace("%ws%", _routerSSID);
                        else
                            repairObjToRun.RootCauseObj.HPDescription = repairObjToRun.RootCauseObj.HPDescription.Replace("%ws%", HP.SupportFramework.Localization.Translations.Instance.GetTranslationFromKey("SEC_WLAN"));
                    }
                    if (repairDesc.Contains("\"" + HP.SupportFramework.Localization.Translations.Instance.GetTranslationFromKey("SEC_WLAN") + "\"") && !String.IsNullOrEmpty(_routerSSID))
                    {
                        repairObjToRun.RootCauseObj.HPDescription = repairObjToRun.RootCauseObj.HPDescription.Replace("\"" + HP.SupportFramework.Localization.Translations.Instance.GetTranslationFromKey("SEC_WLAN") + "\"", "\"" + _routerSSID + "\"");
                    }
                }
                // When no adapter ID or adapter name is available, %InterfaceName% falls back to
                // the translated generic network label.
                if(repairObjToRun.HPActionDescription.Contains("%InterfaceName%"))
                {
                    if (!String.IsNullOrEmpty(networkID))
                    {
                        string adapterName = GetAdapterName(networkID);
                        if (!String.IsNullOrEmpty(adapterName))
                            repairObjToRun.HPActionDescription = repairObjToRun.HPActionDescription.Replace("%InterfaceName%", adapterName);
                        else
                            repairObjToRun.HPActionDescription = repairObjToRun.HPActionDescription.Replace("%InterfaceName%", HP.SupportFramework.Localization.Translations.Instance.GetTranslationFromKey("UEFI_HPAdvSysDiag_Network"));
                    }
                    else
                        repairObjToRun.HPActionDescription = repairObjToRun.HPActionDescription.Replace("%InterfaceName%", HP.SupportFramework.Localization.Translations.Instance.GetTranslationFromKey("UEFI_HPAdvSysDiag_Network"));
                    if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                        HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("RunRepair: HPActionDescription: " + repairObjToRun.HPActionDescription);
                }
                if (repairObjToRun.HPActionDescription.Contains("\"" + HP.SupportFramework.Localization.Translations.Instance.GetTranslationFromKey("UEFI_HPAdvSysDiag_Network") + "\""))
                {
                    string adapterName = GetAdapterName(networkID);
                    if (!String.IsNullOrEmpty(adapterName))
                        repairObjToRun.HPActionDescription = repairObjToRun.HPActionDescription.Replace("\"" + HP.SupportFramework.Localization.Translations.Instance.GetTranslationFromKey("UEFI_HPAdvSysDiag_Network") + "\"", "\"" + adapterName + "\"");
                }
                #endregion

                #region Enumerate and perform repairs
                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("RunRepair: type of repair: " + repairObjToRun.HPActionName + " for root cause# " + repairObjToRun.RootCauseObj.HPResultCode.ToString() + ", networkId=" + networkID);
                int wirelessAdapterIndex;
                // Each action either marks the repair not applicable, leaving isRepairSuccess
                // false and raising no events, or raises OnRepairBegin, does the real or simulated
                // work and raises OnRepairEnd. An action name not listed here does nothing and
                // returns false.
                switch (repairObjToRun.HPActionName)
                {
                    case "EnableWLANHW":
                    case "EnableWLANSW":
                        // EnableWLANSW targets device index 0 and EnableWLANHW index 1. The repair
                        // applies only when a wireless adapter was seen, caslAPI has WLAN
                        // information and that device is not already enabled.
                        if (repairObjToRun.HPActionName == "EnableWLANSW")
                            wirelessAdapterIndex = 0;
                        else
                            wirelessAdapterIndex = 1;
                        if (_wirelessAdapterPresent)
                        {
                            if (caslAPI.IsCaslWLanInfoAvailable)
                            {
                                if (caslAPI.isWLANDeviceEnabled(wirelessAdapterIndex))
                                {
                                    repairObjToRun.RepairApplicable = false;
                                }
                                else
                                {
                                    if (OnRepairBegin != null)
                                        OnRepairBegin(repairObjToRun.HPActionDescription, repairObjToRun.HPActionCost);
                                    if (doRealRepair)
                                        isRepairSuccess = caslAPI.EnableWLAN(wirelessAdapterIndex);
                                    else
                                        isRepairSuccess = SimulatedRepair(repairObjToRun.HPActionCost);
                                    if (OnRepairEnd != null)
                                        OnRepairEnd(isRepairSuccess);
                                }
                            }
                            else
                            {
                                repairObjToRun.RepairApplicable = false;
                            }
                        }
                        else
                        {
                            repairObjToRun.RepairApplicable = false;
                        }
                        break;
                    case "ResetAdapter":
                        // Needs an adapter ID; ResetAdapter then disables and re-enables that
                        // adapter through WMI.
                        if (String.IsNullOrEmpty(networkID))
                        {
                            repairObjToRun.RepairApplicable = false;
                        }
                        else
                        {
                            if (OnRepairBegin != null)
                                OnRepairBegin(repairObjToRun.HPActionDescription, repairObjToRun.HPActionCost);
                            if (doRealRepair)
                                isRepairSuccess = ResetAdapter(networkID);
                            else
                                isRepairSuccess = SimulatedRepair(repairObjToRun.HPActionCost);
                            if (OnRepairEnd != null)
                                OnRepairEnd(isRepairSuccess);
                        }
                        break;
                    case "ResetDHCP":
                        // Applies only when the adapter has DHCP enabled; IsDHCPEnabled also
                        // caches the configuration object that RenewDHCP acts on, so this order
                        // must be kept.
                        if (String.IsNullOrEmpty(networkID))
                        {
                            repairObjToRun.RepairApplicable = false;
                        }
                        else if (IsDHCPEnabled(networkID))
                        {
                            if (OnRepairBegin != null)
                                OnRepairBegin(repairObjToRun.HPActionDescription, repairObjToRun.HPActionCost);
                            if (doRealRepair)
                                isRepairSuccess = RenewDHCP(networkID);
                            else
                                isRepairSuccess = SimulatedRepair(repairObjToRun.HPActionCost);
                            if (OnRepairEnd != null)
                                OnRepairEnd(isRepairSuccess);
                        }
                        else
                        {
                            repairObjToRun.RepairApplicable = false;
                        }
                        break;
                    case "FlushDNS":
                        // Always applicable, and a fixed 1 s pause follows before OnRepairEnd.
                        if (OnRepairBegin != null)
                            OnRepairBegin(repairObjToRun.HPActionDescription, repairObjToRun.HPActionCost);
                        if (doRealRepair)
                            isRepairSuccess = DnsFlushResolverCache();
                        else
                            isRepairSuccess = SimulatedRepair(repairObjToRun.HPActionCost);
                        System.Threading.Thread.Sleep(1000);
                        if (OnRepairEnd != null)
                            OnRepairEnd(isRepairSuccess);
                        break;
                }
                #endregion
            }
            else    // NDF repair
            {
                // NDF repairs are announced with NDF's own description and cost. They run through
                // the NDF interface only when its signature check passes and real repairs are
                // enabled, and are simulated otherwise; either way a 3 s pause follows.
                if (OnRepairBegin != null)
                    OnRepairBegin(repairObjToRun.NdfRepairInfoObj.repair.pwszDescription, repairObjToRun.NdfRepairInfoObj.repair.cost);
                if (HP.SupportFramework.Common.Security.Validation.VerifyHPSignature(AppDomain.CurrentDomain.BaseDirectory + "HPNDFInterface.dll") && doRealRepair)
                    isRepairSuccess = NDFInterface.RepairIncident(repairObjToRun.RootCauseObj.ndfRootCauseIndex, repairObjToRun.NdfRepairIndex);
                else
                    isRepairSuccess = SimulatedRepair(repairObjToRun.NdfRepairInfoObj.repair.cost);
                System.Threading.Thread.Sleep(3000);
                if (OnRepairEnd != null)
                    OnRepairEnd(isRepairSuccess);
            }
            // Repairs marked not applicable above are not flagged as attempted and their result is
            // not recorded, so RunScan's loop skips them.
            if (repairObjToRun.RepairApplicable)
            {
                repairObjToRun.RepairAttempted = true;
                if (isRepairSuccess)
                {
                    if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                        HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("RunRepair success, updating status");
                    repairObjToRun.RepairSucceeded = true;
                    m_RepairsDone = true;
                    // Refreshes status after a success so _wanIP and the adapter fields reflect
                    // the repaired network; PerformHPRepairOn and RunScan read them next.
                    UpdateStatus(_mycomputer.Network.IsAvailable);
                }
                else
                {
                    repairObjToRun.RepairFailed = true;
                }
            }
            if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exiting RunRepair with isRepairSuccess=" + isRepairSuccess.ToString());
            return isRepairSuccess;
        }
        //---------------------------------------------------------------------------------------------------------------------------
        private bool SimulatedRepair(int repairCost)
        {
            // Waits instead of repairing: 500 ms when NoDelayRepair is true, otherwise one second
            // per cost unit, so a cost of 3 waits 3000 ms. It always reports success.
            if (Convert.ToBoolean(_networkCheckCurrentUserKey.GetValue("NoDelayRepair", "False")))
                System.Threading.Thread.Sleep(500);
            else
                System.Threading.Thread.Sleep(repairCost * 1000);
            return true;
        }
        //---------------------------------------------------------------------------------------------------------------------------
        private void PerformHPRepairOn(RootCause rootCauseObj, bool firstRepairOnly = true)
        {
            if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Performing vendor repairs");
            // Runs the root cause's automatic repairs in order and stops as soon as the connected
            // flag is set. With firstRepairOnly, the first successful repair that leaves a WAN IP
            // sets the flag and ends the loop; without it, all automatic repairs run.
            foreach (Repair repairObj in rootCauseObj.Repairs)
            {
                if (repairObj.RepairType == ActionType.Auto)
                {
                    if (_isInternetConnected)
                        break;
                    if (RunRepair(repairObj))
                    {
                        
                        if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                            HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("firstRepairOnly=" + firstRepairOnly.ToString());
                        if (firstRepairOnly && !string.IsNullOrEmpty(_wanIP))
                        {
                            if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                                HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("No further repairs are done, wanIP is available");
                            _isInternetConnected = true;
                            break;
                        }
                    }
                }
            }
            if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exiting vendor repairs");
        }
        //---------------------------------------------------------------------------------------------------------------------------
        public void SetRepairToAttempt(ref Repair repairObj)
        {
            // Kept until a later RunScan, which runs it in place of the status update.
            _repairObjToTry = repairObj;
        }
        //---------------------------------------------------------------------------------------------------------------------------
        public void RunScan()
        {
            if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Entered RunScan");
            try
            {
                #region make sure we have object for checking caslAPI
                // caslAPI is created on the first scan and reused after that; RunRepair's WLAN
                // cases depend on it.
                if (caslAPI == null)
                    caslAPI = new CaslWLAN();
                #endregion

                #region Update Status or Run Specific Repair
                // Simulation is decided again on every scan and stays false unless a new simulated
                // cause is added below.
                _simulateError = false;
                if (_repairObjToTry == null)
                {
                    if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                        HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Updating network status");
                    UpdateStatus(_mycomputer.Network.IsAvailable);
                    #region Simulate Root Cases from Registry for Testing
                    // Simulated causes are read only at the start of an incident and only when the
                    // test registry key exists. SimulateError1, SimulateError2 and so on are read
                    // until the first missing or empty value, and numeric codes from 100 to 499
                    // become root causes. With 120, then abc, then nothing: 120 is added, abc is
                    // skipped, and reading stops at SimulateError3.
                    if (_isNewIncident && _networkCheckCurrentUserKey != null)
                    {
                        int i = 0;
                        while (true)
                        {
                            i = i + 1;
                            string errNo = (string)_networkCheckCurrentUserKey.GetValue("SimulateError" + i.ToString(), "");
                            if (String.IsNullOrEmpty(errNo))
                                break;
                            if (Microsoft.VisualBasic.Information.IsNumeric(errNo))
                            {
                                if (Convert.ToInt32(errNo) >= 100 && Convert.ToInt32(errNo) < 500)
                                {
                                    // Fires for each accepted code until one has been added,
                                    // because adding one clears _isNewIncident.
                                    if (_isNewIncident && OnDiagnoseBegin != null)
                                        OnDiagnoseBegin(_isNewIncident);

                                    NDFInterface.RootCauseInfo structRootCauseInfo = default(NDFInterface.RootCauseInfo);
                                    RootCause rc = new RootCause(0, ref structRootCauseInfo, ref HPResolutionXMLDoc, errNo);
                                    // Keyed by description, or by title when the description is
                                    // null; a code whose key already exists is ignored. The static
                                    // repair set on RootCause is cleared for each code read.
                                    string key = rc.HPDescription == null ? rc.HPTitle : rc.HPDescription;
                                    RootCause.UniqueHPRepairs.Clear();
                                    if (!m_NDFRootCauses.ContainsKey(key))
                                    {
                                        m_NDFRootCauses.Add(key, rc);
                                        _simulateError = true;
                                        _isNewIncident = false;
                                    }
                                }
                            }
                        }
                        // With simulated causes, the scan reports offline and Disconnected, pauses
                        // 2 s and ranks the adapters again so RunRepair can use _activeNic. It
                        // then runs each cause's automatic repairs; FirstRepairOnly, true by
                        // default, stops after the first repair that yields a WAN IP.
                        if (_simulateError)
                        {
                            if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                                HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Simulating root causes");
                            _isInternetConnected = false;
                            _networkType = connectionType.Disconnected;
                            System.Threading.Thread.Sleep(2000);
                            EnumerateAdapters();
                            bool firstRepairOnly = Convert.ToBoolean(_networkCheckCurrentUserKey.GetValue("FirstRepairOnly", "True"));
                            if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                                HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Enumerating simulated root causes");
                            foreach (RootCause rc in m_NDFRootCauses)
                            {
                                PerformHPRepairOn(rc, firstRepairOnly);
                                if (firstRepairOnly && _isInternetConnected)
                                    break;
                            }
                        }
                    }
                    #endregion
                }
                else
                {
                    if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                        HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Running repair to try after user consent");
                    // A consented repair runs alone: no status refresh or simulation happens in
                    // this scan apart from the refresh RunRepair does on success.
                    RunRepair(_repairObjToTry);
                }
                #endregion

                    // Derives the connected flag from _wanIP, unless simulating, before deciding
                    // whether NDF diagnosis is needed.
                    UpdateConnectionStatus();
                
                // NDF is asked for up to 4 root causes when a test URL is set, and for 1
                // otherwise.
                int maxResultCount = String.IsNullOrEmpty(hostOnlyUrl) ? 1 : 4;

                #region Run NDF diags if we don't find internet connection, or hostToTest url is not empty
                // Diagnosis runs when offline or when a test URL was given, and never during
                // simulation.
                if (!_isInternetConnected || !String.IsNullOrEmpty(hostOrURLToTest))
                {
                    int rootCauseCount = 0;
                    if (!_simulateError)
                    {
                        while (true)
                        {
                            // The loop stops when connected after the first pass, when a pass
                            // produces no successful repair, or when diagnosis fails or the
                            // signature check does not pass. Passes after the first reuse the NDF
                            // incident. Offline, pass 1 finds a cause whose repair succeeds but
                            // the WAN IP is still empty; _isNewIncident becomes false and pass 2
                            // diagnoses again.
                            if (_isInternetConnected && !_isNewIncident)
                                break;

                            if (OnDiagnoseBegin != null)
                                OnDiagnoseBegin(_isNewIncident);
                            if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                                HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Running NDF diags " + (String.IsNullOrEmpty(hostOnlyUrl)?"...":"on ") + hostOnlyUrl + "...");
                            if ((HP.SupportFramework.Common.Security.Validation.VerifyHPSignature(AppDomain.CurrentDomain.BaseDirectory + "HPNDFInterface.dll")) && NDFInterface.DiagnoseIncident(maxResultCount: maxResultCount, urlToTest: hostOnlyUrl, resultCount: ref rootCauseCount, isNewIncident: _isNewIncident))
                            {
                                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("NDF diags root causes: " + rootCauseCount.ToString());
                                bool isRepairApplicable = false;
                                for (int k = 0; k <= rootCauseCount - 1; k++)
                                {
                                    // Each reported root cause is fetched by index and marshalled
                                    // into a struct. Its description is the key, so a cause seen
                                    // in an earlier pass keeps its object and repair history, and
                                    // only its current index and info are updated.
                                    IntPtr ptrRootCauseInfo = NDFInterface.GetRootCauseInfo(k);
                                    NDFInterface.RootCauseInfo structRootCauseInfo = (NDFInterface.RootCauseInfo)Marshal.PtrToStructure(ptrRootCauseInfo, typeof(NDFInterface.RootCauseInfo));
                                    RootCause rc = null;
                                    string key = structRootCauseInfo.pwszDescription;// 'this uniquely identifies root cause
                                    if (m_NDFRootCauses.ContainsKey(key))
                                    {
                                        rc = m_NDFRootCauses[key];
                                        rc.ndfRootCauseIndex = k;
                                        rc.ndfRootCauseInfoObj = structRootCauseInfo;
                                    }
                                    else
                                    {
                                        rc = new RootCause(k, ref structRootCauseInfo, ref HPResolutionXMLDoc);
                                        m_NDFRootCauses.Add(key, rc);
                                    }
                                    // NDF repairs are gathered only for causes without the
                                    // application's own resolution; each repair is keyed by its
                                    // GUID and updated in place when already known.
                                    if (HP.SupportFramework.Common.Security.Validation.VerifyHPSignature(AppDomain.CurrentDomain.BaseDirectory + "HPNDFInterface.dll") && !rc.isHPResolution)
                                    {
                                        for (int j = 0; j <= structRootCauseInfo.repairCount - 1; j++)
                                        {
                                            int repInfoExSize = 0;

                                            IntPtr ptrRepairInfoEx = NDFInterface.GetRepairInfo(k, j, ref repInfoExSize);
                                            NDFInterface.RepairInfoEx repairInfoObj = (NDFInterface.RepairInfoEx)Marshal.PtrToStructure(ptrRepairInfoEx, typeof(NDFInterface.RepairInfoEx));
                                            Repair rep = null;
                                            string repKey = repairInfoObj.repair.guid.ToString();// 'this uniquely identifies repair
                                            if (rc.Repairs.ContainsKey(repKey))
                                            {
                                                rep = rc.Repairs[repKey];
                                                rep.NdfRepairIndex = j;
                                                rep.NdfRepairInfoObj = repairInfoObj;
                                            }
                                            else
                                            {
                                                XmlNode repairXML = null;
                                                // A new NDF repair gets no XML node and is linked
                                                // back to its root cause, which RunRepair uses to
                                                // reach the cause's NDF index.
                                                rep = new Repair(j, ref repairInfoObj, ref repairXML);
                                                rep.RootCauseObj = rc;
                                                rc.Repairs.Add(repKey, rep);
                                            }

                                        }
                                    }
                                }
                                // Runs every automatic, applicable, not-yet-attempted repair
                                // across all causes in collection order. After each success, the
                                // connected flag is refreshed, and the search ends once the
                                // internet is back. Repairs attempted in an earlier pass are not
                                // run again.
                                foreach (RootCause rc in m_NDFRootCauses)
                                {
                                    foreach (Repair repairObj in rc.Repairs)
                                    {
                                        if (repairObj.RepairType == ActionType.Auto && repairObj.RepairApplicable && !repairObj.RepairAttempted)
                                        {
                                            if (RunRepair(repairObj))
                                            {
                                                UpdateConnectionStatus();
                                                isRepairApplicable = true;
                                                if (_isInternetConnected)
                                                    break;
                                            }
                                        }
                                    }
                                    if (isRepairApplicable && _isInternetConnected)
                                        break;
                                }
                                // A pass with no successful repair ends the loop.
                                if (!isRepairApplicable)
                                    break;
                                _isNewIncident = false;

                            }
                            else
                            {
                                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("NDF diags failed!");
                                if (OnDiagnoseEnd != null)
                                    OnDiagnoseEnd(false);
                                break;
                            }
                        }
                    }

                }
                #endregion
            }
            catch (Exception ex)
            {
                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exception in RunScan: (" + Directory.GetCurrentDirectory() + ") " + ex.Message);
            }
            if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exiting RunScan");
        }
        //---------------------------------------------------------------------------------------------------------------------------
        public testUrlStatus TestUrl(string url)
        {
            testUrlStatus retVal = testUrlStatus.Failure;
            if (!url.ToLower().StartsWith("http"))
                url = "http://" + url;
            try
            {
                // Only status 200 counts as success. Redirects follow WebRequest's defaults, and
                // HTTP error statuses throw WebException, which the catch reports as InvalidURL.
                using (HttpWebResponse response = (HttpWebResponse)WebRequest.Create(url).GetResponse())
                {
                    if (response == null)
                        retVal = testUrlStatus.Failure;
                    else if (response.StatusCode == HttpStatusCode.OK)
                        retVal = testUrlStatus.Success;
                }
            }
            catch (Exception ex)
            {
                if (HP.SupportFramework.Common.Utilities.DebugLog.IsDebug)
                    HP.SupportFramework.Common.Utilities.DebugLog.LogDebugMessage("Exception in TestUrl: " + ex.Message);
                return testUrlStatus.InvalidURL;
            }
            return retVal;
        }
        //---------------------------------------------------------------------------------------------------------------------------
        public class WirelessAccessPoint
        {
            /// <summary>
            /// Any covers every BSS type other than infrastructure and independent.
            /// </summary>
            public enum wirelessNetworkType
            {
                Infrastructure,
                AdHoc,
                Any
            }
            /// <summary>
            /// The fields are protected internal so that ScanWirelessForNetworks can fill them,
            /// while other callers read them through the read-only properties.
            /// </summary>
            protected internal string _SSID;
            protected internal string _signalQuality;
            protected internal bool _isSecure;
            protected internal string _authentication;
            protected internal wirelessNetworkType _type;
            protected internal bool _isConnected;

            public string SSID
            {
                get
                {
                    return _SSID;
                }
            }
            public string SignalQuality
            {
                get
                {
                    return _signalQuality;
                }
            }
            public bool IsSecure
            {
                get
                {
                    return _isSecure;
                }
            }
            public string Authentication
            {
                get
                {
                    return _authentication;
                }
            }
            public wirelessNetworkType Type
            {
                get
                {
                    return _type;
                }
            }
            public bool IsConnected
            {
                get
                {
                    return _isConnected;
                }
            }
            public WirelessAccessPoint()
            {

            }

        }
    }
}
//---------------------------------------------------------------------------------------------------------------------------
