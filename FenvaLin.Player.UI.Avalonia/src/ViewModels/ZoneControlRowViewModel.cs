/*
 * Presents one zone's playback, volume, mute and track-step controls as bindable properties,
 * handing every decision and command to the owner's Core and reading availability and localized
 * text from the owner. The owner pushes in server state through Sync, playback facts through
 * ApplyPlayback, and renames through UpdateZone. Each setter then raises change notifications for
 * the labels, icons and enabled flags that depend on it. A _syncing flag tells pushed snapshots
 * apart from user edits, so only user edits reach Core or start the volume timer. Volume edits are
 * debounced by a one-shot timer, and CommitVolume sends the last value; Retire flushes any edit
 * still pending.
 */
using System.Globalization;
using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Control;
using FenvaLin.Player.Localization;

namespace FenvaLin.Player.UI.Avalonia.ViewModels;

public sealed class ZoneControlRowViewModel : ObservableObject
{
    private readonly OnSiteControlViewModel _owner;
    /// <summary>
    /// Fallback volume from the zone definition, used by Sync when the state carries no volume and
    /// refreshed by UpdateZone.
    /// </summary>
    private int _zoneVolume;
    /// <summary>
    /// True only inside Sync, so the setters update the view without echoing the snapshot back to
    /// Core or opening a volume edit.
    /// </summary>
    private bool _syncing;
    /// <summary>
    /// Debounce timer for a volume edit. A non-null value means an edit is pending, and Sync then
    /// leaves Volume alone so a snapshot cannot overwrite a drag in progress.
    /// </summary>
    private ITimer? _volumeSettle;
    private string _name;

    internal ZoneControlRowViewModel(
        OnSiteControlViewModel owner,
        ControlZone zone,
        ZoneControlState state)
    {
        _owner = owner;
        ZoneId = zone.Id;
        _name = zone.Name;
        _zoneVolume = zone.Volume;
        // Sync runs with _syncing set, so these first values neither call Core nor start the
        // timer.
        Sync(state);
    }

    public Guid ZoneId { get; }

    public string Name
    {
        get => _name;

        private set
        {
            if (SetField(ref _name, value))
            {
                // Name fills the {0} slot of most labels through Format and is passed into the
                // step names, so a rename refreshes all of them.
                RefreshLabels();
            }
        }
    }

    public PlayerScope.Player_OnSiteControlScope L => _owner.L;

    public bool IsPaused
    {
        get;

        private set
        {
            if (!SetField(ref field, value))
            {
                return;
            }

            // PreviousName and NextName are raised as well, because Core builds them from a
            // StepZone that includes IsPaused.
            RaisePropertyChanged(nameof(PlayPauseLabel));
            RaisePropertyChanged(nameof(PlayPauseIcon));
            RaisePropertyChanged(nameof(PlayPauseName));
            RaisePropertyChanged(nameof(IsPlayFix));
            RaisePropertyChanged(nameof(PreviousName));
            RaisePropertyChanged(nameof(NextName));
        }
    }

    public bool HasBroadcast
    {
        get;
        internal set
        {
            if (!SetField(ref field, value))
            {
                return;
            }

            RaisePropertyChanged(nameof(IsPlayPauseEnabled));
            RaisePropertyChanged(nameof(IsPlayFix));
            RaisePropertyChanged(nameof(PlayPauseHelp));
            // HasBroadcast feeds IsPlayDue, which is part of StepZone, so every step-derived
            // property may change.
            RefreshStepState();
        }
    } = true;

    public bool IsOutsideHours
    {
        get;
        internal set
        {
            if (!SetField(ref field, value))
            {
                return;
            }

            RaisePropertyChanged(nameof(IsPlayPauseEnabled));
            RaisePropertyChanged(nameof(IsPlayFix));
            RaisePropertyChanged(nameof(PlayPauseHelp));
            RefreshStepState();
        }
    }

