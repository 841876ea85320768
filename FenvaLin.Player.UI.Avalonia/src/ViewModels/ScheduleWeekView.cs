using Avalonia.Media;

namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>
/// Derived state for one schedule week: the day rows, the legend, the overlap keys and the
/// gap, hint and rule texts shown around the week grid.
/// </summary>
/// <param name="Days">The day rows of the week.</param>
/// <param name="Legend">One chip per named group.</param>
/// <param name="ShowKeys">Whether the overlap keys are shown.</param>
/// <param name="GapLines">Gap text for the groups, or "" when there is none.</param>
/// <param name="Hint">The week grid's time axis hint, or "" when there is none.</param>
/// <param name="Keys">The four overlap keys above the grid.</param>
/// <param name="Rule">The channel's rule in plain words, or "" for no rule text.</param>
public sealed record ScheduleWeekView(
    ViewList<ScheduleDayRow> Days,
    ViewList<ScheduleLegendChip> Legend,
    bool ShowKeys,
    string GapLines,
    string Hint,
    ScheduleOverlapKeys Keys,
    string Rule)
{
    /// <summary>
    /// These texts use "" for none and must not be null, because Length would throw.
    /// </summary>
    public bool HasGap => GapLines.Length > 0;
    public bool HasHint => Hint.Length > 0;
    public bool HasRule => Rule.Length > 0;
    /// <summary>
    /// An applying overlap key shows the foot even when ShowKeys is false.
    /// </summary>
    public bool HasFoot => Legend.Count > 0 || ShowKeys || Keys.Any;
}
