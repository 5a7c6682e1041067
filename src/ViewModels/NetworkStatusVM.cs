/*
 * Exposes the results of a network check to a bound view, and turns view commands into help pages,
 * system control panels or a browser launch. Every display property reads the shared
 * CommonUtils.NetworkCheckObj on each get. When that object is null, the property returns a fixed
 * placeholder. Otherwise it turns missing values into a localized unavailable message and, for
 * most fields, records a tracking code with Report. Visibility properties hide help-topic buttons
 * whose HTML file is absent under CommonUtils.HelpPath. The URL test runs the check's TestUrl
 * synchronously, shows the outcome in a message box and adds passing URLs to the selectable list.
 */
using HP.SupportFramework.UI.ViewModel;
using NorlaFen.Models;
using HP.SupportFramework.Localization;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using HP.SupportFramework.Common.Utilities;

namespace NorlaFen.ViewModels
{
	/// <summary>
	/// Keeps no copy of the network data: the getters go back to CommonUtils.NetworkCheckObj on
	/// every read. A view therefore refreshes only when a property-changed notification is raised,
	/// and only the URL-test properties and TestUrls raise one.
	/// </summary>
	public class NetworkStatusVM : ViewModelBase
	{

		/// <summary>
		/// Keyed by the URL text itself, with the same string as value, which lets addToURLs reject
		/// duplicates with ContainsKey.
		/// </summary>
		ObservableCollectionKeys<string> _TestUrls = new ObservableCollectionKeys<string>();
		public ObservableCollectionKeys<string> TestUrls
		{
			get
			{
				return _TestUrls;
			}
			set
			{
				_TestUrls = value;
				OnPropertyChanged("TestUrls");
			}
		}

		/// <summary>
		/// Starts true, and TestURL sets it false for the length of a test so a binding can block a
		/// second run.
		/// </summary>
		bool _IsURLTestReady = true;
		public bool IsURLTestReady
		{
			get
			{
				return _IsURLTestReady;
			}
			set
			{
				_IsURLTestReady = value;
				OnPropertyChanged("IsURLTestReady");
			}
		}

		#region "Properties"

		#region Command properties

		public ICommand connnectToNetworkCommand { get; set; }

		public ICommand manageWirelessCommand { get; set; }

		public ICommand adapterSettingsCommand { get; set; }

		public ICommand changeFirewallCommand { get; set; }

		public ICommand windowsWNSCCommand { get; set; }

		public ICommand configureRouterCommand { get; set; }

		public ICommand resetRouterModemCommand { get; set; }

		public ICommand contactRouterCompanyCommand { get; set; }

		public ICommand testURLCommand { get; set; }

		public ICommand contactISPCommand { get; set; }

		/// <summary>
		/// Picks the help page by OS version: major 10 adds _win10, a version string starting with
		/// 6.2 adds _win8, and anything else gets no suffix. For example, 6.1.7601 yields
		/// Cnct2nw.html.
		/// </summary>
		private string connectToNwFile = "Cnct2nw" + (Environment.OSVersion.Version.Major == 10 ? "_win10" : (Environment.OSVersion.Version.ToString().StartsWith("6.2") ? "_win8" : "")) + ".html";
		/// <summary>
		/// Only major version 10 gets its own page; every other version shares the plain file.
		/// </summary>
		private string manageWirelessFile = Environment.OSVersion.Version.Major == 10 ? "mngwcn_win10.html" : "mngwcn.html";
		private string resetRouterModemFile = "pwrcycleMdm.html";
		private string contactISPFile = "contactISP.html";
		#endregion

		#region Field Values

		public String ComputerName
		{
			get
			{
				return CommonUtils.NetworkCheckObj == null ? "THISISALONGCOMPUTERNAME" : CommonUtils.NetworkCheckObj.ComputerName;
			}
		}

