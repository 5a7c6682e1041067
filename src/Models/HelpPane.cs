using System.Runtime.InteropServices;

namespace HelpPane
{
    /// <summary>
    /// The Windows Help Pane. Declared IDispatch-only, like IShellWindows, so the calls bind by
    /// name.
    /// </summary>
    [ComImport]
    [Guid("8CEC5884-07A1-11D9-B15E-000D56BFE6EE")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface HxHelpPane
    {
        void DisplayTask([MarshalAs(UnmanagedType.BStr)] string bstrUrl);

        void DisplaySearchResults([MarshalAs(UnmanagedType.BStr)] string bstrSearchQuery);
    }
}
