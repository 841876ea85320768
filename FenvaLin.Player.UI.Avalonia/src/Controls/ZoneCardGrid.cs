/*
 * Lays out the visible child cards in a grid whose column count comes from the available width,
 * the number of cards and a column cap. Measure picks the column count and card width, then
 * measures each card at that width with unbounded height. It also records the tallest card in each
 * row. Arrange reuses the column count and row heights saved by the last measure, so it relies on
 * measure having run over the same visible children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;

namespace FenvaLin.Player.UI.Avalonia.Controls;

// Responsive ZONE card layout: 1 - 3 card columns that reflow to fewer columns
// (and finally a single list) as the window narrows.
public sealed class ZoneCardGrid : Panel
{
    /// <summary>
    /// Default 300; the narrowest a card may become before the grid drops a column.
    /// </summary>
    public static readonly StyledProperty<double> MinItemWidthProperty =
        AvaloniaProperty.Register<ZoneCardGrid, double>(nameof(MinItemWidth), 300);

    public static readonly StyledProperty<int> MaxColumnsProperty =
        AvaloniaProperty.Register<ZoneCardGrid, int>(nameof(MaxColumns), 3);

    public static readonly StyledProperty<double> SpacingProperty =
        AvaloniaProperty.Register<ZoneCardGrid, double>(nameof(Spacing), 18);

    private int _columns = 1;
    private double _itemWidth;
    private readonly List<double> _rowHeights = new();

    static ZoneCardGrid()
    {
        AffectsMeasure<ZoneCardGrid>(MinItemWidthProperty, MaxColumnsProperty, SpacingProperty);
    }

    public double MinItemWidth { get => GetValue(MinItemWidthProperty); set => SetValue(MinItemWidthProperty, value); }
    public int MaxColumns { get => GetValue(MaxColumnsProperty); set => SetValue(MaxColumnsProperty, value); }
    public double Spacing { get => GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }

    /// <summary>
    /// Hidden children are skipped in both passes, so they take no grid slot.
    /// </summary>
    private List<Control> VisibleChildren() => Children.Where(c => c.IsVisible).ToList();

    // Column count for a given available width and item count.
    public static int ColumnsFor(double width, int count, double minItemWidth, int maxColumns, double spacing)
    {
        if (count <= 0) return 1;
        // Each column costs its minimum width plus one gap, and adding spacing to the width
        // credits back the missing trailing gap: with width 1000, minItemWidth 300 and spacing 18,
        // floor(1018 / 318) gives 3, which is then capped by count and MaxColumns.
        int byWidth = double.IsInfinity(width)
            ? maxColumns
            : (int)Math.Floor((width + spacing) / (minItemWidth + spacing));
        return Math.Clamp(Math.Min(byWidth, count), 1, Math.Max(1, maxColumns));
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        var cards = VisibleChildren();

        _columns = ColumnsFor(availableSize.Width, cards.Count, MinItemWidth, MaxColumns, Spacing);
        // With unbounded width, the row is sized to fit the chosen columns at their minimum width;
        // this full row width is also the width measure reports.
        double itemWidth = double.IsInfinity(availableSize.Width)
            ? _columns * MinItemWidth + (_columns - 1) * Spacing
            : availableSize.Width;
        _itemWidth = Math.Max(0, (itemWidth - (_columns - 1) * Spacing) / _columns);

        _rowHeights.Clear();
        for (int i = 0; i < cards.Count; i++)
        {
            // Infinite height: the card's own height (its measured DESIRED size) drives the row.
            cards[i].Measure(new Size(_itemWidth, double.PositiveInfinity));
            // Cards fill rows left to right, so with 3 columns index 4 lands in row 1.
            int row = i / _columns;
            if (row == _rowHeights.Count)
            {
                _rowHeights.Add(0);
            }
            _rowHeights[row] = Math.Max(_rowHeights[row], cards[i].DesiredSize.Height);
        }

        // Spacing goes only between rows, with none after the last.
        double height = _rowHeights.Sum() + Math.Max(0, _rowHeights.Count - 1) * Spacing;
        return new Size(itemWidth, height);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        var cards = VisibleChildren();
        // Card width is recomputed from the final width, which may differ from the width seen in
        // measure.
        double width = Math.Max(0, (finalSize.Width - (_columns - 1) * Spacing) / _columns);
        double y = 0;
        for (int i = 0; i < cards.Count; i++)
        {
            int row = i / _columns;
            int column = i % _columns;
            if (column == 0 && row > 0)
            {
                y += _rowHeights[row - 1] + Spacing;
            }
            // A row beyond the measured ones falls back to the card's own desired height.
            double height = row < _rowHeights.Count ? _rowHeights[row] : cards[i].DesiredSize.Height;
            cards[i].Arrange(new Rect(column * (width + Spacing), y, width, height));
        }
        return finalSize;
    }
}
