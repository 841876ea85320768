using Avalonia.Media;
using FenvaLin.Player.Core.Scheduling;

namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>
/// One weekday for the selector strip. <see cref="IsOn"/> fills it
/// accent; <see cref="IsToday"/> rings it so a glance shows
/// which day is today — independent of which days are on.
/// </summary>
public sealed record ScheduleDayChip(string Letter, bool IsOn, bool IsToday);

/// <summary>
/// One block card, pre-flattened.  It carries what the player will
/// see: the show <see cref="ScheduleTag"/>s and <see cref="IsNow"/> for
/// the block playing this minute.
/// </summary>
public sealed record ScheduleBlockCard(
    string Days,
    string Time,
    bool IsAllDay,
    bool EndsNextDay,
    string NextDay,
    string When,
    string Name,
    string Tint,
    string Edge,
    ViewList<ScheduleTag> Tags,
    string Mode,
    bool IsShuffle,
    string DateRange,
    BlockContent Footer,
    ViewList<ScheduleHearLine> Hearing,
    bool IsNow,
    bool IsOff)
{
    /// <summary>Timed → ruled grid; all day → its own header.</summary>
    public bool IsTimed => !IsAllDay;

    public string Content => Footer.Text;
    public string ContentStateText => Footer.StateText;
    public ScheduleContentState ContentState => Footer.State;
    public bool HasContent => Footer.HasText;
    public bool HasContentState => Footer.HasState;
    /// <summary>
    /// An empty Hearing list gives false.
    /// </summary>
    public bool HasHearing => Hearing.Count > 0;
    /// <summary>The lead mark's path, taken from the footer.</summary>
    public string ContentStateIcon => Footer.Icon;
    /// <summary>
    /// All three flags test the one ContentState value, so at most one of them is true.
    /// </summary>
    public bool IsContentOk => ContentState == ScheduleContentState.Ok;
    public bool IsContentBusy => ContentState == ScheduleContentState.Busy;
    public bool IsContentBad => ContentState == ScheduleContentState.Bad;

    /// <summary>
    /// Tint must be a colour string that Avalonia's Color.Parse accepts, or reading this property
    /// throws a FormatException. A new brush is built on every read and is not cached.
    /// </summary>
    public IBrush DotBrush => new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush(
        global::Avalonia.Media.Color.Parse(Tint));
    /// <summary>
    /// Edge follows the same rule: an unparseable string throws when this property is read.
    /// </summary>
    public IBrush DotEdgeBrush => new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush(
        global::Avalonia.Media.Color.Parse(Edge));
}

/// <summary>
/// The projection, computed once: typed panel → plain records.  The
/// view binds to a fixed set of plain properties, so nothing here
/// changes after it is built.
/// </summary>
public sealed record ScheduleBlocksView(
    string Count,
    ViewList<ScheduleBlockCard> Live,
    string OffHeader,
    ViewList<ScheduleBlockCard> Off,
    bool IsEmpty)
{
    /// <summary>
    /// An empty Off list gives false.
    /// </summary>
    public bool HasOff => Off.Count > 0;
    // Bound directly rather than derived from IsEmpty in XAML.
    public bool HasBlocks => !IsEmpty;
}
