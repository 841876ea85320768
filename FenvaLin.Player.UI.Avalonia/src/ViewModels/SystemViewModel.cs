/*
 * Shows the system tab by rereading device health whenever the 30-second dispatcher timer ticks,
 * the health reader signals a change, or the tab becomes visible. All three triggers go through
 * RequestRefresh, which runs one refresh loop at a time and folds requests that arrive mid-refresh
 * into a single extra pass. The constructor captures values that do not change once: player id,
 * OS, version, pair date, and labels in the language current at that moment. Each refresh pass
 * stores the health snapshot, then rebuilds the status, zone rows, clock rows and MQTT connection
 * fields. Device names and the gateway address are updated on their own paths. Dispose cancels the
 * shared token, stops the timer and detaches every event handler.
 */
using Avalonia.Threading;
using FenvaLin.Player.Core.Activity;
using FenvaLin.Player.Core.Configuration;
using FenvaLin.Player.Core.Data.Entities;
using FenvaLin.Player.Core.Device;
using FenvaLin.Player.Core.Mqtt;
using FenvaLin.Player.Core.Scheduling;
using FenvaLin.Player.Host.Shell;
using FenvaLin.Player.Core.Update;
using FenvaLin.Player.Localization;
using FenvaLin.Player.UI.Avalonia.Services;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Diagnostics;

namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>시스템 탭. 주기 타이머로 <see cref="DeviceHealth"/>를 다시 읽어 표시한다. 탭이 보이지 않으면 타이머를 멈추고,
/// 다시 보이면 즉시 가져온다. 시각 상태는 UI 스레드에서만 쓴다(중첩 방지는 직렬 실행 + 재요청 병합).</summary>
public sealed class SystemViewModel : ObservableObject, IDisposable
{
    private readonly DeviceHealthReader _healthReader;
    private readonly IMqttService _mqtt;
    private readonly IGatewayAddressResolver _gatewayResolver;
    private readonly PlayerEventBus _bus;
    private readonly ILocalizationService _loc;
    private readonly ILogger<SystemViewModel> _logger;
    private readonly SystemPresenter _presenter;
    /// <summary>
    /// Kept apart from the presenter's TimeProvider; when no clock is injected this is null, and
    /// LocationTime receives a null time zone id.
    /// </summary>
    private readonly LocationClock? _locationClock;
    private readonly DeviceNames? _names;
    private readonly DispatcherTimer _timer;
    /// <summary>
    /// Acts as the disposed flag as well as the cancellation source, and its token goes to
    /// ReadAsync so Dispose also cancels an in-flight read.
    /// </summary>
    private readonly CancellationTokenSource _disposed = new();
    /// <summary>
    /// Stays null when the process start time cannot be read, and UptimeLabel then shows "-".
    /// </summary>
    private readonly DateTime? _processStart;

    private static readonly TimeSpan TickInterval = TimeSpan.FromSeconds(30);
    /// <summary>"복사됨" 칩 표시 시간 — 버튼 모양·문구가 1.8 s 동안 바뀌므로 결과가 눈에 띄어야 한다.</summary>
    private static readonly TimeSpan CopiedFor = TimeSpan.FromSeconds(1.8);

    /// <summary>
    /// Starts true so that the RequestRefresh call at the end of the constructor actually reads
    /// health.
    /// </summary>
    private bool _visible = true;
    /// <summary>
    /// True while a refresh loop is running; a request arriving then only sets _refreshAgain, so a
    /// burst of requests becomes one extra pass.
    /// </summary>
    private bool _refreshing;
    private bool _refreshAgain;
    private DeviceHealth? _health;
    private SystemStatusView _status;
    private ViewList<SystemZoneRow> _zoneRows = new(Array.Empty<SystemZoneRow>());
    private string _deviceName = "-";
    private string? _organizationName;
    private string? _locationName;
    private string _uptimeLabel = "-";
    private string _locationTime = "-";
    private string _mqttStatus = "-";
    private bool _mqttConnected;
    private string _mqttHost = "-";

    private readonly string _gatewayBoundLabel;
    private readonly string _gatewayTargetLabel;
    private readonly string _gatewayCorruptLabel;
    private string _gatewayUrl = "-";
    private string _gatewayHost = "-";
    private string _gatewayStateLabel = "-";
    private bool _gatewayIsBound;
    private readonly IAutostartService? _autostart;
    private bool _autostartEnabled;
    private bool _playerIdCopied;
    private bool _supportCopied;
    /// <summary>
    /// Per-label counters that let an older reset timer tell it has been superseded; keying by
    /// label keeps the two copy buttons independent.
    /// </summary>
    private readonly Dictionary<string, int> _copyGeneration = new();

