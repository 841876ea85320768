using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using FenvaLin.Player.Core.Control;
using FenvaLin.Player.Core.Scheduling;
using FenvaLin.Player.Localization;
using FenvaLin.Player.UI.Avalonia.Services;

namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/*
 * 📌 ZoneRowViewModel 표시
 *
 * 왜: 영역 행이 그릴 값 — 이름·곡(제목·아티스트·재생위치 mm:ss·
 * 진행률%)·볼륨 —을 담는다. INPC 기반 ObservableObject.
 */
/// <summary>Bound to a single 재생 영역 tile. Play/Stop/Pause/Volume live in the zone's own
/// command row (<see cref="Controls"/>).</summary>
public sealed class ZoneRowViewModel : ObservableObject
{
    private string _zoneName = "-";
    private string _trackTitle;
    private string _artistName;
    private string _coverUrl;
    private Bitmap _coverBitmap;
    private int _positionSeconds;
    private int _durationSeconds;
    private bool _isActive;
    private string _idleTitle = "";
    private string _idleHint;
    private string _playingNowLabel = "";
    private string _upNextLabel = "";
    private string _volumeTagFormat = "{0}%";
    private int _volume = 100;
    private string _audioDeviceName;
    private string _audioOutput;
    private string _deviceDisconnectedText = "";
    private bool _deviceDisconnected;
    private string _playlistTitleName = "";
    private string _playingListName;
    private IBrush _playingListColor;
    private IReadOnlyList<LoopChipViewModel> _loopChips = Array.Empty<LoopChipViewModel>();
    private string _nextFrom;
    private IBrush _nextFromColor;
    private PlayerScope.Player_OnSiteControlScope _texts;
    private ZoneLiveState _liveState;
    private bool _hasBroadcast;
    private bool _isOutsideHours;
    private string _opensAt;
    private string _startsAt;
    private string _startsIn;
    private string _currentBlockName;
    private bool _isCompact;
    private bool _isLarge;
    private bool _isSelected;
    private bool _stripMuted;
    private PlaylistSwitchNote _playlistSwitch;
    private string _album;
    private string _genre;
    private int? _bpm;
    private int _trackIndex;
    private int _totalTracks;
    private string _playlistName;
    private string _playModeLabel;
    private string _playModeTip;
    private string _playModeIcon = "repeat";
    private string _nextTrackTitle;
    private string _nextTrackArtist;
    private IReadOnlyList<QueueLine> _queueLines = Array.Empty<QueueLine>();

    public Guid ZoneId { get; init; }

    public string ZoneName
    {
        get => _zoneName;
        set => SetField(ref _zoneName, value);
    }

    public string TrackTitle
    {
        get => _trackTitle;
        set => SetField(ref _trackTitle, value);
    }

    public string ArtistName
    {
        get => _artistName;
        set => SetField(ref _artistName, value);
    }

    public string CoverUrl
    {
        get => _coverUrl;
        set
        {
            if (SetField(ref _coverUrl, value))
            {
                // Not awaited: the setter returns at once and the bitmap arrives later through
                // CoverBitmap. Each change to a new URL starts its own load.
                _ = LoadCoverAsync(value);
            }
        }
    }

    public Bitmap CoverBitmap
    {
        get => _coverBitmap;
        set
        {
            if (SetField(ref _coverBitmap, value))
            {
                RaisePropertyChanged(nameof(HasCover));
            }
        }
    }

    public bool HasCover => _coverBitmap is not null;

    private async Task LoadCoverAsync(string url)
    {
        if (string.IsNullOrWhiteSpace(url))
        {
            // A blank URL clears the cover at once, which drops HasCover to false.
            CoverBitmap = null;
            return;
        }
        var bmp = await CoverImageCache.GetOrLoadAsync(url);
        // CoverBitmap raises bound property changes, so the result is set on the UI thread
        // whatever thread the await resumed on.
        Dispatcher.UIThread.Post(() =>
        {
            // Only the load for the URL still current may set the cover.
            if (_coverUrl == url)
            {
                CoverBitmap = bmp;
            }
        });
    }

    public int PositionSeconds
    {
        get => _positionSeconds;
        set
        {
            if (SetField(ref _positionSeconds, value))
            {
                RaisePropertyChanged(nameof(PositionLabel));
                RaisePropertyChanged(nameof(ProgressPercent));
                // The shown variants follow the raw position unless stepping, so they must be
                // raised with it.
                RaisePropertyChanged(nameof(PositionShown));
                RaisePropertyChanged(nameof(ProgressShown));
            }
        }
    }

    public int DurationSeconds
    {
        get => _durationSeconds;
        set
        {
            if (SetField(ref _durationSeconds, value))
            {
                RaisePropertyChanged(nameof(DurationLabel));
                RaisePropertyChanged(nameof(ProgressPercent));
                RaisePropertyChanged(nameof(ProgressShown));
            }
        }
    }