    public bool IsAvailable => _owner.IsAvailable;

    public bool CanControl => _owner.CanControl;

    /// <summary>
    /// The badge shows only when the controls are unavailable, for example when IsMuted is true and
    /// IsAvailable is false.
    /// </summary>
    public bool IsMutedBadgeVisible => IsMuted && !IsAvailable;

    private bool IsPlayDue => OnSiteControlCore.IsPlayDue(HasBroadcast, IsOutsideHours);

    public bool IsPlayPauseEnabled => _owner.Core.IsPlayPauseEnabled(IsPlayDue);

    public bool IsPlayFix => IsPaused && IsPlayDue;

    /// <summary>
    /// Built fresh on each read from the row's current flags, so every Core call sees the latest
    /// values rather than a cached copy.
    /// </summary>
    private TrackStepZone StepZone => new(IsPlayDue, _hasMusic, _isAnnouncementPlaying, IsPaused, _order);

    private bool _hasMusic;
    private bool _isAnnouncementPlaying;
    private ZoneTrackOrder _order;

    internal void ApplyPlayback(bool hasMusic, ZoneTrackOrder order, bool announcementPlaying)
    {
        // The check runs before storing, so notifications are raised only when one of the three
        // facts actually differs. The order is compared with Equals.
        var changed = _hasMusic != hasMusic || _isAnnouncementPlaying != announcementPlaying || !Equals(_order, order);
        _hasMusic = hasMusic;
        _isAnnouncementPlaying = announcementPlaying;
        _order = order;
        if (changed)
        {
            RefreshStepState();
        }
    }

    public bool IsStepEnabled => _owner.Core.IsStepEnabled(StepZone);

    public bool IsStepping => _owner.Core.IsStepping(ZoneId);

    /// <summary>What the row announces while handling its own step.</summary>
    public string AnnouncementFor(Guid? trackId, string title, string artist) =>
        _owner.Core.StepAnnouncement(ZoneId, Name, trackId, title, artist, IsPaused);

    public bool IsSteppingPrevious => _owner.Core.SteppingWay(ZoneId) == TrackStep.Previous;

    public bool IsSteppingNext => _owner.Core.SteppingWay(ZoneId) == TrackStep.Next;

    public string PreviousIcon => IsSteppingPrevious ? "loader" : "skip-back";

    public string NextIcon => IsSteppingNext ? "loader" : "skip-forward";

    public string PreviousName => _owner.Core.PreviousName(Name, StepZone);

    public string NextName => _owner.Core.NextName(Name, StepZone);

    public string PreviousTip => _owner.Core.PreviousTip(StepZone);

    public string NextTip => _owner.Core.NextTip(StepZone);

    /// <summary>
    /// While a step is in flight the help shows Core's progress text; otherwise it shows the reason
    /// Core derives from the zone and the hours.
    /// </summary>
    public string StepHelp => _owner.Core.IsStepping(ZoneId)
        ? _owner.Core.SteppingText(ZoneId)
        : _owner.Core.StepHelp(StepZone, IsOutsideHours);

    public bool HasStepFailure => _owner.Core.HasStepFailure(ZoneId);

    public string StepFailureTitle => _owner.Core.StepFailureTitle(ZoneId);

    public string StepFailureSub => _owner.Core.StepFailureSub(ZoneId);

    /// <summary>
    /// The note is suppressed once a step has failed, so the failure text and the note never appear
    /// together.
    /// </summary>
    public bool IsAnnouncementNoteVisible => IsAvailable && _isAnnouncementPlaying && _hasMusic && !HasStepFailure;

    public string PlaybackGroupName => Format(L.PlaybackGroupFormat);

    public string SoundGroupName => Format(L.SoundGroupFormat);

    public Task StepPrevious() => _owner.Core.StepTrackAsync(ZoneId, TrackStep.Previous, StepZone);

    public Task StepNext() => _owner.Core.StepTrackAsync(ZoneId, TrackStep.Next, StepZone);

