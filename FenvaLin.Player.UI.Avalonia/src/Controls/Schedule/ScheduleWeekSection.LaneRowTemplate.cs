/*
 * Builds one schedule lane row entirely in code, with every value bound by property name to the
 * row's data context. The row is a clipped Panel positioned by PercentagePanel percentages. It
 * stacks two layers: an ItemsControl that lays out bar pieces on its own PercentagePanel, and a
 * label drawn over them. The label shows state icons followed by a text line of name, subtitle, a
 * hidden marker and a hint.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using FenvaLin.Player.UI.Avalonia.ViewModels;

namespace FenvaLin.Player.UI.Avalonia.Controls.Schedule;

public partial class ScheduleWeekSection : UserControl
{
    private Control BuildLaneRow()
    {
        var row = new Panel
        {
            MinWidth = 3d,
            ClipToBounds = true
        };
        // These attached PercentagePanel values give the row its horizontal position and width
        // when its parent is a PercentagePanel.
        row.Bind(PercentagePanel.LeftPercentProperty, new Binding("LeftPercent"));
        row.Bind(PercentagePanel.WidthPercentProperty, new Binding("WidthPercent"));
        row.Bind(ToolTip.TipProperty, new Binding("Tooltip"));
        // The tooltip text is reused as the automation name, so assistive tools read the same
        // description a pointer user sees.
        row.Bind(AutomationProperties.NameProperty, new Binding("Tooltip"));

        var pieces = new ItemsControl
        {
            ItemsPanel = new FuncTemplate<Panel>(() => new PercentagePanel()),
            ItemTemplate = new FuncDataTemplate<ScheduleBarPiece>((piece, scope) => BuildBarPiece())
        };
        pieces.Bind(ItemsControl.ItemsSourceProperty, new Binding("Pieces"));
        row.Children.Add(pieces);

        var label = new DockPanel
        {
            Margin = new Thickness(8d, 0d, 8d, 0d),
            VerticalAlignment = VerticalAlignment.Center
        };
        // Added after the pieces, so the Panel draws the label on top of the bars.
        row.Children.Add(label);

        var activeIcon = new BizIcon
        {
            IconName = "zap",
            Size = 12d,
            Margin = new Thickness(0d, 0d, 5d, 0d),
            VerticalAlignment = VerticalAlignment.Center
        };
        // Both icons dock left, so the text block added last fills the remaining width.
        DockPanel.SetDock(activeIcon, Dock.Left);
        activeIcon.Bind(Visual.IsVisibleProperty, new Binding("IsActive"));
        // A resource observable rather than a one-time lookup, so the colour follows later
        // resource changes.
        activeIcon.Bind(BizIcon.ForegroundProperty, activeIcon.GetResourceObservable("BizTextPrimary"));
        label.Children.Add(activeIcon);

        var pausedIcon = new BizIcon
        {
            IconName = "pause",
            Size = 12d,
            Margin = new Thickness(0d, 0d, 5d, 0d),
            VerticalAlignment = VerticalAlignment.Center
        };
        DockPanel.SetDock(pausedIcon, Dock.Left);
        pausedIcon.Bind(Visual.IsVisibleProperty, new Binding("IsPaused"));
        pausedIcon.Bind(BizIcon.ForegroundProperty, pausedIcon.GetResourceObservable("BizTextSecondary"));
        label.Children.Add(pausedIcon);

        var text = new TextBlock();
        text.Classes.Add("ln-name");
        text.BindClass("muted", new Binding("IsMuted"), null);
        label.Children.Add(text);

        var name = new Run();
        name.Bind(Run.TextProperty, new Binding("Name"));
        name.BindClass("paused", new Binding("IsPaused"), null);
        text.Inlines!.Add(name);
        text.Inlines.Add(" ");

        var subTitle = new Run();
        subTitle.Classes.Add("ln-sub");
        subTitle.Bind(Run.TextProperty, new Binding("SubTitle"));
        text.Inlines.Add(subTitle);
        text.Inlines.Add(" ");

        var hiddenIcon = new BizIcon
        {
            IconName = "eye-off",
            Size = 11d,
            Margin = new Thickness(2d, 0d, 3d, -1d)
        };
        hiddenIcon.Bind(Visual.IsVisibleProperty, new Binding("IsHidden"));
        hiddenIcon.Bind(BizIcon.ForegroundProperty, hiddenIcon.GetResourceObservable("BizTextSecondary"));
        // Wrapping the icon in an InlineUIContainer lets it flow inside the text line between the
        // subtitle and the hint.
        text.Inlines.Add(new InlineUIContainer { Child = hiddenIcon });
        text.Inlines.Add(" ");

        var hint = new Run();
        hint.Classes.Add("ln-nh");
        hint.Bind(Run.TextProperty, new Binding("NextHint"));
        text.Inlines.Add(hint);

        return row;
    }
}
