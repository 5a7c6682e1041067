/*
 * Collects usage telemetry during a session and sends it in one call to an external reporting
 * executable. A single lazily created instance builds three strings: comma-separated navigation
 * ids, semicolon-separated numbered diagnostic entries and semicolon-separated error entries. Each
 * addition sets HasData. ReportUsageToIIS reads a consent value from the registry and checks the
 * signature of the reporting executable. It then builds a URL query string from session length,
 * version, connectivity and the collected strings, and passes it to PostIISLog. The Add methods
 * must run before ReportUsageToIIS for their data to be included.
 */
using HP.SupportFramework.Common.AppProperties;
using HP.SupportFramework.Common.Security;
using HP.SupportFramework.Common.Utilities;
using Microsoft.Win32;
using System;
using System.Globalization;
using System.Reflection;
using System.Web;

namespace NorlaFen.Models
{
    class Report
    {
        /// <summary>
        /// Tracking ids of the pages; TRACKING_SEQUENCE values are bases that callers add to,
        /// ComputerBasics up to +30 and NWConnect up to +4. No id collides with the literal ids
        /// used elsewhere (3, 6, 11, 12, 41-44).
        /// </summary>
        public static class TrackingFlags
        {
            public const int NetworkDetails = 7;
            public const int RootCauses = 8;
            public const int Actions = 9;
        }

        public enum TRACKING_SEQUENCE
        {
            ComputerBasics = 100,
            NWConnect = 200
        }

        public enum Commands
        {
            RootcauseButton = 21,
            NetworkInfoButton = 22,
            ContactSupportButton = 23
        }

        public bool HasData = false;

