/*
 * Holds the on-site control screen's state and rules with no UI dependency, so a view model can
 * bind to it. A press first passes the lock checks and then restarts the idle clock with Touch. It
 * then does one of four things: writes a zone change to the store, starts a track step on the
 * audio engine, opens a device confirm, or opens the PIN form. The unlock gate, the device confirm
 * and the PIN form all check the PIN through CheckPin, so they share one lockout counter. Track
 * steps and device actions resume after an await and post their results back through the marshal,
 * and store, policy and language events are marshalled the same way. The host calls Tick
 * periodically and Dispose when the screen goes away, which removes the event subscriptions.
 */
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Control;
using FenvaLin.Player.Localization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>
/// The on-site control screen's state without any UI type: the PIN lock (gate, lockout, idle
/// relock), the device action confirms, the PIN form and the per-zone presses. Zone presses are
/// written to <see cref="ZoneStateStore"/> (the schedule engine applies them, the control sync sends
/// them on); PIN and mode changes are queued on <see cref="ControlPolicyState"/>. Every change is
/// reported through <see cref="Changed"/> on the injected marshal.
/// </summary>
internal sealed class OnSiteControlCore : IDisposable
{
    /// <summary>Unlocked controls lock again after this long without a press.</summary>
    public static readonly TimeSpan IdleRelock = TimeSpan.FromMinutes(5);

    /// <summary>A failed step's notice stays this long.</summary>
    private static readonly TimeSpan StepFailureShown = TimeSpan.FromSeconds(6);

    private readonly ControlPolicyState _policy;
    private readonly ZoneStateStore _zones;
    private readonly PinLockout _lockout;
    private readonly IDeviceControlActions _actions;
    private readonly ILocalizationService _loc;
    private readonly ILogger _logger;
    /// <summary>
    /// Posts a callback to the context the screen state lives on; async completions and foreign
    /// events go through it before they touch fields or raise events.
    /// </summary>
    private readonly Action<Action> _marshal;
    /// <summary>
    /// Every time read goes through this provider, so idle relock, the lockout countdown and
    /// failure notices all follow the injected clock.
    /// </summary>
    private readonly TimeProvider _clock;
    /// <summary>
    /// Zones with a step in flight, with its direction; an entry blocks a second step on that zone
    /// until the marshalled completion removes it.
    /// </summary>
    private readonly Dictionary<Guid, TrackStep> _stepping = new();
    /// <summary>
    /// Failed steps with the time they failed; Tick drops entries older than StepFailureShown, and
    /// a new step on the zone drops its entry at once.
    /// </summary>
    private readonly Dictionary<Guid, (TrackStep Step, DateTimeOffset At)> _stepFailures = new();
    /// <summary>
    /// Outcome of each zone's latest finished step, kept after it ends so texts can tell a restart
    /// from a real move back.
    /// </summary>
    private readonly Dictionary<Guid, TrackChangeOutcome> _lastStep = new();
    /// <summary>
    /// Set only by a correct PIN or by saving a new PIN; IsUnlocked also counts no PIN as unlocked,
    /// so read that rather than this field.
    /// </summary>
    private bool _unlocked;
    /// <summary>
    /// The PIN prompt was requested; it is shown only while the controls are also locked.
    /// </summary>
    private bool _gateOpen;
    /// <summary>
    /// The policy PinRevision last seen here; a difference in OnPolicyChanged means the PIN was
    /// changed elsewhere.
    /// </summary>
    private long _pinRevision;
    private DateTimeOffset _lastTouch;
    /// <summary>
    /// Lockout state seen at the previous Tick, so Tick raises only on the edge where a lockout
    /// starts or ends.
    /// </summary>
    private bool _pinEntryLockedAtTick;
    private bool _disposed;

    public OnSiteControlCore(
        LocalControlService control,
        ControlPolicyState policy,
        ZoneStateStore zones,
        PinLockout lockout,
        IDeviceControlActions actions,
        ILocalizationService loc,
        ILogger logger,
        Action<Action> marshal,
        TimeProvider clock)
    {
        _ = control;
        _policy = policy;
        _zones = zones;
        _lockout = lockout;
        _actions = actions;
        _loc = loc;
        _logger = logger;
        _marshal = marshal;
        _clock = clock;
        // Seeding with the current revision keeps the first policy event from being taken as a PIN
        // change.
        _pinRevision = policy.PinRevision;
        // The idle clock starts at construction, so a new instance does not relock on its first
        // tick.
        _lastTouch = clock.GetUtcNow();

        // All three handlers are removed again in Dispose.
        _policy.Changed += OnPolicyChanged;
        _zones.Changed += OnZoneStateChanged;
        _loc.LanguageChanged += OnLanguageChanged;
    }

