namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>The event feed's filter segment.</summary>
public enum ActivityFilter { All, Playback, Problems, Device }

/// <summary>The page a status line links to.</summary>
public enum ActivityLink { None, Downloads, System }

/// <summary>The tone of an event-feed row (its icon colour).</summary>
public enum ActivityTone { None, Track, Announcement, Warning, Bad, Done, Alert }

/// <summary>The tone of the Activity page's status card.</summary>
public enum ActivityStatusTone { Neutral, Ok, Warning, Bad }

/// <summary>The tone of the System page's status and its lines.</summary>
public enum SystemTone { Neutral, Ok, Warning, Bad }

/// <summary>The state the Downloads hero shows.</summary>
public enum DownloadsHeroKind { Empty, Ok, Active, Incomplete, DiskFull, Problem }

/// <summary>What one piece of a schedule bar stands for.</summary>
public enum SchedulePieceKind { Heard, NotHeard, OutOfHours, Paused }

/// <summary>The kind of a schedule tag.</summary>
public enum ScheduleTagKind { Now, Priority, Planned, Off, Bad }

/// <summary>A zone's playback state as the Now Playing page shows it.</summary>
public enum ZoneLiveState { Idle, Playing, Paused, Stopped }

/// <summary>The one slot of the zone stage that is shown at a time.</summary>
public enum ZoneSlot { None, Skeleton, Failure, Announcement, Reason, Switch, Next }

/// <summary>A numbered chip of a zone's loop list.</summary>
public sealed record LoopChipViewModel(int Number, string Name, bool IsActive)
{
    public string Text => Number + ". " + Name;

    public bool On => IsActive;
}

/// <summary>A zone as the on-site control screen lists it.</summary>
public sealed record ControlZone(Guid Id, string Name, int Volume);
