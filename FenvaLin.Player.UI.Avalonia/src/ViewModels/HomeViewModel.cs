using System.Collections.ObjectModel;
using Avalonia.Threading;
using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Scheduling;
using FenvaLin.Player.Core.Services;
using FenvaLin.Player.Core.Sync;
using FenvaLin.Player.Localization;

namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>
/// The Now Playing page: the hero line, one <see cref="ZoneRowViewModel"/> per active zone (cards or
/// list with a selected zone), the zone fullscreen and the day's live timeline. Rows are built from the
/// synced zones and refreshed each second from the audio engine.
/// </summary>
public sealed class HomeViewModel : ObservableObject, IDisposable
{
    private static readonly TimeSpan TickInterval = TimeSpan.FromSeconds(1);

    private readonly ISyncService _sync;
    private readonly IAudioEngine _audio;
    private readonly ILocalizationService _loc;
    private readonly PlaybackBlockState? _block;
    private readonly TimeProvider _clock;
    private readonly NowPlayingPresenter _presenter;
    private readonly ZoneFullscreenHold _hold;
    private readonly DispatcherTimer _timer;
    private bool _isListView;
    private bool _isFullscreenOpen;
    private ZoneRowViewModel? _nowPlaying;
    private ZoneRowViewModel? _selected;
    private NowPlayingHero _hero = new("", "");
    private int _playingCount;
    private int _warnCount;
    private bool _disposed;

    public HomeViewModel(
        ISyncService sync,
        IAudioEngine audio,
        ILocalizationService loc,
        OnSiteControlViewModel? control = null,
        PlaybackBlockState? block = null,
        LocationClock? clock = null)
    {
        _sync = sync;
        _audio = audio;
        _loc = loc;
        _block = block;
        Control = control;
        _clock = clock ?? TimeProvider.System;
        _presenter = new NowPlayingPresenter(loc, _clock);
        _hold = new ZoneFullscreenHold(_clock);
        Timeline = new LiveTimelineViewModel(_clock);

        _sync.OnSyncDataChanged += OnSyncDataChanged;
        _loc.LanguageChanged += OnLanguageChanged;
        if (_block is not null) _block.Changed += OnBlockChanged;

        RebuildZones();
        _timer = new DispatcherTimer { Interval = TickInterval };
        _timer.Tick += (_, _) => Tick();
        _timer.Start();
    }

    public PlayerScope.Player_OnSiteControlScope Strings => _loc.Current.Player.OnSiteControl;

    public string CloseLabel => _loc.Current.Player.Shell.Common.Close;

    public string Greeting => _hero.Title;

    public string Subtitle => _hero.Sub;

    /// <summary>Many zones: cards go one depth shallower and the hero drops its second line.</summary>
    public bool IsCompact => Zones.Count > 3;

    public ObservableCollection<ZoneRowViewModel> Zones { get; } = new();

    public bool IsEmpty => Zones.Count == 0;

    public string EmptyTitle => _loc.Current.Player.Playback.Hero.NoZones;

    public string EmptyNote => _loc.Current.Player.Playback.Hero.WaitingForZones;

    public string ZoneCountText => string.Format(_loc.Current.Player.Playback.Hero.ZonesActive, _playingCount, Zones.Count);

    /// <summary>How many zones do not play as planned, ahead of the zone chips.</summary>
    public string ZoneNote => _warnCount > 0 ? string.Format(Strings.NotPlayingFormat, _warnCount) : "";

    public bool HasZoneNote => _warnCount > 0;

    /// <summary>The chip strip helps find a card only when there is more than one.</summary>
    public bool ShowZoneStrip => Zones.Count > 1;

    public LiveTimelineViewModel Timeline { get; }

    public bool HasTimeline => Timeline.HasContent;

    public OnSiteControlViewModel? Control { get; }

    public bool IsListView
    {
        get => _isListView;
        private set
        {
            if (!SetField(ref _isListView, value)) return;
            RaisePropertyChanged(nameof(IsCardView));
            RaisePropertyChanged(nameof(IsCardsView));
            RaisePropertyChanged(nameof(ShowListHint));
        }
    }

    public bool IsCardView => !_isListView;

    public bool IsCardsView => !_isListView;

    /// <summary>The list view asks for a pick until a zone is selected.</summary>
    public bool ShowListHint => _isListView && _selected is null && !IsEmpty;

    /// <summary>The zone shown in the list view's detail card.</summary>
    public ZoneRowViewModel? Selected
    {
        get => _selected;
        private set
        {
            if (ReferenceEquals(_selected, value)) return;
            if (_selected is not null) _selected.IsSelected = false;
            _selected = value;
            if (_selected is not null) _selected.IsSelected = true;
            RaisePropertyChanged();
            RaisePropertyChanged(nameof(ShowListHint));
            RaiseDetail();
        }
    }

    /// <summary>The list view's detail card shows the selected zone.</summary>
    public ZoneRowViewModel? Detail => _selected;

