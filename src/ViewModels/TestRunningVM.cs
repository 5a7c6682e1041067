/*
 * Drives the progress screen while a network scan runs. The constructor adds a first step and
 * starts a one-second timer. On its first tick, that timer creates or reuses the shared
 * NetworkDiag in CommonUtils.NetworkCheckObj, subscribes to its scan events, hands it the selected
 * repair and runs RunScan on a BackgroundWorker. Each scan event appends a step to DiagSteps or
 * updates the newest one, and repair steps get a per-second timer that advances their progress.
 * When the worker completes, the handlers are removed, and two seconds later the results page is
 * shown and the overall result is written to the registry.
 */
using HP.SupportFramework.Common.Utilities;
using HP.SupportFramework.Localization;
using HP.SupportFramework.UI.Navigation;
using HP.SupportFramework.UI.ViewModel;
using NorlaFen.Models;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Threading;

namespace NorlaFen.ViewModels
{
    public class TestRunningVM : ViewModelBase
    {

        /// <summary>
        /// Starter timer that ticks once per second. Outside simulation it is stopped at the first
        /// tick, so the scan starts only once.
        /// </summary>
        DispatcherTimer testTimer = new DispatcherTimer();
        /// <summary>
        /// Progress timer for the current repair step. StopProgressTimer stops and clears only the
        /// instance held in this field.
        /// </summary>
        DispatcherTimer dispatcherTimerObj;
        /// <summary>
        /// Read from the protocol launch in the constructor and copied onto a newly created
        /// NetworkDiag as the host or URL to test.
        /// </summary>
        public string UrlToTest;
        private ObservableCollection<DiagStep> _diagSteps;

        public ObservableCollection<DiagStep> DiagSteps
        {
            get { return _diagSteps; }
            set { _diagSteps = value; OnPropertyChanged("DiagSteps"); }
        }

        /// <summary>
        /// Always true when the constructor runs, so the choice of the first step depends only on
        /// whether a repair is selected.
        /// </summary>
        private bool isFirstStatusUpdate = true;
        private bool _simulateSteps;
        private int steps = 0;


        #region Constructors
        /// <summary>
        /// With no repair selected, the first step is a collecting-information step; with a
        /// selected repair, it is a verify step. Any error here is shown in a message box.
        /// </summary>
        public TestRunningVM()
        {
            try
            {
                UrlToTest = CommonUtils.GetUrlFromProtocolLaunch();
                _diagSteps = new ObservableCollection<DiagStep>();
                if (CommonUtils.SelectedRepair == null && isFirstStatusUpdate)
                {
                    isFirstStatusUpdate = false;
                    addDiagStep(Translations.Instance.GetTranslationFromKey("NC_DiagRunning_CollectingInfo"), DiagStatus.InProgress, false, 0);
                }
                else
                {
                    addDiagStep(Translations.Instance.GetTranslationFromKey("NC_DiagRunning_Verify"), DiagStatus.InProgress, false, 0);
                }
                testTimer.Interval = new TimeSpan(0, 0, 1);
                testTimer.Tick += new EventHandler(OnTestTimer);
                // The design-mode check keeps the timer, and so the scan, from starting inside a
                // designer.
                if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                {
                    testTimer.Start();
                }
            }
            catch (Exception x)
            {
                MessageBox.Show(x.Message);
            }
        }

        #endregion Constructors


        #region Methods

