using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Data.Entities;
using FenvaLin.Player.Core.Download;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// Reads program bundles. The schedule and each playlist's programmed content are read together
/// from one database context so that callers see them as one picture.
/// </summary>
public sealed class ScheduleProgramReader : IPlaylistSwitchNotes
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly int _maxRetries;

    /// <summary>
    /// Scope-factory based: each read creates its own scope, resolves a PlayerDbContext from it
    /// and disposes it when the read is done.
    /// </summary>
    public ScheduleProgramReader(IServiceScopeFactory scopeFactory,
        IOptions<Configuration.PlayerConfig> config)
    {
        _scopeFactory = scopeFactory;
        // Read once at construction; every later read classifies with this value.
        _maxRetries = config.Value.Download.MaxRetries;
    }

    /// <summary>
    /// Reads the blocks, announcements, working hours and every scheduled playlist's programmed
    /// content. Each playlist's counts are built from its membership rows whose tracks exist,
    /// with every track classified by its download state.
    /// </summary>
    public async Task<ScheduleProgramData> ReadAsync(CancellationToken ct = default)
    {
        // The scope and its context live until this method returns.
        using var scope = _scopeFactory.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();
        var blocks = await db.CachedScheduleBlocks.AsNoTracking().ToListAsync(ct);
        var announcements = await db.CachedAnnouncements.AsNoTracking().ToListAsync(ct);
        // Null when no device config exists, which leaves WorkingHoursJson null.
        var config = await db.GetConfigAsync(ct, false);

        // Distinct is required: ToDictionary below throws on a duplicate key when several blocks
        // share a playlist.
        var playlistIds = blocks.Select(b => b.PlaylistId).Distinct().ToList();
        var memberships = await db.CachedPlaylistTracks.AsNoTracking()
            .Where(pt => playlistIds.Contains(pt.PlaylistId))
            .Select(pt => new { pt.PlaylistId, pt.TrackId })
            .ToListAsync(ct);
        var trackIds = memberships.Select(l => l.TrackId).Distinct().ToList();
        var tracks = await db.CachedTracks.AsNoTracking()
            .Where(t => trackIds.Contains(t.Id))
            .ToDictionaryAsync(
                t => t.Id, t => t, ct);
        // States are computed once per track, so a track in several playlists is classified once
        // and counted in each.
        Dictionary<Guid, DownloadEntryState> states = tracks.Values.ToDictionary(
            t => t.Id, StateOf);
        // Memberships whose track row is missing are left out of the counts.
        var byPlaylist = (memberships
            .Where(l => tracks.ContainsKey(l.TrackId))
            ).ToLookup(l => l.PlaylistId, l => l.TrackId);
        // Every scheduled playlist gets an entry; one with no memberships, or only memberships
        // whose tracks are missing, gets PlaylistContent.Empty, because the lookup returns an
        // empty sequence for an absent key.
        var playlists = playlistIds.ToDictionary(id => id, id => Summarize(
            byPlaylist[id], tracks, states));

        return new ScheduleProgramData(
            blocks,
            announcements,
            config?.CachedWorkingHoursJson,
            playlists);
    }

    /// <summary>
    /// The switch note for a playlist: its name, read from a fresh context.
    /// </summary>
    public async Task<PlaylistSwitchNote> ReadSwitchAsync(
        Guid playlistId, CancellationToken ct = default)
    {
        using var scope = _scopeFactory.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();
        return new PlaylistSwitchNote(await db.PlaylistNameAsync(playlistId, ct));
    }

    // Classifies the track's download from its stored status, local path, source URL and
    // retry count, then maps that to an entry state.
    private DownloadEntryState StateOf(Data.Entities.CachedTrack track)
        => DownloadRules.EntryState(DownloadRules.Classify(track.DownloadStatus, track.LocalPath, track.FileUrl,
            track.RetryCount, _maxRetries), track.DownloadStatus);

    private static PlaylistContent Summarize(
        IEnumerable<Guid> trackIds,
        Dictionary<Guid, Data.Entities.CachedTrack> tracks,
        Dictionary<Guid, DownloadEntryState> states)
    {
        var content = PlaylistContent.Empty;
        foreach (var trackId in trackIds)
        {
            // This lookup cannot miss, since memberships were filtered to tracks present in both
            // dictionaries.
            var state = states[trackId];
            // Duplicate membership rows for the same track are counted once per row. A state other
            // than those named adds to Tracks and duration only.
            content = content with
            {
                Tracks = content.Tracks + 1,
                DurationSeconds = content.DurationSeconds + tracks[trackId].DurationSeconds,
                Local = content.Local + (state == DownloadEntryState.Local ? 1 : 0),
                Pending = content.Pending + (state is DownloadEntryState.Downloading
                    or DownloadEntryState.Waiting ? 1 : 0),
                Failed = content.Failed + (state == DownloadEntryState.Failed ? 1 : 0),
            };
        }
        return content;
    }
}