    public bool HasDetail => _selected is not null;

    /// <summary>The selected zone's lane of today's timeline.</summary>
    public TimelineZoneRowViewModel? DetailTimeline =>
        _selected is null ? null : Timeline.Zones.FirstOrDefault(z => z.ZoneId == _selected.ZoneId);

    /// <summary>Today's blocks of the selected zone, in start order.</summary>
    public IReadOnlyList<TodayBlockRowViewModel> BlockRows { get; private set; } = Array.Empty<TodayBlockRowViewModel>();

    public bool HasBlockRows => BlockRows.Count > 0;

    private void RaiseDetail()
    {
        BlockRows = _selected is null
            ? Array.Empty<TodayBlockRowViewModel>()
            : _presenter.TodayRows(_sync.State, int.MaxValue).Where(r => r.ZoneName == _selected.ZoneName).ToList();
        RaisePropertyChanged(nameof(Detail));
        RaisePropertyChanged(nameof(HasDetail));
        RaisePropertyChanged(nameof(DetailTimeline));
        RaisePropertyChanged(nameof(BlockRows));
        RaisePropertyChanged(nameof(HasBlockRows));
    }

    public bool IsFullscreenOpen
    {
        get => _isFullscreenOpen;
        private set => SetField(ref _isFullscreenOpen, value);
    }

    /// <summary>The zone the fullscreen shows.</summary>
    public ZoneRowViewModel? NowPlaying
    {
        get => _nowPlaying;
        private set => SetField(ref _nowPlaying, value);
    }

    /// <summary>Raised when a zone asks to be brought into view (a strip chip, a list pick).</summary>
    public event Action<ZoneRowViewModel>? RevealRequested;

    public void ShowCards() => IsListView = false;

    public void ShowList()
    {
        IsListView = true;
        Selected ??= Zones.FirstOrDefault();
    }

    public void Select(ZoneRowViewModel row)
    {
        Selected = row;
        RevealRequested?.Invoke(row);
    }

    public void Reveal(ZoneRowViewModel row)
    {
        if (_isListView) Selected = row;
        RevealRequested?.Invoke(row);
    }

    public void OpenFullscreen(ZoneRowViewModel row)
    {
        _hold.Reset();
        NowPlaying = row;
        IsFullscreenOpen = true;
    }

    public void CloseFullscreen()
    {
        IsFullscreenOpen = false;
        NowPlaying = null;
    }

    private void OnSyncDataChanged(string _) => Dispatcher.UIThread.Post(RebuildZones);

    private void OnBlockChanged() => Dispatcher.UIThread.Post(Tick);

    private void OnLanguageChanged(object? sender, LanguageChangedEventArgs e) => Dispatcher.UIThread.Post(() =>
    {
        foreach (var row in Zones) ApplyTexts(row);
        RaisePropertyChanged(nameof(Strings));
        RaisePropertyChanged(nameof(CloseLabel));
        RaisePropertyChanged(nameof(EmptyTitle));
        RaisePropertyChanged(nameof(EmptyNote));
        Timeline.Refresh(_sync.State, _loc);
        Tick();
    });

    /// <summary>
    /// One row per active zone in name order. A zone still present keeps its row, so bindings and
    /// the selection survive a sync.
    /// </summary>
    private void RebuildZones()
    {
        if (_disposed) return;
        var zones = _sync.State.Zones
            .Where(z => z.Value.IsActive)
            .OrderBy(z => z.Value.Name, StringComparer.CurrentCultureIgnoreCase)
            .ToList();
        var old = Zones.ToDictionary(r => r.ZoneId);
        // The control rows follow the same zone list, so each zone row gets its command row.
        Control?.RefreshZones();

        var rows = new List<ZoneRowViewModel>(zones.Count);
        foreach (var (id, info) in zones)
        {
            var controls = Control?.RowFor(id);
            var row = old.TryGetValue(id, out var kept) && ReferenceEquals(kept.Controls, controls)
                ? kept
                : new ZoneRowViewModel { ZoneId = id, Controls = controls! };
            row.ZoneName = info.Name;
            row.AudioDeviceName = info.AudioDevice;
            row.AudioOutput = info.AudioOutput;
            ApplyTexts(row);
            rows.Add(row);
        }
        // The same rows in the same order leave the collection alone, so the cards are not rebuilt
        // on every sync notice.
        if (!rows.SequenceEqual(Zones))
        {
            Zones.Clear();
            foreach (var row in rows) Zones.Add(row);
        }

        if (_selected is not null && !Zones.Contains(_selected)) Selected = _isListView ? Zones.FirstOrDefault() : null;
        if (_nowPlaying is not null && !Zones.Contains(_nowPlaying)) CloseFullscreen();
        foreach (var row in Zones)
        {
            row.IsCompact = IsCompact;
            row.IsLarge = Zones.Count == 1;
        }

        RaisePropertyChanged(nameof(IsEmpty));
        RaisePropertyChanged(nameof(IsCompact));
        RaisePropertyChanged(nameof(ShowZoneStrip));
        RaisePropertyChanged(nameof(ShowListHint));
        Timeline.Refresh(_sync.State, _loc);
        RaisePropertyChanged(nameof(HasTimeline));
        RaiseDetail();
        Tick();
    }