        /// <summary>
        /// With _simulateSteps set, each tick either finishes a non-repair step or, once the last
        /// repair step has reached its duration, adds another step; it stops after step 10.
        /// Otherwise the timer stops on its first tick and the real scan starts.
        /// </summary>
        private void OnTestTimer(object sender, EventArgs e)
        {
            if (_simulateSteps)
            {
                DiagStep ds = DiagSteps[DiagSteps.Count - 1];
                if (ds.IsRepair)
                {
                    if (ds.CurrentRepairInterval >= ds.RepairDuration)
                    {
                        if (steps == 10)
                        {
                            testTimer.Stop();
                            return;
                        }
                        addStep();
                    }
                }
                else
                {
                    ds.Status = DiagStatus.Succeeded;
                    addStep();
                }
            }
            else
            {
                testTimer.Stop();
                if (CommonUtils.NetworkCheckObj == null)
                {
                    CommonUtils.NetworkCheckObj = new NetworkDiag();
                    CommonUtils.NetworkCheckObj.hostOrURLToTest = UrlToTest;

                }
                // Handlers are attached before SetRepairToAttempt and RunScan, so no scan event is
                // missed. An existing scan object is reused, so they are detached again when the
                // scan completes.
                CommonUtils.NetworkCheckObj.OnRepairBegin += new NetworkDiag.OnRepairBeginEventHandler(NetworkCheck_OnRepairInit);
                CommonUtils.NetworkCheckObj.OnRepairEnd += new NetworkDiag.OnRepairEndEventHandler(NetworkCheck_OnRepairEnd);
                CommonUtils.NetworkCheckObj.OnDiagnoseBegin += new NetworkDiag.OnDiagnoseBeginEventHandler(NetworkCheck_OnDiagInit);
                CommonUtils.NetworkCheckObj.OnDiagnoseEnd += new NetworkDiag.OnDiagnoseEndEventHandler(NetworkCheck_OnDiagEnd);
                CommonUtils.NetworkCheckObj.OnRepairCheck += new NetworkDiag.OnRepairCheckEventHandler(NetworkCheck_OnRepairCheck);
                CommonUtils.NetworkCheckObj.OnUpdateStatusBegin += new NetworkDiag.OnUpdateStatusBeginEventHandler(NetworkCheck_OnUpdateStatusBegin);
                CommonUtils.NetworkCheckObj.OnUpdateStatusEnd += new NetworkDiag.OnUpdateStatusEndEventHandler(NetworkCheck_OnUpdateStatusEnd);
                // Passed by reference, so the scan object can read CommonUtils.SelectedRepair and
                // also reassign it.
                CommonUtils.NetworkCheckObj.SetRepairToAttempt(ref CommonUtils.SelectedRepair);
                // RunScan runs on a worker thread so the dispatcher stays free for the timers and
                // list updates. The worker is started from a dispatcher tick, so
                // RunWorkerCompleted is raised back on the UI thread.
                BackgroundWorker networkCheckRunner = new BackgroundWorker();
                networkCheckRunner.DoWork += new DoWorkEventHandler(runNetworkCheck);
                networkCheckRunner.WorkerReportsProgress = true;
                networkCheckRunner.RunWorkerCompleted += new RunWorkerCompletedEventHandler(networkCheckRunner_RunWorkerCompleted);
                networkCheckRunner.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Used by the simulation: adds a repair step named with its number and duration, then
        /// starts a new progress timer. The duration is 2 plus GenerateRandomNumber(1, 5), which
        /// returns 1 to 4, so each step lasts 3 to 6 seconds.
        /// </summary>
        private void addStep()
        {
            steps++;
            int repairDuration = 2 + GenerateRandomNumber(1, 5);
            DiagSteps.Add(new DiagStep("step " + steps.ToString() + ":" + repairDuration.ToString(), DiagStatus.InProgress, true, repairDuration));
            dispatcherTimerObj = new DispatcherTimer();
            dispatcherTimerObj.Interval = new TimeSpan(0, 0, 1);
            dispatcherTimerObj.Tick += new EventHandler(OnDispatchTimer);
            dispatcherTimerObj.Start();
        }

        /// <summary>
        /// Each tick advances the newest step's CurrentRepairInterval by one until it equals
        /// RepairDuration, then marks the step succeeded and stops the timer. For example, with
        /// RepairDuration 3 and the interval starting at 0, the step completes on the third tick.
        /// </summary>
        private void OnDispatchTimer(object sender, EventArgs e)
        {
            DiagStep ds = DiagSteps[DiagSteps.Count - 1];
            if (ds.CurrentRepairInterval < ds.RepairDuration)
            {
                ds.CurrentRepairInterval = ds.CurrentRepairInterval + 1;
            }
            if (ds.CurrentRepairInterval == ds.RepairDuration)
            {
                ds.Status = DiagStatus.Succeeded;
                StopProgressTimer();
            }
        }

        private void StopProgressTimer()
        {
            if (dispatcherTimerObj != null)
            {
                dispatcherTimerObj.Stop();
                // A new delegate for the same method and instance detaches the original, because
                // delegates compare by target and method.
                dispatcherTimerObj.Tick -= new System.EventHandler(OnDispatchTimer);
                dispatcherTimerObj = null;
            }
        }

        delegate void addDiagStepDelegate(string message, DiagStatus statusType, bool isRepairing, int duration);
        /// <summary>
        /// Events raised during RunScan come from the worker thread, so the add runs synchronously
        /// on the application dispatcher. A collection bound in WPF has to change on that thread.
        /// </summary>
        private void addDiagStep(string message, DiagStatus statusType, bool isRepairing, int duration)
        {
            addDiagStepDelegate addListDelegate = new addDiagStepDelegate(addDiagStepDelegateSub);
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                addListDelegate,
                message,
                statusType,
                isRepairing,
                duration);
        }

        /// <summary>
        /// A repair step gets its own one-second progress timer, which is stored in
        /// dispatcherTimerObj and replaces any reference already held there.
        /// </summary>
        private void addDiagStepDelegateSub(string message, DiagStatus statusType, bool isRepairing, int duration)
        {
            _diagSteps.Add(new DiagStep(message, statusType, isRepairing, duration));
            if (isRepairing)
            {
                dispatcherTimerObj = new DispatcherTimer();
                dispatcherTimerObj.Interval = new TimeSpan(0, 0, 1);
                dispatcherTimerObj.Tick += new EventHandler(OnDispatchTimer);
                dispatcherTimerObj.Start();
            }
        }

        #endregion

        /// <summary>
        /// Worker body: sets the application-wide testRunning property and runs the scan. An
        /// exception is only logged, and the completion handler still runs afterwards.
        /// </summary>
        private void runNetworkCheck(object sender, DoWorkEventArgs e)
        {
            if (DebugLog.IsDebug)
            {
                DebugLog.LogDebugMessage("runNetworkCheck", DebugLog.IndentType.None);
            }
            try
            {
                Application.Current.Properties["testRunning"] = true;
                CommonUtils.NetworkCheckObj.RunScan();
            }
            catch (Exception x)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("runNetworkCheck exception: " + x.Message, DebugLog.IndentType.None);
                }
            }
        }

