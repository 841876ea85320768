/*
 * Builds one zone status row as a control tree whose every value comes from bindings by property
 * name against the DataContext it inherits from its host. Each call returns a fresh tree, and the
 * static method holds no state. Boolean bindings toggle style classes so the stylesheet can colour
 * the icon box and the state badge.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;

namespace FenvaLin.Player.UI.Avalonia.Controls;

public partial class SystemContent : UserControl
{
    internal static Control BuildZoneRow()
    {
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("32,12,*,12,Auto")
        };

        var zoneIcon = new BizIcon
        {
            Size = 15d,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center
        };
        zoneIcon.Bind(BizIcon.IconNameProperty, new Binding("Icon"));

        var iconBox = new Border { Classes = { "zone-ic" }, Child = zoneIcon };
        // While IsMissing is true, both this box and the state badge get the bad class.
        iconBox.BindClass("bad", new Binding("IsMissing"), null);
        grid.Children.Add(iconBox);

        var info = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
        Grid.SetColumn(info, 2);

        var name = new TextBlock { Classes = { "zone-name" } };
        name.Bind(TextBlock.TextProperty, new Binding("Zone"));
        name.Bind(ToolTip.TipProperty, new Binding("Zone"));
        info.Children.Add(name);

        var device = new DockPanel { HorizontalAlignment = HorizontalAlignment.Left };
        device.Bind(ToolTip.TipProperty, new Binding("DeviceLine"));

        var deviceStatus = new TextBlock { Classes = { "zone-dev" } };
        // This is added before the name because a DockPanel stretches its last child, so the
        // suffix keeps its width while the name takes what is left.
        DockPanel.SetDock(deviceStatus, Dock.Right);
        deviceStatus.Bind(TextBlock.TextProperty, new Binding("ChannelSuffix"));
        device.Children.Add(deviceStatus);

        var deviceName = new TextBlock { Classes = { "zone-dev" } };
        deviceName.Bind(TextBlock.TextProperty, new Binding("Device"));
        device.Children.Add(deviceName);

        info.Children.Add(device);
        grid.Children.Add(info);

        var state = new StackPanel
        {
            Classes = { "zone-state" },
            Orientation = Orientation.Horizontal,
            Spacing = 5d,
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(state, 4);
        // Each flag switches its own class, so several classes can apply at once if more than one
        // flag is true.
        state.BindClass("ok", new Binding("IsReady"), null);
        state.BindClass("warn", new Binding("IsNotPlaying"), null);
        state.BindClass("bad", new Binding("IsMissing"), null);

        var stateIcon = new BizIcon
        {
            Size = 13d,
            VerticalAlignment = VerticalAlignment.Center
        };
        stateIcon.Bind(BizIcon.IconNameProperty, new Binding("StateIcon"));
        state.Children.Add(stateIcon);

        var stateText = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        stateText.Bind(TextBlock.TextProperty, new Binding("State"));
        state.Children.Add(stateText);

        grid.Children.Add(state);

        return new Border { Classes = { "zone-row" }, Child = grid };
    }
}
