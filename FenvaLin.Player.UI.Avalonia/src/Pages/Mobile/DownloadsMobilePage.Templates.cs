/*
 * Builds this page's templates in code as static fields: a label/value status row, a tab chip
 * control template, a wrapping chip panel and a health status line. The data templates bind by
 * property name against whatever item they receive. Row items need Label, Value, IsOk and IsBad.
 * Health items need Icon, IsWarning and a Health object with Lead, State and Tail. Colours and
 * emphasis come from style classes and the BizTextSecondary resource.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using FenvaLin.Player.UI.Avalonia.Controls;

namespace FenvaLin.Player.UI.Avalonia.Pages.Mobile;

public partial class DownloadsMobilePage : UserControl
{
    // Label / value row followed by a thin separator line.
    private static readonly FuncDataTemplate<object> StatusRowTemplate = new FuncDataTemplate<object>((_, _) =>
    {
        var panel = new StackPanel();

        // The star column gives the label all leftover width, so the value sits at the right edge
        // at its natural width.
        var row = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            Margin = new Thickness(0, 8, 0, 8),
        };
        panel.Children.Add(row);

        var label = new TextBlock();
        row.Children.Add(label);
        Grid.SetColumn(label, 0);
        label.Classes.Add("rowlabel");
        label.Bind(TextBlock.TextProperty, new Binding("Label"));

        var value = new TextBlock();
        row.Children.Add(value);
        Grid.SetColumn(value, 1);
        value.Classes.Add("rowvalue");
        // The ok and bad classes follow the item's booleans independently, so if both are true
        // both classes are applied at once.
        value.BindClass("ok", new Binding("IsOk"), null!);
        value.BindClass("bad", new Binding("IsBad"), null!);
        value.Bind(TextBlock.TextProperty, new Binding("Value"));

        // The hairline gets no size or colour here; all of it comes from styles matching the
        // hairline class.
        var hairline = new Border();
        panel.Children.Add(hairline);
        hairline.Classes.Add("hairline");

        return panel;
    });

    // Rounded tab chip around the templated content.
    private static readonly FuncControlTemplate<ContentControl> TabTemplate = new FuncControlTemplate<ContentControl>((_, scope) =>
    {
        var tab = new Border
        {
            Name = "tab",
            CornerRadius = new CornerRadius(9),
            Padding = new Thickness(4, 0, 4, 0),
            MinHeight = 44,
            Background = Brushes.Transparent,
        };
        // Registering the border in the template name scope lets styles and template lookups find
        // it by the name "tab".
        scope.Register("tab", tab);

        var presenter = new ContentPresenter();
        tab.Child = presenter;
        // TemplateBinding follows the templated control's Content, so whatever the tab item holds
        // is shown inside the chip.
        presenter.Bind(ContentPresenter.ContentProperty, new TemplateBinding(ContentControl.ContentProperty));
        presenter.VerticalAlignment = VerticalAlignment.Center;
        presenter.FontSize = 12;
        presenter.FontWeight = FontWeight.SemiBold;
        // GetResourceObservable pushes the brush again whenever the resource changes, such as on a
        // theme switch.
        presenter.Bind(ContentPresenter.ForegroundProperty, presenter.GetResourceObservable("BizTextSecondary"));

        return tab;
    });

    // Chips wrap onto further lines.
    private static readonly FuncTemplate<Panel?> ChipPanelTemplate = new FuncTemplate<Panel?>(() => new WrapPanel
    {
        ItemSpacing = 16,
        LineSpacing = 8,
    });

    // Icon plus a status sentence with the state word in bold.
    private static readonly FuncDataTemplate<object> HealthStatusTemplate = new FuncDataTemplate<object>((_, _) =>
    {
        var panel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 6,
        };

        var icon = new BizIcon();
        panel.Children.Add(icon);
        icon.Bind(BizIcon.IconNameProperty, new Binding("Icon"));
        icon.Size = 13;
        icon.Bind(BizIcon.ForegroundProperty, icon.GetResourceObservable("BizTextSecondary"));
        icon.VerticalAlignment = VerticalAlignment.Center;

        var status = new TextBlock();
        panel.Children.Add(status);
        status.Classes.Add("hlthstat");
        status.BindClass("warn", new Binding("IsWarning"), null!);

        // The sentence is split into three runs so only the middle one is bold: Lead "Sync is ",
        // State "paused", Tail " now." renders as one line with "paused" emphasised.
        var lead = new Run();
        lead.Bind(Run.TextProperty, new Binding("Health.Lead"));
        status.Inlines!.Add(lead);

        var state = new Run();
        state.Bind(Run.TextProperty, new Binding("Health.State"));
        state.FontWeight = FontWeight.Bold;
        status.Inlines!.Add(state);

        var tail = new Run();
        tail.Bind(Run.TextProperty, new Binding("Health.Tail"));
        status.Inlines!.Add(tail);

        return panel;
    });
}
