/*
 * Collects usage and diagnostic properties during a session and sends them in one report through
 * the reporting library, but only when the user has opted in. The constructor creates the report
 * sender and a property container. Tracking and diagnostic calls then add indexed properties to
 * that container as the session runs. sendReportData appends six fixed properties (name, version,
 * a zero value, launch point, elapsed time, result) and sends everything. Each property type keeps
 * its own running index counter on the instance.
 */
using System;
using System.Threading;
using System.Reflection;
using HP.SupportFramework.Common.Utilities;
using HP.SupportFramework.HPSFReporting;

namespace NorlaFen.Models
{
    internal class DataReporting
    {
        public Reporting SessionReporting;
        ApplicationData sessionReportingData;

        /// <summary>
        /// Set when the instance is created; sendReportData measures the session length from this
        /// moment.
        /// </summary>
        private DateTime sessionStartTime = DateTime.Now;

        /// <summary>
        /// Per-type index counters start at -1, so the first incremented value, and thus the first
        /// index of each type, is 0.
        /// </summary>
        private int bPropertyCount = -1;
        private int dPropertyCount = -1;
        private int pPropertyCount = -1;

        /// <summary>
        /// A failure while creating the reporting objects is only logged in debug mode. The fields
        /// then stay null, and the null checks in the add methods skip adding properties.
        /// </summary>
        public DataReporting()
        {
            try
            {
                SessionReporting = new Reporting();
                sessionReportingData = new ApplicationData();
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Error instantiating reporting object: " + ex.Message);
                }
            }
            
        }

        public bool IsOpted
        {
            get
            {
                // Opted in means the sender exists and its getCIP value equals 1; sendReportData
                // applies the same value test before sending.
                return ((SessionReporting != null) && (SessionReporting.getCIP() == 1));
            }
        }
        public void addTracking(int uiIndex)
        {
            _Property btnProperty = new _Property();
            btnProperty.Value = uiIndex.ToString();
            // The counter is incremented atomically and the new value becomes the index, so
            // successive calls give 0, 1, 2. In the normal case the Max against the counter minus
            // one yields that incremented value.
            btnProperty.Index = Math.Max(Interlocked.Increment(ref bPropertyCount), bPropertyCount - 1);
            btnProperty.Type = "b";
            if (sessionReportingData != null)
            {
                sessionReportingData.addProperty(btnProperty);
            }
        }

        public void addDiagCode(string diagCode)
        {
            // Codes over 12 characters are recorded twice: the full code as a "p" property and its
            // first 12 characters as the "d" property. For example, a 15-character code gives a
            // 15-character p value and a 12-character d value.
            if (diagCode.Length > 12)
            {
                _Property diagCodeFullProperty = new _Property();
                diagCodeFullProperty.Value = diagCode;

                diagCode = diagCode.Substring(0, 12);

                diagCodeFullProperty.Index = Math.Max(Interlocked.Increment(ref pPropertyCount), pPropertyCount - 1);
                diagCodeFullProperty.Type = "p";
                if (sessionReportingData != null)
                {
                    sessionReportingData.addProperty(diagCodeFullProperty);
                }
            }
            

            _Property dProperty = new _Property();
            dProperty.Value = diagCode;
            dProperty.Index = Math.Max(Interlocked.Increment(ref dPropertyCount), dPropertyCount - 1);
            dProperty.Type = "d";
            if (sessionReportingData != null)
            {
                sessionReportingData.addProperty(dProperty);
            }
        }

        public string sendReportData(string appName, string resultString)
        {
            // Returns a message instead of throwing when the container is missing, and an empty
            // string when the user is not opted in.
            if (sessionReportingData == null) { return "sessionReportingData Is Nothing"; }
            if (SessionReporting.getCIP() != 1) { return ""; }

            try
            {

                _Property appNameProperty = new _Property();
                appNameProperty.Value = appName;
                appNameProperty.Index = 0;
                appNameProperty.Type = "a";

                _Property versionProperty = new _Property();
                versionProperty.Value = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                versionProperty.Index = 1;
                versionProperty.Type = "a";

                _Property uninstallTimeProperty = new _Property();
                uninstallTimeProperty.Value = "0";
                uninstallTimeProperty.Index = 2;
                uninstallTimeProperty.Type = "a";

                _Property launchPointProperty = new _Property();
                launchPointProperty.Value = getLaunchPoint();
                launchPointProperty.Index = 3;
                launchPointProperty.Type = "a";

                TimeSpan sessionLength = DateTime.Now  - sessionStartTime;
                var sessionLengthText = String.Format("{0:00}.{1:00}.{2:00}.{3:00}", sessionLength.Days, sessionLength.Hours, sessionLength.Minutes, sessionLength.Seconds);
                _Property sessionTimeProperty = new _Property();
                sessionTimeProperty.Value = sessionLengthText;
                sessionTimeProperty.Index = 4;
                sessionTimeProperty.Type = "a";

                _Property resultProperty = new _Property();
                resultProperty.Value = resultString;
                resultProperty.Index = 5;
                resultProperty.Type = "a";

                sessionReportingData.addProperty(appNameProperty);
                sessionReportingData.addProperty(versionProperty);
                sessionReportingData.addProperty(uninstallTimeProperty);
                sessionReportingData.addProperty(launchPointProperty);
                sessionReportingData.addProperty(sessionTimeProperty);
                sessionReportingData.addProperty(resultProperty);
                
                SessionReporting.sendReport(sessionReportingData, 0);
            }
            catch (Exception ex)
            {
                // Any exception while building or sending is returned as its message instead of
                // propagating.
                return ex.Message;
            }

            // After a send, the result is whatever error text the sender reports.
            return SessionReporting.getSendError();
        }

        private string getLaunchPoint()
        {
            string launchPoint = "0";
            // The array holds the program name as its first element, so the loop checks that too.
            var args = Environment.GetCommandLineArgs();
            for (int i = 0; i <= (args.Length - 1); i++)
            {
                var arg = args[i];
                // A "/p" switch, in any case, takes the next argument as the launch point if it
                // parses as an integer and otherwise resets it to "0". A "/p" with nothing after
                // it keeps the current value, and scanning stops either way.
                if ((arg.ToLower().Equals("/p")))
                {
                    if ((args.Length <= i + 1))
                        break;
                    int param = 0;
                    launchPoint = args[i + 1];
                    if (Int32.TryParse(launchPoint, out param))
                        break;
                    launchPoint = "0";
                    break;
                }
                var splitStr = arg.Split(new[] { ':' }, 2);
                // Any argument of the form "norlafen:..." (case-insensitive) sets the launch point
                // to "62". This applies only to arguments processed before a "/p", because "/p"
                // ends the loop.
                if ((splitStr.Length > 1) && (splitStr[0].Trim().ToUpper() == "norlafen".ToUpper()))
                {
                    launchPoint = "62";
                }
            }
            return launchPoint;
        }
    }
}
