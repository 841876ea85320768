/*
 * Builds a zone row in code: a five-column grid with a state text, a bold title and a badge
 * holding an icon and a label. Every displayed value comes through BindTo, which turns one
 * property into a compiled binding read through an INotifyPropertyChanged accessor, so the row
 * updates when its data context raises change notifications.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Core;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Media;
using CompiledAvaloniaXaml;

namespace FenvaLin.Player.UI.Avalonia.Controls;

public partial class ZoneDetailCard
{
    /// <summary>
    /// Builds one zone row: state text, zone title and the "now playing" badge
    /// (icon + label).
    /// </summary>
    private static Control BuildZoneRow()
    {
        // Columns 1 and 3 are fixed 8-pixel gaps, and the star column gives the title whatever is
        // left: in a 300-wide row with a 60-wide state and an 80-wide badge, the title gets 144.
        var row = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,8,*,8,Auto")
        };

        var state = new TextBlock
        {
            FontSize = 12.5,
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(state, 0);
        state.Bind(TextBlock.TextProperty, BindTo(XamlIlHelpers.emq()));
        // A resource observable, not a one-time lookup, so the brush follows later resource
        // changes.
        state.Bind(TextBlock.ForegroundProperty, state.GetResourceObservable("BizTextSecondary"));
        row.Children.Add(state);

        var title = new TextBlock
        {
            FontSize = 12.5,
            FontWeight = FontWeight.Bold,
            TextTrimming = TextTrimming.CharacterEllipsis,
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(title, 2);
        title.Bind(TextBlock.TextProperty, BindTo(XamlIlHelpers.emt()));
        title.Bind(TextBlock.ForegroundProperty, title.GetResourceObservable("BizTextPrimary"));
        row.Children.Add(title);

        var badge = new Border();
        Grid.SetColumn(badge, 4);
        badge.Classes.Add("np-blk-state");
        // The fixed class stays on, while "now" is added or removed as the bound value changes.
        badge.BindClass("now", BindTo(XamlIlHelpers.emv()), null);
        row.Children.Add(badge);

        var badgeContent = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 4d
        };
        badge.Child = badgeContent;

        var icon = new BizIcon
        {
            Size = 11d,
            VerticalAlignment = VerticalAlignment.Center
        };
        icon.Bind(BizIcon.IconNameProperty, BindTo(XamlIlHelpers.emx()));
        // Visibility is bound on its own, so the icon can hide while the label stays.
        icon.Bind(Visual.IsVisibleProperty, BindTo(XamlIlHelpers.emz()));
        badgeContent.Children.Add(icon);

        var label = new TextBlock();
        label.Bind(TextBlock.TextProperty, BindTo(XamlIlHelpers.enc()));
        badgeContent.Children.Add(label);

        return row;
    }

    /// <summary>
    /// No source is set, so each binding resolves against its control's data context.
    /// </summary>
    private static CompiledBinding BindTo(IPropertyInfo property) =>
        new(new CompiledBindingPathBuilder()
            .Property(property, PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
            .Build());
}
