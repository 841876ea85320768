/*
 * Immutable records that shape tracking activity for binding: a paged feed of day groups with an
 * empty state, a toned status panel with items, and broadcast timeline rows. Computed properties
 * turn the stored fields into flags and text.
 */
using System.Globalization;

namespace FenvaLin.Player.UI.Avalonia.ViewModels;

public sealed record ActivityFeedView(
    ViewList<ActivityDayGroup> Groups,
    int Page,
    int PageCount,
    int ProblemCount,
    string EmptyIcon,
    bool EmptyIsGood,
    string EmptyTitle,
    string EmptyText)
{
    public bool HasRows => Groups.Count > 0;
    public bool ShowPager => PageCount > 1;
    /// <summary>
    /// Page is zero-based, so page 0 shows "1"; with PageCount 3 the two parts render "1 / 3".
    /// </summary>
    public string PageNumber => (Page + 1).ToString(CultureInfo.InvariantCulture);
    public string PageTotal => " / " + PageCount.ToString(CultureInfo.InvariantCulture);
    public bool CanPrevious => Page > 0;
    /// <summary>
    /// With PageCount 3, Next is enabled on pages 0 and 1 only; with PageCount 0, page 0 is not
    /// below -1, so Next stays off.
    /// </summary>
    public bool CanNext => Page < PageCount - 1;
    /// <summary>
    /// Zero or negative counts give an empty string, so no count text is shown.
    /// </summary>
    public string ProblemCountText => ProblemCount > 0
        ? ProblemCount.ToString(CultureInfo.InvariantCulture)
        : "";
}

public sealed record ActivityStatusItem(
    string Title,
    string Since,
    string LinkText,
    ActivityLink Link)
{
    public bool HasSince => Since.Length > 0;
    public bool HasLink => Link != ActivityLink.None;
}

public sealed record ActivityStatusView(
    ActivityStatusTone Tone,
    string Icon,
    string Title,
    string Text,
    ViewList<ActivityStatusItem> Items)
{
    public bool IsOk => Tone == ActivityStatusTone.Ok;
    public bool IsWarning => Tone == ActivityStatusTone.Warning;
    public bool IsBad => Tone == ActivityStatusTone.Bad;
    public bool HasText => Text.Length > 0;
    public bool HasItems => Items.Count > 0;
}

public sealed record ActivityMark(double LeftPercent);

public sealed record ActivityBroadcastRow(
    string Zone,
    string Duration,
    string Tracks,
    string AccessibleName,
    double NowPercent,
    ViewList<ScheduleSpan> Closed,
    ViewList<ScheduleSpan> Plays,
    ViewList<ActivityMark> Marks);
