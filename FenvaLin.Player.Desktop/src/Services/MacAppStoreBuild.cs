namespace FenvaLin.Player.Desktop.Services;

/// <summary>
/// True for a macOS build installed from the Mac App Store: it runs sandboxed or carries the
/// store receipt, and the store, not the app, delivers its updates.
/// </summary>
internal static class MacAppStoreBuild
{
    public static bool IsMacAppStoreBuild { get; } = Detect();

    private static bool Detect()
    {
        if (!OperatingSystem.IsMacOS()) return false;
        if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("APP_SANDBOX_CONTAINER_ID"))) return true;
        // <App>.app/Contents/MacOS/<exe> → <App>.app/Contents/_MASReceipt/receipt
        var contents = Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
        return contents is not null && File.Exists(Path.Combine(contents, "_MASReceipt", "receipt"));
    }
}