    public bool IsActive
    {
        get => _isActive;
        set
        {
            if (SetField(ref _isActive, value))
            {
                // The active body also depends on disconnection and closed hours. Both body flags
                // are raised here, and RaiseStatus covers the rest.
                RaisePropertyChanged(nameof(IsIdleBodyVisible));
                RaisePropertyChanged(nameof(IsActiveBodyVisible));
                RaiseStatus();
            }
        }
    }

    public string IdleHint
    {
        get => _idleHint;
        set => SetField(ref _idleHint, value);
    }

    public string IdleTitle
    {
        get => _idleTitle;
        set => SetField(ref _idleTitle, value);
    }

    public string PositionLabel => Format(PositionSeconds);
    public string DurationLabel => Format(DurationSeconds);

    /// <summary>
    /// Position 90 of 240 s gives 37.5. A position past the end is capped at 100, and a zero
    /// duration gives 0 instead of dividing by zero.
    /// </summary>
    public double ProgressPercent =>
        DurationSeconds > 0 ? Math.Min(100.0, PositionSeconds * 100.0 / DurationSeconds) : 0.0;

    public string PlayingNowLabel
    {
        get => _playingNowLabel;
        set => SetField(ref _playingNowLabel, value);
    }

    public string UpNextLabel
    {
        get => _upNextLabel;
        set => SetField(ref _upNextLabel, value);
    }

    /// <summary>현재볼륨 unit label 의 format — localized "{0}%", pushed in from outside so the
    /// label follows the standard binding path.</summary>
    public string VolumeTagFormat
    {
        get => _volumeTagFormat;
        set
        {
            if (SetField(ref _volumeTagFormat, value))
            {
                RaisePropertyChanged(nameof(VolumeTagLabel));
            }
        }
    }

    /// <summary>
    /// The format is localized and supplied from outside. A volume of 80 with "{0}%" reads "80%".
    /// </summary>
    public string VolumeTagLabel => string.Format(_volumeTagFormat, _volume);

    /// <summary>Name of the audio endpoint this zone is bound to. Empty when no specific
    /// endpoint is pinned and the default route is used.</summary>
    public string AudioDeviceName
    {
        get => _audioDeviceName;
        set
        {
            if (SetField(ref _audioDeviceName, value))
            {
                RaisePropertyChanged(nameof(HasAudioDevice));
            }
        }
    }

    public bool HasAudioDevice => !string.IsNullOrEmpty(_audioDeviceName);

    /// <summary>Output type shown after <see cref="AudioDeviceName"/>. Empty when no specific
    /// endpoint is pinned.</summary>
    public string AudioOutput
    {
        get => _audioOutput;
        set
        {
            if (!SetField(ref _audioOutput, value))
            {
                return;
            }
            RaisePropertyChanged(nameof(HasAudioOutput));
            RaisePropertyChanged(nameof(AudioOutputSuffix));
        }
    }

    public bool HasAudioOutput => !string.IsNullOrEmpty(_audioOutput);

    /// <summary>The output tail of the 연결됨 line, carrying its own leading separator.
    /// Empty when the output is unknown, so nothing hangs off the line.</summary>
    public string AudioOutputSuffix =>
        HasAudioOutput ? " · " + _audioOutput : "";

    public int Volume
    {
        get => _volume;
        set
        {
            if (SetField(ref _volume, value))
            {
                RaisePropertyChanged(nameof(VolumeLabel));
                RaisePropertyChanged(nameof(VolumeTagLabel));
            }
        }
    }

    public string VolumeLabel => $"{_volume}%";

    /// <summary>Set when the endpoint pinned for the zone is missing. The zone card replaces
    /// its progress block with a warning so the operator does not assume "재생 중" while no
    /// sound is on the speakers.</summary>
    public bool DeviceDisconnected
    {
        get => _deviceDisconnected;
        set
        {
            if (SetField(ref _deviceDisconnected, value))
            {
                // The disconnected flag feeds reason, row note, strip and slot visibility, hence
                // the full status refresh.
                RaisePropertyChanged(nameof(IsIdleBodyVisible));
                RaisePropertyChanged(nameof(IsActiveBodyVisible));
                RaiseStatus();
            }
        }
    }

    /// <summary>
    /// When the device is disconnected both bodies are hidden, leaving the card to the disconnected
    /// warning.
    /// </summary>
    public bool IsIdleBodyVisible => !IsActiveBodyVisible && !DeviceDisconnected;
    /// <summary>
    /// Closed hours hide the active body even when IsActive is set. The idle body then shows,
    /// because it only excludes the active body and a disconnected device.
    /// </summary>
    public bool IsActiveBodyVisible => IsActive && !DeviceDisconnected && !IsClosedNow;

    public string DeviceDisconnectedText
    {
        get => _deviceDisconnectedText;
        set => SetField(ref _deviceDisconnectedText, value);
    }

    /// <summary>
    /// 125 gives "2:05". Minutes are not folded into hours, so 3725 gives "62:05". Zero or negative
    /// gives "0:00".
    /// </summary>
    private static string Format(int seconds)
    {
        if (seconds <= 0) return "0:00";
        var m = seconds / 60;
        var s = seconds % 60;
        return $"{m}:{s:D2}";
    }