        private void NetworkCheck_OnUpdateStatusBegin()
        {           
            if (DebugLog.IsDebug)
            {
                DebugLog.LogDebugMessage("NetworkCheck_OnUpdateStatusBegin", DebugLog.IndentType.None);
            }
        }

        private void NetworkCheck_OnUpdateStatusEnd()
        {
            if (DebugLog.IsDebug)
            {
                DebugLog.LogDebugMessage("NetworkCheck_OnUpdateStatusEnd", DebugLog.IndentType.None);
            }
            // Status updates add no step of their own; their end only marks the newest entry
            // succeeded.
            DiagSteps[DiagSteps.Count - 1].Status = DiagStatus.Succeeded;
        }

        /// <summary>
        /// isFreshDiag chooses between the diagnosing text and the re-diagnosing text for the new
        /// step.
        /// </summary>
        private void NetworkCheck_OnDiagInit(bool isFreshDiag)
        {
            if (DebugLog.IsDebug)
            {
                DebugLog.LogDebugMessage("NetworkCheck_OnDiagInit", DebugLog.IndentType.None);
            }
            if (isFreshDiag)
            {
                addDiagStep(Translations.Instance.GetTranslationFromKey("NC_DiagRunning_Diag"), DiagStatus.InProgress, false, 0);
            }
            else
            {
                addDiagStep(Translations.Instance.GetTranslationFromKey("NC_DiagRunning_Rediag"), DiagStatus.InProgress, false, 0);
            }
        }

