/*
 * Builds the actions page for one network root cause. Every list and flag is recomputed from
 * RootCauseObject on each read, so assigning that property raises change notifications for all of
 * them. Repairs are split into attempted automatic ones and user-run ones. Their resources and
 * help links are kept only when they carry a known prefix or name a file that exists. The three
 * commands cast their parameter, record a tracking event, then launch a help topic, start a
 * resource process, or confirm a repair and move to the test-running page.
 */
using HP.SupportFramework.Common.Utilities;
using HP.SupportFramework.Localization;
using HP.SupportFramework.UI.Navigation;
using HP.SupportFramework.UI.Utilities;
using HP.SupportFramework.UI.ViewModel;
using NorlaFen.Models;
using NorlaFen.Views;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace NorlaFen.ViewModels
{
    public class ActionsVM : ViewModelBase
    {
        private ICommand m_RepairCommand;
        private ICommand m_AdditionalHelpCommand;
        private ICommand m_ResourceCommand;
        /// <summary>
        /// Null until the first read of RootCauseObject fills it, or until the setter assigns a
        /// value.
        /// </summary>
        private Models.RootCause _rootCauseObjRef;

        public ICommand RepairCommand
        {
            get { return m_RepairCommand; }
            set { m_RepairCommand = value; }
        }

        public ICommand AdditionalHelpCommand
        {
            get { return m_AdditionalHelpCommand; }
            set { m_AdditionalHelpCommand = value; }
        }

        public ICommand ResourceCommand
        {
            get { return m_ResourceCommand; }
            set { m_ResourceCommand = value; }
        }

        /// <summary>
        /// Each handler receives the command parameter as an object and casts it to the type it
        /// needs.
        /// </summary>
        public ActionsVM()
        {
            AdditionalHelpCommand = new RelayCommand(ShowAdditionalHelp);
            ResourceCommand = new RelayCommand(LaunchResource);
            RepairCommand = new RelayCommand(PerformSelectedRepair);
        }
        public Models.RootCause RootCauseObject
        {
            get
            {
                // The root cause is resolved once and cached. With no network check object a test
                // root cause is built; otherwise the shared selected root cause is used. Later
                // changes to CommonUtils.SelectedRootCause are not picked up until the setter
                // assigns a new value.
                if (_rootCauseObjRef == null)
                {
                    if (CommonUtils.NetworkCheckObj == null)
                    {
                        _rootCauseObjRef = CommonUtils.CreateTestRootCause();
                    }
                    else
                    {
                        _rootCauseObjRef = CommonUtils.SelectedRootCause;
                    }
                }
                return _rootCauseObjRef;
            }
            set {
                // Every dependent property below is computed on read, so each must be named here
                // or the view keeps showing the previous root cause's data.
                _rootCauseObjRef = value;
                OnPropertyChanged("AutoRepairs");
                OnPropertyChanged("UserRepairs");
                OnPropertyChanged("Resources");
                OnPropertyChanged("MoreInfoTopics");
                OnPropertyChanged("ShowAutoActions");
                OnPropertyChanged("ShowResources");
                OnPropertyChanged("ShowMoreInfo");
                OnPropertyChanged("TitleText");
                OnPropertyChanged("DescriptionText");
            }
        }

        public ObservableCollectionKeys<NorlaFen.Models.Repair> AutoRepairs
        {
            get
            {
                // A new collection is built on every read, holding only automatic repairs that are
                // applicable and were attempted. Items go through the base constructor, so the
                // collection's Keys stay empty.
                return new ObservableCollectionKeys<NorlaFen.Models.Repair>(RootCauseObject.Repairs.Where((Models.Repair repairObj) => { return repairObj.RepairType == ActionType.Auto && repairObj.RepairApplicable && repairObj.RepairAttempted; }));
            }            
        }

        public ObservableCollectionKeys<NorlaFen.Models.Repair> UserRepairs
        {
            get
            {
                // Every non-automatic type, AutoWithConsent included, is listed when applicable,
                // whether or not it was attempted.
                return new ObservableCollectionKeys<NorlaFen.Models.Repair>(RootCauseObject.Repairs.Where((Models.Repair repairObj) => { return repairObj.RepairType != ActionType.Auto && repairObj.RepairApplicable; }));
            }
        }

        public ObservableCollectionKeys<NorlaFen.Models.ActionResource> Resources
        {
            get
            {
                // Resources from every repair are gathered, not only the IsHPRepair ones that
                // ShowResources checks. A resource listed by two repairs is added twice.
                var RepairResources = new ObservableCollectionKeys<NorlaFen.Models.ActionResource>();
                foreach (NorlaFen.Models.Repair repair in RootCauseObject.Repairs)
                {
                    if (repair.HPResources != null)
                    {
                        foreach (NorlaFen.Models.ActionResource tmpResource in repair.HPResources)
                        {
                            bool validResource = false;
                            // CommandLine must be non-null. StartsWith is case-sensitive here, so
                            // "http" also admits "https" but not "HTTP". Any other command line
                            // must name a file that exists after environment variables expand; for
                            // example, "%SystemRoot%\x.exe" is checked as the expanded path.
                            if (tmpResource.CommandLine.StartsWith("http") || tmpResource.CommandLine.StartsWith("ms-availablenetworks"))
                            {
                                validResource = true;
                            }
                            else if (File.Exists(Environment.ExpandEnvironmentVariables(tmpResource.CommandLine)))
                            {
                                validResource = true;
                            }
                            if (validResource)
                            {
                                // Base Add(T) is used, so no key is recorded and the insert does
                                // not go through the dispatcher.
                                RepairResources.Add(tmpResource);
                            }
                        }
                    }
                }
                return RepairResources;
            }
        }

        public ObservableCollectionKeys<NorlaFen.Models.HelpLink> MoreInfoTopics
        {
            get
            {
                var HelpTopics = new ObservableCollectionKeys<NorlaFen.Models.HelpLink>();
                foreach (NorlaFen.Models.Repair repair in RootCauseObject.Repairs)
                {                    
                    if (repair.HPHelpTopics != null)
                    {
                        foreach (NorlaFen.Models.HelpLink tmpHelpTopic in repair.HPHelpTopics)
                        {
                            bool validHelpTopic = true;
                            string HelpTopicURL = tmpHelpTopic.URL;
                            // URL must be non-null because Trim runs before the check. A blank or
                            // whitespace-only URL is dropped.
                            if (string.IsNullOrEmpty(HelpTopicURL.Trim()))
                            {
                                validHelpTopic = false;
                            }
                            else if (!HelpTopicURL.ToLower().StartsWith("mshelp:") && !HelpTopicURL.StartsWith("^") && !File.Exists(CommonUtils.HelpPath + HelpTopicURL))
                            {
                                // Reached when the URL is neither an mshelp: link (prefix compared
                                // after ToLower) nor a "^" entry, and HelpPath joined to the URL
                                // with no separator added is not an existing file.
                                validHelpTopic = false;
                            }
                            if (validHelpTopic)
                            {
                                HelpTopics.Add(tmpHelpTopic);
                            }
                        }
                    }
                }
                return HelpTopics;
            }
        }

        public Boolean ShowAutoActions
        {
            get
            {
                foreach (NorlaFen.Models.Repair repair in RootCauseObject.Repairs)
                {
                    // The same test as AutoRepairs, so the panel shows only when that list has items.
                    if (repair.RepairType == NorlaFen.Models.ActionType.Auto && repair.RepairApplicable && repair.RepairAttempted)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        public Boolean ShowResources
        {
            get
            {
                foreach (NorlaFen.Models.Repair repair in RootCauseObject.Repairs)
                {
                    // Unlike Resources, only repairs marked IsHPRepair count. The prefix and file
                    // tests match Resources, and the first valid resource ends the scan with true.
                    if (repair.IsHPRepair)
                    {
                        if (repair.HPResources != null && repair.HPResources.Count > 0)
                        {
                            foreach (NorlaFen.Models.ActionResource tmpResource in repair.HPResources)
                            {
                                if (tmpResource.CommandLine.StartsWith("http") || tmpResource.CommandLine.StartsWith("ms-availablenetworks"))
                                {
                                    return true;
                                }
                                else if (File.Exists(Environment.ExpandEnvironmentVariables(tmpResource.CommandLine)))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                return false;
            }
        }

        public Boolean ShowMoreInfo
        {
            get
            {
                foreach (NorlaFen.Models.Repair repair in RootCauseObject.Repairs)
                {
                    if (repair.IsHPRepair)
                    {
                        // Applies the MoreInfoTopics URL rules to IsHPRepair repairs only and
                        // returns on the first match. The help section can therefore stay hidden
                        // while MoreInfoTopics still holds links from other repairs.
                        if (repair.HPHelpTopics != null && repair.HPHelpTopics.Count > 0)
                        {
                            foreach (NorlaFen.Models.HelpLink tmpHelpTopic in repair.HPHelpTopics)
                            {
                                string HelpTopicURL = tmpHelpTopic.URL;
                                if (!string.IsNullOrEmpty(HelpTopicURL.Trim()))
                                {
                                    if (HelpTopicURL.ToLower().StartsWith("mshelp:") || HelpTopicURL.StartsWith("^"))
                                    {
                                        return true;
                                    }
                                    else if (File.Exists(CommonUtils.HelpPath + HelpTopicURL))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
                return false;
            }
        }

        public String TitleText
        {
            get {
                String ReturnString = "";
                // A non-null HPDescription wins even when it is empty. Otherwise the NDF root
                // cause description is used, or HPTitle when that description is null or empty and
                // HPTitle is set. With both of those null, the title is null rather than an empty
                // string.
                if (RootCauseObject.HPDescription == null)
                {                    
                    ReturnString = RootCauseObject.ndfRootCauseInfoObj.pwszDescription;
                    if (String.IsNullOrEmpty(ReturnString) && RootCauseObject.HPTitle != null)
                    {
                        ReturnString = RootCauseObject.HPTitle;
                    }
                }
                else
                {
                    ReturnString = RootCauseObject.HPDescription;
                }
                return ReturnString;
            }
        }

        public String DescriptionText
        {
            get {
                String ReturnString = "";
                // The fixed wording applies when all repairs are done or the latest check reports
                // a connection. NetworkCheckObj is null when the test root cause is in use.
                if (RootCauseObject.AllRepairsDone || (CommonUtils.NetworkCheckObj != null && CommonUtils.NetworkCheckObj.IsConnected))
                {
                    ReturnString = Translations.Instance.GetTranslationFromKey("NC_Actions_Fixed");
                }
                else
                {
                    ReturnString = Translations.Instance.GetTranslationFromKey("NC_Actions_ToBeFixed");
                }
                // Prompts are appended after a space. For example, not fixed with resources and no
                // help topics gives the ToBeFixed text + " " + the resources prompt.
                if (ShowResources)
                {
                    ReturnString += " " + Translations.Instance.GetTranslationFromKey("NC_Actions_ResourcesPrompt");
                }
                if (ShowMoreInfo)
                {
                    ReturnString += " " + Translations.Instance.GetTranslationFromKey("NC_Actions_MoreInfoPrompt");
                }
                return ReturnString;
            }
        }

        public void PerformSelectedRepair(Object param)
        {
            if (DebugLog.IsDebug)
            {
                DebugLog.LogDebugMessage("Wrench button clicked", DebugLog.IndentType.None);
            }
            Report.Instance.AddTracking(41);
            // Param must be a Repair. It is stored in shared CommonUtils state before the prompt,
            // so other code reading CommonUtils.SelectedRepair sees this choice.
            CommonUtils.SelectedRepair = (Repair)param;
            String repairsDescription = "";
            // With NDF repair info, HP repairs use HPActionDescription and others use the NDF
            // description. Without it, HPActionDescription is used if non-null, and otherwise the
            // empty string.
            if (CommonUtils.SelectedRepair.NdfRepairInfoObj != null)
            {
                if (CommonUtils.SelectedRepair.IsHPRepair)
                {
                    repairsDescription = CommonUtils.SelectedRepair.HPActionDescription;
                }
                else
                {
                    repairsDescription = CommonUtils.SelectedRepair.NdfRepairInfoObj.repair.pwszDescription;
                }
            }
            else if (CommonUtils.SelectedRepair.HPActionDescription != null)
            {
                repairsDescription = CommonUtils.SelectedRepair.HPActionDescription;
            }
            String messageText = "";
            String messageTitle = "";
            // Only AutoWithConsent gets the confirmation wording. Every other repair type gets the
            // user-action wording, with the description after a blank line.
            if (CommonUtils.SelectedRepair.RepairType == ActionType.AutoWithConsent)
            {
                messageText = Translations.Instance.GetTranslationFromKey("NC_Actions_UserConfirmationPrompt") + "\r\n\r\n" + repairsDescription;
                messageTitle = Translations.Instance.GetTranslationFromKey("NC_Actions_UserConfirmationTitle");
            }
            else
            {
                messageText = Translations.Instance.GetTranslationFromKey("NC_Actions_UserActionPrompt") + "\r\n\r\n" + repairsDescription;
                messageTitle = Translations.Instance.GetTranslationFromKey("NC_Actions_UserActionTitle");
            }
            HP.SupportFramework.UI.Utilities.MessageBox.Show(messageText, messageTitle, MessageBoxButton.OKCancel, MessageBoxImage.Warning, (object sender) =>
            {
                // Asks for the test-running page with false, as MainWindowVM does on first load,
                // while its Recheck command passes true.
                Navigator.NavigateToUserControl(CommonUtils.GetTestRunningPage(false));
            }, null, null, null, "", "", "", "");
        }

        public void ShowAdditionalHelp(Object param)
        {
            if (DebugLog.IsDebug)
            {
                DebugLog.LogDebugMessage("Help topic clicked", DebugLog.IndentType.None);
            }
            // Param must be a non-null string. The mshelp: and "^" test matches MoreInfoTopics, so
            // the two tracking ids separate prefixed topics from file-based ones.
            String HelpTopicPath = (String)param;
            if (HelpTopicPath.ToLower().StartsWith("mshelp:") || HelpTopicPath.StartsWith("^"))
            {
                Report.Instance.AddTracking(42);
            }
            else
            {
                Report.Instance.AddTracking(44);
            }
            CommonUtils.LaunchHelpTopic(HelpTopicPath);
        }

        public void LaunchResource(Object param)
        {
            if (DebugLog.IsDebug)
            {
                DebugLog.LogDebugMessage("Resource button clicked", DebugLog.IndentType.None);
            }
            Report.Instance.AddTracking(43);
            // Param must be an ActionResource.
            NorlaFen.Models.ActionResource TmpResource = (NorlaFen.Models.ActionResource)param;
            String strCommandLine = TmpResource.CommandLine;
            // Tokens are matched case-sensitively and replaced by this method itself, not by
            // ExpandEnvironmentVariables as in the validity checks.
            if (strCommandLine.IndexOf("%programfiles%") >= 0)
            {
                strCommandLine = strCommandLine.Replace("%programfiles%", HP.SupportFramework.Common.AppProperties.SupportAssistantCommon.ProgramFilesPath);
            }
            if (strCommandLine.IndexOf("%SystemRoot%") >= 0)
            {
                // The "%SystemRoot%\" prefix is stripped and the rest is joined to the SystemRoot
                // variable. For example, "%SystemRoot%\System32\ncpa.cpl" with SystemRoot
                // C:\Windows becomes C:\Windows\System32\ncpa.cpl.
                strCommandLine = System.IO.Path.Combine(Environment.GetEnvironmentVariable("SystemRoot"), strCommandLine.Replace("%SystemRoot%\\", ""));
            }
            if (strCommandLine.Contains("%GatewayIP%"))
            {
                // NetworkCheckObj must be non-null here, because this substitution runs outside
                // the try block.
                strCommandLine = strCommandLine.Replace("%GatewayIP%", CommonUtils.NetworkCheckObj.GatewayIPAddress);
            }
            try
            {
                // Start failures are caught and logged only in debug mode; nothing is shown to the
                // user.
                System.Diagnostics.Process.Start(strCommandLine, TmpResource.Arguments);
            }
            catch (Exception x)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("LaunchResource exception: " + x.Message, DebugLog.IndentType.None);
                }
            }
        }
    }
}