    /// <summary>Id of the playlist in turn now; null when none is captured.</summary>
    public Guid? PlayingListId { get; private set; }

    /// <summary>The loop's playlist ids; empty unless the loop holds more than one list.</summary>
    public IReadOnlyList<Guid> LoopIds { get; private set; } = Array.Empty<Guid>();

    public string PlayingListName
    {
        get => _playingListName;
        private set
        {
            if (!SetField(ref _playingListName, value))
            {
                return;
            }
            // PlaylistTitle prefers this name over the current block, so it is raised whenever
            // either changes.
            RaisePropertyChanged(nameof(PlaylistTitle));
            RaisePropertyChanged(nameof(HasPlayingListDot));
        }
    }

    /// <summary>The playlist in turn now, falling back to the current block only when no
    /// in-turn list is captured yet.</summary>
    public string PlaylistTitle => _playingListName ?? CurrentBlockName;

    public IBrush PlayingListColor
    {
        get => _playingListColor;
        private set => SetField(ref _playingListColor, value);
    }

    public bool HasPlayingListDot => !string.IsNullOrEmpty(_playingListName);

    /// <summary>The 재생목록 title, with its position in the loop when the list is in turn.</summary>
    public string PlaylistTitleName
    {
        get => _playlistTitleName;
        private set => SetField(ref _playlistTitleName, value);
    }

    /// <summary>The 순서 chips of the loop, each carrying its index, name and in-turn flag.
    /// Only a changed sequence is raised.</summary>
    public IReadOnlyList<LoopChipViewModel> LoopChips
    {
        get => _loopChips;
        private set
        {
            // Equality per element is the element type's own Equals. A new list with equal chips
            // raises nothing.
            if (_loopChips.SequenceEqual(value))
            {
                return;
            }
            _loopChips = value;
            RaisePropertyChanged(nameof(LoopChips));
            RaisePropertyChanged(nameof(PlaysInTurn));
        }
    }

    /// <summary>True when the loop is a real 순서 (more than one list). A schedule that
    /// holds a single playlist is showing ITS OWN list, so the chip row is then hidden.</summary>
    public bool PlaysInTurn => _loopChips.Count > 1;

    /// <summary>The source name of the next planned broadcast, with its
    /// <see cref="NextFromColor"/>. Empty / null when there is none, so the
    /// "<c>· 다음 …</c>" tail collapses.</summary>
    public string NextFrom
    {
        get => _nextFrom;
        set
        {
            if (!SetField(ref _nextFrom, value))
            {
                return;
            }
            RaisePropertyChanged(nameof(HasNextFrom));
        }
    }

    public bool HasNextFrom => !string.IsNullOrEmpty(_nextFrom);

    public IBrush NextFromColor
    {
        get => _nextFromColor;
        set => SetField(ref _nextFromColor, value);
    }

    /// <summary>Captures the playlist in turn and the loop it belongs to, and rebuilds the
    /// chips and title. Returns whether the in-turn identity changed, so the caller can
    /// react ONLY then.</summary>
    internal bool ApplyInTurn(
        Guid? playing, IReadOnlyList<Guid> loop, Func<Guid, (string Name, IBrush Color)?> look,
        string titleFormat)
    {
        // A loop of zero or one list is treated as no loop, so a single-list schedule gets no
        // chips, no position in the title and a hidden chip row.
        var ids = loop is { Count: > 1 } ? loop : Array.Empty<Guid>();
        // Compared before the fields below are overwritten; moving these assignments above this
        // line would always report no change. The comparison is order-sensitive, so a reordered
        // loop counts as changed.
        var changed = PlayingListId != playing || !LoopIds.SequenceEqual(ids);
        PlayingListId = playing;
        LoopIds = ids;
        // An id the lookup cannot resolve leaves name and colour null, so the title falls back to
        // the current block and the dot hides.
        var current = playing is { } id ? look(id) : null;
        PlayingListName = current?.Name;
        PlayingListColor = current?.Color;
        var chips = new List<LoopChipViewModel>();
        chips.AddRange(ids.Select((l, i) =>
        {
            // An unresolved chip keeps its slot and number but shows an empty name, so numbering
            // stays aligned with the loop order.
            var name = look(l)?.Name ?? "";
            return new LoopChipViewModel(i + 1, name, playing == l);
        }));
        LoopChips = chips.AsReadOnly();
        // -1 when nothing is in turn, when the in-turn list is not in the loop, or when the loop
        // collapsed to empty. The title then goes without a position.
        var position = playing is { } pid ? ids.ToList().IndexOf(pid) : -1;
        // Read only after PlayingListName is set, so the title uses the new in-turn name, or
        // CurrentBlockName when the lookup found none.
        var title = PlaylistTitle;
        // With titleFormat "{0} ({1}/{2})", title "Lunch" at index 1 of a three-list loop, this
        // gives "Lunch (2/3)". The format is supplied by the caller.
        PlaylistTitleName = title is null ? ""
            : position >= 0
                ? string.Format(CultureInfo.CurrentCulture, titleFormat, title, position + 1, ids.Count)
                : title;
        return changed;
    }

