using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace FenvaLin.Player.Desktop.Layout;

/// <summary>
/// The standard NSApplication actions behind the macOS app menu, sent to the shared
/// application through the Objective-C runtime.
/// </summary>
[SupportedOSPlatform("macos")]
internal static class MacOSNative
{
    private const string ObjC = "/usr/lib/libobjc.A.dylib";

    public static void ShowStandardAboutPanel() => Send("orderFrontStandardAboutPanel:");
    public static void HideApp() => Send("hide:");
    public static void HideOtherApps() => Send("hideOtherApplications:");
    public static void ShowAllApps() => Send("unhideAllApplications:");

    private static void Send(string selector)
    {
        var app = objc_msgSend(objc_getClass("NSApplication"), sel_registerName("sharedApplication"));
        objc_msgSend(app, sel_registerName(selector), IntPtr.Zero);
    }

    [DllImport(ObjC)] private static extern IntPtr objc_getClass(string name);
    [DllImport(ObjC)] private static extern IntPtr sel_registerName(string name);
    [DllImport(ObjC)] private static extern IntPtr objc_msgSend(IntPtr receiver, IntPtr selector);
    [DllImport(ObjC)] private static extern void objc_msgSend(IntPtr receiver, IntPtr selector, IntPtr argument);
}