        private void NetworkCheck_OnDiagEnd(bool isDiagSuccess)
        {
            if (DebugLog.IsDebug)
            {
                DebugLog.LogDebugMessage("NetworkCheck_OnDiagEnd", DebugLog.IndentType.None);
            }
            // Sets the newest step, normally the one added at diagnosis begin, to succeeded or
            // failed according to isDiagSuccess.
            DiagSteps[DiagSteps.Count - 1].Status = isDiagSuccess ? DiagStatus.Succeeded : DiagStatus.Failed;
        }

        private void NetworkCheck_OnRepairCheck()
        {
            if (DebugLog.IsDebug)
            {
                DebugLog.LogDebugMessage("NetworkCheck_OnRepairCheck", DebugLog.IndentType.None);
            }
            addDiagStep(Translations.Instance.GetTranslationFromKey("NC_DiagRunning_RepairCheck"), DiagStatus.InProgress, false, 0);
        }

        /// <summary>
        /// Closes the previous step as succeeded, then adds a repair step whose duration is
        /// repairCost. Its progress timer therefore counts repairCost seconds before it shows
        /// success on its own.
        /// </summary>
        private void NetworkCheck_OnRepairInit(string repairDesc, int repairCost)
        {
            if (DebugLog.IsDebug)
            {
                DebugLog.LogDebugMessage("NetworkCheck_OnRepairInit", DebugLog.IndentType.None);
            }
            DiagSteps[DiagSteps.Count - 1].Status = DiagStatus.Succeeded;
            addDiagStep(Translations.Instance.GetTranslationFromKey("NC_DiagRunning_Repair") + "\r\n" + repairDesc, DiagStatus.InProgress, true, repairCost);
            // addDiagStep already starts a timer for a repairing step. Another one starts here only
            // when none is running, so the timer tracked in dispatcherTimerObj is the one stopped.
            if (dispatcherTimerObj == null)
            {
                dispatcherTimerObj = new DispatcherTimer();
                dispatcherTimerObj.Interval = new TimeSpan(0, 0, 1);
                dispatcherTimerObj.Tick += new EventHandler(OnDispatchTimer);
                dispatcherTimerObj.Start();
            }
        }

        private void NetworkCheck_OnRepairEnd(bool isRepairSuccess)
        {
            if (DebugLog.IsDebug)
            {
                DebugLog.LogDebugMessage("NetworkCheck_OnRepairEnd", DebugLog.IndentType.None);
            }
            // The repair's own result replaces whatever status the progress timer set, and the
            // timer is stopped even if it has not yet reached the duration.
            DiagSteps[DiagSteps.Count - 1].Status = isRepairSuccess ? DiagStatus.Succeeded : DiagStatus.Failed;
            StopProgressTimer();
        }

