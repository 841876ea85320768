using System.Collections.ObjectModel;
using FenvaLin.Player.Core.Control;
using FenvaLin.Player.Localization;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>
/// The projection behind the on-site control screen: the device action cards, the admin PIN card and
/// the per-zone rows. Commands go to <see cref="OnSiteControlCore"/>, and changes the core reports are
/// re-raised as <see cref="ObservableObject.PropertyChanged"/> for the bindings that changed.
/// </summary>
/// <remarks>
/// Construction builds no window and schedules no timer. The embedding shell drives <see cref="Tick"/>
/// and disposes the view model.
/// </remarks>
public sealed class OnSiteControlViewModel : ObservableObject, IDisposable
{
    public static readonly TimeSpan VolumeSettle = TimeSpan.FromMilliseconds(400);
    /// <summary>
    /// This mirrors the core's value so the screen and the core use one relock interval.
    /// </summary>
    public static readonly TimeSpan IdleRelock = OnSiteControlCore.IdleRelock;

    private readonly OnSiteControlCore _core;
    private readonly Func<IReadOnlyList<ControlZone>> _zoneSource;
    private readonly Dictionary<Guid, ZoneControlRowViewModel> _rows = new();
    private readonly Shown[] _shown;
    private bool _disposed;

    public OnSiteControlViewModel(
        LocalControlService control,
        ControlPolicyState policy,
        ZoneStateStore zones,
        PinLockout lockout,
        IDeviceControlActions actions,
        Func<IReadOnlyList<ControlZone>> zoneSource,
        ILocalizationService loc,
        ILogger<OnSiteControlViewModel> logger,
        Action<Action>? marshal = null,
        TimeProvider? clock = null)
    {
        _zoneSource = zoneSource;

        // The same marshal is exposed as Marshal and handed to the core, so both post to the same
        // place.
        Action<Action> injected = marshal ?? MarshalToUiThread;

        Marshal = injected;
        // Defaults to the system clock when none is injected. The core receives this same
        // instance.
        Clock = clock ?? TimeProvider.System;
        _core = new OnSiteControlCore(control, policy, zones, lockout, actions, loc, logger, injected, Clock);

        // Watch reads every property through _core, so it must run after the core is built. The
        // subscriptions below come after it because OnCoreChanged walks _shown.
        _shown = Watch();
        _core.Changed += OnCoreChanged;
        _core.ZoneChanged += OnZoneChanged;
        // When the core locks, the rows on display are retired but stay in Zones and in the row
        // map.
        _core.Locking += RetireRows;
        // Rows are built once at construction. Later zone-list changes need an explicit
        // RefreshZones call.
        RefreshZones();
    }

    /// <summary>UI-thread injector handed to the core.</summary>
    internal Action<Action> Marshal { get; }

    /// <summary>Clock handed to the core, injectable for tests.</summary>
    internal TimeProvider Clock { get; }

    // ── The strings the screen reads ────────────────────────────────────────────────────────────
    public PlayerScope.Player_OnSiteControlScope L => _core.L;

    // ── Screen state (forwarded) ────────────────────────────────────────────────────────────────
    public bool IsAvailable => _core.IsAvailable;

    public bool HasPin => _core.HasPin;

    public bool IsUnlocked => _core.IsUnlocked;

    public bool CanControl => _core.CanControl;

    public bool IsLocked => _core.IsLocked;

    public bool IsLockButtonVisible => _core.IsLockButtonVisible;

    public bool IsCentral => _core.IsCentral;

    public string LockButtonLabel => _core.LockButtonLabel;

    public string LockButtonIcon => _core.LockButtonIcon;

    public string LockButtonTip => _core.LockButtonTip;

    /// <summary>Accessible name of the lock button.</summary>
    public string LockButtonName => _core.LockButtonName;

    public string PinStatusText => _core.PinStatusText;

    public bool IsAnnouncementMuteVisible => _core.IsAnnouncementMuteVisible;

    public bool IsPinGateVisible => _core.IsPinGateVisible;

    public string PinEntry
    {
        get => _core.PinEntry;
        set
        {
            // Null from a binding is stored as empty. The setter then runs a change pass so that
            // derived values such as HasPinGateError follow the edit.
            _core.PinEntry = value ?? string.Empty;
            OnCoreChanged();
        }
    }

    public string PinGateError => _core.PinGateError;

    /// <summary>
    /// A null or empty error counts as no error.
    /// </summary>
    public bool HasPinGateError => !string.IsNullOrEmpty(PinGateError);

    public bool IsPinEntryLocked => _core.IsPinEntryLocked;

    /// <summary>
    /// This is the inverse of the lockout, so the entry field disables while lockout is active.
    /// </summary>
    public bool CanEnterPin => !IsPinEntryLocked;

