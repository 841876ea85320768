/*
 * Builds, in code, the item templates and items panels for a zone's schedule: one text line per
 * ScheduleRow, and a strip of 6-unit-high bars placed by percentage. Every control binds to paths
 * on ScheduleRow with no explicit source, so the values come from the item's DataContext. The
 * static template fields are created once and shared. Each time a template runs, its builder
 * returns a new control tree.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using FenvaLin.Player.UI.Avalonia.Infrastructure;
using FenvaLin.Player.UI.Avalonia.Controls.Schedule;
using FenvaLin.Player.UI.Avalonia.Views;

namespace FenvaLin.Player.UI.Avalonia.Controls;

/// <summary>
/// ScheduleRow 행 템플릿 + 6pt 비율 바 템플릿.
/// </summary>
public partial class ZoneDetailCard : UserControl
{
    /// <summary>
    /// The template ignores both lambda arguments, because the bindings inside pick up the row
    /// through DataContext instead.
    /// </summary>
    private static readonly FuncDataTemplate<ScheduleRow> ScheduleLineTemplate =
        new FuncDataTemplate<ScheduleRow>((_, _) => BuildScheduleLine());

    /// <summary>
    /// Pair this panel with RatioBarTemplate: the bars carry the PercentagePanel attached
    /// properties that this panel reads.
    /// </summary>
    private static readonly FuncTemplate<Panel?> RatioBarsPanelTemplate =
        new FuncTemplate<Panel?>(BuildRatioBarsPanel);

    private static readonly FuncDataTemplate<ScheduleRow> RatioBarTemplate =
        new FuncDataTemplate<ScheduleRow>((_, _) => BuildRatioBar());

    private static readonly FuncTemplate<Panel?> SpacedItemsPanelTemplate =
        new FuncTemplate<Panel?>(BuildSpacedItemsPanel);

    private static Control BuildScheduleLine()
    {
        // The cur and past classes switch on and off with IsCurrent and IsPast, so styles that
        // target np-qline.cur or np-qline.past can restyle a row as its state changes.
        var line = new Border
        {
            Classes = { "np-qline" },
        };
        line.BindClass("cur", new Binding(nameof(ScheduleRow.IsCurrent)), null);
        line.BindClass("past", new Binding(nameof(ScheduleRow.IsPast)), null);
        // The columns are: time (Auto), an empty 8-pixel gap, the title text taking the remaining
        // width (Star), and the action icon (Auto).
        line.Child = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions
            {
                new ColumnDefinition(0,  GridUnitType.Auto),
                new ColumnDefinition(8,  GridUnitType.Pixel),
                new ColumnDefinition(1,  GridUnitType.Star),
                new ColumnDefinition(0,  GridUnitType.Auto),
            },
            Children =
            {
                new Panel
                {
                    // The Panel around the time TextBlock has a MinWidth of 20. When IsTimeSlot
                    // hides the time, column 0 keeps at least that width, so titles stay lined up
                    // from row to row.
                    [Grid.ColumnProperty] = 0,
                    MinWidth = 20,
                    VerticalAlignment = VerticalAlignment.Center,
                    Children =
                    {
                        new TextBlock
                        {
                            Classes = { "np-qnum" },
                            [!TextBlock.TextProperty] = new Binding(nameof(ScheduleRow.TimeDisplay)),
                            [!IsVisibleProperty] = new Binding(nameof(ScheduleRow.IsTimeSlot)),
                        },
                    },
                },
                new TextBlock
                {
                    [Grid.ColumnProperty] = 2,
                    Classes = { "np-qtext" },
                    Inlines =
                    {
                        new Run { [!Run.TextProperty] = new Binding(nameof(ScheduleRow.Title)) },
                        new Run(" "),
                        new Run { [!Run.TextProperty] = new Binding(nameof(ScheduleRow.ZoneDisplay)), [!Run.ForegroundProperty] = new DynamicResourceExtension("BizTextSecondary"), FontWeight = FontWeight.Normal },
                    },
                },
                new BizIcon
                {
                    [Grid.ColumnProperty] = 3,
                    [!BizIcon.IconNameProperty] = new Binding(nameof(ScheduleRow.ActionIcon)),
                    [!IsVisibleProperty] = new Binding(nameof(ScheduleRow.HasAction)),
                    [!BizIcon.ForegroundProperty] = new DynamicResourceExtension("BizTextSecondary"),
                    Size = 13,
                    Margin = new Thickness(8, 0, 0, 0),
                    VerticalAlignment = VerticalAlignment.Center,
                },
            },
        };
        // BindClass and the Grid are set up before the line is returned, so the template hands
        // back a fully bound element.
        return line;
    }

    private static Panel BuildRatioBarsPanel()
    {
        return new PercentagePanel();
    }

    private static Control BuildRatioBar()
    {
        // A CornerRadius of 999 on a bar only 6 high turns the bar into a pill. The bar's
        // horizontal position and length come from LeftPercent and WidthPercent, which
        // PercentagePanel uses to lay it out. ZoneTooltip supplies both the hover tip and the
        // accessible name.
        return new Border
        {
            CornerRadius = new CornerRadius(999),
            [!Border.BackgroundProperty] = new Binding(nameof(ScheduleRow.ZoneColor)),
            Height = 6,
            VerticalAlignment = VerticalAlignment.Top,
            [!Layoutable.MarginProperty] = new Binding(nameof(ScheduleRow.RatioBarMargin)),
            [!OpacityProperty] = new Binding(nameof(ScheduleRow.RatioBarOpacity)),
            [!ToolTip.TipProperty] = new Binding(nameof(ScheduleRow.ZoneTooltip)),
            [!AutomationProperties.NameProperty] = new Binding(nameof(ScheduleRow.ZoneTooltip)),
            [!PercentagePanel.LeftPercentProperty] = new Binding(nameof(ScheduleRow.LeftPercent)),
            [!PercentagePanel.WidthPercentProperty] = new Binding(nameof(ScheduleRow.WidthPercent)),
        };
    }

    private static Panel BuildSpacedItemsPanel()
    {
        var panel = new StackPanel();
        // The spacing is set at Template priority rather than as a plain property, so a local
        // value set on the panel still overrides the default 6.
        panel.SetValue(StackPanel.SpacingProperty, 6d, BindingPriority.Template);
        return panel;
    }
}
