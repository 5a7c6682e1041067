/*
 * Shared static state and helpers for a WPF network-diagnostics app. It holds the app paths and
 * locale, caches the page controls and the selected root cause and repair, and builds those pages
 * on demand while updating the main view model's feedback context and the report's tracking flags.
 * It reads a custom-protocol launch argument, opens help topics in a COM help pane or in an
 * external viewer started through the desktop shell, and looks up UI and defect-code translations.
 * After diagnostics, ReportNetworkErrors feeds root-cause codes into the report once per
 * NetworkDiag and calls LogDiagnosticData, which writes a text log of the network state, root
 * causes and repairs. MainVMInstance must be assigned before any page getter runs, and
 * NetworkCheckObj before LogDiagnosticData or a resetting GetTestRunningPage, because they are
 * dereferenced without null checks.
 */
using Validation = HP.SupportFramework.Common.Security.Validation;
using HP.SupportFramework.Common;
using HP.SupportFramework.Common.AppProperties;
using HP.SupportFramework.Common.Security;
using HP.SupportFramework.Common.Utilities;
using HP.SupportFramework.Localization;
using NorlaFen.ViewModels;
using NorlaFen.Views.Controls;
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Xml;

namespace NorlaFen.Models
{
    partial class CommonUtils
    {
        /// <summary>
        /// Nested COM IServiceProvider. Inside CommonUtils it hides System.IServiceProvider, so the
        /// cast in ExecuteProcessUnElevated resolves to this interface. QueryService returns the
        /// interface asked for by riid from the service named by guidService.
        /// </summary>
        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [Guid("6d5140c1-7436-11ce-8034-00aa006009fa")]
        interface IServiceProvider
        {
            /// <summary>
            /// The result is marshalled as a COM interface pointer, so the caller can cast the
            /// returned object straight to the requested interface type.
            /// </summary>
            [return: MarshalAs(UnmanagedType.Interface)]
            object QueryService(ref Guid guidService, ref Guid riid);
        }

        /// <summary>
        /// IUnknown-based interface whose methods are bound by vtable position, not by name. The
        /// twelve placeholder methods fill the slots ahead of QueryActiveShellView. Removing or
        /// reordering any of them would make the call land on a different method.
        /// </summary>
        [ComImport,
         Guid("000214E2-0000-0000-C000-000000000046"),
         InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        interface IShellBrowser
        {
            /// <remarks>
            /// This method appears in the vtable of the window
            /// that implements this interface. Not even a stub.
            /// </remarks>
            void VTableGap01();
            /// <remarks>
            /// This method appears in the vtable of the window
            /// that implements this interface. Not even a stub.
            /// </remarks>
            void VTableGap02();
            /// <remarks>
            /// This method appears in the vtable of the window
            /// that implements this interface. Not even a stub.
            /// </remarks>
            void VTableGap03();
            /// <remarks>
            /// This method appears in the vtable of the window
            /// that implements this interface. Not even a stub.
            /// </remarks>
            void VTableGap04();
            /// <remarks>
            /// This method appears in the vtable of the window
            /// that implements this interface. Not even a stub.
            /// </remarks>
            void VTableGap05();
            /// <remarks>
            /// This method appears in the vtable of the window
            /// that implements this interface. Not even a stub.
            /// </remarks>
            void VTableGap06();
            /// <remarks>
            /// This method appears in the vtable of the window
            /// that implements this interface. Not even a stub.
            /// </remarks>
            void VTableGap07();
            /// <remarks>
            /// This method appears in the vtable of the window
            /// that implements this interface. Not even a stub.
            /// </remarks>
            void VTableGap08();
            /// <remarks>
            /// This method appears in the vtable of the window
            /// that implements this interface. Not even a stub.
            /// </remarks>
            void VTableGap09();
            /// <remarks>
            /// This method appears in the vtable of the window
            /// that implements this interface. Not even a stub.
            /// </remarks>
            void VTableGap10();
            /// <remarks>
            /// This method appears in the vtable of the window
            /// that implements this interface. Not even a stub.
            /// </remarks>
            void VTableGap11();
            /// <remarks>
            /// This method appears in the vtable of the window
            /// that implements this interface. Not even a stub.
            /// </remarks>
            void VTableGap12();

            /// <summary>
            /// Returns the browser's currently active shell view; ExecuteProcessUnElevated calls
            /// GetItemObject on the result.
            /// </summary>
            IShellView QueryActiveShellView();

            // skip remaining methods
        }

        /// <summary>
        /// Dispatch-only interface, so its members are invoked through IDispatch rather than a
        /// vtable. That is why declaring only the needed Application property is enough.
        /// </summary>
        [ComImport]
        [Guid("E7A1AF80-4D96-11CF-960C-0080C7F4EE85")]
        [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)] // *NOT* InterfaceIsDual
        interface IShellFolderViewDual
        {
            /// <summary>
            /// Read by ExecuteProcessUnElevated and cast to IShellDispatch2 to reach ShellExecute.
            /// </summary>
            object Application
            {
                [return: MarshalAs(UnmanagedType.IDispatch)]
                get;
            }
        }
        /// <summary>
        /// Follows the same vtable layout rule as IShellBrowser: the twelve placeholders keep
        /// GetItemObject in its slot.
        /// </summary>
        [
        ComImport,
        Guid("000214E3-0000-0000-C000-000000000046"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown)
        ]
        interface IShellView
        {
            /// <remarks>
            /// This method appears in the vtable of the window
            /// that implements this interface. Not even a stub.
            /// </remarks>
            void VTableGap01();
            /// <remarks>
            /// This method appears in the vtable of the window
            /// that implements this interface. Not even a stub.
            /// </remarks>
            void VTableGap02();
            /// <remarks>
            /// This method appears in the vtable of the window
            /// that implements this interface. Not even a stub.
            /// </remarks>
            void VTableGap03();
            /// <remarks>
            /// This method appears in the vtable of the window
            /// that implements this interface. Not even a stub.
            /// </remarks>
            void VTableGap04();
            /// <remarks>
            /// This method appears in the vtable of the window
            /// that implements this interface. Not even a stub.
            /// </remarks>
            void VTableGap05();
            /// <remarks>
            /// This method appears in the vtable of the window
            /// that implements this interface. Not even a stub.
            /// </remarks>
            void VTableGap06();
            /// <remarks>
            /// This method appears in the vtable of the window
            /// that implements this interface. Not even a stub.
            /// </remarks>
            void VTableGap07();
            /// <remarks>
            /// This method appears in the vtable of the window
            /// that implements this interface. Not even a stub.
            /// </remarks>
            void VTableGap08();
            /// <remarks>
            /// This method appears in the vtable of the window
            /// that implements this interface. Not even a stub.
            /// </remarks>
            void VTableGap09();
            /// <remarks>
            /// This method appears in the vtable of the window
            /// that implements this interface. Not even a stub.
            /// </remarks>
            void VTableGap10();
            /// <remarks>
            /// This method appears in the vtable of the window
            /// that implements this interface. Not even a stub.
            /// </remarks>
            void VTableGap11();
            /// <remarks>
            /// This method appears in the vtable of the window
            /// that implements this interface. Not even a stub.
            /// </remarks>
            void VTableGap12();