    // 라벨은 생성 시점의 현재 언어로 캡처한다.
    public PlayerScope.Player_DeviceHealthScope.Player_DeviceHealth_SystemScope Labels { get; }
    public PlayerScope.Player_ShellScope.Player_Shell_SettingsScope SettingsLabels { get; }
    public PlayerScope.Player_LanguageScope.Player_Language_SettingsScope LanguageLabels { get; }

    public string PlayerId { get; }
    public string OperatingSystem { get; }
    public string PairDate { get; }
    public string VersionLabel { get; }
    /// <summary>시스템 카드의 `제품` 행 값 — 업데이트가 있으면 제품명 라벨, 없으면 셸 제목.</summary>
    public string ProductNameLabel { get; }
    public UpdateViewModel? Update { get; }
    public bool HasUpdate { get; }

    public SystemViewModel(
        IDeviceIdentity deviceIdentity,
        IMqttService mqttService,
        DeviceHealthReader healthReader,
        PlayerEventBus bus,
        IOptions<PlayerConfig> configOptions,
        IGatewayAddressResolver gatewayResolver,
        ILocalizationService loc,
        ILogger<SystemViewModel> logger,
        IAutostartService? autostart = null,
        UpdateViewModel? update = null,
        LocalStatusReader? record = null,
        LocationClock? clock = null,
        DeviceNames? names = null)
    {
        _names = names;
        _healthReader = healthReader;
        _mqtt = mqttService;
        _gatewayResolver = gatewayResolver;
        _bus = bus;
        _loc = loc;
        _logger = logger;
        _autostart = autostart;
        Update = update;
        HasUpdate = update != null;
        // The injected clock also serves as the presenter's time source, and system time is used
        // when no clock is given.
        TimeProvider time = clock ?? TimeProvider.System;
        _presenter = new SystemPresenter(loc, time);
        _locationClock = clock;

        Labels = loc.Current.Player.DeviceHealth.System;
        SettingsLabels = loc.Current.Player.Shell.Settings;
        LanguageLabels = loc.Current.Player.Language.Settings;
        // Blocks synchronously on the device record; when there is no reader or the read fails,
        // PlayerId becomes "-" and the pair date is formatted from null.
        var values = ReadDeviceConfig(record, logger);
        PlayerId = values?.PlayerId?.ToString() ?? "-";
        OperatingSystem = SystemPresenter.OperatingSystem(deviceIdentity.GetOsName(), deviceIdentity.GetOsVersion());
        VersionLabel = PlayerVersion.DisplayLabel(configOptions.Value.AppVersion);
        ProductNameLabel = HasUpdate ? Labels.ProductName : loc.Current.Player.Shell.Title;
        PairDate = SystemPresenter.FormatPairDate(values?.PairedAt, time.LocalTimeZone, loc);
        try
        {
            // Converted to UTC so that subtracting it from DateTime.UtcNow in ApplyClockRows gives
            // the elapsed uptime.
            _processStart = Process.GetCurrentProcess().StartTime.ToUniversalTime();
        }
        catch (Exception ex)
        {
            logger.LogDebug(ex, "Process uptime unavailable on this platform");
        }

        AutostartSupported = autostart?.IsSupported == true;
        // The null-forgiving access holds because AutostartSupported can only be true when
        // autostart is non-null, and short-circuiting means IsEnabled is read only on supported
        // platforms.
        _autostartEnabled = AutostartSupported && autostart!.IsEnabled;

        // 카드는 게이트웨이 주소를 표시한다 — `GatewayHost`가 URI에서 `hostname:port`를 뽑는다.
        var pairingLabels = loc.Current.Player.Pairing.System;
        _gatewayBoundLabel = pairingLabels.GatewayBound;
        _gatewayTargetLabel = pairingLabels.GatewayTarget;
        _gatewayCorruptLabel = pairingLabels.GatewayCorrupt;
        // The gateway address is resolved once here; later changes appear only when a caller
        // invokes RefreshGatewayAddress.
        RefreshGatewayAddress();

        // Gives a placeholder status before the first read; with _health still null,
        // ApplyConnection falls back to the live MQTT flag.
        _status = _presenter.Status(null);
        ApplyClockRows();
        ApplyConnection();
        ApplyNames();
        if (_names is not null)
        {
            // `DeviceNames.Changed`는 UI 스레드가 아닌 곳에서 발생할 수 있다 — `ApplyNames`가 건드리는 속성은 모두 UI 바인딩
            // 대상이라 UI 스레드로 건넨다.
            _names.Changed += OnNamesChanged;
        }

        // The health reader may raise Changed off the UI thread, so OnSourceChanged posts the
        // request instead of refreshing directly.
        _healthReader.Changed += OnSourceChanged;
        _timer = new DispatcherTimer { Interval = TickInterval };
        _timer.Tick += OnTick;
        _timer.Start();
        // Because RequestRefresh is async void, the constructor returns without waiting for the
        // first read.
        RequestRefresh();
    }

