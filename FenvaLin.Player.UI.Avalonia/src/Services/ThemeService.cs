using Avalonia;
using Avalonia.Styling;

namespace FenvaLin.Player.UI.Avalonia.Services;

/// <summary>Applies the saved light/dark choice to the application.</summary>
public interface IThemeService
{
    /// <summary>The saved choice: <c>light</c>, <c>dark</c> or <c>system</c>.</summary>
    string Current { get; }

    /// <summary>Applies the saved choice; call once the application exists.</summary>
    void Initialize();

    /// <summary>Saves and applies a choice.</summary>
    void Set(string theme);
}

/// <summary>
/// Theme choice kept under <see cref="PreferenceKey"/> in the head's preferences. The Biz* brushes
/// are theme dictionaries, so switching the variant recolours every DynamicResource.
/// </summary>
public sealed class ThemeService(IUiPreferences preferences) : IThemeService
{
    public const string PreferenceKey = "theme";

    public string Current => Normalize(preferences.Get(PreferenceKey));

    public void Initialize() => Apply(Current);

    public void Set(string theme)
    {
        theme = Normalize(theme);
        preferences.Set(PreferenceKey, theme);
        Apply(theme);
    }

    private static string Normalize(string? theme) => theme?.Trim().ToLowerInvariant() switch
    {
        "light" => "light",
        "dark" => "dark",
        _ => "system",
    };

    private static void Apply(string theme)
    {
        if (global::Avalonia.Application.Current is not { } app) return;
        app.RequestedThemeVariant = theme switch
        {
            "light" => ThemeVariant.Light,
            "dark" => ThemeVariant.Dark,
            _ => ThemeVariant.Default,
        };
    }
}
