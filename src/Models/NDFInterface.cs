using System;
using System.Runtime.InteropServices;

namespace NorlaFen.Models
{
    /// <summary>
    /// Wrapper of the native HPNDFInterface.dll, which runs the Windows Network Diagnostics
    /// Framework (NDF) incident and hands out its root causes and repairs. The structures mirror
    /// those of ndfapi.h. The DLL ships beside the program on Windows only; callers check its
    /// signature before each call.
    /// </summary>
    public static class NDFInterface
    {
        private const string DllName = "HPNDFInterface.dll";

        // Repair flags (ndattrib.h).
        public const uint RF_USER_ACTION = 0x10000000;
        public const uint RF_USER_CONFIRMATION = 0x08000000;
        public const uint RF_INFORMATION_ONLY = 0x02000000;

        // UI_INFO_TYPE values that carry text.
        public const int UIT_SHELL_COMMAND = 2;
        public const int UIT_HELP_PANE = 3;

        [DllImport(DllName, CharSet = CharSet.Unicode)]
        public static extern bool DiagnoseIncident(int maxResultCount, string urlToTest, ref int resultCount, bool isNewIncident);

        [DllImport(DllName)]
        public static extern IntPtr GetRootCauseInfo(int index);

        [DllImport(DllName)]
        public static extern IntPtr GetRepairInfo(int rootCauseIndex, int repairIndex, ref int size);

        [DllImport(DllName)]
        public static extern bool RepairIncident(int rootCauseIndex, int repairIndex);

        [DllImport(DllName)]
        public static extern void CloseAndCleanupIncident();

        /// <summary>
        /// A native GUID, printed as Windows prints it: upper case in braces.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct NdfGuid
        {
            public Guid Value;

            public override string ToString()
            {
                return Value.ToString("B").ToUpperInvariant();
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct RootCauseInfo
        {
            public string pwszDescription;
            public NdfGuid rootCauseID;
            public uint rootCauseFlags;
            public NdfGuid networkInterfaceID;
            public IntPtr pRepairs;
            public ushort repairCount;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public class RepairInfoEx
        {
            public RepairInfo repair;
            public ushort repairRank;
        }

        /// <summary>
        /// UiInfo: the type, then a union whose members all begin with a string pointer (the help
        /// URL, or the operation of a shell command); the shell command is the largest member.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct UiInfo
        {
            public int type;
            public IntPtr pwzHelpUrl;
            public IntPtr pwszFile;
            public IntPtr pwszParameters;
            public IntPtr pwszDirectory;
            public uint nShowCmd;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct RepairInfo
        {
            public NdfGuid guid;
            public string pwszClassName;
            public string pwszDescription;
            public uint sidType;
            public int cost;
            public uint flags;
            public int scope;
            public int risk;
            public UiInfo UiInfo;
            public int rootCauseIndex;

            public bool UserActionNeeded()
            {
                return (flags & RF_USER_ACTION) != 0;
            }

            public bool UserConfirmationNeeded()
            {
                return (flags & RF_USER_CONFIRMATION) != 0;
            }

            public bool IsInformationOnly()
            {
                return (flags & RF_INFORMATION_ONLY) != 0;
            }

            public bool isAutoRepair()
            {
                return !UserActionNeeded() && !UserConfirmationNeeded() && !IsInformationOnly();
            }

            /// <summary>
            /// The help-pane URL, or the shell command with its parameters; "" when there is none.
            /// </summary>
            public string AdditionalInfo()
            {
                string info = null;
                if (UiInfo.type == UIT_HELP_PANE)
                {
                    info = Marshal.PtrToStringUni(UiInfo.pwzHelpUrl);
                }
                else if (UiInfo.type == UIT_SHELL_COMMAND)
                {
                    info = (Marshal.PtrToStringUni(UiInfo.pwszFile) + " " + Marshal.PtrToStringUni(UiInfo.pwszParameters)).Trim();
                }
                return info ?? "";
            }
        }
    }
}