    public ObservableCollection<ZoneControlRowViewModel> Zones { get; } = new();

    // ── Presses ─────────────────────────────────────────────────────────────────────────────────
    public void RequestUnlock() => _core.RequestUnlock();

    public void CancelUnlock() => _core.CancelUnlock();

    public void Unlock() => _core.Unlock();

    public void Lock() => _core.Lock();

    public void ToggleLock() => _core.ToggleLock();

    /// <summary>A press restarts the idle clock.</summary>
    public void Touch() => _core.Touch();

    /// <summary>One second of the screen's work, driven by the embedding shell.</summary>
    public void Tick() => _core.Tick();

    /// <summary>The zone's row, else null.</summary>
    public ZoneControlRowViewModel? RowFor(Guid zoneId) => _rows.GetValueOrDefault(zoneId);

    /// <summary>
    /// Rebuild the rows from the zone source, keeping the row of a zone that is still present and retiring
    /// the row of one that is not. Must run on the UI thread.
    /// </summary>
    public void RefreshZones()
    {
        IReadOnlyList<ControlZone> latest = _zoneSource();
        var keep = latest.Select(z => z.Id).ToHashSet();

        // The keys are copied with ToList first, because removing from the dictionary while
        // enumerating its keys would throw.
        foreach (Guid id in _rows.Keys.Where(id => !keep.Contains(id)).ToList())
        {
            _rows[id].Retire();
            _rows.Remove(id);
        }

        // Zones is rebuilt in the source's order. Kept rows are reused as the same instances. If
        // an id appears twice in the source, the same row is added twice.
        Zones.Clear();

        foreach (ControlZone zone in latest)
        {
            if (_rows.TryGetValue(zone.Id, out ZoneControlRowViewModel? row))
            {
                row.UpdateZone(zone);
            }
            else
            {
                // A new row starts from the core's current state for its zone.
                _rows[zone.Id] = row = new ZoneControlRowViewModel(this, zone, _core.StateOf(zone.Id));
            }

            Zones.Add(row);
        }
    }

    internal OnSiteControlCore Core => _core;

    /// <summary>State of one zone, forwarded from the core.</summary>
    internal ZoneControlState StateOf(Guid zoneId) => _core.StateOf(zoneId);

    // ── Device action cards ─────────────────────────────────────────────────────────────────────

    /// <summary>Which confirm flow is open — drives the dialog overlay's visibility.</summary>
    public DeviceConfirmKind Confirm => _core.Confirm;

    /// <summary>
    /// Any kind other than None opens the overlay.
    /// </summary>
    public bool IsConfirmOpen => Confirm != DeviceConfirmKind.None;

    public string ConfirmTitle => _core.ConfirmTitle;

    public string ConfirmBody => _core.ConfirmBody;

    public string ConfirmWarning => _core.ConfirmWarning;

    /// <summary>
    /// This depends only on the confirm kind being Reset, not on whether ConfirmWarning has text.
    /// </summary>
    public bool HasConfirmWarning => Confirm == DeviceConfirmKind.FullReset;

    public string ConfirmButtonLabel => _core.ConfirmButtonLabel;

    /// <summary>
    /// The confirm dialog asks for a PIN only when one is set.
    /// </summary>
    public bool IsConfirmPinVisible => HasPin;

    public string ConfirmPinEntry
    {
        get => _core.ConfirmPinEntry;
        set
        {
            // Null is stored as empty, and the change pass re-raises ConfirmError and
            // HasConfirmError.
            _core.ConfirmPinEntry = value ?? string.Empty;
            OnCoreChanged();
        }
    }

    public string ConfirmError => _core.ConfirmError;

    public bool HasConfirmError => !string.IsNullOrEmpty(ConfirmError);

    /// <summary>A device operation is in flight.</summary>
    public bool IsBusy => _core.IsBusy;

    public bool IsIdle => !IsBusy;

    /// <summary>The card's result line.</summary>
    public string? DeviceMessage => _core.DeviceMessage;

    /// <summary>
    /// Only null hides the device message. An empty string still counts as a message, whereas
    /// HasPinMessage also treats empty as none.
    /// </summary>
    public bool HasDeviceMessage => DeviceMessage is not null;

    public bool IsDeviceMessageError => _core.IsDeviceMessageError;

    public void SetActionsOnScreen(bool onScreen) => _core.SetActionsOnScreen(onScreen);

    public void BeginLowerMode() => _core.BeginLowerMode();

    public void BeginUnpair() => _core.BeginUnpair();

    public void BeginRefresh() => _core.BeginRefresh();

    public void BeginFullReset() => _core.BeginFullReset();

    public void CancelConfirm() => _core.CancelConfirm();

    public Task ConfirmAsync() => _core.ConfirmAsync();