    /// <summary>
    /// Raised after any change that can alter the screen; Raise suppresses it once disposed.
    /// </summary>
    public event Action? Changed;

    /// <summary>
    /// Per-zone refresh: store changes, a step starting or ending, and a failure notice expiring.
    /// </summary>
    public event Action<Guid>? ZoneChanged;

    /// <summary>Raised just before the controls lock.</summary>
    public event Action? Locking;

    /// <summary>
    /// Read on every access, so texts follow the current language; TextRevision tells bindings when
    /// to read again.
    /// </summary>
    public PlayerScope.Player_OnSiteControlScope L => _loc.Current.Player.OnSiteControl;

    /// <summary>Moves on each language change, so the screen re-reads its texts.</summary>
    public int TextRevision { get; private set; }

    private ControlPolicy Policy => _policy.Policy;

    // ── Lock ────────────────────────────────────────────────────────────────────────────────────
    /// <summary>The venue controls the player here (on-site mode).</summary>
    public bool IsAvailable => Policy.IsOnSite;

    public bool IsCentral => !Policy.IsOnSite;

    public bool HasPin => Policy.HasPin;

    /// <summary>
    /// With no PIN set the controls count as unlocked whatever _unlocked holds.
    /// </summary>
    public bool IsUnlocked => !HasPin || _unlocked;

    /// <summary>
    /// Only on-site mode can be locked. Example: on-site, PIN set, not unlocked gives IsLocked true
    /// and CanControl false.
    /// </summary>
    public bool IsLocked => IsAvailable && !IsUnlocked;

    /// <summary>
    /// The gate every press, confirm and PIN form checks first.
    /// </summary>
    public bool CanControl => IsAvailable && IsUnlocked;

    public bool IsLockButtonVisible => IsAvailable && HasPin;

    public string LockButtonLabel => IsUnlocked ? L.Lock : L.Unlock;

    public string LockButtonIcon => IsUnlocked ? "unlock" : "lock";

    public string LockButtonTip => IsUnlocked ? L.LockTipOpen : L.LockTipLocked;

    /// <summary>
    /// While locked, the accessible name reuses the Unlock text, the action the button then
    /// performs.
    /// </summary>
    public string LockButtonName => IsUnlocked ? L.LockOpenName : L.Unlock;

    public string PinStatusText => HasPin ? L.LockPinActive : L.LockPinNone;

    public bool IsAnnouncementMuteVisible => Policy.AnnouncementMuteVisible;

    /// <summary>
    /// Also needs IsLocked, so the prompt disappears by itself if the PIN is removed or on-site
    /// mode ends while it is open.
    /// </summary>
    public bool IsPinGateVisible => _gateOpen && IsLocked;

    public string PinEntry { get; set; } = "";

    public string PinGateError { get; private set; } = "";

    /// <summary>
    /// A missing lockout end counts as not locked.
    /// </summary>
    public bool IsPinEntryLocked => _lockout.LockedUntil is { } until && until > _clock.GetUtcNow();

    public void RequestUnlock()
    {
        // Touch comes before the check, so a press while already unlocked still restarts the idle
        // clock.
        Touch();
        if (!IsLocked) return;
        _gateOpen = true;
        PinEntry = "";
        // A running lockout shows its countdown straight away rather than an empty prompt.
        PinGateError = LockoutText() ?? "";
        Raise();
    }

    public void CancelUnlock()
    {
        _gateOpen = false;
        PinEntry = "";
        PinGateError = "";
        Raise();
    }