        private static Report _instance;
        /// <summary>
        /// Created on first access and reused afterwards; the constructor is private, so this
        /// property is the only way to obtain an instance.
        /// </summary>
        public static Report Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Report();
                }
                return _instance;
            }
        }

        private string bValue = null;
        private string dValue = null;
        private string pValue = null;
        private int index = 0;

        private Report()
        {
        }

        public void AddTracking(int trackingIndex)
        {
            try
            {
                // The first id is written without a separator, so AddTracking(7) then
                // AddTracking(8) yields "7,8".
                if (string.IsNullOrEmpty(bValue)) bValue += trackingIndex;
                else bValue += "," + trackingIndex;
                HasData = true;
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in AddTracking: " + e.Message);
            }
        }

        public void AddDiagnosticInfo(string value)
        {
            try
            {
                if (!string.IsNullOrEmpty(dValue)) dValue += ";";
                // index counts diagnostic entries across all calls, so adding "a" then "b" yields
                // "d0:a;d1:b".
                dValue += "d" + index + ":" + value;
                HasData = true;
                index++;
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in AddDiagnosticInfo: " + e.Message);
            }
        }

        public void AddErrorInfo(string errorCode)
        {
            try
            {
                if (!string.IsNullOrEmpty(pValue)) pValue += ";";
                // Every error entry uses the same p0 label, so codes "E1" and "E2" yield
                // "p0:E1;p0:E2".
                pValue += "p0:" + errorCode;
                HasData = true;
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in AddErrorInfo: " + e.Message);
            }
        }

        public void ReportUsageToIIS(DateTime sessionStartTime)
        {
            // Stays false unless the consent value matches. A missing value reads as "" and is
            // treated as not opted in.
            bool bIsOptIn = false;
            RegistryKey key = null;
            try
            {
                // HPx reads the policy value "accepted" (case-insensitive). Otherwise the
                // framework key's CIPOptin must equal "1".
                if (HPSACommon.IsHPx)
                {
                    key = Registry.LocalMachine.OpenSubKey("Software\\Policies\\HP\\Consent");
                    if (key != null) bIsOptIn = key.GetValue("AllowProductEnhancement", "").ToString().ToLowerInvariant() == "accepted";
                }
                else
                {
                    key = Registry.LocalMachine.OpenSubKey("Software\\" + HPSACommon.Set64BitPath() + "HP\\HPActiveSupport\\HPSF");
                    if (key != null) bIsOptIn = key.GetValue("CIPOptin", "").ToString().ToLowerInvariant() == "1";
                }

                // Nothing is sent when the key is absent or consent was not given.
                if (key != null)
                {
                    if (bIsOptIn)
                    {
                        string hpsfReportExePath = SupportAssistantCommon.ProgramFilesPath + @"\HP\" +
                               (HPSACommon.IsHPx ? "HPX Support" : "HP Support Framework") +
                               @"\Resources\HPSFReport.exe";
                        // Returns without sending if the signature check fails; the finally block
                        // still closes the key.
                        if (!Validation.VerifyHPSignature(hpsfReportExePath))
                        {return;}

                        try
                        {
                            TimeSpan d = DateTime.Now - sessionStartTime;
                            string sessionLength = string.Format("{0:00}.{1:00}.{2:00}.{3:00}", d.Days, d.Hours, d.Minutes, d.Seconds);
                            try
                            {
                                string[] times = sessionLength.Split('.', ':');
                                // Converts the parts to total seconds: 1*86400 + 2*3600 + 3*60 + 4
                                // = 93784. If parsing fails, the dotted form from the previous
                                // step is sent instead.
                                sessionLength = (long.Parse(times[0], CultureInfo.InvariantCulture) * 24 * 3600 + long.Parse(times[1], CultureInfo.InvariantCulture) * 3600 + long.Parse(times[2], CultureInfo.InvariantCulture) * 60 + long.Parse(times[3], CultureInfo.InvariantCulture)).ToString(CultureInfo.InvariantCulture);
                            }
                            catch { }
                            var data = "?" +
                                "App=" + HttpUtility.UrlEncode((HPSACommon.IsHPx ? "HPX_" : "") + "NorlaFen") +
                                "&Ver=" + HttpUtility.UrlEncode(Assembly.GetExecutingAssembly().GetName().Version.ToString()) +
                                "&Lp=" + HttpUtility.UrlEncode("100") +
                                "&Time=" + HttpUtility.UrlEncode(sessionLength) +
                                "&Res=" + (CommonUtils.NetworkCheckObj.IsConnected ? "0" : "1") +
                                "&Type=" + HttpUtility.UrlEncode("0") +
                                "&Nav=" + HttpUtility.UrlEncode(bValue);
                            // Trims the stored fields themselves to 512 characters before URL
                            // encoding, so the encoded parameters can still be longer than 512.
                            if (dValue?.Length > 512) dValue = dValue.Substring(0, 512);
                            if (pValue?.Length > 512) pValue = pValue.Substring(0, 512);
                            // The d and p parameters are left out entirely when nothing was
                            // collected, while Nav is always present.
                            if (!string.IsNullOrEmpty(dValue)) data += "&d=" + HttpUtility.UrlEncode(dValue);
                            if (!string.IsNullOrEmpty(pValue)) data += "&p=" + HttpUtility.UrlEncode(pValue);
                            // The date is taken in UTC, whereas the session length above is
                            // measured with local time.
                            data += "&Dt=" + HttpUtility.UrlEncode(DateTime.UtcNow.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo));
                            // Calls PostIISLog on type HPSFReport.HPSFApp from the verified
                            // executable, passing the whole query string as the only argument.
                            DynamicInvoke.Invoke(hpsfReportExePath, "HPSFReport.HPSFApp", "PostIISLog", new object[] { data });
                        }
                        catch (Exception e)
                        {
                            if (DebugLog.IsDebug) DebugLog.LogDebugMessage("SendData exception: " + e.Message);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("ReportUsageToIIS exception: " + e.Message);
            }
            finally
            {
                // Closes whichever registry key was opened, including after the early return.
                key?.Close();
            }
        }
    }
}