    // ── Presses: the PIN card ───────────────────────────────────────────────────────────────────
    public PinFormMode PinForm => _core.PinForm;

    public bool IsPinFormOpen => PinForm != PinFormMode.None;

    /// <summary>The PIN action buttons hide while a form is open.</summary>
    public bool IsPinActionsVisible => PinForm == PinFormMode.None;

    public bool IsCurrentPinVisible => _core.IsCurrentPinVisible;

    public bool IsNewPinVisible => _core.IsNewPinVisible;

    public string PinFormTitle => _core.PinFormTitle;

    public string PinFormSubmit => _core.PinFormSubmit;

    public string CurrentPinEntry
    {
        get => _core.CurrentPinEntry;
        set
        {
            // The same null-to-empty rule and change pass apply to all three PIN form fields.
            _core.CurrentPinEntry = value ?? string.Empty;
            OnCoreChanged();
        }
    }

    public string NewPinEntry
    {
        get => _core.NewPinEntry;
        set
        {
            _core.NewPinEntry = value ?? string.Empty;
            OnCoreChanged();
        }
    }

    public string RepeatPinEntry
    {
        get => _core.RepeatPinEntry;
        set
        {
            _core.RepeatPinEntry = value ?? string.Empty;
            OnCoreChanged();
        }
    }

    public string PinFormError => _core.PinFormError;

    public bool HasPinFormError => !string.IsNullOrEmpty(PinFormError);

    public string? PinMessage => _core.PinMessage;

    public bool HasPinMessage => !string.IsNullOrEmpty(PinMessage);

    public void BeginSetPin() => _core.BeginSetPin();

    public void BeginChangePin() => _core.BeginChangePin();

    public void BeginRemovePin() => _core.BeginRemovePin();

    public void CancelPinForm() => _core.CancelPinForm();

    public void SavePinForm() => _core.SavePinForm();

    // ── Re-publication ──────────────────────────────────────────────────────────────────────────

    /// <summary>Fires after the core's values were re-read and every changed binding notified.</summary>
    public event Action? StepStateChanged;

    /// <summary>The bindings re-read after each core change, with their last seen values.</summary>
    private Shown[] Watch() => new[]
    {
        new Shown(nameof(IsAvailable), () => IsAvailable),
        new Shown(nameof(HasPin), () => HasPin),
        new Shown(nameof(IsUnlocked), () => IsUnlocked),
        new Shown(nameof(CanControl), () => CanControl),
        new Shown(nameof(IsLocked), () => IsLocked),
        new Shown(nameof(IsLockButtonVisible), () => IsLockButtonVisible),
        new Shown(nameof(IsCentral), () => IsCentral),
        new Shown(nameof(LockButtonLabel), () => LockButtonLabel),
        new Shown(nameof(LockButtonIcon), () => LockButtonIcon),
        new Shown(nameof(LockButtonTip), () => LockButtonTip),
        new Shown(nameof(LockButtonName), () => LockButtonName),
        new Shown(nameof(PinStatusText), () => PinStatusText),
        new Shown(nameof(IsAnnouncementMuteVisible), () => IsAnnouncementMuteVisible),
        new Shown(nameof(IsPinGateVisible), () => IsPinGateVisible),
        new Shown(nameof(PinEntry), () => PinEntry),
        new Shown(nameof(PinGateError), () => PinGateError),
        new Shown(nameof(HasPinGateError), () => HasPinGateError),
        new Shown(nameof(IsPinEntryLocked), () => IsPinEntryLocked),
        new Shown(nameof(CanEnterPin), () => CanEnterPin),

        // The device action cards.
        new Shown(nameof(Confirm), () => Confirm),
        new Shown(nameof(IsConfirmOpen), () => IsConfirmOpen),
        new Shown(nameof(ConfirmTitle), () => ConfirmTitle),
        new Shown(nameof(ConfirmBody), () => ConfirmBody),
        new Shown(nameof(ConfirmWarning), () => ConfirmWarning),
        new Shown(nameof(HasConfirmWarning), () => HasConfirmWarning),
        new Shown(nameof(ConfirmButtonLabel), () => ConfirmButtonLabel),
        new Shown(nameof(IsConfirmPinVisible), () => IsConfirmPinVisible),
        new Shown(nameof(ConfirmPinEntry), () => ConfirmPinEntry),
        new Shown(nameof(ConfirmError), () => ConfirmError),
        new Shown(nameof(HasConfirmError), () => HasConfirmError),
        new Shown(nameof(IsBusy), () => IsBusy),
        new Shown(nameof(IsIdle), () => IsIdle),
        new Shown(nameof(DeviceMessage), () => DeviceMessage),
        new Shown(nameof(HasDeviceMessage), () => HasDeviceMessage),
        new Shown(nameof(IsDeviceMessageError), () => IsDeviceMessageError),

        // The admin PIN card.
        new Shown(nameof(PinForm), () => PinForm),
        new Shown(nameof(IsPinFormOpen), () => IsPinFormOpen),
        new Shown(nameof(IsPinActionsVisible), () => IsPinActionsVisible),
        new Shown(nameof(IsCurrentPinVisible), () => IsCurrentPinVisible),
        new Shown(nameof(IsNewPinVisible), () => IsNewPinVisible),
        new Shown(nameof(PinFormTitle), () => PinFormTitle),
        new Shown(nameof(PinFormSubmit), () => PinFormSubmit),
        new Shown(nameof(CurrentPinEntry), () => CurrentPinEntry),
        new Shown(nameof(NewPinEntry), () => NewPinEntry),
        new Shown(nameof(RepeatPinEntry), () => RepeatPinEntry),
        new Shown(nameof(PinFormError), () => PinFormError),
        new Shown(nameof(HasPinFormError), () => HasPinFormError),
        new Shown(nameof(PinMessage), () => PinMessage),
        new Shown(nameof(HasPinMessage), () => HasPinMessage),

        // A culture swap bumps the core's text revision, which re-raises L.
        new Shown(nameof(L), () => _core.TextRevision)
    };

