/*
 * Backs the results screen after a network scan by reading the shared scan object in
 * CommonUtils.NetworkCheckObj. It turns that object's connection state, root causes and repair
 * flags into visibility flags, a localized description and the list of root causes to show. When
 * that object is null, a single sample root cause from CommonUtils.CreateTestRootCause and the
 * issues-found text are shown instead, so the screen still renders. Three commands each log and
 * track a click, then do one of three things: open the actions page for a chosen root cause, open
 * the network info page, or launch a support protocol URI. Failures in those steps are only
 * logged.
 */
using HP.SupportFramework.Common.Utilities;
using HP.SupportFramework.Localization;
using HP.SupportFramework.UI.Navigation;
using HP.SupportFramework.UI.ViewModel;
using NorlaFen.Models;
using System;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace NorlaFen.ViewModels
{
    public class ResultsVM : ViewModelBase
    {
        #region Commands

        ICommand m_RootCauseDetailsCommand;
        public ICommand RootCauseDetailsCommand
        {
            get { return m_RootCauseDetailsCommand; }
            set { m_RootCauseDetailsCommand = value; }
        }

        ICommand m_NetworkInfoCommand;
        public ICommand NetworkInfoCommand
        {
            get { return m_NetworkInfoCommand; }
            set { m_NetworkInfoCommand = value; }
        }

        ICommand m_ContactSupportCommand;
        public ICommand ContactSupportCommand
        {
            get { return m_ContactSupportCommand; }
            set { m_ContactSupportCommand = value; }
        }

        #endregion Commands

        public ResultsVM()
        {
            // Each button's command parameter reaches its handler as sender. ShowActions casts it
            // to RootCause, so that command has to be bound with a root cause as its parameter.
            RootCauseDetailsCommand = new RelayCommand(ShowActions);
            NetworkInfoCommand = new RelayCommand(NetworkInfo);
            ContactSupportCommand = new RelayCommand(ContactSupport);
        }

        #region private variables

        /// <summary>
        /// Caches the sample list built when no scan object exists, so repeated reads return the
        /// same collection instead of a new one each time.
        /// </summary>
        private ObservableCollectionKeys<RootCause> testData;

        #endregion private variables

        public ObservableCollectionKeys<RootCause> RootCauses
        {
            get
            {
                // Built only on the first read with no scan object. Later reads return the cached
                // list, and once a scan object appears its own RootCauses list is returned
                // instead.
                if (CommonUtils.NetworkCheckObj == null && testData == null)
                {
                    testData = new ObservableCollectionKeys<RootCause>();
                    RootCause testRootCause = CommonUtils.CreateTestRootCause();
                    testData.Add(testRootCause.HPTitle, testRootCause);
                    return testData;
                }
                return CommonUtils.NetworkCheckObj != null ? CommonUtils.NetworkCheckObj.RootCauses : testData;
            }
        }

        /// <summary>
        /// Connected: the list shows only when root causes were found and repairs were run
        /// (RepairsDone). Disconnected: it shows whenever at least one root cause exists, whether
        /// or not repairs ran.
        /// </summary>
        public bool ShowRootCauses
        {
            get
            {
                if (CommonUtils.NetworkCheckObj == null) // this is just for testing purposes
                {
                    return true;
                }
                if (CommonUtils.NetworkCheckObj.IsConnected)
                {
                    if (CommonUtils.NetworkCheckObj.RootCauses.Count > 0 && CommonUtils.NetworkCheckObj.RepairsDone)
                    {
                        return true;
                    }
                }
                else
                {
                    if (CommonUtils.NetworkCheckObj.RootCauses.Count > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// False with no scan object, as for the sample list, which has repairs left to try.
        /// </summary>
        public bool ShowContactHP
        {
            get
            {
                // The second term covers being offline with nothing diagnosed. For example,
                // disconnected with zero root causes gives true here even though RepairsExhausted
                // is false in that case.
                return RepairsExhausted || (!IsInternetConnected && CommonUtils.NetworkCheckObj != null && CommonUtils.NetworkCheckObj.RootCauses.Count == 0);
            }
        }

        public bool IsInternetConnected
        {
            get
            {
                return CommonUtils.NetworkCheckObj != null && CommonUtils.NetworkCheckObj.IsConnected;
            }
        }

        /// <summary>
        /// True only while disconnected with at least one root cause (through ShowRootCauses) and
        /// every root cause reporting AllRepairsDone. For example, two causes with one still
        /// untried give false. Being connected always gives false.
        /// </summary>
        public bool RepairsExhausted
        {
            get
            {
                if (ShowRootCauses && CommonUtils.NetworkCheckObj != null)
                {
                    bool isExhausted = true;

                    // The loop clears the flag only when offline; when connected the flag is never
                    // read, because the result below is returned only offline.
                    foreach (RootCause rc in CommonUtils.NetworkCheckObj.RootCauses)
                    {
                        if (!CommonUtils.NetworkCheckObj.IsConnected && !rc.AllRepairsDone)
                        {
                            isExhausted = false;
                        }
                    }

                    if (!CommonUtils.NetworkCheckObj.IsConnected)
                    {
                        if (isExhausted)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// A fresh collection is built on every read. It is taken from a new TextBlock because
        /// InlineCollection has no public constructor, and Clear starts it empty.
        /// </summary>
        public InlineCollection Description
        {
            get
            {
                InlineCollection descriptionInlines = new TextBlock().Inlines;
                descriptionInlines.Clear();
                string beforeText = string.Empty;

                // With no scan object, the issues-found text is added whole, without the % split
                // done in the offline branch below.
                if (CommonUtils.NetworkCheckObj == null)
                {
                    descriptionInlines.Add(new Run() { Text = Translations.Instance.GetTranslationFromKey("NC_Results_IssuesFound") });
                }
                else
                {
                    if (CommonUtils.NetworkCheckObj.IsConnected)
                    {
                        // Connected: the first run says issues were fixed only when root causes
                        // existed and repairs were run; otherwise it reports that no issues were
                        // found.
                        if (CommonUtils.NetworkCheckObj.RootCauses.Count > 0 && CommonUtils.NetworkCheckObj.RepairsDone)
                        {
                            descriptionInlines.Add(new Run() { Text = Translations.Instance.GetTranslationFromKey("NC_Results_FixedText") });
                        }
                        else
                        {
                            descriptionInlines.Add(new Run() { Text = Translations.Instance.GetTranslationFromKey("NC_Results_NoIssues") });
                        }

                        // When a host or URL was given to test, a successful test appends a phrase
                        // and then hostOnlyUrl as its own inline. A failed test adds its phrase
                        // only if root causes exist.
                        if (!string.IsNullOrEmpty(CommonUtils.NetworkCheckObj.hostOrURLToTest))
                        {
                            if (CommonUtils.NetworkCheckObj.IsUrlTestSuccess)
                            {
                                descriptionInlines.Add(new Run() { Text = " " + Translations.Instance.GetTranslationFromKey("NC_Results_FixedIEURL") + " " });
                                descriptionInlines.Add(CommonUtils.NetworkCheckObj.hostOnlyUrl);
                            }
                            else if (CommonUtils.NetworkCheckObj.RootCauses.Count > 0)
                            {
                                descriptionInlines.Add(new Run() { Text = " " + Translations.Instance.GetTranslationFromKey("NC_Results_FailedIEURL") });
                            }
                        }
                    }
                    else
                    {
                        // Offline: both RepairsExhausted and an empty root-cause list lead to the
                        // all-attempted text.
                        if (RepairsExhausted || CommonUtils.NetworkCheckObj.RootCauses.Count == 0)
                        {
                            descriptionInlines.Add(new Run() { Text = Translations.Instance.GetTranslationFromKey("NC_Results_IssuesAllAttempted") });
                        }
                        else
                        {
                            // The translation is split at its first and second %, and the span
                            // between them is replaced by an image. For example, "Click %x% to
                            // repair" becomes "Click ", the image, " to repair".
                            string descriptionRaw = Translations.Instance.GetTranslationFromKey("NC_Results_IssuesFound");
                            int index = descriptionRaw.IndexOf("%");
                            int lastIndex = descriptionRaw.IndexOf("%", index + 1);
                            beforeText = descriptionRaw.Substring(0, index);
                            descriptionInlines.Add(new Run() { Text = beforeText });
                            // The image sits inside the running text through the InlineUIContainer
                            // added below.
                            Image image = CommonUtils.GetImageFrom("Standard", 20, 0, 0, -6);

                            // In right-to-left layouts the image is mirrored horizontally about
                            // its centre: the origin is set to (0.5, 0.5) and the ScaleTransform
                            // is (-1, 1).
                            if (CommonUtils.IsRTL)
                            {
                                image.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
                                image.RenderTransform = new ScaleTransform(-1, 1);
                            }
                            descriptionInlines.Add(new InlineUIContainer(image));
                            descriptionInlines.Add(new Run() { Text = descriptionRaw.Substring(lastIndex + 1) });
                        }
                    }
                }
                return descriptionInlines;
            }
        }

        /// <summary>
        /// Runs from RootCauseDetailsCommand. It logs, records a tracking entry and stores the
        /// clicked root cause in CommonUtils.SelectedRootCause before navigating, so the selection
        /// is already set when the actions page is requested.
        /// </summary>
        public void ShowActions(object sender)
        {
            if (DebugLog.IsDebug)
            {
                DebugLog.LogDebugMessage("RootCause button clicked", DebugLog.IndentType.None);
            }
            Report.Instance.AddTracking((int)Report.Commands.RootcauseButton);
            // The cast sits outside the try, so a parameter that is not a RootCause throws
            // InvalidCastException out of this method.
            CommonUtils.SelectedRootCause = ((RootCause)sender);

            try
            {
                // Navigation errors are caught and only logged in debug mode, so the current
                // screen stays in place.
                Navigator.NavigateToUserControl(CommonUtils.GetActionsPage());
            }
            catch (Exception x)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("ShowActions exception: " + x.Message, DebugLog.IndentType.None);
                }
            }
        }

        /// <summary>
        /// Runs from NetworkInfoCommand: logs, tracks the click and navigates to the network info
        /// page. The sender is not used.
        /// </summary>
        public void NetworkInfo(object sender)
        {
            if (DebugLog.IsDebug)
            {
                DebugLog.LogDebugMessage("NetworkInfo button clicked", DebugLog.IndentType.None);
            }
            Report.Instance.AddTracking((int)Report.Commands.NetworkInfoButton);
            try
            {
                Navigator.NavigateToUserControl(CommonUtils.GetNetworkInfoPage());
            }
            catch (Exception x)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("NetworkInfo exception: " + x.Message, DebugLog.IndentType.None);
                }
            }
        }

        /// <summary>
        /// Launches one of two protocol URIs through the shell, chosen by
        /// HPSACommon.IsHPSA9OrHigher. UseShellExecute hands the URI to whatever handler is
        /// registered for it, and any launch failure is only logged.
        /// </summary>
        public void ContactSupport(object sender)
        {
            if (DebugLog.IsDebug)
            {
                DebugLog.LogDebugMessage("ContactSupport button clicked", DebugLog.IndentType.None);
            }
            Report.Instance.AddTracking((int)Report.Commands.ContactSupportButton);

            try
            {
                if (HP.SupportFramework.Common.Utilities.HPSACommon.IsHPSA9OrHigher)
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = "hpsupportassistant://getassist", UseShellExecute = true });
                }
                else
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = "hpx://support/device", UseShellExecute = true });
                }
            }
            catch (Exception x)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("ContactSupport exception: " + x.Message, DebugLog.IndentType.None);
                }
            }
        }
    }
}
