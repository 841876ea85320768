namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>
/// The Downloads page's schedules section as a display-ready model: a summary line and a table of
/// every schedule.
/// </summary>
public sealed record ScheduleAnnouncementsView( string Summary, ViewList<ScheduleAnnouncementRow> Rows )
{
    /// <summary>
    /// IsEmpty and HasRows are always opposites. Rows must not be null.
    /// </summary>
    public bool IsEmpty => Rows.Count == 0;
    public bool HasRows => Rows.Count > 0;
}