        DispatcherTimer dispatcherTimerObjForFinish;
        /// <summary>
        /// Each -= names the same handler as its += in OnTestTimer, so the removal matches and the
        /// reused scan object no longer calls into this view model.
        /// </summary>
        private void networkCheckRunner_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            CommonUtils.NetworkCheckObj.OnRepairBegin -= new NetworkDiag.OnRepairBeginEventHandler(NetworkCheck_OnRepairInit);
            CommonUtils.NetworkCheckObj.OnRepairEnd -= new NetworkDiag.OnRepairEndEventHandler(NetworkCheck_OnRepairEnd);
            CommonUtils.NetworkCheckObj.OnDiagnoseBegin -= new NetworkDiag.OnDiagnoseBeginEventHandler(NetworkCheck_OnDiagInit);
            CommonUtils.NetworkCheckObj.OnDiagnoseEnd -= new NetworkDiag.OnDiagnoseEndEventHandler(NetworkCheck_OnDiagEnd);
            CommonUtils.NetworkCheckObj.OnRepairCheck -= new NetworkDiag.OnRepairCheckEventHandler(NetworkCheck_OnRepairCheck);
            CommonUtils.NetworkCheckObj.OnUpdateStatusBegin -= new NetworkDiag.OnUpdateStatusBeginEventHandler(NetworkCheck_OnUpdateStatusBegin);
            CommonUtils.NetworkCheckObj.OnUpdateStatusEnd -= new NetworkDiag.OnUpdateStatusEndEventHandler(NetworkCheck_OnUpdateStatusEnd);
            // Separate timer that runs OnFinishTest two seconds after the scan ends.
            dispatcherTimerObjForFinish = new DispatcherTimer();
            dispatcherTimerObjForFinish.Tick += new EventHandler(OnFinishTest);
            dispatcherTimerObjForFinish.Interval = new TimeSpan(0, 0, 2);
            dispatcherTimerObjForFinish.Start();
        }

        /// <summary>
        /// Stops its own timer first so it runs only once, then shows the results page. An error in
        /// navigation, or in the registry writes that follow, is swallowed; a navigation error also
        /// skips those writes.
        /// </summary>
        private void OnFinishTest(object sender, EventArgs e)
        {
            if (DebugLog.IsDebug)
            {
                DebugLog.LogDebugMessage("OnFinishTest", DebugLog.IndentType.None);
            }
            dispatcherTimerObjForFinish.Stop();
            dispatcherTimerObjForFinish = null;

            try
            {
                Navigator.NavigateToUserControl(CommonUtils.GetResultsPage());
                if (HP.SupportFramework.Common.Utilities.HPSACommon.IsHPSA9OrHigher)
                {
                    // Opened for writing under the local machine hive. If the key is absent, the
                    // null return skips both writes.
                    RegistryKey myKey = Registry.LocalMachine.OpenSubKey("Software\\" + HP.SupportFramework.Common.Utilities.HPSACommon.Set64BitPath() + "IXVEVO\\HPActiveSupport\\Resources", true);
                    if (myKey != null)
                    {
                        // CreateSubKey opens the subkey when it already exists, so both values
                        // land in the same key. OverallResult is 0 when connected and 1 otherwise.
                        using (RegistryKey subKey = myKey.CreateSubKey("NorlaFen")) subKey.SetValue("OverallResult", CommonUtils.NetworkCheckObj.IsConnected ? 0 : 1);
                        // The time is converted to UTC first, so the literal Z in the format
                        // matches; HH is the 24-hour clock.
                        using (RegistryKey subKey = myKey.CreateSubKey("NorlaFen")) subKey.SetValue("LastRun", DateTime.Now.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ"));
                        myKey.Close();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns an integer from min up to max minus one. A random uint divided by 2^32 gives a
        /// fraction in [0, 1), which is scaled by max - min, added to min and truncated. For
        /// example, min 1, max 5 and a fraction of 0.99 give 1 + 3.96 = 4.96, truncated to 4. On
        /// error the result stays 1.
        /// </summary>
        private int GenerateRandomNumber(int min, int max)
        {
            int toReturn = 1;
            try
            {
                using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
                {
                    byte[] randomNumber = new byte[sizeof(uint)];
                    rng.GetBytes(randomNumber);
                    uint randomResult = BitConverter.ToUInt32(randomNumber, 0);
                    toReturn = (int)(min + (max - min) * (randomResult / ((double)uint.MaxValue + 1)));
                }
            }
            catch (Exception x)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("GenerateRandomNumber: error: " + x.Message, HP.SupportFramework.Common.Utilities.DebugLog.IndentType.None);
                }
            }
            if (DebugLog.IsDebug)
            {
                DebugLog.LogDebugMessage("GenerateRandomNumber:: result: " + toReturn, HP.SupportFramework.Common.Utilities.DebugLog.IndentType.None);
            }
            return toReturn;
        }
    }
}