    /// <summary>
    /// Re-reads the watched values, raises each changed binding, and refreshes the zone rows:
    /// control state when availability or lock changed, labels when the text or the announcement
    /// mute visibility changed, otherwise their step state.
    /// </summary>
    private void OnCoreChanged()
    {
        // Core events that arrive after Dispose are dropped here, so no binding is raised on a
        // disposed view model.
        if (_disposed)
        {
            return;
        }

        bool controlChanged = false;
        bool labelsChanged = false;

        foreach (Shown entry in _shown)
        {
            object? value = entry.Read();

            // Values are compared boxed through object.Equals. Bools, enums and strings compare by
            // value, so an unchanged value raises nothing.
            if (!Equals(value, entry.Value))
            {
                entry.Value = value;
                RaisePropertyChanged(entry.Name);

                switch (entry.Name)
                {
                    case nameof(IsAvailable):
                    case nameof(CanControl):
                    case nameof(IsLocked):
                        controlChanged = true;
                        break;
                    // This entry holds the core's text revision rather than L itself, so a culture
                    // swap raises L whenever the revision moves.
                    case nameof(L):
                    case nameof(IsAnnouncementMuteVisible):
                        labelsChanged = true;
                        break;
                }
            }
        }

        // When control and labels both changed, both refreshes run, with control state first.
        if (controlChanged)
        {
            foreach (ZoneControlRowViewModel row in Zones)
            {
                row.RefreshControlState();
            }
        }

        if (labelsChanged)
        {
            foreach (ZoneControlRowViewModel row in Zones)
            {
                row.RefreshLabels();
            }
        }

        // The step-state refresh runs only when neither control nor labels changed in this pass.
        if (!controlChanged && !labelsChanged)
        {
            foreach (ZoneControlRowViewModel row in Zones)
            {
                row.RefreshStepState();
            }
        }

        // This fires on every pass that is not disposed, even when no watched value changed.
        StepStateChanged?.Invoke();
    }

    private void OnZoneChanged(Guid zoneId)
    {
        // A change for a zone with no row is ignored.
        ZoneControlRowViewModel? row = RowFor(zoneId);

        if (row is not null)
        {
            row.Sync(_core.StateOf(zoneId));
        }
    }

    /// <summary>Retires every row on display when the core locks.</summary>
    private void RetireRows()
    {
        foreach (ZoneControlRowViewModel row in Zones)
        {
            row.Retire();
        }
    }

    /// <summary>Runs the action on the UI thread, inline when already there.</summary>
    private static void MarshalToUiThread(Action action)
    {
        // When the caller is already on the UI thread, the action runs inline and synchronously.
        if (global::Avalonia.Threading.Dispatcher.UIThread.CheckAccess())
        {
            action();
            return;
        }

        // Otherwise the action is queued and runs later. The caller does not wait for it.
        global::Avalonia.Threading.Dispatcher.UIThread.Post(action);
    }

    public void Dispose()
    {
        // A second Dispose is a no-op, so the core is disposed only once.
        if (_disposed)
        {
            return;
        }

        _disposed = true;
        _core.Dispose();
    }

    private sealed class Shown
    {
        public Shown(string name, Func<object?> read)
        {
            Name = name;
            Read = read;
            // The first value is captured here, so later change passes raise only values that
            // differ from what the bindings first read.
            Value = read();
        }

        public string Name { get; }

        public Func<object?> Read { get; }

        public object? Value { get; set; }
    }
}