		public String IPAddress
		{
			get
			{
				// Each read records a tracking code, so every re-read by the view adds another
				// entry. A missing IP records offset 0 from ComputerBasics, and a present one
				// records offset 10.
				if (CommonUtils.NetworkCheckObj == null)
				{
					return "255.255.255.255";
				}
				else if (string.IsNullOrEmpty(CommonUtils.NetworkCheckObj.IPAddress))
				{
					Report.Instance.AddTracking((int)Report.TRACKING_SEQUENCE.ComputerBasics + 0);
					return (Translations.Instance.GetTranslationFromKey("NC_Information_Unavailable")); 
				}
				else
				{
					Report.Instance.AddTracking((int)Report.TRACKING_SEQUENCE.ComputerBasics + 10);
					return CommonUtils.NetworkCheckObj.IPAddress;
				}
			}
		}

		public String Networktype
		{
			get
			{
				if (CommonUtils.NetworkCheckObj == null)
				{
					//for design-time methods
					return "Wireless";
				}
				// Wired records offset 1, Wireless 2 and Disconnected 11. Any other value returns
				// an empty string and records nothing.
				switch (CommonUtils.NetworkCheckObj.NetworkType)
				{
					case NetworkDiag.connectionType.Wired:
						{
							Report.Instance.AddTracking((int)Report.TRACKING_SEQUENCE.ComputerBasics + 1);
							return (Translations.Instance.GetTranslationFromKey("NC_Information_Connection_TypeWired"));
						}
					case NetworkDiag.connectionType.Wireless:
						{
							Report.Instance.AddTracking((int)Report.TRACKING_SEQUENCE.ComputerBasics + 2);
							return (Translations.Instance.GetTranslationFromKey("NC_Information_Connection_TypeWireless"));
						}
					case NetworkDiag.connectionType.Disconnected:
						{
							Report.Instance.AddTracking((int)Report.TRACKING_SEQUENCE.ComputerBasics + 11);
							return (Translations.Instance.GetTranslationFromKey("NC_Information_Connection_TypeDisconnected"));
						}
					default:
						{
							return "";
						}
				}
			}
		}

		public String SignalStrength
		{
			get
			{
				if (CommonUtils.NetworkCheckObj == null)
				{
					//for design-time methods
					return "100%";
				}
				// A strength of 0 is treated as no wireless data at all, which SSID and Security
				// also rely on.
				if (CommonUtils.NetworkCheckObj.SignalStrength == 0)
				{
					Report.Instance.AddTracking((int)Report.TRACKING_SEQUENCE.ComputerBasics + 20);
					return (Translations.Instance.GetTranslationFromKey("NC_Information_Unavailable"));
				}
				// Integer division buckets the percentage into tens. For example, 73 records 20 +
				// 7 = 27, and 100 records 30, so 1 to 9 share offset 20 with the unavailable case.
				Report.Instance.AddTracking((int)Report.TRACKING_SEQUENCE.ComputerBasics + 20 + CommonUtils.NetworkCheckObj.SignalStrength/10);
				return CommonUtils.NetworkCheckObj.SignalStrength.ToString() + "%";
			}
		}

		public String Adapter
		{
			get
			{
				if (CommonUtils.NetworkCheckObj == null)
				{
					//for design-time methods
					return "if the adapter name is very long it should wrap";
				}
				// Unlike most fields, the adapter name records no tracking code.
				return !string.IsNullOrEmpty(CommonUtils.NetworkCheckObj.Adapter) ? CommonUtils.NetworkCheckObj.Adapter : Translations.Instance.GetTranslationFromKey("NC_Information_Unavailable");
			}
		}

		public String MacId
		{
			get
			{
				if (CommonUtils.NetworkCheckObj == null)
				{
					//for design-time methods
					return "00:00:00:00:00:00";
				}
				else if (string.IsNullOrEmpty(CommonUtils.NetworkCheckObj.MacAddress))
				{
					Report.Instance.AddTracking((int)Report.TRACKING_SEQUENCE.ComputerBasics + 13);
					return (Translations.Instance.GetTranslationFromKey("NC_Information_Unavailable"));
				}
				else
				{
					Report.Instance.AddTracking((int)Report.TRACKING_SEQUENCE.ComputerBasics + 3);
					return CommonUtils.NetworkCheckObj.MacAddress;
				}
			}
		}

