/*
 * Checks the NDFInterface repair-flag helpers, the text read from a repair's UI info, and the
 * braced upper-case GUID form. The native structures are built in managed memory, so no native DLL
 * is called.
 */
using System;
using System.Runtime.InteropServices;
using NorlaFen.Models;
using Xunit;

namespace NorlaFen.Tests
{
    public class NDFInterfaceTests
    {
        [Fact]
        public void RepairFlagsDecideHowARepairRuns()
        {
            var confirm = new NDFInterface.RepairInfo { flags = NDFInterface.RF_USER_CONFIRMATION };
            Assert.False(confirm.isAutoRepair());
            Assert.True(confirm.UserConfirmationNeeded());

            var userAction = new NDFInterface.RepairInfo { flags = NDFInterface.RF_USER_ACTION };
            Assert.False(userAction.isAutoRepair());
            Assert.True(userAction.UserActionNeeded());

            // A zeroed RepairInfo has no flags, so none of the three flag checks is true and it
            // counts as an automatic repair.
            Assert.True(new NDFInterface.RepairInfo().isAutoRepair());
        }

        [Fact]
        public void AdditionalInfoGivesTheHelpUrlOrEmpty()
        {
            // This unmanaged UTF-16 string stands in for the pointer the native side would fill,
            // and it is freed in finally.
            IntPtr url = Marshal.StringToHGlobalUni("mshelp://windows/?id=network");
            try
            {
                var repair = new NDFInterface.RepairInfo();
                // Type 0 is neither help pane (3) nor shell command (2), so the result falls back
                // to "".
                Assert.Equal("", repair.AdditionalInfo());
                repair.UiInfo.type = NDFInterface.UIT_HELP_PANE;
                repair.UiInfo.pwzHelpUrl = url;
                Assert.Equal("mshelp://windows/?id=network", repair.AdditionalInfo());
            }
            finally
            {
                Marshal.FreeHGlobal(url);
            }
        }

        [Fact]
        public void GuidFieldsPrintInTheWindowsForm()
        {
            var info = new NDFInterface.RootCauseInfo();
            info.networkInterfaceID.Value = new Guid("0a1b2c3d-4e5f-6a7b-8c9d-0e1f2a3b4c5d");
            Assert.Equal("{0A1B2C3D-4E5F-6A7B-8C9D-0E1F2A3B4C5D}", info.networkInterfaceID.ToString());
        }
    }
}
