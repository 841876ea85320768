namespace FenvaLin.Player.UI.Avalonia.Services;

/// <summary>How the app version is shown to the operator.</summary>
public static class PlayerVersion
{
    /// <summary>
    /// "v1.4.2" from "1.4.2+abc123" or "v1.4.2": build metadata dropped, one leading "v". Empty
    /// stays empty.
    /// </summary>
    public static string DisplayLabel(string appVersion)
    {
        var version = (appVersion ?? "").Trim();
        var plus = version.IndexOf('+');
        if (plus >= 0) version = version[..plus];
        version = version.TrimStart('v', 'V');
        return version.Length == 0 ? "" : "v" + version;
    }
}