		public String RouterName
		{
			get
			{
				if (CommonUtils.NetworkCheckObj == null)
				{
					//for design-time methods
					return "Router Name";
				}
				else if (string.IsNullOrEmpty(CommonUtils.NetworkCheckObj.RouterName))
				{
					Report.Instance.AddTracking((int)Report.TRACKING_SEQUENCE.ComputerBasics + 16);
				}
				else
				{
					Report.Instance.AddTracking((int)Report.TRACKING_SEQUENCE.ComputerBasics + 6);
				}
				// Returns the raw value even when it is null or empty. IsRouterNameAvailable gives
				// the view the flag to hide it in that case.
				return CommonUtils.NetworkCheckObj.RouterName;
			}
		}

		public Boolean IsRouterNameAvailable
		{
			get
			{
				if (CommonUtils.NetworkCheckObj == null)
				{
					//for design-time methods
					return true;
				}
				else if (string.IsNullOrEmpty(CommonUtils.NetworkCheckObj.RouterName))
				{
					return false;
				}
				else
				{
					return true;
				}
			}
		}

		public Boolean IsRouterSupportURLAvailable
		{
			get
			{
				if (CommonUtils.NetworkCheckObj == null)
				{
					//for design-time methods
					return true;
				}
				else if (string.IsNullOrEmpty(CommonUtils.NetworkCheckObj.RouterSupportURL))
				{
					// Reading this flag records offset 17 when no support URL exists and 7 when
					// one does.
					Report.Instance.AddTracking((int)Report.TRACKING_SEQUENCE.ComputerBasics + 17);
					return false;
				}
				else
				{
					Report.Instance.AddTracking((int)Report.TRACKING_SEQUENCE.ComputerBasics + 7);
					return true;
				}
			}
		}

		public String SSID
		{
			get
			{
				if (CommonUtils.NetworkCheckObj == null)
				{
					//for design-time methods
					return "SSID";
				}
				// Uses signal strength rather than the SSID value to decide availability, so a
				// wired or disconnected machine shows the unavailable text.
				if (CommonUtils.NetworkCheckObj.SignalStrength == 0)
				{
					return (Translations.Instance.GetTranslationFromKey("NC_Information_Unavailable"));
				}
				return CommonUtils.NetworkCheckObj.RouterSSID;
			}
		}

		public String Gateway
		{
			get
			{
				if (CommonUtils.NetworkCheckObj == null)
				{
					//for design-time methods
					return "255.255.255.255";
				}
				else if (string.IsNullOrEmpty(CommonUtils.NetworkCheckObj.GatewayIPAddress) ||
					(CommonUtils.NetworkCheckObj.GatewayIPAddress == "0.0.0.0"))
				{
					Report.Instance.AddTracking((int)Report.TRACKING_SEQUENCE.ComputerBasics + 14);
					return (Translations.Instance.GetTranslationFromKey("NC_Information_Unavailable"));
				}
				else
				{
					Report.Instance.AddTracking((int)Report.TRACKING_SEQUENCE.ComputerBasics + 4);
					return CommonUtils.NetworkCheckObj.GatewayIPAddress;
				}
			}
		}

		public String Security
		{
			get
			{
				if (CommonUtils.NetworkCheckObj == null)
				{
					//for design-time methods
					return "Security";
				}
				// As with SSID, a zero signal strength hides whatever security value the check
				// holds.
				if (CommonUtils.NetworkCheckObj.SignalStrength == 0)
				{
					return (Translations.Instance.GetTranslationFromKey("NC_Information_Unavailable"));
				}
				return CommonUtils.NetworkCheckObj.Security;
			}
		}

		public String RouterMac
		{
			get
			{
				if (CommonUtils.NetworkCheckObj == null)
				{
					//for design-time methods
					return "00:00:00:00:00:00";
				}
				else if (string.IsNullOrEmpty(CommonUtils.NetworkCheckObj.RouterMacAddress))
				{
					// No tracking code is recorded for the router MAC in either branch.
					return (Translations.Instance.GetTranslationFromKey("NC_Information_Unavailable"));
				}
				return CommonUtils.NetworkCheckObj.RouterMacAddress;
			}
		}

