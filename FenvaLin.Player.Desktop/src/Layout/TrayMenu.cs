/*
 * Puts a tray icon with a native menu on screen and keeps its texts and update entry current.
 * Build loads the icon asset, builds the menu through BuildMenu, and subscribes to language and
 * update-state changes, both posted to the UI thread. BuildMenu stores the open, quit and optional
 * update items in fields, so the language handler always relabels the live items. SyncUpdateItem
 * rebuilds the menu only when the offered version changes, and does nothing until Build has
 * created the icon.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Platform;
using Avalonia.Threading;
using FenvaLin.Player.Core.Update;
using FenvaLin.Player.Localization;
using FenvaLin.Player.UI.Avalonia.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Desktop.Layout;

internal sealed class TrayMenu
{
    private readonly Avalonia.Application _application;
    private readonly IServiceProvider _services;
    private readonly Action _showMainWindow;
    private readonly Action _quit;

    private TrayIcon? _trayIcon;
    private NativeMenuItem? _open;
    private NativeMenuItem? _quitItem;
    private NativeMenuItem? _update;
    /// <summary>
    /// Version shown by the current update item, or null when none is offered; SyncUpdateItem
    /// compares it ordinally to skip needless rebuilds.
    /// </summary>
    private string? _updateVersion;

    public TrayMenu(Avalonia.Application application, IServiceProvider services, Action showMainWindow, Action quit)
    {
        _application = application;
        _services = services;
        _showMainWindow = showMainWindow;
        _quit = quit;
    }

    public void Build()
    {
        var loc = _services.GetRequiredService<ILocalizationService>();
        var tray = loc.Current.Player.Shell.TrayMenu;
        // The macOS asset is marked as a template icon below; other systems get the other asset.
        var asset = OperatingSystem.IsMacOS() ? "fenvalin-tray.png" : "fenvalin-tray-color.png";
        using var stream = AssetLoader.Open(new Uri($"avares://FenvaLin.Player.Desktop/Assets/{asset}"));
        _trayIcon = new TrayIcon
        {
            Icon = new WindowIcon(stream),
            ToolTipText = tray.Tooltip,
            IsVisible = true,
            Menu = BuildMenu(loc, updateVersion: null),
        };
        if (OperatingSystem.IsMacOS())
        {
            MacOSProperties.SetIsTemplateIcon(_trayIcon, true);
        }
        _trayIcon.Clicked += (_, _) => _showMainWindow();
        TrayIcon.SetIcons(_application, new TrayIcons { _trayIcon });

        // Relabel on language change: tray menu texts are snapshotted when the menu is built.
        loc.LanguageChanged += (_, _) => Dispatcher.UIThread.Post(() =>
        {
            try
            {
                var tm = loc.Current.Player.Shell.TrayMenu;
                _trayIcon.ToolTipText = tm.Tooltip;
                // The null-forgiving operators rely on BuildMenu having set both items during
                // Build, before this handler can run.
                _open!.Header = tm.Open;
                _quitItem!.Header = tm.Quit;
                // The update item is relabelled only while one is shown, since BuildMenu clears
                // _update when no version is offered.
                if (_update is not null && _updateVersion is not null)
                {
                    _update.Header = string.Format(loc.Current.Player.Update.Update.Tray.ItemFormat, _updateVersion);
                }
            }
            catch (Exception ex) { Logger().LogWarning(ex, "Tray menu relabel failed"); }
        });

        // Show or hide the tray update item whenever the offered update changes.
        _services.GetRequiredService<UpdateStateService>().Changed += () => Dispatcher.UIThread.Post(SyncUpdateItem);
        // Initial sync: with state Available at "2.1" and _updateVersion null, the strings differ,
        // so the menu is rebuilt with the item; a later change still at "2.1" returns early.
        SyncUpdateItem();
    }

    /// <summary>Rebuild the menu only when the offered version changes.</summary>
    private void SyncUpdateItem()
    {
        if (_trayIcon is null)
        {
            return;
        }

        try
        {
            // Any state other than Available yields null, so a withdrawn update also compares
            // unequal and rebuilds the menu without the item.
            var version = (_services.GetRequiredService<UpdateStateService>().Current as UpdateState.Available)?.Version;
            if (string.Equals(version, _updateVersion, StringComparison.Ordinal))
            {
                return;
            }
            _updateVersion = version;
            _trayIcon.Menu = BuildMenu(_services.GetRequiredService<ILocalizationService>(), version);
        }
        catch (Exception ex) { Logger().LogWarning(ex, "Tray update item sync failed"); }
    }

    private void ShowUpdateNotes()
    {
        // The window is shown before ViewNotes, so a failure there is only logged and the window
        // stays open.
        _showMainWindow();
        try
        {
            _services.GetRequiredService<UpdateViewModel>().ViewNotes();
        }
        catch (Exception ex) { Logger().LogWarning(ex, "Update notes could not be opened from the tray"); }
    }

    private NativeMenu BuildMenu(ILocalizationService loc, string? updateVersion)
    {
        var tray = loc.Current.Player.Shell.TrayMenu;
        _open = new NativeMenuItem(tray.Open);
        _open.Click += (_, _) => _showMainWindow();
        _quitItem = new NativeMenuItem(tray.Quit);
        _quitItem.Click += (_, _) => _quit();

        var menu = new NativeMenu();
        menu.Add(_open);
        menu.Add(new NativeMenuItemSeparator());
        // With a version the order is Open, separator, update item, separator, Quit; without one
        // it is Open, separator, Quit.
        if (updateVersion is not null)
        {
            _update = new NativeMenuItem(string.Format(loc.Current.Player.Update.Update.Tray.ItemFormat, updateVersion));
            _update.Click += (_, _) => ShowUpdateNotes();
            menu.Add(_update);
            menu.Add(new NativeMenuItemSeparator());
        }
        else
        {
            _update = null;
        }
        menu.Add(_quitItem);
        return menu;
    }

    /// <summary>
    /// Resolves the factory and creates a "TrayIcon" logger on each call; only the failure paths
    /// use it.
    /// </summary>
    private ILogger Logger() => _services.GetRequiredService<ILoggerFactory>().CreateLogger("TrayIcon");
}