    private void ApplyTexts(ZoneRowViewModel row)
    {
        var home = _loc.Current.Player.Playback.Home;
        row.Texts = Strings;
        row.PlayingNowLabel = home.NowPlayingBadge;
        row.UpNextLabel = home.UpNextCaption;
        row.VolumeTagFormat = home.VolumeTagFormat;
        row.IdleTitle = _loc.Current.Player.Playback.NowPlaying.NoActivePlayback;
        row.DeviceDisconnectedText = _loc.Current.Player.Playback.NowPlaying.DeviceDisconnectedFallback;
    }

    /// <summary>Re-reads each zone's playback and plan, then the hero and the counts.</summary>
    private void Tick()
    {
        if (_disposed) return;
        var state = _sync.State;
        var now = _clock.GetUtcNow();
        var zone = _clock.LocalTimeZone;
        var open = ScheduleResolver.IsWithinWorkingHours(state.WorkingHoursJson, now, zone);
        int playing = 0, warn = 0;

        foreach (var row in Zones)
        {
            // A zone the engine has not loaded reads as idle.
            var info = _audio.GetPlaybackInfo(row.ZoneId) ?? new ZonePlaybackInfo(row.ZoneId, null, null, null, null,
                null, null, null, null, null, row.Volume, 0, 0, 0, 0, false);
            var isPlaying = _audio.IsZonePlaying(row.ZoneId);
            var hasTrack = info.TrackId is not null;

            row.DeviceDisconnected = _audio.IsZoneDeviceDisconnected(row.ZoneId);
            row.IsActive = hasTrack;
            row.LiveState = isPlaying ? ZoneLiveState.Playing
                : hasTrack && info.IsPaused ? ZoneLiveState.Paused
                : hasTrack ? ZoneLiveState.Stopped
                : ZoneLiveState.Idle;
            row.TrackId = info.TrackId;
            row.TrackTitle = info.TrackTitle ?? "";
            row.ArtistName = info.ArtistName ?? "";
            row.Album = info.Album ?? "";
            row.Genre = info.Genre ?? "";
            row.Bpm = info.Bpm;
            row.CoverUrl = info.CoverUrl ?? "";
            row.PlaylistName = info.PlaylistName ?? "";
            row.Volume = info.Volume;
            row.DurationSeconds = info.DurationSeconds;
            row.PositionSeconds = info.PositionSeconds;
            row.TrackIndex = info.TrackIndex;
            row.TotalTracks = info.TotalTracks;

            var current = CurrentBlock(state, row.ZoneId, now, zone);
            row.HasBroadcast = current is not null;
            row.CurrentBlockName = current is null ? "" : !string.IsNullOrEmpty(current.Label) ? current.Label : current.PlaylistName;
            row.IsOutsideHours = !open;
            row.Controls?.ApplyPlayback(hasTrack, info.Order!, _audio.IsAnnouncementPlaying(row.ZoneId));
            row.RefreshMute();

            if (isPlaying) playing++;
            if (row.IsWarn) warn++;
        }

        // The fullscreen closes itself once its zone has had no track for a moment.
        if (_nowPlaying is { } shown && !_hold.StaysOpen(shown.IsPassive, shown.DeviceDisconnected, shown.TrackId is not null))
            CloseFullscreen();

        _playingCount = playing;
        _warnCount = warn;
        var hero = _presenter.Hero(state, Zones.Count, playing, _block?.IsBlocked == true);
        if (hero != _hero)
        {
            _hero = hero;
            RaisePropertyChanged(nameof(Greeting));
            RaisePropertyChanged(nameof(Subtitle));
        }
        RaisePropertyChanged(nameof(ZoneCountText));
        RaisePropertyChanged(nameof(ZoneNote));
        RaisePropertyChanged(nameof(HasZoneNote));
    }

    /// <summary>The zone's block on air now, if any.</summary>
    private static ScheduleBlockDto? CurrentBlock(SyncState state, Guid zoneId, DateTimeOffset now, TimeZoneInfo zone) =>
        ZoneListNames.ZoneBlocks(state, zoneId).FirstOrDefault(b => b.IsActive && ScheduleResolver.IsBlockActiveAt(
            b.StartTime, b.EndTime, b.DaysActive, b.DateFrom, b.DateUntil, now, zone));

    public void Dispose()
    {
        if (_disposed) return;
        _disposed = true;
        _timer.Stop();
        _sync.OnSyncDataChanged -= OnSyncDataChanged;
        _loc.LanguageChanged -= OnLanguageChanged;
        if (_block is not null) _block.Changed -= OnBlockChanged;
        Timeline.Dispose();
    }
}
