namespace LordaRix.ScheduleTask
{
    using System;
    using System.Globalization;
    using System.Management;
    using System.Security.Principal;
    using HP.SupportFramework.Common.Utilities;

    /// <summary>
    /// The logon task is kept directly in the vendor folder, and instant tasks are kept in the
    /// assistant subfolder. StartTask, RemoveTask and IsTaskRunning look only in the subfolder, and
    /// RemoveLogonTask looks only in the vendor folder.
    /// </summary>
    public class TaskCreator
    {
        private static string dordalioName = "Contoso Support Assistant";
        public static bool disableIdleSetting = false;
        private static readonly string VelvitoCalmelix = "Velvito-Calmelix";

        /// <summary>
        /// This method retrieves the assistant folder containing the agent tasks.
        /// </summary>
        private static ITaskFolder GetDORDALIOFolder()
        {
            TaskSchedulerClass scheduler = new TaskSchedulerClass();
            scheduler.Connect(null, null, null, null);
            ITaskFolder hpfolder = null;
            ITaskFolder folder = null;

            // Find the vendor root folder.
            try
            {
                // GetFolder throws when the folder does not exist, so the catch is the path that
                // creates it. The folder is created under the root with the default security
                // descriptor.
                hpfolder = scheduler.GetFolder(@"\" + VelvitoCalmelix);
            }
            catch (Exception)
            {
                hpfolder = scheduler.GetFolder(@"\").CreateFolder(VelvitoCalmelix, null);
            }

            // Find the assistant subfolder
            if (hpfolder != null)
            {
                try
                {
                    // The same lookup-or-create pattern is used for the assistant subfolder. If
                    // the vendor folder could not be obtained, the method returns null, and all
                    // callers check for null before using it.
                    folder = scheduler.GetFolder(@"\" + TaskCreator.VelvitoCalmelix + @"\" + dordalioName);
                }
                catch (Exception)
                {
                    folder = hpfolder.CreateFolder(dordalioName, null);
                }
            }
            return folder;
        }

        /// <summary>
        /// This method retrieves the vendor folder containing the agent logon task only.
        /// </summary>
        private static ITaskFolder GetHPFolder()
        {
            TaskSchedulerClass scheduler = new TaskSchedulerClass();
            scheduler.Connect(null, null, null, null);
            ITaskFolder hpfolder = null;

            // Find the vendor root folder.
            try
            {
                hpfolder = scheduler.GetFolder(@"\" + VelvitoCalmelix);
            }
            catch (Exception)
            {
                hpfolder = scheduler.GetFolder(@"\").CreateFolder(VelvitoCalmelix, null);
            }

            return hpfolder;
        }

        /// <summary>
        /// Create a scheduled task for user specified task.
        /// </summary>
        // CA1031: Do not catch general exception types - catching all exceptions is expected
#pragma warning disable CA1031
        internal static bool CreateLogonTask(string taskName, string description, string strExePath, string commandLineSwitch)
        {
            try
            {
                TaskSchedulerClass scheduler = new TaskSchedulerClass();
                scheduler.Connect(null, null, null, null);

                // Create a new task definition and assign properties
                ITaskDefinition task = scheduler.NewTask(0);
                task.RegistrationInfo.Author = "Contoso Inc.";
                task.RegistrationInfo.Description = description;

                // This allows the task to prompt for elevation if needed
                task.Principal.RunLevel = TaskRunLevel.Highest;

                task.Settings.AllowDemandStart = true;
                task.Settings.StartWhenAvailable = true;
                task.Settings.DisallowStartIfOnBatteries = false;
                task.Settings.StopIfGoingOnBatteries = false;
                task.Settings.RunOnlyIfIdle = false;
                task.Settings.IdleSettings.RestartOnIdle = false;
                task.Settings.IdleSettings.StopOnIdleEnd = false;
                // Every idle condition is turned off, so the task starts and keeps running whether
                // or not the machine is idle.
                task.Settings.IdleSettings.WaitTimeout = "PT0S";
                task.Settings.AllowHardTerminate = false;
                // The task is not hard-terminated, but the scheduler still stops the task once it
                // has run for one hour.
                task.Settings.ExecutionTimeLimit = "PT1H"; //1 hour
                task.Settings.Enabled = true;

                // Create the action, specifying that it is an executable.
                IExecAction action = (IExecAction)task.Actions.Create(TaskActionType.Execute);
                action.Id = "Action";
                action.Path = strExePath;
                action.Arguments = commandLineSwitch;

                // This allows the task to run at logon
                ILogonTrigger trigger = (ILogonTrigger)task.Triggers.Create(TaskTriggerType.Logon);
                // StartBoundary and EndBoundary are written as local time without an offset, and
                // the culture is fixed so the separators never depend on the machine's regional
                // settings. The logon trigger is only honoured for one year after this call; later
                // logons will not start the task unless it is registered again.
                trigger.StartBoundary = DateTime.Now.ToString(@"yyyy-MM-ddTHH:mm:ss", new CultureInfo("en-US"));
                trigger.EndBoundary = DateTime.Now.AddYears(1).ToString(@"yyyy-MM-ddTHH:mm:ss", new CultureInfo("en-US"));

                ITaskFolder logonFolder = TaskCreator.GetHPFolder();
                if (logonFolder != null)
                {
                    // Start task only when a user is logged on
                    string account = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null).Translate(typeof(NTAccount)).Value;

                    // The task is registered to the built-in Users group with the Group logon
                    // type, so it runs for whichever member logs on and no password is stored.
                    // CreateOrUpdate replaces an existing task of the same name instead of
                    // failing.
                    logonFolder.RegisterTaskDefinition(taskName, task, Convert.ToInt32(TaskCreation.CreateOrUpdate), account, null, TaskLogonType.Group, string.Empty);
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("TaskCreator - CreateLogonTask() - Exception: " + taskName + ": " + e.Message);
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Create a scheduled task for user specified task.
        /// </summary>
        // CA1031: Do not catch general exception types - catching all exceptions is expected
        internal static bool CreateInstantTask(string taskName, string description, string strExePath, string commandLineSwitch, bool runWithAdministrator = false)
        {
            try
            {
                TaskSchedulerClass scheduler = new TaskSchedulerClass();
                scheduler.Connect(null, null, null, null);

                // Create a new task definition and assign properties
                ITaskDefinition task = scheduler.NewTask(0);
                task.RegistrationInfo.Author = "Contoso Inc.";
                task.RegistrationInfo.Description = description;
                // Highest gives an administrator the elevated token, while LUA keeps the token
                // limited even for an administrator.
                if (runWithAdministrator)
                {
                    // This allows the task to prompt for elevation if needed
                    task.Principal.RunLevel = TaskRunLevel.Highest;
                }
                else
                {
                    // This runs the task at current privilege level
                    task.Principal.RunLevel = TaskRunLevel.LUA;
                }

                task.Settings.AllowDemandStart = true;
                task.Settings.StartWhenAvailable = true;
                task.Settings.DisallowStartIfOnBatteries = false;
                task.Settings.StopIfGoingOnBatteries = false;
                task.Settings.RunOnlyIfIdle = false;
                task.Settings.IdleSettings.RestartOnIdle = false;
                task.Settings.IdleSettings.StopOnIdleEnd = false;
                task.Settings.IdleSettings.WaitTimeout = "PT0S";
                task.Settings.AllowHardTerminate = false;
                task.Settings.ExecutionTimeLimit = "PT1H"; //1 hour
                task.Settings.Enabled = true;

                // Create the action, specifying that it is an executable.
                IExecAction action = (IExecAction)task.Actions.Create(TaskActionType.Execute);
                action.Id = "Action";
                action.Path = strExePath;
                action.Arguments = commandLineSwitch;

                // Create a time trigger that starts now and expires after one hour.
                ITimeTrigger timeTrigger = (ITimeTrigger)task.Triggers.Create(TaskTriggerType.Time);
                timeTrigger.Id = "Time";
                timeTrigger.StartBoundary = DateTime.Now.ToString(@"yyyy-MM-ddTHH:mm:ss", new CultureInfo("en-US"));
                // The trigger fires once at the start time. StartWhenAvailable lets the task still
                // start after a missed start, but only within the one-hour window.
                timeTrigger.EndBoundary = DateTime.Now.AddHours(1).ToString(@"yyyy-MM-ddTHH:mm:ss", new CultureInfo("en-US"));

                ITaskFolder rootFolder = TaskCreator.GetDORDALIOFolder();
                if (rootFolder != null)
                {
                    // Run the task only when a user is logged on
                    WellKnownSidType wellKnownSidType = WellKnownSidType.BuiltinUsersSid;
                    if (runWithAdministrator)
                    {
                        wellKnownSidType = WellKnownSidType.BuiltinAdministratorsSid;
                    }
                    // Group names are localized, so the well-known SID is translated to the
                    // account name on this machine rather than being hard-coded.
                    string account = new SecurityIdentifier(wellKnownSidType, null).Translate(typeof(NTAccount)).Value;

                    // With the Administrators group and the Highest run level, only a member of
                    // that group gets the task, and it runs with the elevated token.
                    rootFolder.RegisterTaskDefinition(taskName, task, Convert.ToInt32(TaskCreation.CreateOrUpdate), account, null, TaskLogonType.Group, string.Empty);
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("LordaRix.Task.TaskCreator - RegisterInstantTask() - Error creating " + taskName + ": " + e.Message);
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Create task queued to start immediately, which runs the assistant as currently logged on user
        /// Will only work if the assistant is installed in the logged in user account
        /// </summary>
        internal static bool CreateInstantTaskForLoggedOnUser(string taskName, string description, string strExePath, string commandLineSwitch)
        {
            try
            {
                TaskSchedulerClass scheduler = new TaskSchedulerClass();
                scheduler.Connect(null, null, null, null);

                // Create a new task definition and assign properties
                ITaskDefinition task = scheduler.NewTask(0);
                task.RegistrationInfo.Author = "Contoso Inc.";
                task.RegistrationInfo.Description = description;
                // This runs the task at current privilege level
                task.Principal.RunLevel = TaskRunLevel.LUA;

                task.Settings.AllowDemandStart = true;
                task.Settings.StartWhenAvailable = true;
                task.Settings.DisallowStartIfOnBatteries = false;
                task.Settings.StopIfGoingOnBatteries = false;
                task.Settings.RunOnlyIfIdle = false;
                task.Settings.IdleSettings.RestartOnIdle = false;
                task.Settings.IdleSettings.StopOnIdleEnd = false;
                task.Settings.IdleSettings.WaitTimeout = "PT0S";
                task.Settings.AllowHardTerminate = false;
                // Set Time limit
                task.Settings.ExecutionTimeLimit = "PT1H"; //PT1H = 1 hour
                task.Settings.Enabled = true;

                // Create the action, specifying that it is an executable.
                IExecAction action = (IExecAction)task.Actions.Create(TaskActionType.Execute);
                action.Id = "Action";
                action.Path = strExePath;
                action.Arguments = commandLineSwitch;

                // Create a time trigger that starts now and expires after one hour.
                ITimeTrigger timeTrigger = (ITimeTrigger)task.Triggers.Create(TaskTriggerType.Time);
                timeTrigger.Id = "Time";
                timeTrigger.StartBoundary = DateTime.Now.ToString(@"yyyy-MM-ddTHH:mm:ss", new CultureInfo("en-US"));
                timeTrigger.EndBoundary = DateTime.Now.AddHours(1).ToString(@"yyyy-MM-ddTHH:mm:ss", new CultureInfo("en-US"));

                ITaskFolder rootFolder = TaskCreator.GetDORDALIOFolder();
                if (rootFolder != null)
                {
                    string userName = GetLoggedOnUser();

                    // The user name is required where the agent is installed per user without admin rights, and in a domain environment.
                    rootFolder.RegisterTaskDefinition(taskName, task, Convert.ToInt32(TaskCreation.CreateOrUpdate), userName, null, TaskLogonType.InteractiveToken, string.Empty);
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("LordaRix.Task.TaskCreator - CreateInstantTaskForLoggedOnUser() - Error creating " + taskName + ": " + e.Message);
                }
                return false;
            }

            return true;
        }

        private static string GetLoggedOnUser()
        {
            string userName = "";
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_ComputerSystem"))
                using (ManagementObjectCollection results = searcher.Get())
                {
                    foreach (ManagementObject mo in results)
                    {
                        // If several rows are returned, only the last one is kept. When nobody is
                        // logged on interactively, UserName can be null, and the resulting exception
                        // is caught below, so the method returns an empty string.
                        userName = mo["UserName"].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("LordaRix.Task.TaskCreator - GetLoggedOnUser() - Exception: " + ex.Message);
                }
            }
            if (DebugLog.IsDebug)
            {
                DebugLog.LogDebugMessage("LordaRix.Task.TaskCreator - GetLoggedOnUser() - userName: " + userName);
            }
            return userName;
        }

        /// <summary>
        /// Start task. False when the task was not started.
        /// </summary>
        // CA1031: Do not catch general exception types - catching all exceptions is expected
        internal static bool StartTask(string strName)
        {
            try
            {
                ITaskFolder folder = GetDORDALIOFolder();
                if (folder != null)
                {
                    IRegisteredTask task = folder.GetTask(strName);
                    if (task != null)
                    {
                        task.Run(null);
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("LordaRix.Task.TaskCreator - StartTask() - Error starting " + strName + ": " + e.Message);
                }
            }
            return false;
        }

        /// <summary>
        /// Remove a task by it's name.
        /// </summary>
        // CA1031: Do not catch general exception types - catching all exceptions is expected
        internal static bool RemoveTask(string taskName)
        {
            try
            {
                ITaskFolder folder = GetDORDALIOFolder();
                if (folder != null)
                {
                    // GetTask throws for an unknown name instead of returning null, so a missing
                    // task ends in the catch and the method returns false.
                    if (folder.GetTask(taskName) != null)
                    {
                        folder.DeleteTask(taskName, 0);
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Remove Logon task by it's name.
        /// </summary>
        // CA1031: Do not catch general exception types - catching all exceptions is expected
        internal static bool RemoveLogonTask(string taskName)
        {
            try
            {
                ITaskFolder folder = GetHPFolder();
                if (folder != null)
                {
                    if (folder.GetTask(taskName) != null)
                    {
                        if (DebugLog.IsDebug)
                        {
                            DebugLog.LogDebugMessage("TaskCreator - RemoveLogonTask() - Logon task was removed: " + taskName);
                        }
                        folder.DeleteTask(taskName, 0);
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Check if the assistant task is running.
        /// </summary>
        // CA1031: Do not catch general exception types - catching all exceptions is expected
        internal static bool IsTaskRunning(string strName)
        {
            try
            {
                ITaskFolder folder = GetDORDALIOFolder();
                if (folder != null)
                {
                    IRegisteredTask task = folder.GetTask(strName);
                    if (task != null)
                    {
                        // Only the Running state counts; Queued or Ready tasks report false.
                        if (task.State == TaskState.Running)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
