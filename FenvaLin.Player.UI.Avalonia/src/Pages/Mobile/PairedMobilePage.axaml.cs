/*
 * Shows the mobile screen for a paired device. The constructor resolves the localization, sync and
 * device-name services from the app host, fills the labels with localized text and the first sync
 * zone's name, and applies the device names and safe-area padding. Name-change events keep the
 * device and tenant values current. Pressing start raises StartRequested for the host to handle.
 * The name subscription and the safe-area watcher are released when the page leaves the visual
 * tree.
 */
using System.Linq;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Threading;
using FenvaLin.Player.Core.Device;
using FenvaLin.Player.Localization;
using FenvaLin.Player.UI.Avalonia.Controls;
using Microsoft.Extensions.DependencyInjection;

namespace FenvaLin.Player.UI.Avalonia.Pages.Mobile;

public partial class PairedMobilePage : UserControl
{
    private readonly SafeAreaWatcher _safeArea;
    private readonly DeviceNames _names;

    public event System.Action? StartRequested;

    public PairedMobilePage()
    {
        InitializeComponent();
        var s = AppHost.Services;
        var loc = s.GetRequiredService<ILocalizationService>();
        var sync = s.GetRequiredService<FenvaLin.Player.Core.Sync.ISyncService>();
        _names = s.GetRequiredService<DeviceNames>();
        var p = loc.Current.Player;
        TitleText.Text = p.Pairing.Paired.Title;
        BodyText.Text = p.Pairing.Paired.Body;
        StartButton.Content = p.Pairing.Paired.Start;
        TenantLabel.Text = p.DeviceHealth.System.Tenant;
        ZoneLabel.Text = p.DeviceHealth.System.BoundZone;
        DeviceLabel.Text = p.DeviceHealth.System.DeviceName;
        // Only the first zone is shown; with no zones, or a blank name, the value is "-".
        var zone = sync.State.Zones.Values.FirstOrDefault()?.Name;
        ZoneValue.Text = string.IsNullOrWhiteSpace(zone) ? "-" : zone;
        ApplyNames();
        _safeArea = new SafeAreaWatcher(this, ApplySafeArea);
        _names.Changed += OnNamesChanged;
        // Unhooking here stops the shared DeviceNames service from keeping this page alive after
        // it is removed.
        DetachedFromVisualTree += (_, _) =>
        {
            _names.Changed -= OnNamesChanged;
            _safeArea.Dispose();
        };
    }

    /// <summary>
    /// Posting to the dispatcher keeps control updates on the UI thread, whatever thread raises
    /// Changed.
    /// </summary>
    private void OnNamesChanged() => Dispatcher.UIThread.Post(ApplyNames);

    private void ApplyNames()
    {
        DeviceValue.Text = _names.DisplayDevice;
        // The tenant row is hidden when no organization is set, and the text falls back to empty.
        TenantRow.IsVisible = _names.Organization != null;
        TenantValue.Text = _names.Organization ?? "";
    }

    private void ApplySafeArea(global::Avalonia.Thickness safe)
    {
        // Base padding is 22 left and right and 26 top and bottom, plus the insets; a top inset of
        // 24 gives a top margin of 50.
        ContentRoot.Margin = new global::Avalonia.Thickness(22 + safe.Left, 26 + safe.Top, 22 + safe.Right, 26 + safe.Bottom);
    }

    private void OnStart(object? sender, RoutedEventArgs e)
    {
        StartRequested?.Invoke();
    }
}
