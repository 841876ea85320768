/*
 * Places each child horizontally by percentages of the panel's width and stretches it to the full
 * height. Two attached properties hold the left offset and the width in percent. Changing either
 * one makes the parent arrange again. Measure reports the tallest child's height. Arrange clamps
 * each child's percents so it stays inside the panel.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Layout;

namespace FenvaLin.Player.UI.Avalonia.Controls.Schedule;

/// <summary>Child에 백분율로 좌측·너비를 지정.</summary>
public class PercentagePanel : Panel
{
    public static readonly AttachedProperty<double> LeftPercentProperty =
        AvaloniaProperty.RegisterAttached<PercentagePanel, Control, double>(
            "LeftPercent", 0);

    public static readonly AttachedProperty<double> WidthPercentProperty =
        AvaloniaProperty.RegisterAttached<PercentagePanel, Control, double>(
            "WidthPercent", 100);

    public static double GetLeftPercent(Control el) => el.GetValue(LeftPercentProperty);
    public static void SetLeftPercent(Control el, double v) => el.SetValue(LeftPercentProperty, v);
    public static double GetWidthPercent(Control el) => el.GetValue(WidthPercentProperty);
    public static void SetWidthPercent(Control el, double v) => el.SetValue(WidthPercentProperty, v);

    static PercentagePanel()
    {
        // Registers both percents so that a change on a child re-arranges this panel.
        AffectsParentArrange<PercentagePanel>(LeftPercentProperty, WidthPercentProperty);
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        double maxH = 0;
        foreach (var child in Children)
        {
            child.Measure(availableSize);
            if (child.DesiredSize.Height > maxH)
                maxH = child.DesiredSize.Height;
        }

        // An unbounded width cannot be reported as a size, so 0 is used instead.
        return new Size(double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width, maxH);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        foreach (var child in Children)
        {
            var (leftPct, widthPct) = GetEffectivePercents(child);

            leftPct = Math.Clamp(leftPct, 0, 100);
            // The width is capped at the space left after the offset. For example, left 80 and
            // width 50 become width 20, so on a 500-wide panel the child gets x=400 and w=100.
            widthPct = Math.Clamp(widthPct, 0, 100 - leftPct);
            var x = finalSize.Width * (leftPct / 100.0);
            var w = finalSize.Width * (widthPct / 100.0);
            child.Arrange(new Rect(x, 0, w, finalSize.Height));
        }

        return finalSize;
    }

    private static (double Left, double Width) GetEffectivePercents(Control child)
    {
        double left = GetLeftPercent(child);
        double width = GetWidthPercent(child);

        // Handles children wrapped by a ContentPresenter, where the percents are usually set on
        // the inner control.
        if (child is ContentPresenter cp && cp.Child is { } inner)
        {
            // The IsSet check keeps the presenter's defaults of 0 and 100 from hiding values set
            // on the inner control, while a value set explicitly on the presenter still wins.
            if (!child.IsSet(LeftPercentProperty))
                left = GetLeftPercent(inner);
            if (!child.IsSet(WidthPercentProperty))
                width = GetWidthPercent(inner);
        }

        return (left, width);
    }
}