		public String InternetIP
		{
			get
			{
				if (CommonUtils.NetworkCheckObj == null)
				{
					//for design-time methods
					return "255.255.255.255";
				}
				else if (string.IsNullOrEmpty(CommonUtils.NetworkCheckObj.WanIP))
				{
					Report.Instance.AddTracking((int)Report.TRACKING_SEQUENCE.ComputerBasics + 15);
					return (Translations.Instance.GetTranslationFromKey("NC_Information_Unavailable"));
				}
				else
				{
					Report.Instance.AddTracking((int)Report.TRACKING_SEQUENCE.ComputerBasics + 5);
					return CommonUtils.NetworkCheckObj.WanIP;
				}
			}
		}

		public String ISPName
		{
			get
			{
				if (CommonUtils.NetworkCheckObj == null)
				{
					//for design-time methods
					return "ISPName";
				}
				else if (string.IsNullOrEmpty(CommonUtils.NetworkCheckObj.ISP))
				{
					Report.Instance.AddTracking((int)Report.TRACKING_SEQUENCE.ComputerBasics + 18);
					// Returns an empty string instead of translated text, so ShowISP can collapse
					// the field.
					return "";
				}
				else
				{
					Report.Instance.AddTracking((int)Report.TRACKING_SEQUENCE.ComputerBasics + 8);
					return CommonUtils.NetworkCheckObj.ISP;
				}
			}
		}