    /// <summary>Localized copy. Setter re-raises the dependent computed texts so the UI
    /// flips to a real line as soon as the first set lands.</summary>
    public PlayerScope.Player_OnSiteControlScope Texts
    {
        get => _texts;
        set
        {
            if (!SetField(ref _texts, value))
            {
                return;
            }
            // The switch lines and every status text read the copy, so all re-raise when it first
            // arrives.
            RaisePropertyChanged(nameof(PlaylistSwitchTitle));
            RaisePropertyChanged(nameof(PlaylistSwitchSub));
            RaisePropertyChanged(nameof(TrackCountName));
            RaiseStatus();
        }
    }

    /// <summary>재생 domain 상태. Drives the badge word and the reason mark.</summary>
    public ZoneLiveState LiveState
    {
        get => _liveState;
        set
        {
            if (SetField(ref _liveState, value))
            {
                RaiseStatus();
            }
        }
    }

    /// <summary>Whether the attached snapshot declares a broadcast for this zone.</summary>
    public bool HasBroadcast
    {
        get => _hasBroadcast;
        set
        {
            if (SetField(ref _hasBroadcast, value))
            {
                RaiseStatus();
            }
        }
    }

    /// <summary>Now outside every segment yet still bound.</summary>
    public bool IsOutsideHours
    {
        get => _isOutsideHours;
        set
        {
            if (SetField(ref _isOutsideHours, value))
            {
                RaiseStatus();
            }
        }
    }

    /// <summary>다음 hh:mm of <see cref="IsOutsideHours"/>.</summary>
    public string OpensAt
    {
        get => _opensAt;
        set
        {
            if (SetField(ref _opensAt, value))
            {
                RaiseStatus();
            }
        }
    }

    /// <summary>Next planned start; null when nothing is planned.</summary>
    public string StartsAt
    {
        get => _startsAt;
        set
        {
            if (SetField(ref _startsAt, value))
            {
                RaiseStatus();
            }
        }
    }

    /// <summary>Countdown to <see cref="StartsAt"/>.</summary>
    public string StartsIn
    {
        get => _startsIn;
        set
        {
            if (SetField(ref _startsIn, value))
            {
                RaiseStatus();
            }
        }
    }

    /// <summary>Name of the playlist whose block is on now. Blank when nothing is playing.</summary>
    public string CurrentBlockName
    {
        get => _currentBlockName;
        set
        {
            if (!SetField(ref _currentBlockName, value))
            {
                return;
            }
            RaisePropertyChanged(nameof(HasCurrentBlock));
            RaisePropertyChanged(nameof(PlaylistTitle));
        }
    }

    public bool HasCurrentBlock => !string.IsNullOrEmpty(_currentBlockName);

    /// <summary>The zone's own command row (스피커/▶/뮤트/정지).</summary>
    public ZoneControlRowViewModel Controls { get; init; }

    // Two card depths. Compact hides the 태그 chip and the 다음: row.
    public bool IsCompact
    {
        get => _isCompact;
        set
        {
            if (!SetField(ref _isCompact, value))
            {
                return;
            }
            RaisePropertyChanged(nameof(IsTagsVisible));
            RaisePropertyChanged(nameof(IsNextVisible));
            // IsNextVisible feeds Slot, so toggling compact mode can move the slot between Next
            // and None.
            RaiseSlot();
        }
    }

    public bool IsLarge
    {
        get => _isLarge;
        set => SetField(ref _isLarge, value);
    }

    public bool IsSelected
    {
        get => _isSelected;
        set => SetField(ref _isSelected, value);
    }

    /// <summary>Passive-source switch. Only the WORDS differ for a passive zone.
    /// Defaults false.</summary>
    public bool IsPassive { get; init; }

    // Effective reason precedence shared by the badge, the reason box and the
    // row note: outside hours beats a due broadcast.
    private bool IsPlaying => !IsPassive && LiveState == ZoneLiveState.Playing;
    /// <summary>
    /// Outside hours counts only while nothing plays, so a zone still playing past closing keeps
    /// its playing badge. A passive zone is never closed or due.
    /// </summary>
    private bool IsClosedNow => !IsPassive && IsOutsideHours && !IsPlaying;
    /// <summary>
    /// A declared broadcast counts as due only when the zone is not closed, which is how outside
    /// hours wins over a due broadcast.
    /// </summary>
    private bool IsPlanDue => !IsPassive && HasBroadcast && !IsClosedNow;
    public bool IsWarn => IsPlanDue && !IsPlaying;

    public bool IsTrackPaused => !IsPassive && LiveState == ZoneLiveState.Paused;

    public bool IsTagsVisible => !IsCompact;

