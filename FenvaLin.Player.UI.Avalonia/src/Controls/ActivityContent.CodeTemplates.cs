/*
 * Builds the activity schedule's controls in code. Blocks and markers are placed by a
 * PercentagePanel through LeftPercent/WidthPercent (or MarkPercent) values bound from their data
 * context. A day group shows a bound DayHeader above a list of Rows, each made by
 * BuildActivityRow.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using FenvaLin.Player.UI.Avalonia.Controls.Schedule;
using FenvaLin.Player.UI.Avalonia.ViewModels;

namespace FenvaLin.Player.UI.Avalonia.Controls;

/// <summary>
/// Activity content.
/// </summary>
public partial class ActivityContent : UserControl
{
    private static Control BuildClosedBlock()
    {
        var block = new Border();
        // Binding to the resource observable keeps the background following BizClosedHatch, so it
        // updates if the resource changes or is only found once the block joins the visual tree.
        block.Bind(Border.BackgroundProperty, block.GetResourceObservable("BizClosedHatch"));
        block.Bind(PercentagePanel.LeftPercentProperty, new Binding("LeftPercent"));
        block.Bind(PercentagePanel.WidthPercentProperty, new Binding("WidthPercent"));
        return block;
    }

    private static Panel BuildSchedulePanel()
    {
        return new PercentagePanel();
    }

    private static Control BuildPlayBlock()
    {
        var block = new Border();
        block.Classes.Add("play");
        block.Bind(PercentagePanel.LeftPercentProperty, new Binding("LeftPercent"));
        block.Bind(PercentagePanel.WidthPercentProperty, new Binding("WidthPercent"));
        return block;
    }

    private static Control BuildMarker()
    {
        var marker = new Border();
        marker.Classes.Add("mark");
        marker.Bind(PercentagePanel.LeftPercentProperty, new Binding("MarkPercent"));
        // Width is fixed at zero percent, so the marker takes no share of the row and only its
        // position comes from the data.
        PercentagePanel.SetWidthPercent(marker, 0d);
        return marker;
    }

    private static Control BuildDayGroup()
    {
        var group = new StackPanel();

        var dayHeader = new Border();
        group.Children.Add(dayHeader);
        dayHeader.Classes.Add("day-hdr");
        var headerText = new TextBlock();
        dayHeader.Child = headerText;
        headerText.Bind(TextBlock.TextProperty, new Binding("DayHeader"));

        var feed = new ItemsControl();
        group.Children.Add(feed);
        feed.Classes.Add("ev-feed");
        feed.Bind(ItemsControl.ItemsSourceProperty, new Binding("Rows"));
        // The template ignores its item and name-scope arguments; each row gets its values through
        // bindings against the ActivityRow set as its data context.
        feed.ItemTemplate = new FuncDataTemplate<ActivityRow>((_, _) => BuildActivityRow());

        return group;
    }
}
