namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>One event-feed row, timestamped in the venue's clock.</summary>
public sealed record ActivityRow(
    string Key,
    string Time,
    string Icon,
    ActivityTone Tone,
    string Title,
    string Meta,
    string Zone,
    string State,
    bool IsOngoing,
    bool IsResolved,
    bool IsWrapping,
    bool IsRun,
    bool IsExpanded,
    ViewList<ActivityRow> Items)
{
    /// <summary>Whether the secondary line was given at all.</summary>
    public bool HasMeta => Meta.Length > 0;

    public bool HasState => State.Length > 0;

    public bool IsTrack => Tone == ActivityTone.Track;

    public bool IsAnnouncement => Tone == ActivityTone.Announcement;

    public bool IsWarning => Tone == ActivityTone.Warning;

    public bool IsBad => Tone == ActivityTone.Bad;

    public bool IsDone => Tone == ActivityTone.Done;

    /// <summary>
    /// The secondary line with its zone joined by the shared middot when both are present.
    /// </summary>
    public string MetaWithZone =>
        Meta.Length <= 0 || Zone.Length <= 0
            ? Meta + Zone
            : Meta + " · " + Zone;

    /// <summary>
    /// True when either the secondary line or the zone is present.
    /// </summary>
    public bool HasMetaWithZone => MetaWithZone.Length > 0;
}

/// <summary>Rows that began on the same localized date.</summary>
public sealed record ActivityDayGroup(string Header, ViewList<ActivityRow> Rows);