    public void Unlock()
    {
        // If nothing is locked any more, for example because the PIN was removed meanwhile, the
        // prompt just closes.
        if (!IsLocked)
        {
            CancelUnlock();
            return;
        }

        switch (CheckPin(PinEntry))
        {
            case PinCheckOutcome.Accepted:
                _unlocked = true;
                _gateOpen = false;
                PinGateError = "";
                Touch();
                break;
            case PinCheckOutcome.Wrong:
                // Shows the remaining attempts unless a lockout is running, whose countdown then
                // takes precedence.
                PinGateError = LockoutText() ?? string.Format(CultureInfo.CurrentCulture, L.PinWrongFormat, _lockout.AttemptsLeft);
                break;
            case PinCheckOutcome.Locked:
                PinGateError = LockoutText() ?? "";
                break;
        }
        // The typed PIN is dropped on every outcome.
        PinEntry = "";
        Raise();
    }

    public void Lock()
    {
        // With nothing open or unlocked there is nothing to close, so neither Locking nor Changed
        // fires.
        if (!_unlocked && !_gateOpen && PinForm == PinFormMode.None && Confirm == DeviceConfirmKind.None) return;
        // Fired while the old state is still in place.
        Locking?.Invoke();
        _unlocked = false;
        _gateOpen = false;
        PinEntry = "";
        ClosePinForm();
        // A running device action keeps its confirm; its marshalled completion clears it.
        if (!IsBusy) ClearConfirm();
        Raise();
    }

    /// <summary>
    /// With no PIN set, IsUnlocked is true but HasPin is false, so RequestUnlock runs; it only
    /// touches, because IsLocked is false and the gate stays shut.
    /// </summary>
    public void ToggleLock()
    {
        if (IsUnlocked && HasPin) Lock();
        else RequestUnlock();
    }

    /// <summary>A press: restarts the idle clock.</summary>
    public void Touch() => _lastTouch = _clock.GetUtcNow();

    /// <summary>
    /// Once a second: relocks after <see cref="IdleRelock"/> without a press, ends an elapsed PIN
    /// lockout message and drops old step failures.
    /// </summary>
    public void Tick()
    {
        var now = _clock.GetUtcNow();
        // Relock needs a PIN and no running action. With the 5-minute default, a last press at t
        // relocks at the first tick at or after t + 5 min.
        if (_unlocked && HasPin && !IsBusy && now - _lastTouch >= IdleRelock)
        {
            Lock();
            // Lock has already raised, so the rest of this tick is skipped.
            return;
        }

        // The keys are copied to a list first, because removing from a dictionary while
        // enumerating it throws.
        foreach (var zoneId in _stepFailures.Where(f => now - f.Value.At >= StepFailureShown).Select(f => f.Key).ToList())
        {
            _stepFailures.Remove(zoneId);
            ZoneChanged?.Invoke(zoneId);
        }

        // Only a lockout running out or its message going changes what the screen shows.
        var pinEntryLocked = IsPinEntryLocked;
        var changed = pinEntryLocked != _pinEntryLockedAtTick;
        _pinEntryLockedAtTick = pinEntryLocked;
        // A stale lockout line is cleared only once entry is open again and the attempts are back
        // to the full count; a wrong-PIN line with attempts used stays until the next try.
        if (_gateOpen && !pinEntryLocked && PinGateError.Length > 0 && _lockout.AttemptsLeft == PinLockout.AttemptsPerLock)
        {
            PinGateError = "";
            changed = true;
        }
        if (changed) Raise();
    }

    /// <summary>Leaving the screen locks the controls and closes any open confirm.</summary>
    public void SetActionsOnScreen(bool onScreen)
    {
        // Coming on screen changes nothing; the controls stay locked until the PIN is entered.
        if (!onScreen) Lock();
    }

    // ── Zones ───────────────────────────────────────────────────────────────────────────────────
    public ZoneControlState StateOf(Guid zoneId) => _zones.Get(zoneId);

    /// <summary>Play and pause follow the plan: they open while a broadcast is due.</summary>
    public static bool IsPlayDue(bool hasBroadcast, bool isOutsideHours) => hasBroadcast && !isOutsideHours;

    /// <summary>
    /// Both the lock and the plan must allow it.
    /// </summary>
    public bool IsPlayPauseEnabled(bool playDue) => CanControl && playDue;

    public void TogglePause(Guid zoneId, bool playDue)
    {
        if (!IsPlayPauseEnabled(playDue)) return;
        Touch();
        // Reads the current paused flag from the store and writes the opposite.
        _zones.ChangeOnDevice(zoneId, new ZoneStateChange(Paused: !_zones.Get(zoneId).Paused));
    }

