using System;
using System.Windows;
using NorlaFen.Models;

namespace NorlaFen
{
    public partial class App : Application
    {
        private readonly DateTime _sessionStartTime = DateTime.Now;

        /// <summary>
        /// When a check ran, its errors are reported (once) and then the usage of this session.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            if (CommonUtils.NetworkCheckObj != null)
            {
                CommonUtils.ReportNetworkErrors(CommonUtils.NetworkCheckObj);
                Report.Instance.ReportUsageToIIS(_sessionStartTime);
            }
            base.OnExit(e);
        }
    }
}
