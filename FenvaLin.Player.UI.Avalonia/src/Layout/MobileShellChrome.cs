namespace FenvaLin.Player.UI.Avalonia.Layout;

/// <summary>
/// Per-platform tab-bar chrome values for the mobile shell. Android: 8dp top and bottom item
/// padding, 55dp minimum tab height, 10.5sp labels, transparent system bars; iOS: 6dp top
/// inset, 0dp bottom inset, 42dp minimum tab height, 10sp labels.
/// </summary>
public sealed record MobileShellChrome(
    double TabBarTopPadding,
    double TabBarBottomPadding,
    double TabMinHeight,
    double TabLabelFontSize,
    bool TransparentSystemBars)
{
    /// <summary>
    /// These are resource key names; renaming either string breaks every lookup that uses the old
    /// key.
    /// </summary>
    public const string TabMinHeightKey = "MobileTabMinHeight";
    public const string TabLabelFontSizeKey = "MobileTabLabelFontSize";

    public static MobileShellChrome Android { get; } =
        new(TabBarTopPadding: 8, TabBarBottomPadding: 8, TabMinHeight: 55, TabLabelFontSize: 10.5,
            TransparentSystemBars: true);

    /// <summary>
    /// iOS keeps opaque system bars and no bottom tab padding, unlike Android.
    /// </summary>
    public static MobileShellChrome Ios { get; } =
        new(TabBarTopPadding: 6, TabBarBottomPadding: 0, TabMinHeight: 42, TabLabelFontSize: 10,
            TransparentSystemBars: false);
}
