namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>
/// The System page's status: its tone, icon, title and text, and the lines in <see cref="Checks"/>.
/// </summary>
public sealed record SystemStatusView( SystemTone Tone, string Icon, string Title, string Text, ViewList<SystemCheck> Checks )
{
    /// <summary>
    /// Icon is passed in, not derived from Tone as in SystemCheck, so callers must keep the two
    /// matched.
    /// </summary>
    public bool IsOk => Tone == SystemTone.Ok;
    public bool IsWarning => Tone == SystemTone.Warning;
    public bool IsBad => Tone == SystemTone.Bad;
}
