using Avalonia;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using FenvaLin.Player.Core.Sync;

namespace FenvaLin.Player.UI.Avalonia.ViewModels;

public sealed class TimelineBlockViewModel : ObservableObject
{
    public Guid PlaylistId { get; init; }
    public int StartMinute { get; init; }
    public int EndMinute { get; init; }
    public string Label { get; init; } = "";
    public string Name { get; init; } = "";

    private string _markedName = "";

    // 요약에 쓰는 표시 이름 — 따로 지정되지 않았으면 원본 `Name`을 쓴다.
    public string MarkedName
    {
        // An empty string counts as unset, so assigning "" falls back to `Name` again.
        get => string.IsNullOrEmpty(_markedName) ? Name : _markedName;
        set => SetField(ref _markedName, value);
    }

    private string _markText = "";
    /// <summary>요약용 순번 마커 글. 마커가 없으면 빈 문자열.</summary>
    public string MarkText { get => _markText; set => SetField(ref _markText, value); }

    private InTurnMark _mark;
    /// <summary>표시상 마킹(우선순위 Playing > In turn). 두 불리언은 이 값에서 유도.</summary>
    public InTurnMark Mark
    {
        get => _mark;
        set
        {
            // The derived flags, icon and opacity are raised only when the mark really changes.
            if (!SetField(ref _mark, value)) return;
            RaisePropertyChanged(nameof(IsPlaying));
            RaisePropertyChanged(nameof(IsInTurn));
            RaisePropertyChanged(nameof(HasMark));
            RaisePropertyChanged(nameof(MarkIcon));
            RaisePropertyChanged(nameof(ThinOpacity));
        }
    }

    public bool IsPlaying => _mark == InTurnMark.Playing;
    public bool IsInTurn => _mark == InTurnMark.InTurn;
    /// <summary>표시할 마킹이 있을 때만 참.</summary>
    public bool HasMark => _mark != InTurnMark.None;
    /// <summary>마킹 아이콘: 재생 중=재생 아이콘, 그 외=반복(`repeat-2`).</summary>
    public string MarkIcon => IsPlaying ? "volume-2" : "repeat-2";
    /// <summary>초소형 레인 막대의 불투명도: 재생 중 1, 순번 대기 0.35, 그 외 0.85.</summary>
    public double ThinOpacity => IsPlaying ? 1 : IsInTurn ? 0.35 : 0.85;
    /// <summary>
    /// 9 = `ThinLaneHeight` (6) + `ThinLaneGap` (3). Example: lane 2 sits 18 px down.
    /// </summary>
    public Thickness ThinLaneOffset => new(0, Lane * (TimelineZoneRowViewModel.ThinLaneHeight + TimelineZoneRowViewModel.ThinLaneGap), 0, 0); // 순번 줄을 재생 중 줄에서 두께 하나만큼 내린다(기본 줄).
    public double LeftPercent { get; init; }
    public double WidthPercent { get; init; }
    public IBrush ColorBrush { get; init; } = Brushes.Gray;
    public bool IsInactive { get; init; }
    public bool HasPriority { get; init; }
    /// <summary>
    /// Empty by default, meaning no "not heard" pieces inside the block.
    /// </summary>
    public IReadOnlyList<TimelinePieceViewModel> NotHeard { get; init; } = Array.Empty<TimelinePieceViewModel>();
    public int Lane { get; init; }
    /// <summary>
    /// Example: lane 2 sits 76 px down.
    /// </summary>
    public Thickness LaneOffset => new(0, Lane * (TimelineZoneRowViewModel.LaneHeight + TimelineZoneRowViewModel.LaneGap), 0, 0); // 뷰가 하드코딩하지 않도록
    /// <summary>
    /// Example: lane 2 sits 22 px down.
    /// </summary>
    public Thickness CompactLaneOffset => new(0, Lane * (TimelineZoneRowViewModel.CompactLaneHeight + TimelineZoneRowViewModel.CompactLaneGap), 0, 0);
    public bool IsAllNotHeard { get; init; }
}

/// <summary>블록 안의 "안 들음" 구간 좌표(%).</summary>
public sealed record TimelinePieceViewModel(double LeftPercent, double WidthPercent);

/// <summary>시간 눈금.</summary>
public sealed class TimelineHourMarkerViewModel
{
    public double LeftPercent { get; init; }
    /// <summary>
    /// Default label box is 8 % of the track wide, with the text centred in it.
    /// </summary>
    public double WidthPercent { get; init; } = 8;
    public TextAlignment Alignment { get; init; } = TextAlignment.Center;
    public string Label { get; init; } = "";
}

/// <summary>시간표 요약의 오늘 블록 행.</summary>
public sealed class TodayBlockRowViewModel
{
    public bool IsActiveNow { get; init; }
    public string TimeRangeText { get; init; } = "";
    public string PlaylistName { get; init; } = "";
    public string ZoneName { get; init; } = "";
    public string ActiveLabel { get; init; } = "";
}

public sealed record TimelineInTurnLegend(string PlayingText, string InTurnText);

public sealed class TimelineLegendItemViewModel
{
    public string Name { get; init; } = "";
    public IBrush Color { get; init; } = Brushes.Gray;
}
