/*
 * Builds in code the controls for the schedule page's hint rows and zone tabs. Panel factories
 * return empty layout containers with preset spacing. Item factories return controls whose values
 * come from bindings to named properties ("Icon", "IsWarning", "Text", "IsSelected", "Name",
 * "Count") on whatever data context each control receives. The constructor loads the page's XAML
 * and then calls MobileStackPage.EnsureLayoutContributions.
 */
namespace FenvaLin.Player.UI.Avalonia.Pages.Mobile;

using global::Avalonia;
using global::Avalonia.Automation;
using global::Avalonia.Controls;
using global::Avalonia.Data;
using global::Avalonia.Layout;
using global::Avalonia.Markup.Xaml;
using global::Avalonia.Markup.Xaml.Styling;

using FenvaLin.Player.Host;
using FenvaLin.Player.UI.Avalonia.Controls;
using FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>
/// 일정표 모바일 페이지. 상단 그룹 존 토글을 둔다.
/// </summary>
public partial class ScheduleMobilePage : UserControl
{
    /// <summary>
    /// Re-exposes MobileStackPage's content host name, so code on this page can use the same value.
    /// </summary>
    public const string AnyContentHostName = MobileStackPage.AnyContentHostName;
    public ScheduleMobilePage()
    {
        // The XAML markup is loaded before the shared layout contributions are ensured.
        global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        MobileStackPage.EnsureLayoutContributions();
    }

    /// <summary>안내 항목을 줄바꿈 배치하는 패널.</summary>
    private static Panel BuildHearWrapPanel()
    {
        var panel = new WrapPanel();
        // Spacing is set at Template priority, so a local value later set on the panel still
        // overrides it.
        panel.SetValue(WrapPanel.ItemSpacingProperty, 8d, BindingPriority.Template);
        panel.SetValue(WrapPanel.LineSpacingProperty, 4d, BindingPriority.Template);
        return panel;
    }

    /// <summary>안내 항목을 세로로 쌓는 패널.</summary>
    private static Panel BuildHearStackPanel()
    {
        var panel = new StackPanel();
        // Uses the same 4-pixel gap as the wrap panel's line spacing, so both layouts space rows
        // alike vertically.
        panel.SetValue(StackPanel.SpacingProperty, 4d, BindingPriority.Template);
        return panel;
    }

    /// <summary>아이콘과 문구로 된 안내 한 줄. 경고일 때 warn 클래스가 붙는다.</summary>
    private static Control BuildHearRow()
    {
        // The Auto column fits the 13-pixel icon, and the star column gives the text all remaining
        // width.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*"),
            ColumnSpacing = 7d,
        };

        var icon = new BizIcon
        {
            Size = 13d,
            Margin = new Thickness(0d, 1d, 0d, 0d),
            VerticalAlignment = VerticalAlignment.Top,
        };
        Grid.SetColumn(icon, 0);
        icon.Bind(BizIcon.IconNameProperty, new Binding("Icon"));
        icon.Classes.Add("hear-icon");
        // The same IsWarning binding toggles "warn" on both icon and text, so styles can mark the
        // whole row.
        icon.BindClass("warn", new Binding("IsWarning"), null);
        grid.Children.Add(icon);

        var text = new TextBlock
        {
            Margin = new Thickness(0d, 0d, 0d, 0d),
        };
        Grid.SetColumn(text, 1);
        text.Classes.Add("strowh");
        text.Classes.Add("hear-text");
        text.BindClass("warn", new Binding("IsWarning"), null);
        text.Bind(TextBlock.TextProperty, new Binding("Text"));
        grid.Children.Add(text);

        return grid;
    }

    /// <summary>존 토글 탭을 가로로 늘어놓는 패널.</summary>
    private static Panel BuildZoneTabsPanel()
    {
        var panel = new StackPanel();
        panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal, BindingPriority.Template);
        panel.SetValue(StackPanel.SpacingProperty, 2d, BindingPriority.Template);
        return panel;
    }

    /// <summary>존 토글 탭 하나. 핀 아이콘, 존 이름, 개수를 보인다.</summary>
    private static Control BuildZoneTab()
    {
        // Every tab shares this group name, so checking one tab unchecks the others in the group.
        var tab = new RadioButton
        {
            GroupName = "ScheduleZoneMobile",
        };
        tab.Classes.Add("seg-tab");
        tab.Bind(RadioButton.IsCheckedProperty, new Binding("IsSelected"));
        // The automation name uses the zone name, which the tab also shows as visible text.
        tab.Bind(AutomationProperties.NameProperty, new Binding("Name"));

        var content = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 6d,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        tab.Content = content;

        content.Children.Add(new BizIcon
        {
            IconName = "map-pin",
            Size = 13d,
            VerticalAlignment = VerticalAlignment.Center,
        });

        var name = new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center,
        };
        name.Bind(TextBlock.TextProperty, new Binding("Name"));
        content.Children.Add(name);

        var count = new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center,
        };
        // The "seg-n" class lets styles set the count apart from the zone name.
        count.Classes.Add("seg-n");
        count.Bind(TextBlock.TextProperty, new Binding("Count"));
        content.Children.Add(count);

        return tab;
    }
}
