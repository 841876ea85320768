using FenvaLin.Player.Core.Configuration;
using FenvaLin.Player.UI.Avalonia.Services;

namespace FenvaLin.Player.Desktop.Services;

/// <summary>
/// The desktop's UI preferences: the JSON file in the per-user data folder, so they survive a
/// reinstall too.
/// </summary>
public sealed class DesktopPreferences : JsonFilePreferences
{
    public DesktopPreferences() : base(Path.Combine(PlayerDirectories.Local(), "preferences.json")) { }
}