    public SystemStatusView Status
    {
        get => _status;
        private set => SetField(ref _status, value);
    }

    public ViewList<SystemZoneRow> ZoneRows
    {
        get => _zoneRows;
        private set
        {
            // HasZones and ZonesLabel are both derived from the list count, so they are raised
            // only when the list itself was replaced.
            if (!SetField(ref _zoneRows, value))
                return;
            RaisePropertyChanged(nameof(HasZones));
            RaisePropertyChanged(nameof(ZonesLabel));
        }
    }

    public bool HasZones => _zoneRows.Count > 0;
    public string ZonesLabel => _presenter.ZonesLabel(_zoneRows.Count);

    public string DeviceName
    {
        get => _deviceName;
        private set => SetField(ref _deviceName, value);
    }

    public string? OrganizationName
    {
        get => _organizationName;
        private set
        {
            if (SetField(ref _organizationName, value))
                RaisePropertyChanged(nameof(HasOrganizationName));
        }
    }

    public bool HasOrganizationName => _organizationName is not null;

    public string? LocationName
    {
        get => _locationName;
        private set
        {
            if (SetField(ref _locationName, value))
                RaisePropertyChanged(nameof(HasLocationName));
        }
    }

    public bool HasLocationName => _locationName is not null;

    // 이름 변경 이벤트는 UI 스레드가 아닐 수 있으므로 적용은 UI 스레드에서 한다.
    private void OnNamesChanged()
    {
        Dispatcher.UIThread.Post(ApplyNames);
    }

    internal void ApplyNames()
    {
        if (_names is null) return;
        DeviceName = _names.DisplayDevice;
        OrganizationName = _names.Organization;
        LocationName = _names.Location;
    }

    public string UptimeLabel
    {
        get => _uptimeLabel;
        private set => SetField(ref _uptimeLabel, value);
    }

    public string LocationTime
    {
        get => _locationTime;
        private set => SetField(ref _locationTime, value);
    }

    public string MqttStatus
    {
        get => _mqttStatus;
        private set => SetField(ref _mqttStatus, value);
    }

    public bool MqttConnected
    {
        get => _mqttConnected;
        private set => SetField(ref _mqttConnected, value);
    }

    public string MqttHost
    {
        get => _mqttHost;
        private set => SetField(ref _mqttHost, value);
    }

    public string GatewayUrl
    {
        get => _gatewayUrl;
        private set => SetField(ref _gatewayUrl, value);
    }

    public string GatewayHost
    {
        get => _gatewayHost;
        private set => SetField(ref _gatewayHost, value);
    }

    public string GatewayStateLabel
    {
        get => _gatewayStateLabel;
        private set => SetField(ref _gatewayStateLabel, value);
    }

    public bool GatewayIsBound
    {
        get => _gatewayIsBound;
        private set => SetField(ref _gatewayIsBound, value);
    }

    public void RefreshGatewayAddress()
    {
        var address = _gatewayResolver.Resolve();
        GatewayUrl = address.Address.ToString();
        // Fully qualified because this class's GatewayHost property hides the type name; when
        // TryGet yields null, the whole URL is shown instead.
        GatewayHost = global::FenvaLin.Player.Core.Configuration.GatewayHost.TryGet(GatewayUrl) ?? GatewayUrl;
        GatewayIsBound = address.IsBound;
        // Any source other than the two latch cases is shown with the target label.
        GatewayStateLabel = address.Source switch
        {
            GatewayAddressSource.RegisteredDeviceLatch => _gatewayBoundLabel,
            GatewayAddressSource.CorruptLatchFallback => _gatewayCorruptLabel,
            _ => _gatewayTargetLabel,
        };
    }

