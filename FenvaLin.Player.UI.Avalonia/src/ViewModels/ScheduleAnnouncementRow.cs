namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>
/// One schedule, as a row of the Downloads announcement table: its name, the next time it plays,
/// its tag, its details line, its day chips and whether it is off.
///
/// The time is carried by <see cref="Details"/>, not computed here.
/// </summary>
public sealed record ScheduleAnnouncementRow( string Name, string Next, bool IsNextToday, ScheduleTag? Tag, string Details, ViewList<ScheduleDayChip> Days, bool IsOff )
{
    /// <summary>
    /// An empty Next means no upcoming play. Next must not be null, or this getter throws.
    /// </summary>
    public bool HasNext => Next.Length > 0;
    public bool HasTag => Tag is not null;
}