    // The next-track row only exists with an actual next track, on wide,
    // non-paused zones.
    public bool IsNextVisible => IsActiveBodyVisible && !IsTrackPaused && HasNextTrack && !IsCompact;

    // Mutually exclusive — exactly one of these is true per snapshot.
    public bool IsBadgePlay => IsPlaying;
    /// <summary>
    /// With 580 and IsPlaying this splits every state three ways: playing, due but silent (warn),
    /// or neither (neutral). A passive zone always lands on neutral.
    /// </summary>
    public bool IsBadgeNeutral => !IsPlaying && !IsPlanDue;
    public bool IsBadgeWarn => IsWarn;

    /// <summary>Badge word from the localized copy.</summary>
    public string BadgeText => IsPassive ? Texts?.BadgePassive ?? ""
        : IsPlaying ? Texts?.BadgePlaying ?? ""
        : IsPlanDue
            ? LiveState switch
            {
                ZoneLiveState.Paused => Texts?.BadgePaused ?? "",
                ZoneLiveState.Stopped => Texts?.BadgeStopped ?? "",
                _ => Texts?.BadgeIdle ?? "",
            }
            : Texts?.BadgeIdle ?? "";

    /// <summary>Badge mark. No mark while playing; a due but non-playing zone shows its
    /// pause or stop mark, anything else the dashed circle.</summary>
    public string BadgeIcon => IsPassive ? "circle-dashed"
        : IsPlaying ? ""
        : IsPlanDue
            ? LiveState switch
            {
                ZoneLiveState.Paused => "pause",
                ZoneLiveState.Stopped => "square",
                _ => "circle-dashed",
            }
            : "circle-dashed";

    // Hidden while playing and while the endpoint is disconnected (the warn box
    // owns that line there).
    public bool IsReasonVisible => !IsPlaying && !DeviceDisconnected;
    public bool IsReasonWarn => IsPlanDue;

    // A structural reason (outside hours / no broadcast) steps to calendar-clock;
    // every other reason reuses the badge mark.
    public string ReasonIcon =>
        (!IsPassive && (IsClosedNow || !IsPlanDue)) ? "calendar-clock" : BadgeIcon;

    /// <summary>
    /// Precedence is passive, then closed, then not due (planned start or no program), then the
    /// live state of a due zone. Playing maps to empty because the reason is hidden while playing.
    /// </summary>
    public string ReasonTitle => IsPassive ? Texts?.PassiveReason ?? ""
        : IsClosedNow ? Texts?.OutsideHoursTitle ?? ""
        : !IsPlanDue
            ? StartsAt is { } t ? Format(Texts?.StartsAtFormat, t) : Texts?.NoProgramTitle ?? ""
            : LiveState switch
            {
                ZoneLiveState.Paused => Texts?.ReasonPausedTitle ?? "",
                ZoneLiveState.Stopped => Texts?.ReasonStoppedTitle ?? "",
                ZoneLiveState.Idle => Texts?.ReasonIdleTitle ?? "",
                _ => "",
            };

    /// <summary>
    /// The countdown line needs both StartsAt and StartsIn. If either is missing, the no-program
    /// sub shows instead.
    /// </summary>
    public string ReasonSub => IsPassive ? ""
        : IsClosedNow
        ? (OpensAt is { } o ? Format(Texts?.OutsideHoursOpensFormat, o) : Texts?.OutsideHoursSub ?? "")
        : !IsPlanDue
            ? (StartsAt is null || StartsIn is null ? Texts?.NoProgramSub ?? ""
                : Format(Texts?.StartsInFormat, StartsIn))
            : LiveState switch
            {
                ZoneLiveState.Paused => Texts?.ReasonPausedSub ?? "",
                ZoneLiveState.Stopped => Texts?.ReasonStoppedSub ?? "",
                ZoneLiveState.Idle => Texts?.ReasonIdleSub ?? "",
                _ => "",
            };

    // The sub box only shows when it has text.
    public bool HasReasonSub => ReasonSub.Length > 0;

    // The row note shares its verbs with the reason box: the detail carries
    // cause + fix, the note only the cause.
    public string RowNote => IsPassive ? Texts?.PassiveReason ?? ""
        : IsClosedNow ? Texts?.OutsideHoursTitle ?? ""
        : IsPlanDue ? Texts?.RowPlanDue ?? "" : ReasonTitle;

    /// <summary>
    /// Closed joins title and sub with " · ", while a due zone joins them with a plain space. A
    /// zone that is not due ends with the no-broadcast tail.
    /// </summary>
    public string RowNoteDetail => IsPassive ? Texts?.PassiveReason ?? ""
        : IsClosedNow ? ReasonTitle + " · " + ReasonSub
        : IsPlanDue ? ReasonTitle + " " + ReasonSub
        : (StartsAt is { } t ? Format(Texts?.RowStartsAtFormat, t) : Texts?.NoProgramTitle + ".")
          + " " + Texts?.RowNoBroadcastTail;

    // Hidden while the active body shows; the device warn box owns the
    // disconnected path.
    public bool IsRowNoteVisible => !IsActiveBodyVisible && !DeviceDisconnected;

