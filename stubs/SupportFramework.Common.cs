// Stand-in for the vendor support framework's common library (HP.SupportFramework.Common.*),
// which is not available here: only the members that NorlaFen calls, working from this machine.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;

namespace HP.SupportFramework.Common.Utilities
{
    /// <summary>
    /// Debug log. IsDebug is a setting, off by default: the environment variable
    /// SUPPORTFRAMEWORK_DEBUG=1 turns it on, and the messages go to a log file in the temp folder.
    /// </summary>
    public static class DebugLog
    {
        public enum IndentType { None }

        public static readonly bool IsDebug = Environment.GetEnvironmentVariable("SUPPORTFRAMEWORK_DEBUG") == "1";

        private static readonly string LogPath = Path.Combine(Path.GetTempPath(), "SupportFramework.debug.log");
        private static readonly object LogLock = new object();

        public static void LogDebugMessage(string message)
        {
            LogDebugMessage(message, IndentType.None);
        }

        public static void LogDebugMessage(string message, IndentType indent)
        {
            if (!IsDebug)
                return;
            lock (LogLock)
            {
                File.AppendAllText(LogPath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + message + Environment.NewLine);
            }
        }
    }

    /// <summary>
    /// Which support application is installed, read from the Program Files folders.
    /// </summary>
    public static class HPSACommon
    {
        private static readonly string ProgramFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);

        public static bool IsHPSA9OrHigher
        {
            get { return Directory.Exists(ProgramFiles + "\\HP\\HP Support Framework"); }
        }

        public static bool IsHPx
        {
            get { return Directory.Exists(ProgramFiles + "\\HP\\HPX Support"); }
        }

        /// <summary>
        /// The help viewer of the installed support application.
        /// </summary>
        public static string HPSFViewerPath
        {
            get { return ProgramFiles + (IsHPx && !IsHPSA9OrHigher ? "\\HP\\HPX Support" : "\\HP\\HP Support Framework") + "\\Resources\\HPSFViewer.exe"; }
        }

        /// <summary>
        /// The registry segment under Software for 32-bit keys: "WOW6432Node\" on a 64-bit system.
        /// </summary>
        public static string Set64BitPath()
        {
            return Environment.Is64BitOperatingSystem ? "WOW6432Node\\" : "";
        }
    }

    public static class DynamicInvoke
    {
        /// <summary>
        /// Loads the assembly at path and calls the named method of the named type, on a new
        /// instance unless the method is static.
        /// </summary>
        public static object Invoke(string path, string typeName, string method, object[] args)
        {
            Type type = Assembly.LoadFrom(path).GetType(typeName, true);
            MethodInfo methodInfo = type.GetMethod(method);
            if (methodInfo == null)
                throw new MissingMethodException(typeName, method);
            object target = methodInfo.IsStatic ? null : Activator.CreateInstance(type);
            return methodInfo.Invoke(target, args);
        }
    }
}

namespace HP.SupportFramework.Common.Security
{
    public static class Validation
    {
        /// <summary>
        /// True only for an existing file that carries an Authenticode signature whose
        /// certificate chain builds on this machine.
        /// </summary>
        public static bool VerifyHPSignature(string path)
        {
            try
            {
                if (!File.Exists(path))
                    return false;
                X509Certificate2 signer = new X509Certificate2(X509Certificate.CreateFromSignedFile(path));
                using (X509Chain chain = new X509Chain())
                {
                    return chain.Build(signer);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

namespace HP.SupportFramework.Common.AppProperties
{
    public static class SupportAssistantCommon
    {
        /// <summary>
        /// The UI culture name, e.g. en-US; en-US where the culture has no name.
        /// </summary>
        public static string UILanguage
        {
            get
            {
                string name = CultureInfo.CurrentUICulture.Name;
                return string.IsNullOrEmpty(name) ? "en-US" : name;
            }
        }

        public static string ProgramFilesPath
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles); }
        }
    }
}
