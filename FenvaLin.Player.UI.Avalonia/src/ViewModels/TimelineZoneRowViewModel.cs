using System.Collections.ObjectModel;
using Avalonia;
using Avalonia.Media;

namespace FenvaLin.Player.UI.Avalonia.ViewModels;

public sealed class TimelineZoneRowViewModel
{
    // 레인 한 줄의 세로 높이 = 막대 높이 + 위아래 여백(pad). 트랙 전체 높이는 레인 수에서 매번 계산한다(하드코딩 금지).
    public const double LaneHeight = 34;       // 막대 높이
    public const double LaneGap = 4;           // 위 2 + 아래 2
    // 바쁜 구역(`Compact`) 레인은 8 px 막대 + 여백 3 px.
    public const double CompactLaneHeight = 8;
    public const double CompactLaneGap = 3;    // 위 1 + 아래 2
    // 아주 좁은(`Thin`) 레인 — 6 px 막대.
    public const double ThinLaneHeight = 6;
    public const double ThinLaneGap = 3;       // 레인끼리 사이

    public Guid ZoneId { get; init; }
    public string ZoneName { get; init; } = "";
    public ObservableCollection<TimelineBlockViewModel> Blocks { get; } = new();
    public int LaneCount { get; init; } = 1;
    /// <summary>
    /// The gap falls only between lanes. 1 lane gives 34. 3 lanes give 3·34 + 2·4 = 110.
    /// </summary>
    public double TrackHeight => LaneCount * LaneHeight + (LaneCount - 1) * LaneGap;
    /// <summary>
    /// Example: 3 lanes give 3·8 + 2·3 = 30.
    /// </summary>
    public double CompactTrackHeight => LaneCount * CompactLaneHeight + (LaneCount - 1) * CompactLaneGap;
    /// <summary>
    /// Example: 3 lanes give 3·6 + 2·3 = 24.
    /// </summary>
    public double ThinTrackHeight => LaneCount * ThinLaneHeight + (LaneCount - 1) * ThinLaneGap;
}