    // The playlist column's own reason sentence.
    public string PlaylistNote => IsPassive ? Texts?.PassiveReason ?? ""
        : IsClosedNow ? Texts?.OutsideHoursTitle ?? ""
        : Texts?.PlaylistShouldPlay ?? "";

    /// <summary>Compact condensation of the zone's state in one word.</summary>
    public string StripWord => IsPassive ? Texts?.StripPassive ?? ""
        : IsClosedNow ? Texts?.StripOutsideHours ?? ""
        : !IsPlanDue && !IsPlaying
            ? StartsAt is { } t ? Format(Texts?.StripStartsFormat, t) : Texts?.StripNoProgram ?? ""
            : LiveState switch
            {
                ZoneLiveState.Playing => Controls?.IsMuted == true
                    ? Texts?.StripMuted ?? "" : Texts?.StripPlaying ?? "",
                ZoneLiveState.Paused => Texts?.Paused ?? "",
                ZoneLiveState.Stopped => Texts?.StripStopped ?? "",
                _ => Texts?.StripIdle ?? "",
            };

    // While playing the strip has no mark unless muted (volume-x); a due but
    // non-playing zone shows the badge mark, anything structural calendar-clock.
    public string StripIcon => IsPassive ? "circle-dashed"
        : IsPlanDue || IsPlaying
            ? !IsPlaying ? BadgeIcon
                : Controls?.IsMuted == true ? "volume-x" : ""
            : "calendar-clock";
    /// <summary>The compact column's leading play dot, shown while playing and not muted.</summary>
    public bool IsStripDot => IsPlaying && Controls?.IsMuted != true;

    /// <summary>Mute refresh: re-raises the strip texts only when the muted flag
    /// actually flipped.</summary>
    internal void RefreshMute()
    {
        // A missing Controls counts as not muted, the same as the strip properties.
        var muted = Controls?.IsMuted == true;
        // The cached flag starts false, so a first call for an unmuted zone raises nothing.
        if (muted == _stripMuted)
        {
            return;
        }
        _stripMuted = muted;
        RaisePropertyChanged(nameof(StripWord));
        RaisePropertyChanged(nameof(StripIcon));
        RaisePropertyChanged(nameof(IsStripDot));
    }

    /// <summary>Non-null while the "playlist switching" notice is held. The card reads
    /// Title/Sub for its localized wordings.</summary>
    public PlaylistSwitchNote PlaylistSwitch
    {
        get => _playlistSwitch;
        set
        {
            if (!SetField(ref _playlistSwitch, value))
            {
                return;
            }
            RaisePropertyChanged(nameof(PlaylistSwitchTitle));
            RaisePropertyChanged(nameof(PlaylistSwitchSub));
            // A held switch note can take the slot when no earlier slot in the priority claims it.
            RaiseSlot();
        }
    }

    public string PlaylistSwitchTitle => SwitchLines.Title;
    public string PlaylistSwitchSub => SwitchLines.Sub;

    /// <summary>
    /// Empty until both a note and the localized copy are present, which is why the Texts setter
    /// re-raises the switch lines.
    /// </summary>
    private (string Title, string Sub) SwitchLines =>
        _playlistSwitch is { } n && Texts is { } t ? n.Lines(t) : ("", "");

    /// <summary>The zone's exclusive position slot while the active body shows. Priority is
    /// skeleton → failure → announcement → reason → switch → next → none.</summary>
    public ZoneSlot Slot => IsActiveBodyVisible
        ? Controls?.IsStepping == true ? ZoneSlot.Skeleton
        : Controls?.HasStepFailure == true ? ZoneSlot.Failure
        : Controls?.IsAnnouncementNoteVisible == true ? ZoneSlot.Announcement
        : IsReasonVisible ? ZoneSlot.Reason
        : PlaylistSwitch != null ? ZoneSlot.Switch
        : IsNextVisible ? ZoneSlot.Next
        : ZoneSlot.None
        : ZoneSlot.None;

    /// <summary>
    /// Derived from Slot, so stepping counts only while the active body shows. Position and
    /// progress read 0 only then.
    /// </summary>
    public bool IsStepping => Slot == ZoneSlot.Skeleton;
    public bool IsTrackBlockVisible => IsActiveBodyVisible && !IsStepping;
    public bool IsSlotFailure => Slot == ZoneSlot.Failure;
    public bool IsSlotAnnouncement => Slot == ZoneSlot.Announcement;
    public bool IsSlotSwitch => Slot == ZoneSlot.Switch;
    public bool IsSlotNext => Slot == ZoneSlot.Next;
    /// <summary>
    /// Without the active body the reason box shows whenever a reason applies. With it, the box
    /// shows only when the reason wins the slot, after skeleton, failure and announcement.
    /// </summary>
    public bool IsReasonBoxVisible => IsReasonVisible && (!IsActiveBodyVisible || Slot == ZoneSlot.Reason);
    public bool IsReasonCompact => IsActiveBodyVisible;