    public void SetMuted(Guid zoneId, bool muted)
    {
        if (!CanControl) return;
        Touch();
        _zones.ChangeOnDevice(zoneId, new ZoneStateChange(Muted: muted));
    }

    public void SetAnnouncementsMuted(Guid zoneId, bool muted)
    {
        // The mute is refused when the policy hides it, even if the controls are open.
        if (!CanControl || !IsAnnouncementMuteVisible) return;
        Touch();
        _zones.ChangeOnDevice(zoneId, new ZoneStateChange(AnnouncementsMuted: muted));
    }

    /// <summary>Writes the volume; false when the controls are not open and nothing was written.</summary>
    public bool SetVolume(Guid zoneId, int volume)
    {
        if (!CanControl) return false;
        Touch();
        // Input is clamped before the store sees it, e.g. 130 becomes 100 and -5 becomes 0.
        _zones.ChangeOnDevice(zoneId, new ZoneStateChange(Volume: Math.Clamp(volume, 0, 100)));
        return true;
    }

    // ── Track steps ─────────────────────────────────────────────────────────────────────────────
    public bool IsStepEnabled(TrackStepZone zone) =>
        CanControl && zone.PlayDue && zone.HasMusic && !zone.AnnouncementPlaying;

    public bool IsStepping(Guid zoneId) => _stepping.ContainsKey(zoneId);

    public TrackStep? SteppingWay(Guid zoneId) => _stepping.TryGetValue(zoneId, out var step) ? step : null;

    /// <summary>
    /// Picks the text by the direction in flight. Previous reads as a restart only if this zone's
    /// last finished step was a restart; no step in flight falls to the Next text.
    /// </summary>
    public string SteppingText(Guid zoneId) => SteppingWay(zoneId) switch
    {
        TrackStep.Previous when RestartsTrack(zoneId) => L.SkippingRestart,
        TrackStep.Previous => L.SkippingPrevious,
        _ => L.SkippingNext,
    };

    /// <summary>Previous at the start of the list restarts the track instead.</summary>
    private static bool Restarts(TrackStepZone zone) => zone.Order is null || zone.Order.AtStart;

    /// <summary>
    /// Based on the last outcome, unlike Restarts, which judges the zone's current order.
    /// </summary>
    private bool RestartsTrack(Guid zoneId) => _lastStep.TryGetValue(zoneId, out var o) && o == TrackChangeOutcome.Restarted;

    /// <summary>
    /// Uses the zone's current order, so the name says restart before the step is taken.
    /// </summary>
    public string PreviousName(string zoneName, TrackStepZone zone) =>
        string.Format(CultureInfo.CurrentCulture, Restarts(zone) ? L.RestartNameFormat : L.PreviousNameFormat, zoneName);

    public string NextName(string zoneName, TrackStepZone zone) =>
        string.Format(CultureInfo.CurrentCulture, L.NextNameFormat, zoneName);

    public string PreviousTip(TrackStepZone zone)
    {
        // No known previous track means Previous will restart, so the plain restart text is used.
        if (zone.Order?.Previous is not { } previous) return L.Restart;
        var tip = string.Format(CultureInfo.CurrentCulture, L.PreviousTipFormat, previous.Title);
        return zone.Paused ? tip + " · " + L.PausedSkipSuffix : tip;
    }

    public string NextTip(TrackStepZone zone)
    {
        if (zone.Order is not { } order) return L.Next;
        // A wrap whose order rule acts on the end gets a fixed text with no title.
        if (order.NextWraps && order.Rule.OnEnd) return L.NextReshuffles;
        var tip = order.Next is { } next ? L.Next + " · " + next.Title : L.Next;
        if (order.NextWraps) tip += " · " + L.WrapsSuffix;
        return zone.Paused ? tip + " · " + L.PausedSkipSuffix : tip;
    }

    /// <summary>Why Previous and Next are closed, or empty when they are open.</summary>
    public string StepHelp(TrackStepZone zone, bool isOutsideHours) =>
        !IsAvailable || !CanControl ? ""
        : isOutsideHours ? L.OutsideHoursTitle
        : !zone.PlayDue ? L.NoBroadcastHint
        : zone.AnnouncementPlaying ? L.AnnouncementSkipHint
        : !zone.HasMusic ? L.StoppedSkipHint
        : "";

