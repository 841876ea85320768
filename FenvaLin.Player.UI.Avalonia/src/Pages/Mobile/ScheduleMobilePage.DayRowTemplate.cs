/*
 * Builds in code the visual tree for one day row of the mobile schedule page: a label column with
 * the day name and hours, and a track column that overlays grid lines, time spans, compact lanes
 * and a current-time marker. Most controls bind to the row's data item (IsToday, AutomationName,
 * DisplayLabel, Hours, HasHours, Spans), but the marker reads NowPercent from the enclosing
 * UserControl's DataContext.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using FenvaLin.Player.UI.Avalonia.Controls.Schedule;
using FenvaLin.Player.UI.Avalonia.ViewModels;

namespace FenvaLin.Player.UI.Avalonia.Pages.Mobile;

public partial class ScheduleMobilePage : UserControl
{
    // One day row: name and hours on the left, the timeline track on the right.
    private static Control BuildDayRow()
    {
        var row = new Border();
        row.Classes.Add("wk-row");
        // IsToday toggles the "today" style class, so row styles can single out the current day.
        row.BindClass("today", new Binding("IsToday"), null);
        row.Bind(AutomationProperties.NameProperty, new Binding("AutomationName"));

        // The label column is a fixed 72 pixels and the track takes all remaining width.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions
            {
                new ColumnDefinition(new GridLength(72, GridUnitType.Pixel)),
                new ColumnDefinition(new GridLength(1, GridUnitType.Star)),
            },
        };
        row.Child = grid;

        var stack = new StackPanel
        {
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(6, 6, 4, 6),
        };
        grid.Children.Add(stack);
        Grid.SetColumn(stack, 0);

        var name = new TextBlock();
        name.Classes.Add("wk-name");
        name.Bind(TextBlock.TextProperty, new Binding("DisplayLabel"));
        stack.Children.Add(name);

        var hours = new TextBlock
        {
            TextWrapping = TextWrapping.Wrap,
        };
        hours.Classes.Add("wk-hours");
        hours.Bind(TextBlock.TextProperty, new Binding("Hours"));
        // When HasHours is false the hours text is hidden and takes no layout space.
        hours.Bind(IsVisibleProperty, new Binding("HasHours"));
        stack.Children.Add(hours);

        var track = new Border
        {
            MinHeight = 38,
            Margin = new Thickness(0, 4, 0, 4),
        };
        grid.Children.Add(track);
        Grid.SetColumn(track, 1);
        track.Classes.Add("wk-track");

        // A plain Panel stacks its children on top of each other in add order, so grid lines sit
        // behind the spans and the marker is drawn last, on top.
        var layers = new Panel();
        track.Child = layers;

        // Three faint vertical lines at the quarter marks.
        var gridLines = new PercentagePanel();
        foreach (var pct in new[] { 25.0, 50.0, 75.0 })
        {
            var line = new Border();
            line.Classes.Add("wk-grid");
            PercentagePanel.SetLeftPercent(line, pct);
            // Each line is positioned only by its left percent, so the 50 line sits at the middle
            // of the track.
            PercentagePanel.SetWidthPercent(line, 0.0);
            gridLines.Children.Add(line);
        }
        layers.Children.Add(gridLines);

        var spans = new ItemsControl
        {
            ItemsPanel = new FuncTemplate<Panel>(BuildSpanPanel),
            ItemTemplate = new FuncDataTemplate<ScheduleSpan>((_, _) => BuildSpanCell()),
        };
        // Each ScheduleSpan gets a cell from BuildSpanCell, and the cells are laid out in a
        // PercentagePanel.
        spans.Bind(ItemsControl.ItemsSourceProperty, new Binding("Spans"));
        layers.Children.Add(spans);

        layers.Children.Add(new ScheduleCompactLanes());

        // Current-time marker, shown on today's row only.
        var nowLayer = new PercentagePanel
        {
            IsHitTestVisible = false,
        };
        nowLayer.Bind(IsVisibleProperty, new Binding("IsToday"));
        layers.Children.Add(nowLayer);

        var nowMarker = new Border
        {
            Width = 2,
            HorizontalAlignment = HorizontalAlignment.Left,
        };
        nowMarker.Bind(Border.BackgroundProperty, new DynamicResourceExtension("BizAccentPrimary"));
        PercentagePanel.SetWidthPercent(nowMarker, 0.0);
        // The binding looks up the nearest UserControl ancestor and reads NowPercent from that
        // control's DataContext instead of the row's item.
        nowMarker.Bind(PercentagePanel.LeftPercentProperty, new Binding("DataContext.NowPercent")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
            {
                AncestorType = typeof(UserControl),
            },
        });
        nowLayer.Children.Add(nowMarker);

        return row;
    }

    /// <summary>
    /// ItemsPanel takes a factory, so each ItemsControl gets its own new panel.
    /// </summary>
    private static Panel BuildSpanPanel() => new PercentagePanel();
}
