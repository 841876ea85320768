namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>
/// One line of the operator's system status: an icon by tone so the problem states apart at a
/// glance. <see cref="Link"/> names the page the line reports on (<see cref="ActivityLink.None"/>
/// when there is nowhere to go).
/// </summary>
public sealed record SystemCheck( string Label, string Value, SystemTone Tone, ActivityLink Link )
{
    /// <summary>
    /// Any tone besides Ok, Warning and Bad gets the clock glyph, so an added tone still shows an
    /// icon.
    /// </summary>
    public string Icon => Tone switch
    {
        SystemTone.Ok => "check-circle",
        SystemTone.Warning => "alert-triangle",
        SystemTone.Bad => "alert-circle",
        _ => "clock",
    };

    public bool IsOk => Tone == SystemTone.Ok;
    public bool IsWarning => Tone == SystemTone.Warning;
    public bool IsBad => Tone == SystemTone.Bad;
    public bool HasLink => Link != ActivityLink.None;
}