    /// <summary>
    /// Every step property reads Core on each get, so this re-raises all of them whenever anything
    /// they depend on may have changed.
    /// </summary>
    internal void RefreshStepState()
    {
        RaisePropertyChanged(nameof(IsStepping));
        RaisePropertyChanged(nameof(IsStepEnabled));
        RaisePropertyChanged(nameof(IsSteppingPrevious));
        RaisePropertyChanged(nameof(IsSteppingNext));
        RaisePropertyChanged(nameof(PreviousIcon));
        RaisePropertyChanged(nameof(NextIcon));
        RaisePropertyChanged(nameof(PreviousName));
        RaisePropertyChanged(nameof(NextName));
        RaisePropertyChanged(nameof(PreviousTip));
        RaisePropertyChanged(nameof(NextTip));
        RaisePropertyChanged(nameof(StepHelp));
        RaisePropertyChanged(nameof(HasStepFailure));
        RaisePropertyChanged(nameof(StepFailureTitle));
        RaisePropertyChanged(nameof(StepFailureSub));
        RaisePropertyChanged(nameof(IsAnnouncementNoteVisible));
    }

    public string PlayPauseLabel => IsPaused ? L.Play : L.Pause;

    public string PlayPauseIcon => IsPaused ? "play" : "pause";

    public string PlayPauseName => Format(IsPaused ? L.PlayNameFormat : L.PauseNameFormat);

    /// <summary>
    /// Outside hours takes precedence over a missing broadcast. Inside hours with a broadcast, the
    /// help is empty.
    /// </summary>
    public string PlayPauseHelp => IsOutsideHours
        ? L.OutsideHoursTitle
        : HasBroadcast
            ? string.Empty
            : L.NoBroadcastHint;

    public string MuteIcon => IsMuted ? "volume-x" : "volume-2";

    public string MuteName => Format(L.MuteMusicNameFormat);

    public string AnnouncementsIcon => IsAnnouncementsMuted ? "megaphone-off" : "megaphone";

    public string AnnouncementsName => Format(L.MuteAnnouncementsNameFormat);

    public string VolumeName => Format(L.VolumeNameFormat);

    public string ControlsName => Format(L.ControlsNameFormat);

    public int Volume
    {
        get;
        set
        {
            // Clamping happens before SetField, so setting 150 stores 100, and setting 150 again
            // while at 100 counts as no change.
            value = Math.Clamp(value, 0, 100);
            if (!SetField(ref field, value))
            {
                return;
            }

            RaisePropertyChanged(nameof(VolumeLabel));
            RaisePropertyChanged(nameof(VolumeSlider));
            // Snapshot-driven changes stop here and only update the labels.
            if (_syncing)
            {
                return;
            }

            // Only a deliberate change opens an editing session — a state
            // snapshot never reaches here, so this isn't churn from polling.
            _owner.Touch();
            // Disposing the old timer restarts the settle delay on each change, so only the last
            // value within the delay gets committed.
            _volumeSettle?.Dispose();
            // The timer callback is marshalled through the owner before CommitVolume runs. An
            // infinite period makes the timer fire once.
            _volumeSettle = _owner.Clock.CreateTimer(_ => _owner.Marshal(CommitVolume), null,
                OnSiteControlViewModel.VolumeSettle, Timeout.InfiniteTimeSpan);
        }
    }

    public double VolumeSlider
    {
        get => Volume;
        // Slider positions are rounded to the nearest integer (42.6 becomes 43) and then clamped
        // by Volume.
        set => Volume = (int)Math.Round(value);
    }

    public string VolumeLabel => $"{Volume}%";

    /// <summary>True while a volume change is waiting to be committed.</summary>
    public bool HasPendingVolume => _volumeSettle is not null;

