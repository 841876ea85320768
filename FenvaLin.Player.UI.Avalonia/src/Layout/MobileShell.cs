using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using FenvaLin.Player.Localization;
using FenvaLin.Player.UI.Avalonia.Controls;
using FenvaLin.Player.UI.Avalonia.Pages;
using FenvaLin.Player.UI.Avalonia.Pages.Mobile;
using Microsoft.Extensions.DependencyInjection;

namespace FenvaLin.Player.UI.Avalonia.Layout;

/// <summary>
/// The mobile tab shell: the page area above a bottom bar of five tabs (Now Playing, Schedule,
/// Downloads, Activity, System). A tab's page is built when it is opened and dropped when another
/// opens, so only the visible page polls. The bar follows the head's <see cref="MobileShellChrome"/>
/// and keeps clear of the bottom safe area.
/// </summary>
public sealed class MobileShell : UserControl
{
    private readonly ContentControl _page = new();
    // One row of equal cells: the tabs share the bar's width evenly.
    private readonly UniformGrid _bar = new() { Rows = 1 };
    private readonly Border _barHost;
    private readonly List<(ToggleButton Button, Func<Control> Create)> _tabs = new();
    private readonly SafeAreaWatcher _safeArea;
    private readonly MobileShellChrome _chrome;

    public MobileShell(MobileShellChrome chrome)
    {
        _chrome = chrome;
        Resources[MobileShellChrome.TabMinHeightKey] = chrome.TabMinHeight;
        Resources[MobileShellChrome.TabLabelFontSizeKey] = chrome.TabLabelFontSize;

        var tabs = AppHost.Services.GetRequiredService<ILocalizationService>().Current.MobilePlayer.Tabs;
        AddTab("audio-lines", tabs.NowPlaying, () => new HomePage());
        AddTab("calendar-days", tabs.Schedule, () => new ScheduleMobilePage());
        AddTab("download", tabs.Downloads, () => new DownloadsMobilePage());
        AddTab("activity", tabs.Activity, () => new ActivityPage());
        AddTab("settings", tabs.System, () => new SystemMobilePage());

        _barHost = new Border { Child = _bar };
        _barHost.Bind(Border.BackgroundProperty, _barHost.GetResourceObservable("BizBgSurface"));
        var root = new DockPanel();
        DockPanel.SetDock(_barHost, Dock.Bottom);
        root.Children.Add(_barHost);
        root.Children.Add(new ScrollViewer { Content = _page });
        Content = root;

        _safeArea = new SafeAreaWatcher(this, ApplySafeArea);
        DetachedFromVisualTree += (_, _) => _safeArea.Dispose();
        Open(0);
    }

    private void AddTab(string icon, string label, Func<Control> create)
    {
        var index = _tabs.Count;
        var content = new StackPanel { Spacing = 3, HorizontalAlignment = HorizontalAlignment.Center };
        content.Children.Add(new BizIcon { IconName = icon, Size = 20, HorizontalAlignment = HorizontalAlignment.Center });
        content.Children.Add(new TextBlock { Text = label, FontSize = _chrome.TabLabelFontSize, HorizontalAlignment = HorizontalAlignment.Center });
        var button = new ToggleButton
        {
            Content = content,
            MinHeight = _chrome.TabMinHeight,
            Background = global::Avalonia.Media.Brushes.Transparent,
            BorderThickness = default,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            HorizontalContentAlignment = HorizontalAlignment.Center,
        };
        button.Classes.Add("mobile-tab");
        button.Click += (_, _) => Open(index);
        _bar.Children.Add(button);
        _tabs.Add((button, create));
    }

    private void Open(int index)
    {
        (_page.Content as IDisposable)?.Dispose();
        ((_page.Content as Control)?.DataContext as IDisposable)?.Dispose();
        _page.Content = _tabs[index].Create();
        for (var i = 0; i < _tabs.Count; i++) _tabs[i].Button.IsChecked = i == index;
    }

    private void ApplySafeArea(Thickness safe)
    {
        Padding = new Thickness(safe.Left, safe.Top, safe.Right, 0);
        _barHost.Padding = new Thickness(0, _chrome.TabBarTopPadding, 0, _chrome.TabBarBottomPadding + safe.Bottom);
    }
}