    /// <summary>The transient slots share one icon + 한 줄 status row.</summary>
    public bool IsRowStatusVisible => IsSlotFailure || IsSlotAnnouncement || IsSlotSwitch;
    /// <summary>
    /// Megaphone is the fallback for the announcement slot. It is only meaningful while
    /// IsRowStatusVisible is true.
    /// </summary>
    public string RowStatusIcon => IsSlotFailure ? "alert-circle"
        : IsSlotSwitch ? "download" : "megaphone";
    public string RowStatusWord => IsSlotFailure ? Controls?.StepFailureTitle ?? ""
        : IsSlotSwitch ? PlaylistSwitchTitle : Texts?.AnnouncementPlaying ?? "";

    public bool IsRowTrackVisible => IsActiveBodyVisible && !IsStepping;

    /// <summary>Position follows <see cref="Slot"/>: while stepping it reads 0:00.</summary>
    public string PositionShown => IsStepping ? Format(0) : PositionLabel;
    /// <summary>Progress follows <see cref="Slot"/>: while stepping the bar is reset to 0.</summary>
    public double ProgressShown => IsStepping ? 0.0 : ProgressPercent;

    /// <summary>THIS zone's pending announcement line for the skeleton preview. Empty when
    /// there is no label for the current card.</summary>
    public string StepAnnouncement =>
        Controls?.AnnouncementFor(TrackId, TrackTitle, ArtistName) ?? "";

    /// <summary>
    /// Slot reads Controls flags that raise no change on this object, so whoever changes them calls
    /// this to re-evaluate the slot family.
    /// </summary>
    internal void RefreshStep() => RaiseSlot();

    private void RaiseSlot()
    {
        // Every property that reads Slot or IsActiveBodyVisible is listed here. A new
        // slot-dependent property must be added, or it goes stale.
        RaisePropertyChanged(nameof(Slot));
        RaisePropertyChanged(nameof(IsStepping));
        RaisePropertyChanged(nameof(IsTrackBlockVisible));
        RaisePropertyChanged(nameof(IsSlotFailure));
        RaisePropertyChanged(nameof(IsSlotAnnouncement));
        RaisePropertyChanged(nameof(IsSlotSwitch));
        RaisePropertyChanged(nameof(IsSlotNext));
        RaisePropertyChanged(nameof(IsReasonBoxVisible));
        RaisePropertyChanged(nameof(IsReasonCompact));
        RaisePropertyChanged(nameof(IsRowStatusVisible));
        RaisePropertyChanged(nameof(RowStatusIcon));
        RaisePropertyChanged(nameof(RowStatusWord));
        RaisePropertyChanged(nameof(IsRowTrackVisible));
        RaisePropertyChanged(nameof(PositionShown));
        RaisePropertyChanged(nameof(ProgressShown));
        RaisePropertyChanged(nameof(StepAnnouncement));
    }

    // A sentence missing from the localized source shows the bare value rather than
    // throwing.
    private static string Format(string format, string value) =>
        format is null ? value : string.Format(CultureInfo.CurrentCulture, format, value);

    /// <summary>
    /// Raised by each input of the reason precedence. RaiseSlot is included because Slot reads
    /// IsReasonVisible, IsNextVisible and IsActiveBodyVisible.
    /// </summary>
    private void RaiseStatus()
    {
        RaisePropertyChanged(nameof(IsWarn));
        RaisePropertyChanged(nameof(IsTrackPaused));
        RaisePropertyChanged(nameof(IsNextVisible));
        RaisePropertyChanged(nameof(IsBadgePlay));
        RaisePropertyChanged(nameof(IsBadgeNeutral));
        RaisePropertyChanged(nameof(IsBadgeWarn));
        RaisePropertyChanged(nameof(BadgeText));
        RaisePropertyChanged(nameof(BadgeIcon));
        RaisePropertyChanged(nameof(IsReasonVisible));
        RaisePropertyChanged(nameof(IsReasonWarn));
        RaisePropertyChanged(nameof(ReasonIcon));
        RaisePropertyChanged(nameof(ReasonTitle));
        RaisePropertyChanged(nameof(ReasonSub));
        RaisePropertyChanged(nameof(HasReasonSub));
        RaisePropertyChanged(nameof(RowNote));
        RaisePropertyChanged(nameof(RowNoteDetail));
        RaisePropertyChanged(nameof(IsRowNoteVisible));
        RaiseSlot();
        RaisePropertyChanged(nameof(IsIdleBodyVisible));
        RaisePropertyChanged(nameof(IsActiveBodyVisible));
        RaisePropertyChanged(nameof(PlaylistNote));
        RaisePropertyChanged(nameof(StripWord));
        RaisePropertyChanged(nameof(StripIcon));
        RaisePropertyChanged(nameof(IsStripDot));
    }

    /// <summary>Album of the card's current track, for the 트랙 hover tooltip; null while
    /// unresolved or when the track carries none.</summary>
    public string Album
    {
        get => _album;
        set => SetField(ref _album, value);
    }

