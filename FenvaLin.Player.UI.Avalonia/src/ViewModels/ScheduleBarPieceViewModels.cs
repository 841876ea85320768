using System.Linq;
using Avalonia;
using Avalonia.Media;
using Avalonia.Media.Immutable;

namespace FenvaLin.Player.UI.Avalonia.ViewModels;

// Display rows for the schedule bar rendering. Widths and offsets are percent fractions
// of the lane; geometry constants are in renderer pixels.

/// <summary>
/// One piece of a schedule bar: a segment with its tint fill, edge stroke, hatch brush,
/// and a border/corner profile that rounds only the outer ends of the bar.
/// </summary>
public sealed record ScheduleBarPiece(
    double LeftPercent,
    double WidthPercent,
    SchedulePieceKind Kind,
    bool IsFirst,
    bool IsLast,
    string Tint,
    string Edge)
{
    /// <summary>
    /// Renderer pixels, shared by Corners and DashRadius so the dash cap matches the bar ends. A
    /// single-piece bar is both first and last, so it gets all four corners rounded.
    /// </summary>
    private const double Radius = 6;

    /// <summary>
    /// Kind holds one value, so at most one of these flags is true.
    /// </summary>
    public bool IsHeard => Kind == SchedulePieceKind.Heard;

    public bool IsNotHeard => Kind == SchedulePieceKind.NotHeard;
    public bool IsOutOfHours => Kind == SchedulePieceKind.OutOfHours;
    public bool IsPaused => Kind == SchedulePieceKind.Paused;

    /// <summary>
    /// A not-heard or paused piece carries the neutral dash.
    /// </summary>
    public bool HasNeutralDash => IsNotHeard || IsPaused;

    /// <summary>
    /// Color.Parse throws when Tint is not a parsable colour. Every read builds a new brush.
    /// </summary>
    public IBrush FillBrush => new ImmutableSolidColorBrush(Color.Parse(Tint));
    public IBrush EdgeBrush => new ImmutableSolidColorBrush(Color.Parse(Edge));

    /// <summary>
    /// Each stripe period runs from (0,0) to (5,5) in absolute pixels, so the stripes are diagonal.
    /// Repeat spread tiles them along that diagonal. The stop pair at 0.45 makes a hard edge, so
    /// 45% of each period is tint and the rest is transparent.
    /// </summary>
    public IBrush HatchBrush => new ImmutableLinearGradientBrush(
        [new(0, Color.Parse(Tint)), new(0.45, Color.Parse(Tint)), new(0.45, Colors.Transparent), new(1, Colors.Transparent)], 1,
        spreadMethod: GradientSpreadMethod.Repeat,
        startPoint: new RelativePoint(0, 0, RelativeUnit.Absolute),
        endPoint: new RelativePoint(5, 5, RelativeUnit.Absolute));

    /// <summary>
    /// The left edge border is drawn only on the first piece.
    /// </summary>
    public Thickness EdgeThickness => new(IsFirst ? 1 : 0, 1, 1, 1);

    /// <summary>First piece 6|0|0|6, last piece 0|6|6|0, middle 0|0|0|0.</summary>
    public CornerRadius Corners => new(
        IsFirst ? Radius : 0,
        IsLast ? Radius : 0,
        IsLast ? Radius : 0,
        IsFirst ? Radius : 0);

    /// <summary>
    /// The neutral dash's end cap: rounded when the piece is at an outer end of the bar,
    /// square otherwise.
    /// </summary>
    public double DashRadius => IsFirst || IsLast ? Radius : 0;
}

/// <summary>
/// One schedule bar placed in a lane: geometry percents, the name caption, the range label,
/// the not-heard caption, the tooltip, the pieces, and the tint and edge colours.
/// </summary>
public sealed record ScheduleBar(
    int Lane,
    double LeftPercent,
    double WidthPercent,
    string Name,
    string Range,
    string NotHeard,
    string Tip,
    bool ShowRange,
    bool HasPriority,
    bool IsPaused,
    bool IsAllNotHeard,
    string Tint,
    string Edge,
    ViewList<ScheduleBarPiece> Pieces)
{
    /// <summary>
    /// The range label, shown only when <see cref="ShowRange"/> is set.
    /// </summary>
    public string RangeLabel => ShowRange ? Range : "";

    /// <summary>
    /// True when there is a not-heard caption to show.
    /// </summary>
    public bool HasNotHeard => NotHeard.Length > 0;

    /// <summary>
    /// True when the bar has pieces and every one of them lies outside the fixed hours.
    /// </summary>
    public bool IsOutOfHours => Pieces.Count > 0 && Pieces.All(p => p.IsOutOfHours);

    /// <summary>
    /// True when the bar is paused or entirely not heard.
    /// </summary>
    public bool IsMuted => IsPaused || IsAllNotHeard;

    /// <summary>
    /// Color.Parse throws when Tint is not a parsable colour. Every read builds a new brush.
    /// </summary>
    public IBrush FillBrush => new ImmutableSolidColorBrush(Color.Parse(Tint));
    public IBrush EdgeBrush => new ImmutableSolidColorBrush(Color.Parse(Edge));
}

/// <summary>
/// One schedule lane and its bars.
/// </summary>
public sealed record ScheduleLane(ViewList<ScheduleBar> Bars);
