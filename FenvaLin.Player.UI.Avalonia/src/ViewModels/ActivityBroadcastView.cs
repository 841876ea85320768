namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>Complete broadcast rows plus which key legends describe symbols in the live snapshot.</summary>
public sealed record ActivityBroadcastView(
    ViewList<ActivityBroadcastRow> Rows,
    bool ShowClosedKey,
    bool ShowProblemKey)
{
    /// <summary>
    /// Computed from Rows on every read; the record raises no change notification for it.
    /// </summary>
    public bool HasRows => Rows.Count > 0;
}