    /// <summary>Genre of the card's current track, for the 트랙 hover meta. Empty when the
    /// track carries none.</summary>
    public string Genre
    {
        get => _genre;
        set
        {
            if (!SetField(ref _genre, value))
            {
                return;
            }
            RaisePropertyChanged(nameof(HasGenre));
        }
    }

    /// <summary>Whether <see cref="Genre"/> is non-empty.</summary>
    public bool HasGenre => !string.IsNullOrEmpty(_genre);

    /// <summary>Tempo of the current track, for the 트랙 hover meta. Null while unresolved
    /// or when the track carries none.</summary>
    public int? Bpm
    {
        get => _bpm;
        set
        {
            if (SetField(ref _bpm, value))
            {
                RaisePropertyChanged(nameof(BpmLabel));
                RaisePropertyChanged(nameof(HasBpm));
            }
        }
    }

    /// <summary>
    /// "128 BPM" for 128, empty while the tempo is unknown.
    /// </summary>
    public string BpmLabel => _bpm is { } b ? $"{b} BPM" : "";
    public bool HasBpm => _bpm is not null;
    public int TrackIndex
    {
        get => _trackIndex;
        set
        {
            if (SetField(ref _trackIndex, value))
            {
                RaisePropertyChanged(nameof(TrackIndexLabel));
                RaisePropertyChanged(nameof(TrackCountName));
            }
        }
    }

    public int TotalTracks
    {
        get => _totalTracks;
        set
        {
            if (SetField(ref _totalTracks, value))
            {
                RaisePropertyChanged(nameof(TrackIndexLabel));
                RaisePropertyChanged(nameof(HasTrackIndex));
                RaisePropertyChanged(nameof(TrackCountName));
            }
        }
    }

    /// <summary>This zone's localized position sentence in its full list, composed from the
    /// position and the zone's own total. Empty when there is no total.</summary>
    public string TrackCountName =>
        _totalTracks > 0 && Texts is { } t
            ? string.Format(CultureInfo.CurrentCulture, t.TrackCountNameFormat, _trackIndex + 1, _totalTracks)
            : "";

    /// <summary>THIS zone's current track id.</summary>
    public Guid? TrackId { get; set; }

    /// <summary>THIS zone's queue rows. Empty when nothing was fetched.</summary>
    public IReadOnlyList<QueueLine> QueueLines
    {
        get => _queueLines;
        set
        {
            // A freshly fetched list with equal rows raises no change, so the bound queue is not
            // rebuilt.
            if (_queueLines.SequenceEqual(value))
            {
                return;
            }
            _queueLines = value;
            RaisePropertyChanged(nameof(QueueLines));
            RaisePropertyChanged(nameof(HasQueueLines));
        }
    }

    public bool HasQueueLines => _queueLines.Count > 0;

    /// <summary>
    /// TrackIndex is zero-based and shown one-based: index 4 of 12 reads "5 / 12". With no total
    /// the label is empty.
    /// </summary>
    public string TrackIndexLabel => _totalTracks > 0 ? $"{_trackIndex + 1} / {_totalTracks}" : "";
    public bool HasTrackIndex => _totalTracks > 0;

    public string PlaylistName
    {
        get => _playlistName;
        set
        {
            if (SetField(ref _playlistName, value))
            {
                RaisePropertyChanged(nameof(HasPlaylistName));
            }
        }
    }

    public bool HasPlaylistName => !string.IsNullOrEmpty(_playlistName);

    public string PlayModeLabel
    {
        get => _playModeLabel;
        set
        {
            if (SetField(ref _playModeLabel, value))
            {
                RaisePropertyChanged(nameof(HasPlayMode));
            }
        }
    }

    public bool HasPlayMode => !string.IsNullOrEmpty(_playModeLabel);

    public string PlayModeTip
    {
        get => _playModeTip;
        set => SetField(ref _playModeTip, value);
    }

    public string PlayModeIcon
    {
        get => _playModeIcon;
        set => SetField(ref _playModeIcon, value);
    }

    public string NextTrackTitle
    {
        get => _nextTrackTitle;
        set
        {
            if (SetField(ref _nextTrackTitle, value))
            {
                // A next track appearing or vanishing can move Slot to or from Next.
                RaisePropertyChanged(nameof(HasNextTrack));
                RaisePropertyChanged(nameof(IsNextVisible));
                RaiseSlot();
            }
        }
    }

    public string NextTrackArtist
    {
        get => _nextTrackArtist;
        set
        {
            if (SetField(ref _nextTrackArtist, value))
            {
                RaisePropertyChanged(nameof(NextTrackSeparator));
            }
        }
    }

    /// <summary>
    /// The separator appears only with an artist, so a title-only next track has no dangling " · ".
    /// </summary>
    public string NextTrackSeparator =>
        string.IsNullOrEmpty(_nextTrackArtist) ? "" : " · ";

    public bool HasNextTrack => !string.IsNullOrEmpty(_nextTrackTitle);
}
