using HP.SupportFramework.Common.AppProperties;
using HP.SupportFramework.Common.Security;
using HP.SupportFramework.Common.Utilities;
using HP.SupportFramework.UI.Navigation;
using HP.SupportFramework.UI.ViewModel;
using NorlaFen.Models;
using NorlaFen.Views;
using NorlaFen.Views.Overlays;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NorlaFen.ViewModels
{
    public class MainWindowVM : ViewModelBase
    {
        /// <summary>
        /// Values of FeedbackContext: the page the feedback is about.
        /// </summary>
        public static class FeedBackContext
        {
            public const int NetworkDetails = 7;
            public const int Results = 8;
            public const int Actions = 9;
            public const int TestRunning = 10;
        }

        /// <summary>
        /// Path segment for the feedback client search below.
        /// </summary>
        public static readonly string HPCompanyName = "MellaDor";
        /// <summary>
        /// back command.
        /// </summary>
        private ICommand m_BackCommand;

        /// <summary>
        /// Recheck command.
        /// </summary>
        private ICommand m_RecheckCommand;

        /// <summary>
        /// private member variable for the overlay visibility property.
        /// </summary>
        private Visibility _overlayvisible;

        /// <summary>
        /// current user control for view
        /// </summary>
        private UserControl _currentusercontrol;

        /// <summary>
        /// current overlay control
        /// </summary>
        private UserControl _currentoverlaycontrol;

        /// <summary>
        /// The Close App command.
        /// </summary>
        private ICommand m_CloseApp;

        /// <summary>
        /// The about command.
        /// </summary>
        private ICommand m_DispAboutCommand;

        /// <summary>
        /// Feedback command.
        /// </summary>
        private ICommand m_FeedbackCommand;

        private string m_MessageBoxText;

        private int m_FeedbackContext;
        private bool feedbackGiven = false;

        /// <summary>
        /// Gets or sets the Back command.
        /// The command is bound to the back button and invokes the RelayCommand execute method.
        /// </summary>
        public ICommand BackCommand
        {
            get
            {
                return m_BackCommand;
            }
            set
            {
                m_BackCommand = value;
            }
        }        

        public ICommand RecheckCommand
        {
            get
            {
                return m_RecheckCommand;
            }
            set
            {
                m_RecheckCommand = value;
            }
        }

        /// <summary>
        ///  Visibility of the Overlay.
        /// </summary>
        public Visibility IsOverlayVisible
        {
            get
            {
                return _overlayvisible;
            }

            set
            {
                _overlayvisible = value;
                // Update bindings, no broadcast
                OnPropertyChanged("IsOverlayVisible");
            }
        }

        public bool BackNavigatable
        {
            get
            {
                return (CommonUtils.PreviousPage != null);
            }
        }

        public bool IsTestRunning
        {
            get { return _currentusercontrol == CommonUtils.TestRunningPage; }
        }

        public UserControl AppContent
        {
            get
            {
                if (_currentusercontrol == null)
                {
                    try
                    {
                        // In the designer a sample info page is shown; at run time the test starts
                        // here only once the welcome overlay is hidden.
                        if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                        {
                            Navigator.NavigateToUserControl(CommonUtils.GetNetworkInfoPage());
                        }
                        else if (_overlayvisible == Visibility.Collapsed)
                        {
                            // Navigation raises NavigationUpdated, which sets _currentusercontrol
                            // through the setter, so the value read just after is already the new
                            // page.
                            Navigator.NavigateToUserControl(CommonUtils.GetTestRunningPage(false));
                        }
                    }
                    catch (Exception exc)
                    {
                        // Errors from the first navigation are shown in full rather than leaving a
                        // blank window.
                        MessageBox.Show(exc.Message + "\r\n\r\n" + exc.StackTrace);
                    }
                }
                return _currentusercontrol;
            }
            set
            {
                _currentusercontrol = value;
                OnPropertyChanged("AppContent");
                // IsTestRunning and BackNavigatable depend on the current page, so they are raised
                // whenever it changes.
                OnPropertyChanged("IsTestRunning");
                OnPropertyChanged("BackNavigatable");
            }
        }

        public UserControl OverlayContent
        {
            get
            {
                if (_currentoverlaycontrol == null)
                {
                    // The welcome overlay is made on first read if none was set.
                    _currentoverlaycontrol = new WelcomeOverlay();
                }

                return _currentoverlaycontrol;
            }
            set
            {
                _currentoverlaycontrol = value;
                OnPropertyChanged("OverlayContent");
            }
        }
        /// <summary>
        ///  The Close App command.
        /// </summary>
        public ICommand CloseApp
        {
            get { return m_CloseApp; }
            set { m_CloseApp = value; }
        }

        /// <summary>
        ///  About display command.
        /// </summary>
        public ICommand DispAboutCommand
        {
            get
            {
                return m_DispAboutCommand;
            }
            set
            {
                m_DispAboutCommand = value;
            }
        }

        /// <summary>
        /// The Feedback command.
        /// </summary>
        public ICommand FeedbackCommand
        {
            get { return m_FeedbackCommand; }
            set { m_FeedbackCommand = value; }
        }

        /// <summary>
        /// Gets or sets MessageBoxText.
        /// </summary>
        public string MessageBoxText
        {
            get { return m_MessageBoxText; }
            set { m_MessageBoxText = value; }
        }

        public MainWindowVM()
        {
            // Overlay should be hidden otherwise.
            _overlayvisible = new WelcomeVM().IsHideWelcome? Visibility.Collapsed: Visibility.Visible;
            CloseApp = new RelayCommand(HandleAppExit);
            DispAboutCommand = new RelayCommand(HandleAboutCommand);
            FeedbackCommand = new RelayCommand(HandleFeedbackCommand);

            // initialize the back command
            BackCommand = new RelayCommand(HandleBackButton);
            RecheckCommand = new RelayCommand(HandleRecheckButton);

            Navigator.NavigationUpdated += this.HandleNavigationEvent;
            Navigator.OverlayVisibilityChanged += HandleOverlayVisibilityChanged;
            Navigator.OverlayContentChanged += HandleOverlayContentChanged;

            // Registered globally so other code can reach this instance; the static events also
            // keep it alive.
            CommonUtils.MainVMInstance = this;
        }

        private void HandleOverlayContentChanged(object sender, EventArgs args)
        {
            if (sender is UserControl)
            {
                this.OverlayContent = ((UserControl)sender);
            }
        }

        private void HandleOverlayVisibilityChanged(object sender, EventArgs args)
        {
            // The navigator sends the state as the sender; other sender types are ignored.
            if (sender is Boolean)
            {
                if (Convert.ToBoolean(sender))
                {
                    this.IsOverlayVisible = Visibility.Visible;
                }
                else
                {
                    this.IsOverlayVisible = Visibility.Collapsed;
                }
            }
        }
 
        /// <summary>
        /// open the FAQ pages in the xml viewer
        /// </summary>
        /// <param name="sender">not used</param>
        public void HandleAboutCommand(object sender)
        {            
            string xmlviewerPath = HPSACommon.HPSFViewerPath;

            string locale = SupportAssistantCommon.UILanguage;
            // Viewer arguments: topic name, the quoted localized HTML folder, then the resource
            // name and version.
            string args = "NorlaFen_FAQ \"" + CommonUtils.AppPath + "\\Resources\\HTML\\" + locale + "\" ResourceName=" + CommonUtils.AppName + " version=" + CommonUtils.AppVersion;

            if (DebugLog.IsDebug)
            {
                DebugLog.LogDebugMessage("Launching xml viewer: " + xmlviewerPath + " " + args, DebugLog.IndentType.None);
            }
            try
            {
                // The viewer runs unelevated and only when its signature check passes; otherwise
                // About does nothing.
                if (HP.SupportFramework.Common.Security.Validation.VerifyHPSignature(xmlviewerPath))
                {
                    CommonUtils.ExecuteProcessUnElevated(xmlviewerPath, args, "");
                }
            }
            catch (Exception exc)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception when click About :" + Environment.NewLine + exc.ToString(), DebugLog.IndentType.None);
                }
            }
        }

        public void HandleFeedbackCommand(object sender)
        {
            try
            {
                string customerFeedbackExePath = RetrieveCustomerFeedbackPath();
                if (!String.IsNullOrEmpty(customerFeedbackExePath))
                {
                    string productVersion = Assembly.GetEntryAssembly().GetName().Name + "_" + Assembly.GetEntryAssembly().GetName().Version.ToString();
                    if (!string.IsNullOrEmpty(productVersion))
                    {
                        // The current FeedbackContext is sent as the last argument.
                        string arguments = "HPTCE 2 HPSF SysConfig " + productVersion + " " + FeedbackContext.ToString();
                        LaunchCustomerFeedbackExecutable(customerFeedbackExePath, arguments);
                    }
                }
            }
            catch (Exception exc)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception when click Feedback :" + Environment.NewLine + exc.ToString(), DebugLog.IndentType.None);
                }
            }
        }
        /// <summary>
        /// Launches the Hp Customer Feedback executable with the passed in arguments
        /// </summary>
        /// <param name="path">File Path of the HP Customer Feedback Executable</param>
        /// <param name="arguments">string containing configuration data to be passed to the HP Customer Feedback client</param>
        private void LaunchCustomerFeedbackExecutable(string path, string arguments)
        {
            // An unsigned or failing executable is skipped silently.
            if (!HP.SupportFramework.Common.Security.Validation.VerifyHPSignature(path))
            {
                return;
            }
            ProcessStartInfo psi = new ProcessStartInfo() { FileName = path, Arguments = arguments };
            Process.Start(psi);
        }
        /// <summary>
        /// Determines the presence of Hp customer feedback client
        /// </summary>
        /// <returns>File Path of the HP Customer Feedback Executable</returns>
        private string RetrieveCustomerFeedbackPath()
        {
            string programFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            string programFilesX86Path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            // Silverlight feedback client
            string sfClientPath = @"\MellaDor\HP Customer Feedback\HPCF.exe";
            // Silverlight feedback client updated path
            string sfUpdatedClientPath = @"\" + HPCompanyName + @"\HP Support Framework\Resources\HPCF.exe";

            // Newer location first, then the older one, x86 before native in each; empty when none
            // exist.
            if (File.Exists(programFilesX86Path + sfUpdatedClientPath))
            {
                return programFilesX86Path + sfUpdatedClientPath;
            }
            else if (File.Exists(programFilesPath + sfUpdatedClientPath))
            {
                return programFilesPath + sfUpdatedClientPath;
            }
            else if (File.Exists(programFilesX86Path + sfClientPath))
            {
                return programFilesX86Path + sfClientPath;
            }
            else if (File.Exists(programFilesPath + sfClientPath))
            {
                return programFilesPath + sfClientPath;
            }
            else
            {
                return string.Empty;
            }
        }

        public int FeedbackContext
        {
            get
            {
                return m_FeedbackContext;
            }
            set
            {
                m_FeedbackContext = value;
                OnPropertyChanged("FeedbackContext");
            }
        }

        /// <summary>
        /// Closes the application
        /// </summary>
        /// <param name="sender">not used</param>
        private void HandleAppExit(object sender)
        {
            App.Current.Shutdown(0);
        }

        private void LaunchCustomerFeedback()
        {
            Application.Current.Shutdown(0);
        }

        /// <summary>
        /// handle the Back button click event to navigate to the previously viewed page.
        /// </summary>
        /// <param name="sender">not used</param>
        private void HandleBackButton(object sender)
        {
            Report.Instance.AddTracking(6);
            // Goes to the page CommonUtils recorded as previous; the button only shows when
            // BackNavigatable is true.
            Navigator.NavigateToUserControl(CommonUtils.GetPreviousPage());
        }

        /// <summary>
        /// handle the Recheck button click event to navigate to the running test page.
        /// </summary>
        /// <param name="sender">not used</param>
        private void HandleRecheckButton(object sender)
        {
            Report.Instance.AddTracking(3);
            // The last run's errors are reported before the new run replaces them.
            CommonUtils.ReportNetworkErrors(CommonUtils.NetworkCheckObj);
            Navigator.NavigateToUserControl(CommonUtils.GetTestRunningPage(true));
        }

        /// <summary>
        /// handle event of Navigator.Update so the App will navigate to the new page.
        /// </summary>
        /// <param name="sender">the sender of the event. which is set to a UserControl to navigate to.</param>
        /// <param name="args">not used</param>
        public void HandleNavigationEvent(object sender, EventArgs args)
        {
            // The navigator sends the target page as the sender; any other type throws the cast.
            this.AppContent = ((UserControl)sender);
        }
    }
}
