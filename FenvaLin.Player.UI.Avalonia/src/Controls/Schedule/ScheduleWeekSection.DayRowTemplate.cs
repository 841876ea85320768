/*
 * Builds the visual tree for one day row of the weekly schedule, binding it by property name to
 * the row's DataContext. A fixed 128-pixel column holds the day label, and a star column holds a
 * track that stacks four layers in one Panel: quarter gridlines, span bars, lane rows and a
 * current-time marker. The span and lane lists use item controls whose panels and item templates
 * come from factory methods of this class. Only the marker reads from the enclosing UserControl's
 * DataContext rather than the row's.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using FenvaLin.Player.UI.Avalonia.ViewModels;

namespace FenvaLin.Player.UI.Avalonia.Controls.Schedule
{
    /// <summary>
    /// Weekly schedule section. Each day is a row with a day label column on the
    /// left and a timeline track on the right that shows that day's spans.
    /// </summary>
    public partial class ScheduleWeekSection : UserControl
    {
        /// <summary>
        /// Builds a new, unshared tree on each call, so each day item gets its own row; its values
        /// arrive only once a DataContext is set.
        /// </summary>
        private static Control BuildDayRow()
        {
            var row = new Border();
            row.Classes.Add("wk-row");
            // Adds the "today" style class while IsToday is true and removes it when false, so
            // styles can highlight the current day.
            row.BindClass("today", new Binding("IsToday"), null);
            row.Bind(AutomationProperties.NameProperty, new Binding("AutomationName"));

            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions
                {
                    new ColumnDefinition(128, GridUnitType.Pixel),
                    new ColumnDefinition(1, GridUnitType.Star)
                }
            };
            row.Child = grid;

            // Day label column: name and date, then the opening hours.
            var label = new StackPanel
            {
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(8, 7, 10, 7)
            };
            Grid.SetColumn(label, 0);
            grid.Children.Add(label);

            var dayRun = new Run();
            dayRun.Bind(Run.TextProperty, new Binding("DayName"));
            var dateRun = new Run();
            dateRun.Classes.Add("wk-date");
            dateRun.Bind(Run.TextProperty, new Binding("DateText"));

            var name = new TextBlock();
            name.Classes.Add("wk-name");
            // Three Runs render as "DayName DateText" in one TextBlock; the literal space
            // separates them and the wk-date class lets the date be styled apart from the name.
            name.Inlines = new InlineCollection { dayRun, new Run(" "), dateRun };
            label.Children.Add(name);

            var hours = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis };
            hours.Classes.Add("wk-hours");
            hours.Bind(TextBlock.TextProperty, new Binding("HoursText"));
            // When HasHours is false the hours line is hidden, so the label shows only the name
            // and date.
            hours.Bind(Visual.IsVisibleProperty, new Binding("HasHours"));
            label.Children.Add(hours);

            // Timeline track.
            var track = new Border
            {
                MinHeight = 46,
                Margin = new Thickness(0, 4, 0, 4)
            };
            Grid.SetColumn(track, 1);
            track.Classes.Add("wk-track");
            grid.Children.Add(track);

            // A plain Panel places every child over the same area, and later children draw on top,
            // so adding order sets the stacking: gridlines, spans, lanes, marker.
            var layers = new Panel();
            track.Child = layers;

            // Gridlines at each quarter of the day.
            var gridLines = new PercentagePanel();
            foreach (var left in new[] { 25d, 50d, 75d })
            {
                var line = new Border();
                line.Classes.Add("wk-grid");
                PercentagePanel.SetLeftPercent(line, left);
                // A zero width percentage gives the line no share of the track width.
                PercentagePanel.SetWidthPercent(line, 0);
                gridLines.Children.Add(line);
            }
            layers.Children.Add(gridLines);

            var spans = new ItemsControl
            {
                ItemsPanel = new FuncTemplate<Panel?>(CreateSpansPanel),
                ItemTemplate = new FuncDataTemplate<ScheduleSpan>((_, _) => CreateSpanBar())
            };
            spans.Bind(ItemsControl.ItemsSourceProperty, new Binding("Spans"));
            layers.Children.Add(spans);

            var lanes = new ItemsControl
            {
                Margin = new Thickness(0, 4, 0, 4),
                VerticalAlignment = VerticalAlignment.Center,
                ItemsPanel = new FuncTemplate<Panel?>(CreateLanesPanel),
                ItemTemplate = new FuncDataTemplate<ScheduleLane>((_, _) => CreateLaneRow())
            };
            lanes.Bind(ItemsControl.ItemsSourceProperty, new Binding("Lanes"));
            layers.Children.Add(lanes);

            // Current-time marker, shown on today's row only.
            var nowLayer = new PercentagePanel { IsHitTestVisible = false };
            nowLayer.Bind(Visual.IsVisibleProperty, new Binding("IsToday"));
            layers.Children.Add(nowLayer);

            var nowLine = new Border
            {
                Width = 2,
                HorizontalAlignment = HorizontalAlignment.Left
            };
            // Binding to the resource observable updates the marker colour whenever
            // BizAccentPrimary changes, for example on a theme switch.
            nowLine.Bind(Border.BackgroundProperty, nowLine.GetResourceObservable("BizAccentPrimary"));
            PercentagePanel.SetWidthPercent(nowLine, 0);
            // The row's own DataContext is a day, so the current time comes from the nearest
            // ancestor UserControl; every today row shares one value, and a NowPercent of 50 puts
            // the line halfway across the track.
            nowLine.Bind(PercentagePanel.LeftPercentProperty, new Binding("DataContext.NowPercent")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(UserControl) }
            });
            nowLine.Bind(ToolTip.TipProperty, new Binding("DataContext.NowTooltip")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(UserControl) }
            });
            nowLayer.Children.Add(nowLine);

            return row;
        }
    }
}
