namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>
/// One row of the schedule-status band: an icon ("▶"/"★"/"ⓘ"/"■"), a text line,
/// the kind that drives its styling, and an optional turn label ("" for none).
/// </summary>
public sealed record ScheduleTag(string Icon, string Text, ScheduleTagKind Kind, string Turn = "")
{
    public bool HasIcon => Icon.Length > 0;
    /// <summary>
    /// A tag built without a turn argument has HasTurn false.
    /// </summary>
    public bool HasTurn => Turn.Length > 0;
    /// <summary>
    /// Each flag tests one kind, so at most one of them is true per tag.
    /// </summary>
    public bool IsNow => Kind == ScheduleTagKind.Now;
    public bool IsPriority => Kind == ScheduleTagKind.Priority;
    public bool IsPlanned => Kind == ScheduleTagKind.Planned;
    public bool IsOff => Kind == ScheduleTagKind.Off;
    public bool IsBad => Kind == ScheduleTagKind.Bad;
}