            /// <summary>
            /// aspectOfView selects which part of the view is wanted (ExecuteProcessUnElevated
            /// passes SVGIO_BACKGROUND). riid names the interface to return.
            /// </summary>
            [return: MarshalAs(UnmanagedType.Interface)]
            object GetItemObject(uint aspectOfView, ref Guid riid);

            // skip remaining methods
        }

        /// <summary>
        /// Obtained by casting a new CShellWindows. FindWindowSW is called late-bound through
        /// IDispatch.
        /// </summary>
        [ComImport,
        Guid("85CB6900-4D95-11CF-960C-0080C7F4EE85"),
        InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        interface IShellWindows
        {
            /// <summary>
            /// Both location arguments are marshalled as VARIANTs, and pHWND receives the handle of
            /// the window found. ExecuteProcessUnElevated uses it to find the desktop window and
            /// asks for a dispatch result through the options flag.
            /// </summary>
            [return: MarshalAs(UnmanagedType.IDispatch)]
            object FindWindowSW(
                [MarshalAs(UnmanagedType.Struct)]
                    ref object pvarloc,
                [MarshalAs(UnmanagedType.Struct)]
                    ref object pvarlocRoot,
                int swClass,
                out int pHWND,
                int swfwOptions);
        }

        /// <summary>
        /// The ShellWindows coclass; created and cast to IShellWindows.
        /// </summary>
        [ComImport]
        [Guid("9BA05972-F6A8-11CF-A442-00A0C90A8F39")]
        class CShellWindows
        {
        }

        /// <summary>
        /// Only its interface id is read.
        /// </summary>
        [ComImport]
        [Guid("00020400-0000-0000-C000-000000000046")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        interface IDispatch
        {
        }

        /// <summary>
        /// Declares only ShellExecute. As a dispatch interface, the call goes through IDispatch,
        /// and every argument except the file is passed as a VARIANT.
        /// </summary>
        [ComImport]
        [Guid("A4C6892C-3BA9-11D2-9DEA-00C04FB16162")]
        [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        public interface IShellDispatch2
        {
            /// <summary>
            /// ExecuteProcessUnElevated passes the argument string, the working directory, an empty
            /// operation and SW_SHOWNORMAL into these four VARIANT slots.
            /// </summary>
            void ShellExecute(
                [MarshalAs(UnmanagedType.BStr)] string File,
                [MarshalAs(UnmanagedType.Struct)] object vArgs,
                [MarshalAs(UnmanagedType.Struct)] object vDir,
                [MarshalAs(UnmanagedType.Struct)] object vOperation,
                [MarshalAs(UnmanagedType.Struct)] object vShow
                );
        }

        public static string AppName = "NorlaFen";
        /// <summary>
        /// Version of the executing assembly, read once when the type initializes.
        /// </summary>
        public static string AppVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        /// <summary>
        /// Directory of the executing assembly: everything before the last backslash of its
        /// location. A location with no backslash would make Substring throw inside the static
        /// initializer.
        /// </summary>
        public static string AppPath = Assembly.GetExecutingAssembly().Location.Substring(0, Assembly.GetExecutingAssembly().Location.LastIndexOf("\\"));
        /// <summary>
        /// Captured once when the type initializes. Code that reads
        /// SupportAssistantCommon.UILanguage directly (IsRTL, LaunchHelpTopic, defect-code loading)
        /// sees later changes; this field does not.
        /// </summary>
        public static string CurrentLocale = SupportAssistantCommon.UILanguage;

        /// <summary>
        /// Built from AppPath and CurrentLocale, which are set first because static field
        /// initializers in one file run in textual order. Moving this line above them would leave
        /// those parts empty.
        /// </summary>
        public static string HelpPath = AppPath + "\\Resources\\HTML\\" + CurrentLocale + "\\";

        public static Translations HPSATrans = new Translations();

        /// <summary>
        /// Scheme name that GetUrlFromProtocolLaunch matches case-insensitively against the first
        /// command-line argument.
        /// </summary>
        public const string UrlProtocol = "norlafen";

        private static MainWindow m_MainWindowInstance;
        /// <summary>
        /// Diagnostic session read by LogDiagnosticData and reset by GetTestRunningPage(true). It
        /// must be assigned before either runs.
        /// </summary>
        public static NetworkDiag NetworkCheckObj;
        public static XmlNode NCTransNode;

        /// <summary>
        /// One-shot back target. GetNetworkInfoPage and GetActionsPage set it; GetResultsPage,
        /// GetTestRunningPage and GetPreviousPage clear it.
        /// </summary>
        public static UserControl PreviousPage;
        /// <summary>
        /// Cached page instances. GetTestRunningPage discards all of them; each other getter
        /// creates its page lazily and reuses it until the next reset.
        /// </summary>
        public static TestRunning TestRunningPage;
        public static NetworkInfo NetworkInfoPage;
        public static Results ResultsPage;
        public static Actions ActionsPage;
        /// <summary>
        /// Must be set before any page getter is called, since each one writes its FeedbackContext
        /// without a null check.
        /// </summary>
        public static MainWindowVM MainVMInstance;

        public static int CurrentPage = 0;
        /// <summary>
        /// Cleared only by GetTestRunningPage(true). GetActionsPage hands it to a reused Actions
        /// page.
        /// </summary>
        public static RootCause SelectedRootCause = null;
        public static Repair SelectedRepair = null;

        /// <summary>
        /// Builds a BitmapImage whose source is src. UriSource must be set between BeginInit and
        /// EndInit to take effect. Relative or absolute URIs are accepted; a string that is not a
        /// valid URI makes the Uri constructor throw.
        /// </summary>
        public static BitmapImage GetBitMapImageFrom(string src)
        {
            // Define a BitmapImage object named bi.
            var bi = new BitmapImage();

            // BeginInit(), EndInit(), and the UriSource method are used to set the properties of the BitmapImage object such as the image file path.
            bi.BeginInit();
            bi.UriSource = new Uri(src, UriKind.RelativeOrAbsolute);
            bi.EndInit();

            return bi;

        }

        /// <summary>
        /// Creates an Image from either a URI or a resource key. A zero width, height or pair of
        /// margins means the default is left in place. Example: GetImageFrom("Logo", 32) binds the
        /// resource "Logo", sets the width to 32, and leaves height and margin unset.
        /// </summary>
        public static Image GetImageFrom(string src, int width = 0, int height = 0, int topMargin = 0, int bottomMargin = 0)
        {
            Image image = new Image();
            // UniformToFill keeps the aspect ratio and crops whatever overflows the size that was
            // set.
            image.Stretch = Stretch.UniformToFill;
            // A slash marks src as a path or pack URI; anything else is taken as a resource key.
            if (src.Contains("/"))
            {
                image.Source = GetBitMapImageFrom(src);
            }
            else
            {
                // Dynamic resource reference: the image follows any later replacement of the
                // resource with this key and shows nothing if no such key exists.
                image.SetResourceReference(Image.SourceProperty, src);
            }

            if(width != 0)
            {
                image.Width = width;
            }

            if (height != 0)
            {
                image.Height = height;
            }

            // Only top and bottom margins can be set; left and right are always zero.
            if (topMargin != 0 || bottomMargin != 0)
            {
                image.Margin = new Thickness(0, topMargin, 0, bottomMargin);
            }

            return image;

        }

        /// <summary>
        /// Builds an in-memory root cause with two sample repairs, without running diagnostics. The
        /// first is an automatic repair marked attempted and successful, with one resource and one
        /// help link. The second is a user-action repair whose resource and help link have empty
        /// paths. Both repairs are built from the same default RepairInfoEx and a null XML node.
        /// </summary>
        public static RootCause CreateTestRootCause()
        {
            NDFInterface.RootCauseInfo ndfRootCauseInfoObj = new NDFInterface.RootCauseInfo();
            XmlDocument xDoc = null;
            // The NDF structure is default and the XML document null; index 0 and "100" go
            // straight to the RootCause constructor.
            RootCause rootCauseObj = new RootCause(0, ref ndfRootCauseInfoObj, ref xDoc, "100");

            rootCauseObj.HPTitle = "Test root cause";

            NDFInterface.RepairInfoEx ndfRepairInfoExObj = new NDFInterface.RepairInfoEx();
            XmlNode XmlChildNode = null;
            Repair repairObj = new Repair(0, ref ndfRepairInfoExObj, ref XmlChildNode);
            repairObj.RepairType = ActionType.Auto;
            repairObj.IsHPRepair = true;
            repairObj.HPActionName = "ResetAdapter";
            repairObj.HPActionDescription = "test repair";
            repairObj.HPActionCost = 10;
            repairObj.RepairAttempted = true;
            repairObj.RepairSucceeded = true;

            repairObj.HPResources = new List<ActionResource>();
            ActionResource res = new ActionResource("Test Resource", "c:\\windows\\notepad.exe", "");
            repairObj.HPResources.Add(res);

            repairObj.HPHelpTopics = new List<HelpLink>();
            HelpLink help = new HelpLink("Test Help topic", "mshelp://Windows/?id=ca2d0191-299e-4dc3-afab-df5862d460be");
            repairObj.HPHelpTopics.Add(help);

            rootCauseObj.Repairs.Add(repairObj);

            //create another repair to test multiple repair
            repairObj = new Repair(0, ref ndfRepairInfoExObj, ref XmlChildNode);
            // The second repair sets no RepairAttempted or RepairSucceeded, so those keep whatever
            // the constructor gives them.
            repairObj.RepairType = ActionType.UserAction;
            repairObj.IsHPRepair = true;
            repairObj.HPActionName = "ResetAdapter";
            repairObj.HPActionDescription = "test repair2";
            repairObj.HPActionCost = 10;

            repairObj.HPResources = new List<ActionResource>();
            res = new ActionResource("Test Resource2", "", "");
            repairObj.HPResources.Add(res);

            repairObj.HPHelpTopics = new List<HelpLink>();
            help = new HelpLink("Test Help topic2", "");
            repairObj.HPHelpTopics.Add(help);

            rootCauseObj.Repairs.Add(repairObj);

            return rootCauseObj;
        }

        /// <summary>
        /// Starts a fresh run. It drops every cached page so later getters build new ones, and with
        /// resetCauses it also clears the session's causes and the current selection. It always
        /// returns a newly created TestRunning page.
        /// </summary>
        public static TestRunning GetTestRunningPage(bool resetCauses = false)
        {
            if (resetCauses)
            {
                // Requires NetworkCheckObj to be assigned whenever resetCauses is true.
                NetworkCheckObj.ResetCauses();
                SelectedRootCause = null;
                SelectedRepair = null;
            }
            NetworkInfoPage = null;
            PreviousPage = null;
            TestRunningPage = null;
            ResultsPage = null;
            ActionsPage = null;
            TestRunningPage = new TestRunning();
            MainVMInstance.FeedbackContext = MainWindowVM.FeedBackContext.TestRunning;
            return TestRunningPage;
        }

        /// <summary>
        /// Reuses the cached page when one exists and points the back target at the Results page.
        /// That target is still null if Results has not been opened since the last reset.
        /// </summary>
        public static NetworkInfo GetNetworkInfoPage()
        {
            if (NetworkInfoPage == null)
            {
                NetworkInfoPage = new NetworkInfo();
            }
            PreviousPage = ResultsPage;
            // Each page getter records its page in the report's tracking flags and switches the
            // feedback context, so both reflect whichever page was requested last.
            Report.Instance.AddTracking(Report.TrackingFlags.NetworkDetails);
            MainVMInstance.FeedbackContext = MainWindowVM.FeedBackContext.NetworkDetails;
            return NetworkInfoPage;
        }

        /// <summary>
        /// Results has no back target, so PreviousPage is cleared before the cached or new page is
        /// returned.
        /// </summary>
        public static Results GetResultsPage()
        {
            PreviousPage = null;
            if (ResultsPage == null)
            {
                ResultsPage = new Results();
            }
            Report.Instance.AddTracking(Report.TrackingFlags.RootCauses);
            MainVMInstance.FeedbackContext = MainWindowVM.FeedBackContext.Results;
            return ResultsPage;
        }

        /// <summary>
        /// On reuse, the cached page's view model receives the current SelectedRootCause so it
        /// shows the cause just chosen; a newly created page gets no assignment here. The cast
        /// assumes its DataContext is an ActionsVM.
        /// </summary>
        public static Actions GetActionsPage()
        {
            if (ActionsPage == null)
            {
                ActionsPage = new Actions();
            }
            else
            {
                ((ActionsVM)ActionsPage.DataContext).RootCauseObject = SelectedRootCause;
            }
            PreviousPage = ResultsPage;
            Report.Instance.AddTracking(Report.TrackingFlags.Actions);
            MainVMInstance.FeedbackContext = MainWindowVM.FeedBackContext.Actions;
            return ActionsPage;
        }

        /// <summary>
        /// Returns the back target and clears it, so a second call with no getter in between
        /// returns null.
        /// </summary>
        public static UserControl GetPreviousPage()
        {
            var previous = PreviousPage;
            PreviousPage = null;
            return previous;
        }

        /// <summary>
        /// Parses the first command-line argument as scheme:launch?url=value and returns value, or
        /// "" when any part does not match. Example: "NORLAFEN:launch?url=a=b" splits into
        /// ["NORLAFEN", "launch?url=a=b"], then ["launch", "url=a=b"], then ["url", "a=b"], and
        /// returns "a=b". Each split is capped at two parts, so any later ':', '?' or '=' stays in
        /// the value.
        /// </summary>
        public static string GetUrlFromProtocolLaunch()
        {
            // Index 0 is the program itself, so the protocol text is expected at index 1; any
            // further arguments are ignored.
            string[] commandLineArgs = Environment.GetCommandLineArgs();
            if (commandLineArgs.Length > 1)
            {
                string[] cmdParts = commandLineArgs[1].Split(new char[] { ':' }, 2);
                // The scheme match ignores case and surrounding spaces. The action and the "url"
                // key are compared in lowercase, but the returned value keeps its case and only
                // loses outer spaces.
                if (cmdParts[0].Trim().ToUpper() == UrlProtocol.ToUpper() && cmdParts.Length > 1)
                {
                    string[] protPart = cmdParts[1].Split(new char[] { '?' }, 2);
                    if (protPart.Length > 1)
                    {
                        string action = protPart[0].Trim().ToLower();
                        if (action == "launch")
                        {
                            string[] urLParam = protPart[1].Split(new char[] { '=' }, 2);
                            if (urLParam.Length > 1 && urLParam[0].ToLower() == "url")
                            {
                                return urLParam[1].Trim();
                            }
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Dispatches on the topic text. An "mshelp:" prefix (any case) or a leading "^" goes to
        /// the COM help pane; a .mht, .htm or .html ending goes to an external viewer; anything
        /// else is ignored. Failures in either branch are swallowed and logged only in debug mode.
        /// </summary>
        public static void LaunchHelpTopic(string helpTopic)
        {
            if (helpTopic.ToLower().StartsWith("mshelp:") || helpTopic.StartsWith("^"))
            {
                try
                {
                    // Creates the COM class registered under this CLSID and casts it to
                    // HxHelpPane. If the class is not registered, this throws and control lands in
                    // the catch.
                    var HelpPaneObj = (HelpPane.HxHelpPane)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("8CEC58E7-07A1-11D9-B15E-000D56BFE6EE")));
                    // "^text" searches for text with the leading caret removed; a full "mshelp:"
                    // topic is shown as a task.
                    if (helpTopic.StartsWith("^"))
                    {
                        HelpPaneObj.DisplaySearchResults((helpTopic.Substring(1)));
                    }
                    else
                    {
                        HelpPaneObj.DisplayTask(helpTopic);
                    }
                }
                catch (Exception ex)
                {
                    if (DebugLog.IsDebug)
                        DebugLog.LogDebugMessage("Exception launching mshelp topic in LaunchHelpTopic: " + ex.Message);
                }
            }
            else if (helpTopic.ToLower().EndsWith(".mht") || helpTopic.ToLower().EndsWith(".htm") || helpTopic.ToLower().EndsWith(".html"))
            {
                try
                {
                    // Viewer location under Program Files. It is replaced by another folder when
                    // IsHPSA9OrHigher or IsHPx is set, and the first flag wins if both are true.
                    string HPSFViewerPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\MellaDor\\HP Support Framework\\Resources\\HPSFViewer.exe";
                    //Change for HPSA9
                    if (HPSACommon.IsHPSA9OrHigher)
                    {
                        HPSFViewerPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\HP\\HP Support Framework\\Resources\\HPSFViewer.exe";
                    }
                    else if (HPSACommon.IsHPx)
                    {
                        //Change for HPx
                        HPSFViewerPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\HP\\HPX Support\\Resources\\HPSFViewer.exe";
                    }
                    // Strips the extension and appends the localized HTML folder, in quotes, as a
                    // second argument. Example: "topic.htm" becomes topic
                    // "<AppPath>\Resources\HTML\<UILanguage>". The folder uses the live UILanguage
                    // rather than HelpPath.
                    string helpURL = helpTopic.Substring(0, helpTopic.LastIndexOf(".")) + " \"" + AppPath + "\\Resources\\HTML\\" + SupportAssistantCommon.UILanguage + "\"";

                    // The viewer starts only when Validation.VerifyHPSignature accepts its path;
                    // otherwise nothing happens and nothing is logged. It is launched through the
                    // shell so it runs with the shell's token.
                    if (Validation.VerifyHPSignature(HPSFViewerPath))
                    {
                        ExecuteProcessUnElevated(HPSFViewerPath, helpURL);
                    }
                }
                catch (Exception ex)
                {
                    if (DebugLog.IsDebug)
                        DebugLog.LogDebugMessage("Exception in LaunchHelpTopic: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Adds one report entry per root cause and then writes the log file. This happens at most
        /// once per NetworkDiag, because ErrorsReported is set only after LogDiagnosticData
        /// returns.
        /// </summary>
        public static void ReportNetworkErrors(NetworkDiag networkCheck)
        {
            if (!networkCheck.ErrorsReported)
            {
                foreach (RootCause rootCauseObj in networkCheck.RootCauses)
                {
                    // A result code of 999 is reported by its NDF root-cause id. The first and
                    // last characters of the id's text are dropped; the rest goes in as error
                    // info, and its first 12 characters as diagnostic info.
                    if (rootCauseObj.HPResultCode == 999)
                    {
                        string tmpGUID = rootCauseObj.ndfRootCauseInfoObj.rootCauseID.ToString().Substring(1);
                        tmpGUID = tmpGUID.Substring(0, (tmpGUID.Length - 1));
                        Report.Instance.AddErrorInfo(tmpGUID);
                        Report.Instance.AddDiagnosticInfo(tmpGUID.Substring(0, 12));
                    }
                    else
                    {
                        // Other codes go in as hex text: Conversion.Hex parses the decimal string,
                        // so a code of 26 is added as "1A".
                        Report.Instance.AddDiagnosticInfo(Conversion.Hex(rootCauseObj.HPResultCode.ToString()));
                    }
                }
                LogDiagnosticData();
                networkCheck.ErrorsReported = true;
            }
        }

        /// <summary>
        /// False until the first log write in this process. The first LogDiagnosticData call
        /// therefore overwrites the file, and later calls append to it.
        /// </summary>
        private static bool appendToDiagnosticLog;

        /// <summary>
        /// Writes a text snapshot of NetworkCheckObj: connection details, then each root cause with
        /// its NDF data and its repairs, resources and help links. Returns "" if the log folder
        /// cannot be created. Otherwise it returns the file path, including when writing failed
        /// part way.
        /// </summary>
        public static string LogDiagnosticData()
        {
            string logPath = @"C:\ProgramData\MellaDor\HP Support Framework\Logs\Application\NorlaFen";
            try
            {
                if (!System.IO.Directory.Exists(logPath))
                {
                    System.IO.Directory.CreateDirectory(logPath);
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                    DebugLog.LogDebugMessage("Exception creating logPath in LogDiagnosticData: " + ex.Message);
                return "";
            }
            logPath += @"\NorlaFen.log";
            System.IO.StreamWriter file = null;
            try
            {
                // appendToDiagnosticLog flips only after the writer opens, so a failed open leaves
                // the next call overwriting the file.
                file = new System.IO.StreamWriter(logPath, appendToDiagnosticLog);
                appendToDiagnosticLog = true;
                int RootCauseCount = 0;
                file.WriteLine("NorlaFen v" + Assembly.GetExecutingAssembly().GetName().Version.ToString() + " Diagnostic session log (" + DateAndTime.Now + ")" );
                file.WriteLine("======================================================================");
                file.WriteLine("Is Internet Connected: " + NetworkCheckObj.IsConnected.ToString());
                file.WriteLine("Computer Name: " + NetworkCheckObj.ComputerName);
                file.WriteLine("Current Network Adapter: " + NetworkCheckObj.Adapter);
                file.Write("Connection Type: ");
                // Only the wireless case writes a signal strength. A type outside these three
                // cases leaves the "Connection Type: " text unterminated, so the IP address line
                // continues it.
                switch (NetworkCheckObj.NetworkType)
                {
                    case NetworkDiag.connectionType.Wired:
                        {
                            file.WriteLine("Wired");
                            break;
                        }
                    case NetworkDiag.connectionType.Wireless:
                        {
                            file.WriteLine("Wireless");
                            file.WriteLine("Signal Strength: " + NetworkCheckObj.SignalStrength.ToString() + "%");
                            break;
                        }
                    case NetworkDiag.connectionType.Disconnected:
                        {
                            file.WriteLine("Disconnected");
                            break;
                        }
                }
                file.WriteLine("IP Address: " + NetworkCheckObj.IPAddress);
                file.WriteLine("Adapter MAC Address: " + NetworkCheckObj.MacAddress);
                file.WriteLine("Router: " + NetworkCheckObj.RouterName);
                file.WriteLine("Router Support: " + NetworkCheckObj.RouterSupportURL);
                file.WriteLine("Router SSID: " + NetworkCheckObj.RouterSSID);
                file.WriteLine("Gateway IP: " + NetworkCheckObj.GatewayIPAddress);
                file.WriteLine("Router Mac Address: " + NetworkCheckObj.RouterMacAddress);
                file.WriteLine("WAN IP: " + NetworkCheckObj.WanIP);
                file.WriteLine("Gateway IP: " + NetworkCheckObj.GatewayIPAddress);
                file.WriteLine();
                file.WriteLine("Total Root Causes: " + NetworkCheckObj.RootCauses.Count.ToString());
                file.WriteLine("======================");
                foreach (RootCause rootCauseObj in NetworkCheckObj.RootCauses)
                {
                    RootCauseCount++;
                    // A root cause without an HPTitle is named by its trimmed NDF description, or
                    // by nothing if that description is null.
                    if (rootCauseObj.HPTitle == null)
                    {
                        file.WriteLine(RootCauseCount.ToString() + ". " + rootCauseObj.ndfRootCauseInfoObj.pwszDescription?.Trim());
                    }
                    else
                    {
                        file.WriteLine(RootCauseCount.ToString() + ". " + rootCauseObj.HPTitle);
                    }

                    file.WriteLine("\tHP ResultCode: " + rootCauseObj.HPResultCode.ToString());

                    // isHPResolution chooses the provider label and decides whether HPDescription
                    // is logged.
                    if (rootCauseObj.isHPResolution)
                    {
                        file.WriteLine("\t\tResolution Provider: HP");
                        file.WriteLine("\tHP Description: " + rootCauseObj.HPDescription);
                    }
                    else
                    {
                        file.WriteLine("\t\tResolution Provider: Microsoft");
                    }
                    file.WriteLine("\tFaultGroup: " + rootCauseObj.FaultGroup);
                    //verify the signature of hpndfinterface.dll
                    if (Validation.VerifyHPSignature(AppDomain.CurrentDomain.BaseDirectory + "HPNDFInterface.dll"))
                    {
                        // NDF details are written only when the signature check on
                        // HPNDFInterface.dll passes and the cause lists at least one NDF repair.
                        if (rootCauseObj.ndfRootCauseInfoObj.repairCount > 0)
                        {
                            file.WriteLine("\tNDF Details: ");
                            file.WriteLine("\t\tDescription: " + rootCauseObj.ndfRootCauseInfoObj.pwszDescription);
                            file.WriteLine("\t\tGUID: " + rootCauseObj.ndfRootCauseInfoObj.rootCauseID.ToString());
                            file.WriteLine("\t\tndfRootCauseIndex: " + rootCauseObj.ndfRootCauseIndex.ToString());
                            file.WriteLine("\t\tnetworkInterfaceID: " + rootCauseObj.ndfRootCauseInfoObj.networkInterfaceID.ToString());
                            file.WriteLine("\t\trootCauseFlags: " + rootCauseObj.ndfRootCauseInfoObj.rootCauseFlags.ToString());
                            file.WriteLine("\t\trepairCount: " + rootCauseObj.ndfRootCauseInfoObj.repairCount.ToString());
                            // rIdx runs from 0 to repairCount - 1, while the logged numbering
                            // starts at 1.
                            for (int rIdx = 0; rIdx <= rootCauseObj.ndfRootCauseInfoObj.repairCount - 1; rIdx++)
                            {
                                int rtnCode = 0;
                                // Each repair is fetched from the native interface by root-cause
                                // index and repair index, and the returned pointer is copied into
                                // a managed RepairInfoEx.
                                NDFInterface.RepairInfoEx tmpNdfRepairObj = (NDFInterface.RepairInfoEx)Marshal.PtrToStructure(NDFInterface.GetRepairInfo(rootCauseObj.ndfRootCauseIndex, rIdx, ref rtnCode), typeof(NDFInterface.RepairInfoEx));
                                file.WriteLine("\t\t\t" + (rIdx + 1).ToString() + ". " + tmpNdfRepairObj.repair.pwszDescription);
                                file.WriteLine(GetNDFRepairDetails(tmpNdfRepairObj));
                            }
                        }
                    }

                    // This section lists the repairs held in rootCauseObj.Repairs, separately from
                    // the NDF repair list written above.
                    file.WriteLine("\tActions: " + rootCauseObj.Repairs.Count.ToString());
                    int rCnt = 0;
                    foreach (Repair repairObj in rootCauseObj.Repairs)
                    {
                        rCnt++;
                        // Repairs flagged IsHPRepair are logged from their own name, description
                        // and cost; the others from their NDF repair structure and index.
                        if (repairObj.IsHPRepair)
                        {
                            file.WriteLine("\t\t" + rCnt.ToString() + ". " + repairObj.HPActionName);
                            file.WriteLine("\t\t\tAction Provider: HP");
                            file.WriteLine("\t\t\tAction Type: " + repairObj.RepairType.ToString());
                            file.WriteLine("\t\t\tHP Action Description: " + repairObj.HPActionDescription);
                            file.WriteLine("\t\t\tHP Action Cost: " + repairObj.HPActionCost.ToString());
                        }
                        else
                        {
                            file.WriteLine("\t\t" + rCnt.ToString() + ". " + repairObj.NdfRepairInfoObj.repair.pwszDescription);
                            file.WriteLine("\t\t\tAction Provider: Microsoft");
                            file.WriteLine("\t\t\tAction Type: " + repairObj.RepairType.ToString());
                            file.WriteLine("\t\t\tNDF Details: ");
                            file.WriteLine("\t\t\t\tndfRepairIndex: " + repairObj.NdfRepairIndex.ToString());
                            file.WriteLine(GetNDFRepairDetails(repairObj.NdfRepairInfoObj));
                        }
                        file.WriteLine("\t\t\tAction Applicable: " + repairObj.RepairApplicable.ToString());
                        file.WriteLine("\t\t\tAction Attempted: " + repairObj.RepairAttempted.ToString());
                        file.WriteLine("\t\t\tAction Succeeded: " + repairObj.RepairSucceeded.ToString());
                        file.WriteLine("\t\t\tAction Failed: " + repairObj.RepairFailed.ToString());

                        // Resource and help lists are logged only when they are not null; an empty
                        // list still prints a count of 0.
                        if (repairObj.HPResources != null)
                        {
                            file.WriteLine("\t\t\tHP Action Resources: " + repairObj.HPResources.Count.ToString());
                            int resourceCnt = 0;
                            foreach (ActionResource resource in repairObj.HPResources)
                            {
                                resourceCnt++;
                                file.WriteLine("\t\t\t\t" + resourceCnt.ToString() + ". " + resource.Title);
                                file.WriteLine("\t\t\t\t\tCommandLine: " + resource.CommandLine);
                                file.WriteLine("\t\t\t\t\tArguments: " + resource.Arguments);
                            }
                        }

                        if (repairObj.HPHelpTopics != null)
                        {
                            file.WriteLine("\t\t\tHP Action Resources: " + repairObj.HPHelpTopics.Count.ToString());
                            int helpCount = 0;
                            foreach (HelpLink help in repairObj.HPHelpTopics)
                            {
                                helpCount++;
                                file.WriteLine("\t\t\t\t" + helpCount.ToString() + ". " + help.Title);
                                file.WriteLine("\t\t\t\t\tURL: " + help.URL);
                            }
                        }
                    }
                    file.WriteLine("-------------------------------------------------------------------------------------\r\n");
                }
                file.Close();
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                    DebugLog.LogDebugMessage("Exception in LogDiagnosticData: " + ex.Message);
            }
            finally
            {
                // Calling Close again on a closed StreamWriter does not throw. This call also
                // releases the file when writing stopped early.
                file?.Close();
            }
            return logPath;
        }

        /// <summary>
        /// Formats the NDF repair fields as indented lines, each ending in CRLF. Helper methods on
        /// repair supply the additional info and the auto-repair, information-only and user-action
        /// flags.
        /// </summary>
        private static string GetNDFRepairDetails(NDFInterface.RepairInfoEx ndfRepairInfoExObj)
        {
            return "\t\t\t\tGUID: " + ndfRepairInfoExObj.repair.guid.ToString() + "\r\n"
            + "\t\t\t\tcost: " + ndfRepairInfoExObj.repair.cost.ToString() + "\r\n"
            + "\t\t\t\tflags: " + ndfRepairInfoExObj.repair.flags.ToString() + "\r\n"
            + "\t\t\t\tpwszClassName: " + ndfRepairInfoExObj.repair.pwszClassName + "\r\n"
            + "\t\t\t\trisk: " + ndfRepairInfoExObj.repair.risk.ToString() + "\r\n"
            + "\t\t\t\tscope: " + ndfRepairInfoExObj.repair.scope.ToString() + "\r\n"
            + "\t\t\t\tsidType: " + ndfRepairInfoExObj.repair.sidType.ToString() + "\r\n"
            + "\t\t\t\tUiInfo: " + ndfRepairInfoExObj.repair.AdditionalInfo() + "\r\n"
            + "\t\t\t\trootCauseIndex: " + ndfRepairInfoExObj.repair.rootCauseIndex.ToString() + "\r\n"
            + "\t\t\t\tisAutoRepair: " + ndfRepairInfoExObj.repair.isAutoRepair().ToString() + "\r\n"
            + "\t\t\t\tIsInformationOnly: " + ndfRepairInfoExObj.repair.IsInformationOnly().ToString() + "\r\n"
            + "\t\t\t\tUserActionNeeded: " + ndfRepairInfoExObj.repair.UserActionNeeded().ToString() + "\r\n";
        }

        /// <summary>
        /// True when the UI language starts with "ar" or "he"; for example, "he-IL" gives true. Any
        /// exception, such as one from a null UILanguage, yields false.
        /// </summary>
        public static bool IsRTL
        {
            get
            {
                try
                {
                    return SupportAssistantCommon.UILanguage.StartsWith("ar") || SupportAssistantCommon.UILanguage.StartsWith("he");
                }
                catch (Exception)
                {

                }

                return false;
            }
        }

        /// <summary>
        /// Delegates to the shared Translations.Instance, not to the HPSATrans field.
        /// </summary>
        public static string GetTranslationFor(string translationKey)
        {
            return Translations.Instance.GetTranslationFromKey(translationKey);
        }

        /// <summary>
        /// Language node from the defect-code file, loaded once and kept for the life of the
        /// process. It stays null if loading fails, so the next lookup retries the load.
        /// </summary>
        static XmlNode HPRCTransXMLNode = null;
        private static void LoadDefectCodeTranslations()
        {
            if (HPRCTransXMLNode == null)
            {
                XmlDocument tmpXMLDOC = new XmlDocument();
                // With no resolver, DTDs and external entities referenced by the file are not
                // fetched.
                tmpXMLDOC.XmlResolver = null;

                try
                {
                    tmpXMLDOC.Load(AppPath + "\\Resources\\DefectCodes\\Defectcode_Trans.xml");
                    // Picks the child element named after the UI language. SelectSingleNode
                    // returns null when no such element exists, which leaves the cache empty.
                    HPRCTransXMLNode = tmpXMLDOC.DocumentElement.SelectSingleNode(SupportAssistantCommon.UILanguage);
                    // Under IsHPx, the "sr-BA" language is served from the "sr-Latn-RS" section
                    // instead.
                    if (HPSACommon.IsHPx && SupportAssistantCommon.UILanguage == "sr-BA")
                    {
                        HPRCTransXMLNode = tmpXMLDOC.DocumentElement.SelectSingleNode("sr-Latn-RS");
                    }
                }
                catch (Exception ex)
                {
                    if (DebugLog.IsDebug)
                        DebugLog.LogDebugMessage("Exception loading NorlaFen_RCActions.xml: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns the localized text for transkey, falling back to the key itself when the file,
        /// the language section or the entry is missing. The key is evaluated as an XPath
        /// expression, so a key that is not valid XPath throws from SelectSingleNode.
        /// </summary>
        public static string GetDefectCodeTranslationFor(string transkey)
        {
            if (HPRCTransXMLNode == null)
            {
                LoadDefectCodeTranslations();
            }

            if (HPRCTransXMLNode == null)
            {
                return transkey;
            }

            XmlNode transXMLNode = HPRCTransXMLNode.SelectSingleNode(transkey);
            if (transXMLNode == null)
            {
                return transkey;
            }

            // InnerText joins all the text under the node, so any nested markup is flattened.
            return transXMLNode.InnerText;
        }

        /// <summary>
        /// Starts process through ShellExecute on the desktop's shell application object. That
        /// object is reached by walking from the shell windows to the top-level browser, the active
        /// view, its background dispatch object and finally Application. Each step is a cast or
        /// call that throws on failure, and nothing here catches it. currentDirectory defaults to
        /// "".
        /// </summary>
        internal static void ExecuteProcessUnElevated(string process, string args, string currentDirectory = "")
        {
            Guid IID_IDispatch = typeof(IDispatch).GUID;
            Guid SID_STopLevelBrowser = new Guid("4C96BE40-915C-11CF-99D3-00AA004AE837");
            Guid IID_IShellBrowser = typeof(IShellBrowser).GUID;
            // Instantiating the ComImport class creates the shell windows COM object, which is
            // then cast to IShellWindows.
            IShellWindows shellWindow = (IShellWindows)new CShellWindows();

            object loc = CSIDL_Desktop;
            object unused = new object();
            int hwnd;

            //Finding desktop window handle
            IServiceProvider desktopWindow = (IServiceProvider)shellWindow.FindWindowSW(ref loc, ref unused, SWC_DESKTOP, out hwnd, SWFO_NEEDDISPATCH);

            // get an IShellBrowser interface pointer via IServiceProvider interface
            IShellBrowser browser = (IShellBrowser)desktopWindow.QueryService(ref SID_STopLevelBrowser, ref IID_IShellBrowser);

            // queryInterface for IDispatch from shell view object, this will be running in Explore.exe we have to use IDispatch to 
            //pass our instruction
            // Asks the desktop's active shell view for its background object as IDispatch. That
            // object is hosted by the shell process, so what it launches starts with the shell's
            // token and not with this process's token. SVGIO_BACKGROUND (0) selects the view's
            // background, not the selected items.
            object disp_ShellView = browser.QueryActiveShellView().GetItemObject(SVGIO_BACKGROUND, ref IID_IDispatch);
            //Interface IShellDispatch2 includes the ShellExecute                                
            IShellDispatch2 shellAppObject = (IShellDispatch2)((IShellFolderViewDual)disp_ShellView).Application;
            //filling necessary parameters for ShellExecute method.
            shellAppObject.ShellExecute(process, args, currentDirectory, string.Empty, SW_SHOWNORMAL);//Launch the process                      

        }

        /// <summary>
        /// Shell constants passed to FindWindowSW (location, window class, options), to
        /// ShellExecute (show mode) and to GetItemObject (view aspect).
        /// </summary>
        private const int CSIDL_Desktop = 0;
        private const int SWC_DESKTOP = 8;
        private const int SWFO_NEEDDISPATCH = 1;
        private const int SW_SHOWNORMAL = 1;
        private const int SVGIO_BACKGROUND = 0;
    }
}
