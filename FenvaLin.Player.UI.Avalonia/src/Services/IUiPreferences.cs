namespace FenvaLin.Player.UI.Avalonia.Services;

/// <summary>
/// A head's persisted UI preferences (language, theme, intro seen, …) as string key/value pairs.
/// </summary>
public interface IUiPreferences
{
    /// <summary>The stored value, else null.</summary>
    string? Get(string key);

    void Set(string key, string value);
}
