using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Media;
using Avalonia.Media.Immutable;

namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>
/// One day of the week: its name, date, hour subtitle and accessible summary,
/// plus the closed spans and per-lane bars drawn in the day's column.
/// </summary>
/// <param name="Name">Translated weekday name.</param>
/// <param name="Date">Day-of-month number for the current week, or "" when the day has no date.</param>
/// <param name="Hours">Translated hour subtitle ("08–13, 16–18"), or "" when the day shows no hours.</param>
/// <param name="IsToday">True for today's column.</param>
/// <param name="AccessibleName">One sentence summarising the day, or "".</param>
/// <param name="Closed">Explicit closed <see cref="ScheduleSpan"/> items the day carries.</param>
/// <param name="Lanes">The lanes drawn in the day's column.</param>
public sealed record ScheduleDayRow(
    string Name,
    string Date,
    string Hours,
    bool IsToday,
    string AccessibleName,
    ViewList<ScheduleSpan> Closed,
    ViewList<ScheduleLane> Lanes
)
{
    /// <summary>
    /// Hours must not be null, because Length would throw.
    /// </summary>
    public bool HasHours => Hours.Length > 0;
    /// <summary>
    /// Flattens every lane's bars, in lane order, into a new list on each read. The list is empty
    /// when there are no lanes.
    /// </summary>
    public IReadOnlyList<ScheduleBar> Bars => Lanes.SelectMany(l => l.Bars).ToList();
}

/// <summary>
/// One chip of the legend: a name with a fill tint and an edge colour, each parsed into a brush.
/// </summary>
public sealed record ScheduleLegendChip(
    string Name,
    string Tint,
    string Edge)
{
    /// <summary>
    /// Color.Parse throws when Tint is not a colour string it accepts. Each read builds a new
    /// brush, so a bad tint fails only when the brush is read.
    /// </summary>
    public IBrush FillBrush => new ImmutableSolidColorBrush(Color.Parse(Tint));
    public IBrush EdgeBrush => new ImmutableSolidColorBrush(Color.Parse(Edge));
}

/// <summary>
/// The four overlap keys shown above the week grid: In turn, Priority, Not heard and Paused.
/// Any is true when at least one of them applies.
/// </summary>
public sealed record ScheduleOverlapKeys(
    bool InTurn,
    bool Priority,
    bool NotHeard,
    bool Paused)
{
    public bool Any => InTurn || Priority || NotHeard || Paused;
}