    public bool AutostartSupported { get; }
    public bool AutostartEnabled
    {
        get => _autostartEnabled;
        set
        {
            // SetField returns false for an unchanged value, so re-setting the same state does not
            // call the platform again.
            if (!SetField(ref _autostartEnabled, value))
                return;
            if (_autostart is null) return;
            var applied = _autostart.SetEnabled(value);
            // SetEnabled reports the state that actually took effect. For example, if enabling
            // returns false, the field is set back to false and PropertyChanged makes the bound
            // toggle snap back.
            if (applied != value)
            {
                // 플랫폼이 거부하면 진짜 상태로 되돌린다 — 토글이 저장/실패를 흉내 내지 않는다.
                _autostartEnabled = applied;
                RaisePropertyChanged(nameof(AutostartEnabled));
            }
        }
    }

    // 복사 버튼의 라벨은 idle/성공(1.8 s) 두 상태다.
    public string CopyPlayerIdLabel => _playerIdCopied ? Labels.Copied : Labels.Copy;
    public bool IsPlayerIdCopied => _playerIdCopied;

    public string CopySupportLabel => _supportCopied ? Labels.Copied : Labels.CopySupport;
    public bool IsSupportCopied => _supportCopied;

    /// <summary>"기본정보 복사" 클립보드 텍스트 — 장치명·버전·OS·MQTT·게이트웨이.</summary>
    public string SupportText
    {
        get
        {
            // Rebuilt on every read from the current property values, so the copied text reflects
            // the latest MQTT, gateway and name fields.
            return _presenter.SupportText(PlayerId, DeviceName, ProductNameLabel, VersionLabel,
                OperatingSystem, MqttStatus, GatewayHost, GatewayStateLabel, MqttHost, OrganizationName, LocationName);
        }
    }

    /// <summary>호출부가 클립보드에 실제 복사한 뒤에 부른다.</summary>
    public void MarkPlayerIdCopied()
    {
        FlashCopied(v => _playerIdCopied = v, nameof(CopyPlayerIdLabel), nameof(IsPlayerIdCopied));
    }

    /// <summary>호출부가 클립보드에 실제 복사한 뒤에 부른다.</summary>
    public void MarkSupportCopied()
    {
        FlashCopied(v => _supportCopied = v, nameof(CopySupportLabel), nameof(IsSupportCopied));
    }

    // 성공 표시를 켜고 `CopiedFor` 뒤에 끈다.
    private void FlashCopied(Action<bool> set, string label, string flag)
    {
        set(true);
        RaisePropertyChanged(label);
        RaisePropertyChanged(flag);
        // Each call schedules a reset after `CopiedFor`; only the latest call's reset applies, so the
        // label returns to idle 1.8 s after the last call.
        var generation = _copyGeneration.TryGetValue(label, out var previous) ? previous + 1 : 1;
        _copyGeneration[label] = generation;
        DispatcherTimer.RunOnce(() =>
            {
                // The callback runs on the dispatcher, so it reads the same dictionary on the UI
                // thread that wrote it.
                if (_copyGeneration[label] != generation) return;
                set(false); RaisePropertyChanged(label); RaisePropertyChanged(flag);
            },
            CopiedFor);
    }

    /// <summary>활동 링크가 가리키는 탭으로 전환을 요청한다.</summary>
    public void OpenLink(ActivityLink link)
    {
        // Links other than Downloads and System raise no tab request.
        if (link == ActivityLink.Downloads)
            _bus.RaiseTabRequested(PlayerTab.Downloads);
        else if (link == ActivityLink.System)
            _bus.RaiseTabRequested(PlayerTab.System);
    }

    public void SetVisible(bool visible)
    {
        // Repeated values and calls after Dispose are ignored, so a disposed timer is never
        // restarted.
        if (_visible == visible || _disposed.IsCancellationRequested) return;
        _visible = visible;
        if (!visible)
        {
            // While hidden, RequestRefresh also returns early, so posted Changed events cause no
            // reads either.
            _timer.Stop();
            return;
        }
        _timer.Start();
        // Refreshing immediately on becoming visible avoids waiting up to a full 30-second tick.
        RequestRefresh();
    }

