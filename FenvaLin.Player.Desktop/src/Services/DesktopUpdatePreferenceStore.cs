using FenvaLin.Player.Core.Update;
using FenvaLin.Player.UI.Avalonia.Services;

namespace FenvaLin.Player.Desktop.Services;

/// <summary>
/// Core's update preferences (the snooze) kept in the desktop's preference file.
/// </summary>
public sealed class DesktopUpdatePreferenceStore(IUiPreferences preferences) : IUpdatePreferenceStore
{
    public string? Get(string key) => preferences.Get(key);

    public void Set(string key, string value) => preferences.Set(key, value);
}