    public bool HasStepFailure(Guid zoneId) => _stepFailures.ContainsKey(zoneId);

    public string StepFailureTitle(Guid zoneId) => _stepFailures.TryGetValue(zoneId, out var failure)
        ? failure.Step == TrackStep.Next ? L.SkipFailedNext : L.SkipFailedPrevious
        : "";

    public string StepFailureSub(Guid zoneId) => HasStepFailure(zoneId) ? L.SkipFailedSub : "";

    /// <summary>The line a screen reader announces after a step landed.</summary>
    public string StepAnnouncement(Guid zoneId, string zoneName, Guid? trackId, string title, string artist, bool paused)
    {
        if (trackId is null || title.Length == 0) return "";
        var format = RestartsTrack(zoneId) ? L.StepRestartedFormat
            : paused ? L.StepPausedReadyFormat
            : L.StepPlayingFormat;
        return string.Format(CultureInfo.CurrentCulture, format, zoneName, title, artist);
    }

    public async Task StepTrackAsync(Guid zoneId, TrackStep step, TrackStepZone zone)
    {
        // One step per zone at a time; a second press while one runs is ignored.
        if (!IsStepEnabled(zone) || IsStepping(zoneId)) return;
        Touch();
        // Set and raised before the await, so the screen shows the step in flight and closes the
        // buttons.
        _stepping[zoneId] = step;
        _stepFailures.Remove(zoneId);
        Raise();
        ZoneChanged?.Invoke(zoneId);

        TrackChangeResult result;
        try
        {
            // Resolved from the app's provider on each step; a missing registration throws and
            // lands in the catch as a failure.
            var engine = AppHost.Services.GetRequiredService<IAudioEngine>();
            result = step == TrackStep.Next
                ? await engine.SkipAsync(zoneId).ConfigureAwait(false)
                : await engine.PreviousAsync(zoneId).ConfigureAwait(false);
            // Only a step that moved is reported, and only if a control sync service is
            // registered.
            if (result.Moved)
                AppHost.Services.GetService<ControlSyncService>()?.ReportTrackChange(zoneId, result);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "On-site {Step} for zone {ZoneId} failed", step, zoneId);
            // Any exception becomes a Failed result, so the completion below still runs and the
            // zone never stays stepping.
            result = new TrackChangeResult(TrackChangeOutcome.Failed, step);
        }