    public bool IsMuted
    {
        get;
        set
        {
            if (!SetField(ref field, value))
            {
                return;
            }

            RaisePropertyChanged(nameof(MuteIcon));
            RaisePropertyChanged(nameof(IsMutedBadgeVisible));
            if (!_syncing)
            {
                // Mute changes go to Core immediately, with no debounce.
                _owner.Core.SetMuted(ZoneId, value);
            }
        }
    }

    public bool IsAnnouncementsMuted
    {
        get;
        set
        {
            if (!SetField(ref field, value))
            {
                return;
            }

            RaisePropertyChanged(nameof(AnnouncementsIcon));
            if (!_syncing)
            {
                _owner.Core.SetAnnouncementsMuted(ZoneId, value);
            }
        }
    }

    public bool IsAnnouncementMuteVisible => _owner.IsAnnouncementMuteVisible;

    public void TogglePlayPause() => _owner.Core.TogglePause(ZoneId, IsPlayDue);

    public void CommitVolume()
    {
        // With no pending edit this returns at once, so Retire and a timer firing after an earlier
        // commit do nothing.
        if (_volumeSettle is null)
        {
            return;
        }

        _volumeSettle.Dispose();
        // The timer is cleared before SetVolume so that the Sync below is allowed to overwrite
        // Volume.
        _volumeSettle = null;
        if (!_owner.Core.SetVolume(ZoneId, Volume))
        {
            // On rejection the row re-reads the owner's state, moving the slider back to the value
            // from the owner's state.
            Sync(_owner.StateOf(ZoneId));
        }
    }

    internal void Sync(ZoneControlState state)
    {
        // The finally block guarantees _syncing is reset even if a setter throws, which keeps
        // later user edits reaching Core.
        _syncing = true;
        try
        {
            IsPaused = state.Paused;
            if (_volumeSettle is null)
            {
                // A null state volume falls back to the zone's configured volume.
                Volume = state.Volume ?? _zoneVolume;
            }

            IsMuted = state.Muted;
            IsAnnouncementsMuted = state.AnnouncementsMuted;
        }
        finally
        {
            _syncing = false;
        }
    }

    internal void UpdateZone(ControlZone zone)
    {
        Name = zone.Name;
        _zoneVolume = zone.Volume;
    }

    /// <summary>
    /// Raised after a rename or a language change. L itself is re-raised so bindings that read it
    /// directly are refreshed.
    /// </summary>
    internal void RefreshLabels()
    {
        RaisePropertyChanged(nameof(L));
        RaisePropertyChanged(nameof(PlayPauseLabel));
        RaisePropertyChanged(nameof(PlayPauseName));
        RaisePropertyChanged(nameof(PlayPauseHelp));
        RaisePropertyChanged(nameof(MuteName));
        RaisePropertyChanged(nameof(AnnouncementsName));
        RaisePropertyChanged(nameof(VolumeName));
        RaisePropertyChanged(nameof(ControlsName));
        RaisePropertyChanged(nameof(PlaybackGroupName));
        RaisePropertyChanged(nameof(SoundGroupName));
        RaisePropertyChanged(nameof(IsAnnouncementMuteVisible));
        RefreshStepState();
    }

    /// <summary>
    /// These values come from the owner, which calls this when its availability or permission
    /// changes.
    /// </summary>
    internal void RefreshControlState()
    {
        RaisePropertyChanged(nameof(IsAvailable));
        RaisePropertyChanged(nameof(IsMutedBadgeVisible));
        RaisePropertyChanged(nameof(CanControl));
        RaisePropertyChanged(nameof(IsPlayPauseEnabled));
        RefreshStepState();
    }

    /// <summary>
    /// Flushes any pending volume edit right away instead of waiting for the timer, which this call
    /// also disposes.
    /// </summary>
    internal void Retire()
    {
        CommitVolume();
    }

    /// <summary>
    /// Formats with the current culture, substituting Name for {0}.
    /// </summary>
    private string Format(string format) => string.Format(CultureInfo.CurrentCulture, format, Name);
}