    private void OnSourceChanged()
    {
        // The refresh flags are plain fields touched only on the UI thread, so the request is
        // posted there.
        Dispatcher.UIThread.Post(RequestRefresh);
    }

    private void OnTick(object? sender, EventArgs e)
    {
        RequestRefresh();
    }

    // 테스트용 내부 진입점.
    internal void RequestRefreshForTest() => RequestRefresh();

    // 타이머가 실제로 돌고 있는지(테스트·진단용).
    internal bool IsTimerRunning => _timer.IsEnabled;

    /// <summary>
    /// The first caller runs the loop and later callers only set the flag. For example, if a tick
    /// and a Changed event both arrive during one read, exactly one more pass follows. The loop
    /// stops early if the tab is hidden or the view model is disposed.
    /// </summary>
    private async void RequestRefresh()
    {
        if (_disposed.IsCancellationRequested || !_visible) return;
        if (_refreshing)
        {
            _refreshAgain = true;
            return;
        }
        _refreshing = true;
        try
        {
            do
            {
                // The flag is cleared before the pass so that any request arriving during it
                // triggers one more iteration.
                _refreshAgain = false;
                await RefreshOnceAsync();
            } while (_refreshAgain && _visible && !_disposed.IsCancellationRequested);
        }
        catch (OperationCanceledException)
        {
            // 화면이 닫혔다.
        }
        finally
        {
            _refreshing = false;
        }
    }

    internal async Task RefreshOnceAsync()
    {
        try
        {
            // On failure _health keeps its previous value, so the tab goes on showing the last
            // known health.
            _health = await _healthReader.ReadAsync(_disposed.Token);
        }
        catch (OperationCanceledException)
        {
            // Rethrown so that RequestRefresh's cancellation handler ends the loop quietly.
            throw;
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Device health could not be read");
        }
        // Dispose may have run during the await, and in that case no bound state is touched.
        if (_disposed.IsCancellationRequested)
            return;
        Status = _presenter.Status(_health);
        // 구역 칩은 매번 새 `ViewList`로 교체한다 — 비어 있으면 칩이 숨는다.
        ZoneRows = new ViewList<SystemZoneRow>(_presenter.Zones(_health));
        ApplyClockRows();
        ApplyConnection();
    }

    // 가동 시간과 위치 시각을 다시 계산한다.
    private void ApplyClockRows()
    {
        // For example, a start at 10:00 UTC and a current time of 12:30 UTC pass 2 h 30 min to
        // FormatUptime.
        var uptime = _processStart is { } start ? DateTime.UtcNow - start : (TimeSpan?)null;
        UptimeLabel = uptime is { } duration ? SystemPresenter.FormatUptime(duration, Labels) : "-";
        LocationTime = _presenter.LocationTime(_locationClock?.TimeZoneId);
    }

    // 상태 데이터가 있으면 그 연결 상태를, 아직 없으면 MQTT 서비스의 즉시 값을 쓴다.
    private void ApplyConnection()
    {
        var state = _loc.Current.Player.Sync.Connection;
        // Once a health snapshot exists, its connection state wins over the MQTT service's flag,
        // even if the two disagree.
        var connected = _health?.Connection == ConnectionHealth.Connected || (_health is null && _mqtt.IsConnected);
        MqttConnected = connected;
        MqttStatus = connected ? state.Connected : state.Disconnected;
        MqttHost = _mqtt.BrokerEndpoint ?? "-";
    }

    private static DeviceConfig? ReadDeviceConfig(LocalStatusReader? record, ILogger logger)
    {
        if (record is null)
            return null;
        // Waits on the async read; GetAwaiter().GetResult() rethrows the original exception rather
        // than an AggregateException, and that exception is logged here.
        try { return record.ConfigAsync().GetAwaiter().GetResult(); }
        catch (Exception ex) { logger.LogDebug(ex, "Device record read failed at SystemViewModel ctor"); return null; }
    }

    public void Dispose()
    {
        // Cancelling first stops an in-flight refresh before it applies results, and the cancelled
        // state is what RequestRefresh and SetVisible check afterwards.
        _disposed.Cancel();
        _timer.Stop();
        _timer.Tick -= OnTick;
        _healthReader.Changed -= OnSourceChanged;
        if (_names is not null)
            _names.Changed -= OnNamesChanged;
        _disposed.Dispose();
    }
}