        // After ConfigureAwait(false) this may run off the screen's thread, so the bookkeeping is
        // posted through the marshal.
        _marshal(() =>
        {
            _stepping.Remove(zoneId);
            _lastStep[zoneId] = result.Outcome;
            if (result.Outcome == TrackChangeOutcome.Failed)
                _stepFailures[zoneId] = (step, _clock.GetUtcNow());
            Raise();
            ZoneChanged?.Invoke(zoneId);
        });
    }

    // ── Device actions ──────────────────────────────────────────────────────────────────────────
    public DeviceConfirmKind Confirm { get; private set; }

    public string ConfirmTitle => Confirm switch
    {
        DeviceConfirmKind.LowerMode => L.ModeTitle,
        DeviceConfirmKind.Unpair => L.UnpairTitle,
        DeviceConfirmKind.Refresh => L.RefreshTitle,
        DeviceConfirmKind.FullReset => L.FullResetTitle,
        _ => "",
    };

    public string ConfirmBody => Confirm switch
    {
        DeviceConfirmKind.LowerMode => L.ModeBody,
        DeviceConfirmKind.Unpair => L.UnpairBody,
        DeviceConfirmKind.Refresh => L.RefreshBody,
        DeviceConfirmKind.FullReset => L.FullResetBody,
        _ => "",
    };

    public string ConfirmWarning => Confirm == DeviceConfirmKind.FullReset ? L.FullResetWarning : "";

    /// <summary>
    /// While busy the button shows the working text whatever the kind.
    /// </summary>
    public string ConfirmButtonLabel => IsBusy ? L.Working : Confirm switch
    {
        DeviceConfirmKind.LowerMode => L.ModeConfirm,
        DeviceConfirmKind.Unpair => L.UnpairConfirm,
        DeviceConfirmKind.Refresh => L.RefreshConfirm,
        DeviceConfirmKind.FullReset => L.FullResetConfirm,
        _ => "",
    };

    public string ConfirmPinEntry { get; set; } = "";

    public string ConfirmError { get; private set; } = "";

    /// <summary>
    /// True from a passed PIN check until the marshalled completion; it blocks new confirms, cancel
    /// and idle relock.
    /// </summary>
    public bool IsBusy { get; private set; }

    public string? DeviceMessage { get; private set; }

    public bool IsDeviceMessageError { get; private set; }

    public void BeginLowerMode() => BeginConfirm(DeviceConfirmKind.LowerMode);

    public void BeginUnpair() => BeginConfirm(DeviceConfirmKind.Unpair);

    public void BeginRefresh() => BeginConfirm(DeviceConfirmKind.Refresh);

    public void BeginFullReset() => BeginConfirm(DeviceConfirmKind.FullReset);

    public void CancelConfirm()
    {
        // A running action cannot be cancelled; the confirm closes when it finishes.
        if (IsBusy) return;
        ClearConfirm();
        Raise();
    }

    /// <summary>Checks the PIN (when one is set), then runs the confirmed action.</summary>
    public async Task ConfirmAsync()
    {
        // Captured before the await, so the action that runs is the one that was confirmed.
        var kind = Confirm;
        if (kind == DeviceConfirmKind.None || IsBusy) return;
        Touch();

        if (HasPin)
        {
            // Shares the lockout with the unlock gate, so wrong PINs here count toward the same
            // lock.
            var check = CheckPin(ConfirmPinEntry);
            ConfirmPinEntry = "";
            if (check != PinCheckOutcome.Accepted)
            {
                ConfirmError = LockoutText() ?? string.Format(CultureInfo.CurrentCulture, L.PinWrongFormat, _lockout.AttemptsLeft);
                Raise();
                return;
            }
        }

        // Set before the first await, so a second confirm press returns at the IsBusy check.
        IsBusy = true;
        ConfirmError = "";
        Raise();

        (string? Message, bool IsError) result;
        try
        {
            result = await RunAsync(kind).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "On-site device action {Kind} failed", kind);
            // Fallback texts per kind; a failed LowerMode closes the confirm with no message.
            result = kind switch
            {
                DeviceConfirmKind.Unpair => (L.UnpairOffline, true),
                DeviceConfirmKind.FullReset => (L.FullResetFailed, true),
                DeviceConfirmKind.Refresh => (L.RefreshFailed, true),
                _ => (null, false),
            };
        }

        // The completion is posted through the marshal, like the step completion.
        _marshal(() =>
        {
            IsBusy = false;
            ClearConfirm();
            DeviceMessage = result.Message;
            IsDeviceMessageError = result.IsError;
            Raise();
        });
    }

    private async Task<(string? Message, bool IsError)> RunAsync(DeviceConfirmKind kind)
    {
        switch (kind)
        {
            case DeviceConfirmKind.LowerMode:
                // Applied at once on the device; the control sync sends it to the server.
                _policy.Enqueue(new LowerModeOp(Policy.Version ?? ""));
                RequestFlush();
                return (null, false);
            case DeviceConfirmKind.Unpair:
                // Any outcome other than Applied or Offline is shown as refused.
                return await _actions.UnpairFromDeviceAsync().ConfigureAwait(false) switch
                {
                    ControlActionOutcome.Applied => (null, false),
                    ControlActionOutcome.Offline => (L.UnpairOffline, true),
                    _ => (L.UnpairRefused, true),
                };
            default:
                // Refresh and FullReset both land here; only FullReset asks for a full data reset.
                var full = kind == DeviceConfirmKind.FullReset;
                return await _actions.ResetDataAsync(full ? DataResetKind.Full : DataResetKind.Refresh).ConfigureAwait(false) switch
                {
                    DataResetOutcome.Done => (full ? L.FullResetDone : L.RefreshDone, false),
                    DataResetOutcome.Offline => (L.ResetOffline, true),
                    _ => (full ? L.FullResetFailed : L.RefreshFailed, true),
                };
        }
    }

    private void BeginConfirm(DeviceConfirmKind kind)
    {
        if (!CanControl || IsBusy) return;
        Touch();
        Confirm = kind;
        ConfirmPinEntry = "";
        ConfirmError = "";
        // Opening a confirm hides the previous action's message.
        DeviceMessage = null;
        Raise();
    }

    private void ClearConfirm()
    {
        // Does not raise; each caller raises once after all its changes.
        Confirm = DeviceConfirmKind.None;
        ConfirmPinEntry = "";
        ConfirmError = "";
    }

    // ── PIN form ────────────────────────────────────────────────────────────────────────────────
    public PinFormMode PinForm { get; private set; }

    /// <summary>
    /// Change and Remove ask for the current PIN; Set does not.
    /// </summary>
    public bool IsCurrentPinVisible => PinForm is PinFormMode.Change or PinFormMode.Remove;

    public bool IsNewPinVisible => PinForm is PinFormMode.Set or PinFormMode.Change;

    public string PinFormTitle => PinForm switch
    {
        PinFormMode.Set => L.SetPin,
        PinFormMode.Change => L.ChangePin,
        PinFormMode.Remove => L.RemovePin,
        _ => "",
    };

    public string PinFormSubmit => PinForm == PinFormMode.Remove ? L.RemovePinConfirm : L.Save;

    public string CurrentPinEntry { get; set; } = "";

    public string NewPinEntry { get; set; } = "";

    public string RepeatPinEntry { get; set; } = "";

    public string PinFormError { get; private set; } = "";

    public string? PinMessage { get; private set; }

    /// <summary>
    /// Both entry points pick the mode from whether a PIN exists: Change if one is set, otherwise
    /// Set.
    /// </summary>
    public void BeginSetPin() => OpenPinForm(HasPin ? PinFormMode.Change : PinFormMode.Set);

    public void BeginChangePin() => OpenPinForm(HasPin ? PinFormMode.Change : PinFormMode.Set);

    public void BeginRemovePin()
    {
        // Without a PIN there is nothing to remove, so no form opens.
        if (HasPin) OpenPinForm(PinFormMode.Remove);
    }

    public void CancelPinForm()
    {
        ClosePinForm();
        Raise();
    }

    public void SavePinForm()
    {
        var mode = PinForm;
        // The form is refused once the controls are no longer open.
        if (mode == PinFormMode.None || !CanControl) return;
        Touch();

        string? current = null;
        if (IsCurrentPinVisible)
        {
            // A wrong current PIN here counts toward the shared lockout.
            var check = CheckPin(CurrentPinEntry);
            if (check != PinCheckOutcome.Accepted)
            {
                // A lockout shows its countdown; a plain wrong PIN gets the generic text with no
                // attempts count.
                PinFormError = check == PinCheckOutcome.Locked ? LockoutText() ?? L.CurrentPinWrong : L.CurrentPinWrong;
                CurrentPinEntry = "";
                Raise();
                return;
            }
            current = CurrentPinEntry;
        }

        if (mode == PinFormMode.Remove)
        {
            // Remove mode always passed the current-PIN check above, so current is set here.
            _policy.Enqueue(new RemovePinOp(current!));
            RequestFlush();
            ClosePinForm();
            PinMessage = L.PinRemoved;
            Raise();
            return;
        }

        // Checked only after the current PIN passed: '12a4' fails as invalid, '1234' against
        // '1243' fails as a mismatch. The entries stay for correction.
        if (!IsValidPin(NewPinEntry))
        {
            PinFormError = L.PinInvalid;
        }
        else if (NewPinEntry != RepeatPinEntry)
        {
            PinFormError = L.PinMismatch;
        }
        else
        {
            var pin = NewPinEntry;
            // The op carries the old PIN (null for Set), the new PIN and its hash.
            _policy.Enqueue(new SetPinOp(current, pin, HashPin(pin)));
            RequestFlush();
            // The one who set the PIN stays in; the next lock asks for the new one.
            _unlocked = true;
            // Recording the revision read right after enqueueing means that, if the enqueue
            // already moved it, the next policy event is not taken as a foreign PIN change.
            _pinRevision = _policy.PinRevision;
            ClosePinForm();
            PinMessage = L.PinSaved;
        }
        Raise();
    }

    private void OpenPinForm(PinFormMode mode)
    {
        // Does nothing while the controls are locked.
        if (!CanControl) return;
        Touch();
        PinForm = mode;
        CurrentPinEntry = NewPinEntry = RepeatPinEntry = "";
        PinFormError = "";
        PinMessage = null;
        Raise();
    }

    private void ClosePinForm()
    {
        // Does not raise; each caller raises after its own changes.
        PinForm = PinFormMode.None;
        CurrentPinEntry = NewPinEntry = RepeatPinEntry = "";
        PinFormError = "";
    }

    /// <summary>A queued policy change goes to the server at once, not at the next check-in.</summary>
    private static void RequestFlush() => AppHost.Services.GetService<ControlSyncService>()?.RequestFlush();

    // ── PIN check ───────────────────────────────────────────────────────────────────────────────
    /// <summary>4 to 8 digits.</summary>
    private static bool IsValidPin(string pin) => pin.Length is >= 4 and <= 8 && pin.All(char.IsAsciiDigit);

    /// <summary>The policy's PIN hash: lower-case hex SHA-256 of the PIN's UTF-8 bytes.</summary>
    public static string HashPin(string pin) =>
        Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(pin)));

    private PinCheckOutcome CheckPin(string pin)
    {
        // With no PIN every entry passes and the lockout is left alone.
        if (!HasPin) return PinCheckOutcome.Accepted;
        // During a lockout the entry is not hashed and no failure is recorded.
        if (IsPinEntryLocked) return PinCheckOutcome.Locked;
        // Case-insensitive, so a stored hash in upper-case hex also matches HashPin's lower-case
        // output.
        if (string.Equals(HashPin(pin), Policy.PinHash, StringComparison.OrdinalIgnoreCase))
        {
            _lockout.RecordSuccess();
            return PinCheckOutcome.Accepted;
        }
        // A non-null failure result is taken as this failure starting a lockout.
        return _lockout.RecordFailure() is not null ? PinCheckOutcome.Locked : PinCheckOutcome.Wrong;
    }

    /// <summary>The lockout line while entry is locked, else null.</summary>
    private string? LockoutText()
    {
        if (_lockout.LockedUntil is not { } until) return null;
        var left = until - _clock.GetUtcNow();
        if (left <= TimeSpan.Zero) return null;
        // Rounded up: 61.2 s gives 62 and then "2 min", 59.1 s gives 60 and then "1 min", and 30.4
        // s gives "31 s".
        var seconds = Math.Ceiling(left.TotalSeconds);
        var text = seconds >= 60
            ? Math.Ceiling(seconds / 60).ToString(CultureInfo.CurrentCulture) + " min"
            : seconds.ToString(CultureInfo.CurrentCulture) + " s";
        return string.Format(CultureInfo.CurrentCulture, L.PinLockedFormat, text);
    }

    // ── Change reports ──────────────────────────────────────────────────────────────────────────
    private void OnPolicyChanged() => _marshal(() =>
    {
        // A PIN changed elsewhere (the panel) locks the controls again.
        if (_policy.PinRevision != _pinRevision)
        {
            // The PIN changed outside this screen, so the controls lock again.
            _pinRevision = _policy.PinRevision;
            // Only a session unlocked by PIN is closed; with the PIN now removed, HasPin is false
            // and nothing locks.
            if (_unlocked && HasPin) Lock();
        }
        // Leaving on-site mode closes the forms, but a running action keeps its confirm until it
        // completes.
        if (!IsAvailable)
        {
            ClosePinForm();
            if (!IsBusy) ClearConfirm();
        }
        Raise();
    });

    /// <summary>
    /// Store changes arrive from other code, so they are marshalled before the per-zone event.
    /// </summary>
    private void OnZoneStateChanged(Guid zoneId) => _marshal(() => ZoneChanged?.Invoke(zoneId));

    private void OnLanguageChanged(object? sender, LanguageChangedEventArgs e) => _marshal(() =>
    {
        // The version bumps on each language change so that bindings re-read L.
        TextRevision++;
        Raise();
    });

    private void Raise()
    {
        // After Dispose no Changed fires, even from a marshalled completion that lands late.
        if (!_disposed) Changed?.Invoke();
    }

    public void Dispose()
    {
        // Repeat calls return early, so each handler is removed once.
        if (_disposed) return;
        _disposed = true;
        _policy.Changed -= OnPolicyChanged;
        _zones.Changed -= OnZoneStateChanged;
        _loc.LanguageChanged -= OnLanguageChanged;
    }
}