		public Visibility ShowISP
		{
			get
			{
				// Goes through the ISPName getter, so evaluating this visibility also records
				// ISPName's tracking code.
				if (String.IsNullOrEmpty(ISPName))
				{
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
		}

		public Visibility ShowConnectToNetwork
		{
			get
			{
				// The path is built by plain concatenation, so the file is found only if HelpPath
				// ends with a separator. With no check object, the button stays visible.
				if (CommonUtils.NetworkCheckObj != null && !File.Exists(CommonUtils.HelpPath + connectToNwFile))
				{
					return Visibility.Collapsed;
				}
				else
				{
					return Visibility.Visible;
				}
			}
		}

		public Visibility ShowManageWireless
		{
			get
			{
				if (CommonUtils.NetworkCheckObj != null && !File.Exists(CommonUtils.HelpPath + manageWirelessFile))
				{
					return Visibility.Collapsed;
				}
				else
				{
					return Visibility.Visible;
				}
			}
		}

		public Visibility ShowConfigureRouter
		{
			get
			{
				string strGatewayIP;
				System.Net.IPAddress ipAddress;

				if (CommonUtils.NetworkCheckObj != null)
				{
					strGatewayIP = CommonUtils.NetworkCheckObj.GatewayIPAddress;
					if (!string.IsNullOrEmpty(strGatewayIP))
					{
						if (strGatewayIP != "0.0.0.0")
						{
							if (!System.Net.IPAddress.TryParse(strGatewayIP, out ipAddress) || ipAddress.AddressFamily != System.Net.Sockets.AddressFamily.InterNetworkV6)
							{
								return Visibility.Visible;
							}
						}
					}
					return Visibility.Collapsed;
				}
				else
				{
					return Visibility.Visible;
				}
			}
		}

		public Visibility ShowResetRouterModem
		{
			get
			{
				if (CommonUtils.NetworkCheckObj != null && !File.Exists(CommonUtils.HelpPath + resetRouterModemFile))
				{
					return Visibility.Collapsed;
				}
				else
				{
					return Visibility.Visible;
				}
			}
		}

		public Visibility ShowContactISP
		{
			get
			{
				if (CommonUtils.NetworkCheckObj != null && !File.Exists(CommonUtils.HelpPath + contactISPFile))
				{
					return Visibility.Collapsed;
				}
				else
				{
					return Visibility.Visible;
				}
			}
		}
		#endregion

		public NetworkStatusVM()
		{
			// Each command wraps the matching method below, and the parameter passed by the view
			// is ignored by every one of them.
			this.connnectToNetworkCommand = new RelayCommand(ConnectToNetwork);
			this.adapterSettingsCommand = new RelayCommand(AdapterSettings);
			this.manageWirelessCommand = new RelayCommand(ManageWireless);
			this.changeFirewallCommand = new RelayCommand(ChangeFirewall);
			this.windowsWNSCCommand = new RelayCommand(WindowsWNSC);
			this.configureRouterCommand = new RelayCommand(ConfigureRouter);
			this.resetRouterModemCommand = new RelayCommand(ResetRouterModem);
			this.contactRouterCompanyCommand = new RelayCommand(ContactRouterCompany);
			this.testURLCommand = new RelayCommand(TestURL);
			this.contactISPCommand = new RelayCommand(ContactISP);
			// Seeds the list with one entry and selects it, so SelectedTestURL is set before the
			// first test runs.
			this.TestUrls.Add("www.vendor-site.example", "www.vendor-site.example");
			SelectedTestURL = "www.vendor-site.example";
		}

		#region Commands

		public void ConnectToNetwork(object param)
		{
			if (DebugLog.IsDebug)
			{
				DebugLog.LogDebugMessage("connnectToNetwork clicked");
			}

			// Only the file name is passed, and CommonUtils.LaunchHelpTopic resolves it. No
			// tracking code is recorded for this command.
			CommonUtils.LaunchHelpTopic(connectToNwFile);
		}

		public void AdapterSettings(object param)
		{
			if (DebugLog.IsDebug)
			{
				DebugLog.LogDebugMessage("AdapterSettings clicked");
			}
			Report.Instance.AddTracking((int)Report.TRACKING_SEQUENCE.NWConnect + 1);
			try
			{
				// Starts the control panel applet from the system directory. A failure to start is
				// swallowed, so the click simply does nothing.
				Process.Start(Path.Combine(Environment.SystemDirectory, "ncpa.cpl"));
			}
			catch (Exception)
			{
				//exception while starting process. Just go back.
			}
		}

		public void ManageWireless(object param)
		{
			if (DebugLog.IsDebug)
			{
				DebugLog.LogDebugMessage("manageWireless clicked");
			}

			CommonUtils.LaunchHelpTopic(manageWirelessFile);
		}

		public void ChangeFirewall(object param)
		{
			if (DebugLog.IsDebug)
			{
				DebugLog.LogDebugMessage("Firewall settings clicked");
			}
			Report.Instance.AddTracking((int)Report.TRACKING_SEQUENCE.NWConnect + 2);
			try
			{
				Process p = new Process();
				p.StartInfo = new ProcessStartInfo();
				p.StartInfo.FileName = "explorer.exe";
				// Opens a shell namespace folder through explorer.exe. Start failures are ignored,
				// as in AdapterSettings.
				p.StartInfo.Arguments = "shell:::{4026492F-2F69-46B8-B9BF-5654FC07E423}";
				p.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
				p.StartInfo.UseShellExecute = true; //just in case
				p.Start();
			}
			catch (Exception)
			{
				//exception while starting process. Just go back.
			}
		}

		public void WindowsWNSC(object param)
		{
			if (DebugLog.IsDebug)
			{
				DebugLog.LogDebugMessage("NetworkAndSharingCenter clicked");
			}
			Report.Instance.AddTracking((int)Report.TRACKING_SEQUENCE.NWConnect + 3);
			try
			{

				Process p = new Process();
				p.StartInfo = new ProcessStartInfo();
				p.StartInfo.FileName = "explorer.exe";
				// Same launch pattern as ChangeFirewall with a different shell folder. Here a
				// failure is written to the debug log when logging is on.
				p.StartInfo.Arguments = "shell:::{8E908FC9-BECC-40f6-915B-F4CA0E70D03D}";
				p.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
				p.StartInfo.UseShellExecute = true; //just in case
				p.Start();
			}
			catch (Exception e)
			{
				if (DebugLog.IsDebug)
				{
					DebugLog.LogDebugMessage("WindowsWNSC:: error: " + e.Message);
				}
			}
		}

		public void ConfigureRouter(object param)
		{
			if (DebugLog.IsDebug)
			{
				DebugLog.LogDebugMessage("ConfigureRouter clicked, GatewayIPAddress: " + CommonUtils.NetworkCheckObj.GatewayIPAddress);
			}
			// Passes a bare 11 rather than an offset from a TRACKING_SEQUENCE base, as TestURL
			// does with 12.
			Report.Instance.AddTracking(11);
			try
			{
				//get the local "http://" IP address and prefix "http://" to it
				Process.Start(new ProcessStartInfo { FileName = "http://" + CommonUtils.NetworkCheckObj.GatewayIPAddress, UseShellExecute = true });

			}
			catch (Exception e)
			{
				if (DebugLog.IsDebug)
				{
					DebugLog.LogDebugMessage("Exception in ConfigureRouter: " + e.Message);
				}
			}
		}

		public void ResetRouterModem(object param)
		{
			if (DebugLog.IsDebug)
			{
				DebugLog.LogDebugMessage("ResetModem clicked");
			}

			CommonUtils.LaunchHelpTopic(resetRouterModemFile);
		}

		public void ContactRouterCompany(object param)
		{
			if (DebugLog.IsDebug)
			{
				DebugLog.LogDebugMessage("ContactRouterCompany clicked");
			}
			Report.Instance.AddTracking((int)Report.TRACKING_SEQUENCE.NWConnect + 4);
			try
			{
				// The support URL from the check is handed straight to the shell, and any start
				// failure is ignored.
				Process.Start(CommonUtils.NetworkCheckObj.RouterSupportURL);
			}
			catch (Exception)
			{
				//exception while starting process. Just go back.
			}
		}


		#region URLTestResult

		string _SelectedTestURL;
		public string SelectedTestURL
		{
			get
			{
				return _SelectedTestURL;
			}
			set
			{
				_SelectedTestURL = value;
				OnPropertyChanged("SelectedTestURL");
			}
		}

		string _URLTestResult;
		public string URLTestResult
		{
			get
			{
				return _URLTestResult;
			}
			set
			{
				_URLTestResult = value;
				OnPropertyChanged("URLTestResult");
			}
		}

		#endregion

		/// <summary>
		/// Runs the test on the calling thread, so the view waits until TestUrl returns and the
		/// message box is closed. Any exception is swallowed.
		/// </summary>
		public void TestURL(object param)
		{
			if (DebugLog.IsDebug)
			{
				DebugLog.LogDebugMessage("TestURL clicked");
			}
			try
			{
				Report.Instance.AddTracking(12);
				IsURLTestReady = false;
				// Asterisk is kept for Success, and both failure outcomes switch to Hand.
				MessageBoxImage resultImg = MessageBoxImage.Asterisk;
				// A status not listed below leaves URLTestResult unchanged, so the message box
				// repeats the previous result text.
				switch (CommonUtils.NetworkCheckObj.TestUrl(SelectedTestURL))
				{
					case NetworkDiag.testUrlStatus.Failure:
						resultImg = MessageBoxImage.Hand;
						URLTestResult = SelectedTestURL + ": " + Translations.Instance.GetTranslationFromKey("NC_Information_testURL_fail");
						break;
					case NetworkDiag.testUrlStatus.InvalidURL:
						resultImg = MessageBoxImage.Hand;
						URLTestResult = SelectedTestURL + ": " + Translations.Instance.GetTranslationFromKey("NC_Information_testURL_invalid");
						break;
					case NetworkDiag.testUrlStatus.Success:
						URLTestResult = SelectedTestURL + ": " + Translations.Instance.GetTranslationFromKey("NC_Information_testURL_pass");
						// Only URLs that pass are remembered in TestUrls; failed or invalid
						// entries are not added.
						addToURLs(SelectedTestURL);
						break;
				}
				MessageBox.Show(URLTestResult, Translations.Instance.GetTranslationFromKey("NC_AppTitle"), MessageBoxButton.OK, resultImg);
				// Set back to true only after the modal box is dismissed.
				IsURLTestReady = true;
			}
			catch (Exception)
			{
			}

		}

		/// <summary>
		/// Adds the URL as both key and value unless that exact string is already present, so
		/// repeated passes of one URL keep a single entry.
		/// </summary>
		void addToURLs(string url)
		{
			if (!TestUrls.ContainsKey(url))
			{
				TestUrls.Add(url,url);
			}
		}

		public void ContactISP(object param)
		{
			if (DebugLog.IsDebug)
			{
				DebugLog.LogDebugMessage("ContactISP clicked");
			}

			// Like the other help-topic commands, this one records no tracking code.
			CommonUtils.LaunchHelpTopic(contactISPFile);
		}
		#endregion
		#endregion
	}
}
