/*
 * Keeps the player's local copy of its server data current: zones, schedule blocks, playlist and
 * announcement tracks, working hours, adhan settings and prayer times, plus a status read that
 * carries revisions and the server clock. Each fetch method requests one endpoint with a bearer
 * client, writes the result into the shared in-memory State, persists it through the SQLite
 * context and raises OnSyncDataChanged with a short kind string. SyncAllAsync first loads the
 * cache, then reads the status once and runs every fetch in a fixed order, reporting each step's
 * outcome to the delivery tracker against that single status read. The single-step public methods
 * do the same for one kind. LoadCachedAsync restores the cached data on its own, so the player can
 * work offline.
 */
using System.Net.Http.Headers;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.EntityFrameworkCore;
using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Data.Entities;
using FenvaLin.Player.Core.Delivery;
using FenvaLin.Player.Core.Device;
using FenvaLin.Player.Core.Download;
using FenvaLin.Player.Core.Scheduling;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace FenvaLin.Player.Core.Sync;

/// <summary>
/// Each private fetch and persist method catches its own exceptions and reports failure as false or
/// null, logging only the message. Callers can therefore combine step results without try blocks,
/// and a result of true means the server confirmed that data.
/// </summary>
public class SyncService : ISyncService
{
    // Reasons recorded when a sync step could not be read from the server.
    private const string ScheduleFailure = "schedule or a playlist's tracks could not be read from the server";
    private const string AnnouncementFailure = "announcements or their tracks could not be read from the server";
    private const string HoursFailure = "working hours could not be read from the server";
    private const string PrayerFailure = "adhan settings or prayer times could not be read from the server";

    private readonly IHttpClientFactory _httpClientFactory;
    /// <summary>
    /// One context serves every method. A save writes everything the context is tracking, so
    /// entities that one method staged and did not save go out with whichever save runs next.
    /// </summary>
    private readonly PlayerDbContext _db;
    private readonly ILogger<SyncService> _logger;
    /// <summary>
    /// Folder searched for a file named after a track id when that track is first cached.
    /// </summary>
    private readonly string _tracksDir;
    /// <summary>
    /// The optional collaborators below are null-checked at every use. Without a location clock the
    /// system clock is used, and without a delivery tracker no step outcomes are recorded.
    /// </summary>
    private readonly LocationClock? _locationClock;
    private readonly LastSyncState? _lastSync;
    private readonly DeliveryTracker? _delivery;
    private readonly DeviceNames? _names;
    private readonly PlaylistSwitchBook? _switches;

    /// <summary>
    /// Raised synchronously with the kind of data that changed: "announcements", "schedule",
    /// "hours", "prayer-times", "zones", "cache-hydrated" or "sync-completed". Handlers run before
    /// the raising method continues.
    /// </summary>
    public event Action<string>? OnSyncDataChanged;

    /// <summary>
    /// Syncs the announcements and records the outcome for the player's zones.
    /// </summary>
    public async Task SyncAnnouncementsAsync(Guid zoneId, CancellationToken ct = default)
    {
        // Revisions are read before the data and later paired with the fetch outcome. With no
        // delivery tracker or no player id the status is null and nothing is recorded.
        var status = await ReadRevisionsAsync(ct);
        var read = await FetchAnnouncementsAsync(zoneId, ct);
        var config = await _db.GetConfigAsync(ct);
        // The outcome is recorded for every zone in the stored comma-separated list. With no zones
        // the scope is empty and RecordAsync records nothing.
        var zones = ParseZoneIds(config?.ZoneIds);
        await RecordAsync(status, "announcement", zones, read, AnnouncementFailure, ct);
    }

    /// <summary>
    /// Reads the announcement list, keeps the entries that concern this player, replaces
    /// State.Announcements and the cached rows, then syncs the tracks of every kept announcement.
    /// Returns true only when the list was read and every track sync succeeded. A missing Data
    /// payload, no client or any exception gives false.
    /// </summary>
    private async Task<bool> FetchAnnouncementsAsync(Guid zoneId, CancellationToken ct)
    {
        try
        {
            var client = await CreateAuthenticatedClientAsync(ct);
            // No stored JWT means no request is sent, and this counts as a failed read.
            if (client is null) return false;

            var response = await client.GetAsync($"/api/announcements", ct);
            if (!response.IsSuccessStatusCode)
            {
                _logger.LogWarning("Failed to fetch announcements: {Status}", response.StatusCode);
                return false;
            }

            var json = await response.Content.ReadAsStringAsync(ct);
            // A body that deserializes to null, or that has no Data, falls through to the false
            // return below.
            var apiResponse = JsonSerializer.Deserialize<PagedApiResponse<AnnouncementDto>>(json, JsonOpts);

            if (apiResponse?.Data != null)
            {
                var config = await _db.GetConfigAsync(ct);
                var myZoneIds = ParseZoneIds(config?.ZoneIds);
                // The set is used twice: to filter announcements and to narrow each kept
                // announcement's targets.
                var myZoneSet = myZoneIds.ToHashSet();

                // Filter to announcements targeting any of this player's zones.
                // One fetch feeds them all, and any of them may be the newest
                // announcement of the location.
                var myAnnouncements = apiResponse.Data
                    .Where(a => a.IsActive && a.TargetZoneIds is not null && a.TargetZoneIds.Any(z => myZoneSet.Contains(z)))
                    .DistinctBy(a => a.Id)
                    .Select(a => a with { TargetZoneIds = a.TargetZoneIds!.Where(z => myZoneSet.Contains(z)).ToArray() })
                    .ToList();

                // Example: an announcement targeting zones A, B and C, on a player with zones B
                // and D, is kept with its targets narrowed to B. An inactive one, or one with null
                // targets, is dropped. With no zones configured nothing is kept and the list
                // becomes empty. State is replaced before the save, so memory updates even if
                // persisting fails.
                State.Announcements = myAnnouncements;
                State.HasFetchedAnnouncements = true;
                // Contact with the server is marked as soon as the list is read, before any track
                // is fetched.
                MarkSynced();
                _logger.LogInformation("Synced {Count} active announcements for player zones", myAnnouncements.Count);

                // Persist announcements to SQLite
                await PersistAnnouncementsAsync(myAnnouncements,ct);

                // Fetch tracks for ALL announcements,not just the current zone
                var allTracksOk = true;
                foreach (var ann in myAnnouncements)
                {
                    // Using & rather than && keeps the loop fetching every announcement's tracks
                    // after one fails. The result is false if any of them failed.
                    allTracksOk &= await SyncAnnouncementTracksAsync(client, ann.Id, ct);
                }

                // Raised even when some track syncs failed, because the list itself was replaced.
                OnSyncDataChanged?.Invoke("announcements");
                return allTracksOk;
            }

            // A successful response without Data counts as a failed read and leaves State
            // untouched.
            return false;
        }
        catch (Exception ex)
        {
            _logger.LogError("Announcement sync failed: {Message}",ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Replaces every cached announcement row with the given list in one save, so rows missing from
    /// the list are deleted. A failure is only logged, the caller's result does not reflect it, and
    /// the staged removals and additions stay tracked by the shared context.
    /// </summary>
    private async Task PersistAnnouncementsAsync(List<AnnouncementDto> announcements, CancellationToken ct)
    {
        try
        {
            // Clear and re-populate (full sync approach)
            var existing = await _db.CachedAnnouncements.ToListAsync(ct);
            _db.CachedAnnouncements.RemoveRange(existing);

            // Target zones are stored as one string through AnnouncementTargets.Format and are
            // read back with AnnouncementTargets.Parse when the cache loads. UpdatedAt is the time
            // of this write, not a server value.
            _db.CachedAnnouncements.AddRange(announcements.Select(a => new CachedAnnouncement
            {
                Id = a.Id,
                Name = a.Name,
                StartDate = a.StartDate,
                EndDate = a.EndDate,
                StartTime = a.StartTime,
                EndTime = a.EndTime,
                DaysActive = a.DaysActive,
                MusicVolume = a.MusicVolume,
                AnnounceVolume = a.AnnounceVolume,
                IntervalMinutes = a.IntervalMinutes,
                IsActive = a.IsActive,
                TargetZoneIds = AnnouncementTargets.Format(a.TargetZoneIds),
                TrackCount = a.TrackCount,
                UpdatedAt = DateTime.UtcNow
            }));

            await _db.SaveChangesAsync(ct);
        }
        catch (Exception ex)
        {
            _logger.LogWarning("Failed to persist announcements: {Message}", ex.Message);
        }
    }

    /// <summary>
    /// Syncs one announcement's tracks from its detail endpoint. Cached rows are matched to
    /// incoming tracks by SortOrder, not by id, so a track that keeps its position keeps its row.
    /// Returns false on a refused request, a missing Tracks array or any exception. Returns true
    /// after saving and refreshing State.AnnouncementTracks for this announcement.
    /// </summary>
    internal async Task<bool> SyncAnnouncementTracksAsync(HttpClient client, Guid announcementId, CancellationToken ct)
    {
        try
        {
            var response = await client.GetAsync($"/api/announcements/{announcementId}", ct);
            if (!response.IsSuccessStatusCode)
            {
                _logger.LogWarning("Failed to fetch announcement detail " +
                                   "{Id}: {Status}", announcementId, response.StatusCode);
                return false;
            }

            var json = await response.Content.ReadAsStringAsync(ct);
            var apiResponse = JsonSerializer.Deserialize<ApiResponse<AnnouncementDetailDto>>(json, JsonOpts);

            // A detail with null Tracks leaves the cached rows untouched. An empty array instead
            // removes all of them below.
            if (apiResponse?.Data?.Tracks == null) return false;

            // Load existing tracks from DB to preserve download status
            var existingTracks = await _db.CachedAnnouncementTracks
                .Where(at => at.AnnouncementId == announcementId)
                .ToListAsync(ct);

            // Download states are captured before any row is changed or removed, then handed to
            // AnnouncementContent.Bind for each incoming track.
            var existingDownloads = existingTracks
                .Select(AnnouncementContent.DownloadState.Of)
                .ToList();

            // Remove obsolete tracks (matched by sort order)
            var incomingSortOrders = apiResponse.Data.Tracks.Select(t => t.SortOrder).ToHashSet();
            // Example: cached sort orders 0, 1 and 2 with incoming 0, 2 and 3 remove row 1, update
            // rows 0 and 2, and add a new row 3.
            var obsolete = existingTracks
                .Where(e => !incomingSortOrders.Contains(e.SortOrder))
                .ToList();
            if (obsolete.Count > 0)
            {
                _db.CachedAnnouncementTracks.RemoveRange(obsolete);
            }

            // Upsert incoming tracks, preserving downloads (matched by sort order)
            foreach (var track in apiResponse.Data.Tracks)
            {
                // Only rows loaded before the loop are searched, so a row created in an earlier
                // iteration is not found again here.
                var existing = existingTracks.FirstOrDefault(e => e.SortOrder == track.SortOrder);
                if (existing == null)
                {
                    existing = new CachedAnnouncementTrack
                    {
                        AnnouncementId = announcementId,
                        SortOrder = track.SortOrder,
                    };
                    _db.CachedAnnouncementTracks.Add(existing);
                }

                existing.FileName = track.FileName;
                existing.MimeType = track.MimeType;
                existing.FileSizeBytes = track.FileSizeBytes;
                existing.DurationSeconds = track.DurationSeconds;

                // Called after the metadata fields are set, for new and existing rows alike, with
                // the incoming source URL and the earlier download states.
                AnnouncementContent.Bind(existing, track.FileUrl, existingDownloads);
            }

            // Removals, updates and additions go out in one save, so the re-read below sees the
            // final rows.
            await _db.SaveChangesAsync(ct);

            // Update the in-memory track list
            var localTracks = await _db.CachedAnnouncementTracks
                .Where(at => at.AnnouncementId == announcementId)
                .OrderBy(at => at.SortOrder)
                .ToListAsync(ct);
            // Built from the re-read rows in SortOrder order, so the list shows what was stored,
            // including each download status as text.
            State.AnnouncementTracks[announcementId] = localTracks.Select(at => new SyncAnnouncementTrackDto(
                at.FileName, at.DurationSeconds, at.FileSizeBytes, at.SortOrder,
                at.DownloadStatus.ToString(), at.DownloadError)).ToList();

            // The count logged is the server's track count, not the number of stored rows.
            _logger.LogInformation("Synced {Count} tracks " +
                                   "for announcement {Id}", apiResponse.Data.Tracks.Length, announcementId);
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogWarning("Announcement tracks sync failed " +
                               "for {Id}: {Message}", announcementId, ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Rebuilds State from the SQLite cache without using the network. Zones and announcements are
    /// replaced outright. Schedules, playlist tracks and announcement tracks are set only for keys
    /// found in the cache, so keys with no cached rows keep what State already held. Any exception
    /// is logged and the rest of the load is skipped.
    /// </summary>
    private async Task LoadCachedDataFromDbAsync(CancellationToken ct)
    {
        try
        {
            // Load zones
            var zones = await _db.CachedZones.ToListAsync(ct);
            var cachedZoneIds = zones.Select(z => z.Id).ToHashSet();

            // Remove in-memory zones no longer in the DB (prevents stale zone name from persisting)
            var staleKeys = State.Zones.Keys.Where(id => !cachedZoneIds.Contains(id)).ToList();
            foreach (var key in staleKeys)
                State.Zones.Remove(key);

            foreach (var z in zones)
            {
                State.Zones[z.Id] = new ZoneInfoDto(z.Name, z.Volume, z.IsActive, z.AudioDevice, z.AudioOutput,
                    z.AgcPreset, z.FadeDuration);
            }

            // Load schedule blocks
            var blocks = await _db.CachedScheduleBlocks.ToListAsync(ct);
            // One list is stored per zone key, containing that zone's cached blocks.
            foreach (var group in blocks.GroupBy(b => b.ZoneId))
            {
                State.Schedules[group.Key] = group.Select(b => new ScheduleBlockDto(
                    b.Id, b.ZoneId, b.PlaylistId, b.PlaylistName, b.Label,
                    b.StartTime, b.EndTime, b.DaysActive, b.DateFrom, b.DateUntil,
                    b.IsActive, b.ShuffleOnEnd, b.HasPriority, b.ShuffleOnLoad, b.RuleChangeCutsTrack)).ToList();
            }

            // Load announcements
            var anns = await _db.CachedAnnouncements.ToListAsync(ct);
            // Announcements are replaced as a whole list, with their targets parsed back from the
            // stored string.
            State.Announcements = anns.Select(a => new AnnouncementDto(
                a.Id, a.Name, a.StartDate, a.EndDate, a.StartTime, a.EndTime,
                a.DaysActive, a.MusicVolume, a.AnnounceVolume, a.IntervalMinutes,
                a.IsActive, AnnouncementTargets.Parse(a.TargetZoneIds), a.TrackCount)).ToList();

            // Load playlist tracks efficiently using join
            var playlistTracks = await _db.CachedPlaylistTracks
                .Include(pt => pt.Track)
                .OrderBy(pt => pt.SortOrder)
                .ToListAsync(ct);

            foreach (var group in playlistTracks.GroupBy(pt => pt.PlaylistId))
            {
                // A link whose Track navigation is missing gets an empty title and artist, zero
                // duration and a NotDownloaded status.
                State.PlaylistTracks[group.Key] = group.Select(pt => new SyncTrackDto(
                    pt.TrackId,
                    pt.Track?.Title ?? "",
                    pt.Track?.Artist ?? "",
                    pt.Track?.Album,
                    pt.Track?.DurationSeconds ?? 0,
                    pt.Track?.CoverUrl,
                    pt.Track?.FileSizeBytes,
                    pt.SortOrder,
                    (pt.Track?.DownloadStatus ?? DownloadStatus.NotDownloaded).ToString(),
                    pt.Track?.DownloadError)).ToList();
            }

            // Load announcement tracks
            var annTracks = await _db.CachedAnnouncementTracks
                .OrderBy(at => at.SortOrder)
                .ToListAsync(ct);
            foreach (var group in annTracks.GroupBy(at => at.AnnouncementId))
            {
                State.AnnouncementTracks[group.Key] = group.Select(at => new SyncAnnouncementTrackDto(
                    at.FileName, at.DurationSeconds, at.FileSizeBytes, at.SortOrder,
                    at.DownloadStatus.ToString(), at.DownloadError)).ToList();
            }

            // Compute total size
            var allTracks = await _db.CachedTracks.ToListAsync(ct);
            // The size counts every cached track row plus every announcement track and skips rows
            // with unknown size. Example: tracks of 3 MB and of unknown size, plus a 1 MB
            // announcement track, give 4 MB.
            State.TotalTrackSizeBytes = allTracks.Where(t => t.FileSizeBytes.HasValue).Sum(t => t.FileSizeBytes!.Value)
                + annTracks.Where(t => t.FileSizeBytes.HasValue).Sum(t => t.FileSizeBytes!.Value);

            // Load hours
            var config = await _db.GetConfigAsync(ct);
            // An empty or missing cached value leaves State.WorkingHoursJson as it was rather than
            // clearing it.
            if (!string.IsNullOrEmpty(config?.CachedWorkingHoursJson))
                State.WorkingHoursJson = config.CachedWorkingHoursJson;

            // The log line is written only when at least one zone, block or announcement was
            // loaded.
            if (zones.Count > 0 || blocks.Count > 0 || anns.Count > 0)
            {
                _logger.LogInformation("Loaded cached data: {Zones} zones, {Blocks} schedule blocks, {Anns} announcements, {Tracks} tracks",
                    zones.Count, blocks.Count, anns.Count, allTracks.Count);
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning("Failed to load cached data from SQLite: {Message}", ex.Message);
        }
    }

    /// <summary>
    /// Replaces every cached zone with the given list in one save. Failures are only logged, and
    /// State.Zones is not changed here; it is rebuilt on the next cache load.
    /// </summary>
    public async Task PersistZonesAsync(List<CachedZone> zones, CancellationToken ct)
    {
        try
        {
            // Replace all cached zones so stale ones (e.g. renamed/deleted on the backend) are removed
            var existing = await _db.CachedZones.ToListAsync(ct);
            _db.CachedZones.RemoveRange(existing);
            _db.CachedZones.AddRange(zones);
            await _db.SaveChangesAsync(ct);
        }
        catch (Exception ex)
        {
            _logger.LogWarning("Failed to persist zones: {Message}", ex.Message);
        }
    }

    /// <summary>
    /// Completes synchronously. Every entity the context held, including any tracked config row, is
    /// detached, so later queries create fresh instances instead of returning the ones already
    /// tracked.
    /// </summary>
    public Task ResetTrackingAsync(CancellationToken ct = default)
    {
        // Clear the EF change tracker to force fresh reads from the DB.
        // This fixes config updates not being visible after detach + re-pair.
        _db.ChangeTracker.Clear();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Removes cached schedule blocks and zones that are no longer assigned
    /// to this player. This prevents stale data from showing after detach +
    /// re-pair with a different zone.
    /// </summary>
    private async Task CleanupStaleZoneDataAsync(List<Guid> currentZoneIds, CancellationToken ct)
    {
        // Every cached block or zone whose id is not in currentZoneIds is deleted; with an empty
        // list, all cached blocks and zones go. Changes are saved only when something was found.
        // The orphan pass at the end runs even when this cleanup failed, because it sits outside
        // the try.
        try
        {
            var staleBlocks = await _db.CachedScheduleBlocks
                .Where(b => !currentZoneIds.Contains(b.ZoneId))
                .ToListAsync(ct);

            if (staleBlocks.Count > 0)
            {
                _logger.LogInformation("Removing {Count} stale schedule blocks for non-assigned zones", staleBlocks.Count);
                _db.CachedScheduleBlocks.RemoveRange(staleBlocks);
            }

            var staleZones = await _db.CachedZones
                .Where(z => !currentZoneIds.Contains(z.Id))
                .ToListAsync(ct);

            if (staleZones.Count > 0)
            {
                _logger.LogInformation("Removing {Count} stale cached zones: {Names}",
                    staleZones.Count, string.Join(", ", staleZones.Select(z => z.Name)));
                _db.CachedZones.RemoveRange(staleZones);
            }

            if (staleBlocks.Count > 0 || staleZones.Count > 0)
            {
                await _db.SaveChangesAsync(ct);

                // Remove in-memory state for stale zones so they don't linger
                var allStaleZoneIds = staleBlocks.Select(b => b.ZoneId)
                    .Union(staleZones.Select(z => z.Id))
                    .Distinct()
                    .ToList();

                // Both the schedule entry and the zone entry are dropped for each stale id,
                // whether the id came from a block or from a zone row.
                foreach (var zid in allStaleZoneIds)
                {
                    State.Schedules.Remove(zid);
                    State.Zones.Remove(zid);
                }
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning("Stale zone data cleanup failed: {Message}", ex.Message);
        }

        // Also clean up orphaned playlists and their tracks
        await RemoveOrphanedContentAsync(ct);
    }

    /// <summary>
    /// Removes cached playlist-track links and cached tracks that are no longer
    /// referenced by any active schedule block. Keeps track file downloads consistent.
    /// </summary>
    internal async Task RemoveOrphanedContentAsync(CancellationToken ct)
    {
        try
        {
            // Every cached block counts here, active or not, across all zones.
            var activePlaylistIds = await _db.CachedScheduleBlocks
                .Select(b => b.PlaylistId)
                .Distinct()
                .ToListAsync(ct);

            // Keep the playlists a rule-change switch is holding: they end
            // their current track before the new rule's content comes in.
            if (_switches is not null)
            {
                activePlaylistIds = activePlaylistIds.Union(_switches.HeldPlaylists()).ToList();
            }

            // Remove playlist-track links for playlists no longer in any schedule
            var orphanedLinks = await _db.CachedPlaylistTracks
                .Where(pt => !activePlaylistIds.Contains(pt.PlaylistId))
                .ToListAsync(ct);

            // Links are deleted and saved first, so the referenced-track query below runs against
            // the reduced link table.
            if (orphanedLinks.Count > 0)
            {
                _logger.LogInformation("Removing {Count} orphaned playlist-track links", orphanedLinks.Count);
                _db.CachedPlaylistTracks.RemoveRange(orphanedLinks);
                await _db.SaveChangesAsync(ct);

                // Only playlists that lost links are dropped from State. A scheduled or held
                // playlist keeps its list.
                foreach (var pid in orphanedLinks.Select(pt => pt.PlaylistId).Distinct())
                    State.PlaylistTracks.Remove(pid);
            }

            // Remove cached tracks that are no longer referenced by any playlist
            var referencedTrackIds = await _db.CachedPlaylistTracks
                .Select(pt => pt.TrackId)
                .Distinct()
                .ToListAsync(ct);

            // A track survives while any remaining link from any playlist points to it. Only
            // database rows are deleted here. Announcement tracks live in their own table and are
            // not touched.
            var orphanedTracks = await _db.CachedTracks
                .Where(t => !referencedTrackIds.Contains(t.Id))
                .ToListAsync(ct);

            if (orphanedTracks.Count > 0)
            {
                _logger.LogInformation("Removing {Count} orphaned cached tracks", orphanedTracks.Count);
                _db.CachedTracks.RemoveRange(orphanedTracks);
                await _db.SaveChangesAsync(ct);
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning("Orphaned content cleanup failed: {Message}", ex.Message);
        }
    }

    /// <summary>
    /// Has no setter, so the same instance is written by every fetch and load method for the
    /// lifetime of the service.
    /// </summary>
    public SyncState State { get; } = new();

    /// <summary>
    /// Whether the most recent full sync completed every step against the
    /// server. A step that failed after an earlier one succeeded still counts
    /// as not reaching the server.
    /// </summary>
    public bool LastSyncReachedServer { get; private set; } = true;

    /// <summary>
    /// Only the factory, context, download config and logger are required. Each optional
    /// collaborator turns on the part of the sync that uses it.
    /// </summary>
    public SyncService(
        IHttpClientFactory httpClientFactory,
        PlayerDbContext db,
        IOptions<DownloadConfig> downloadConfig,
        ILogger<SyncService> logger,
        LocationClock? locationClock = null,
        LastSyncState? lastSync = null,
        DeliveryTracker? delivery = null,
        DeviceNames? names = null,
        PlaylistSwitchBook? switches = null)
    {
        _httpClientFactory = httpClientFactory;
        _db = db;
        _logger = logger;
        // Track files are expected at DataDirectory/tracks/<track id>, the path
        // SyncPlaylistTracksAsync checks before adopting an existing file.
        _tracksDir = Path.Combine(downloadConfig.Value.DataDirectory, "tracks");
        _locationClock = locationClock;
        _lastSync = lastSync;
        _delivery = delivery;
        _names = names;
        _switches = switches;
    }

    /// <summary>
    /// Asks the server for the revisions now published (one status read, sent
    /// before the data is read). None without a delivery tracker or a player id.
    /// </summary>
    private async Task<StatusSnapshot?> ReadRevisionsAsync(CancellationToken ct)
    {
        // Without a delivery tracker there is nothing to record revisions against, so the status
        // request is skipped entirely.
        if (_delivery is null) return null;
        var config = await _db.GetConfigAsync(ct);
        if (config?.PlayerId is not { } playerId) return null;
        return await FetchSyncStatusAsync(playerId, ct);
    }

    /// <summary>
    /// Reports one step's outcome to the delivery tracker, using the revisions and read time of the
    /// status read that step belongs to. Nothing is recorded when the status read failed, when no
    /// tracker is present or when the scope is empty. The failure reason is passed only for an
    /// unsuccessful step.
    /// </summary>
    private Task RecordAsync(
        StatusSnapshot? status, string kind,
        IReadOnlyCollection<Guid> scopes, bool success, string failure,
        CancellationToken ct)
    {
        if (status is null || _delivery is null || scopes.Count == 0) return Task.CompletedTask;
        return _delivery.RecordSyncAsync(
            status.Revisions, status.ReadAt, kind, scopes, success,
            success ? null : failure, ct);
    }

    /// <summary>
    /// Marks the last successful contact with the server.
    /// </summary>
    private void MarkSynced()
    {
        // Called after any successful read: an announcement list, a schedule, working hours or a
        // status answer.
        _lastSync?.MarkSucceeded();
    }

    /// <summary>
    /// Gives today's date in the location's time zone when a location clock is present, and
    /// otherwise the date in the system's local zone. Near midnight the two can differ: a location
    /// two hours ahead of the device is already on the next date at 23:00 device time.
    /// </summary>
    private DateOnly LocationToday()
        => DateOnly.FromDateTime((_locationClock ?? TimeProvider.System).GetLocalNow().DateTime);

    /// <summary>
    /// Load cached data from SQLite into memory on startup.
    /// This ensures the player has data to play before connecting or doing a full sync.
    /// </summary>
    public async Task LoadCachedAsync(CancellationToken ct = default)
    {
        try
        {
            // This call has its own try, so a failed cache load is logged there and the adhan
            // restore below still runs.
            await LoadCachedDataFromDbAsync(ct);

            // Restore hours/prayer settings
            var config = await _db.GetConfigAsync(ct);
            if (config is not null)
            {
                State.AdhanEnabled = config.AdhanEnabled;
                State.PrayerPauseBefore = config.AdhanPauseBefore;
                State.PrayerResumeAfter = config.AdhanResumeAfter;

                // Load today's cached prayer times. The date is the
                // location's calendar date, never the server's.
                if (config.AdhanEnabled)
                {
                    var today = LocationToday();
                    // Looks up the row for exactly today's date. If none is cached,
                    // TodayPrayerTimes keeps its earlier value.
                    var todayPt = await _db.CachedPrayerTimes
                        .FirstOrDefaultAsync(p => p.Date == today, ct);
                    if (todayPt is not null)
                    {
                        // Sunrise is cached but left out of this map; only the five prayers are
                        // put in.
                        State.TodayPrayerTimes = new Dictionary<string, string>
                        {
                            ["Fajr"] = todayPt.Fajr,
                            ["Dhuhr"] = todayPt.Dhuhr,
                            ["Asr"] = todayPt.Asr,
                            ["Maghrib"] = todayPt.Maghrib,
                            ["Isha"] = todayPt.Isha
                        };
                    }
                }
                else
                {
                    // Adhan being off clears the map. A missing config leaves every prayer field
                    // as it was.
                    State.TodayPrayerTimes = null;
                }
            }

            // Raised even when no config exists, but not when an exception ended the load.
            OnSyncDataChanged?.Invoke("cache-hydrated");
        }
        catch (Exception ex)
        {
            _logger.LogWarning("LoadCachedAsync failed: {Message}", ex.Message);
        }
    }

    /// <summary>
    /// Runs a full sync and returns whether every step reached the server. The order is: cache
    /// load, one status read, schedule and announcement fetches per zone, stale-zone cleanup,
    /// hours, prayer times, then timestamps and total size. The result starts from the status read
    /// and is ANDed with each step, so a failed status read makes the whole sync false even when
    /// every fetch worked. An unpaired or unconfigured player returns false without raising events.
    /// </summary>
    public async Task<bool> SyncAllAsync(CancellationToken ct = default)
    {
        var config = await _db.GetConfigAsync(ct);
        if (config is null || !config.IsPaired)
        {
            _logger.LogWarning("Cannot sync - player not paired");
            return false;
        }

        _logger.LogInformation("Starting full sync for player {PlayerId}...", config.PlayerId);
        // Copied before the cache load, so zone changes from either the cache or the server raise
        // "zones" below.
        var zonesBefore = new Dictionary<Guid, ZoneInfoDto>(State.Zones);
        // A step is only as good as the request it answered: a refused fetch
        // (offline, 4xx, 5xx) and a failed read both mean the server never
        // confirmed this snapshot.
        var reachedServer = false;

        try
        {
            // 1) FIRST: Load cached data from SQLite (instant, offline-first)
            await LoadCachedDataFromDbAsync(ct);

            // 2) THEN: Try to refresh from server (may fail if offline)
            var zoneIds = ParseZoneIds(config.ZoneIds);
            // The ONE sync-status read of this sync: per-zone revisions, location
            // revisions, the server's clock and its time zone. Sent before the
            // data is read - the response can only be too old, never too new.
            var syncStatus = await FetchSyncStatusAsync(config.PlayerId.Value, ct);
            // If the status read failed, the result is already false here, but every fetch still
            // runs so the data is refreshed where possible.
            reachedServer = syncStatus is not null;

            // Announcements are recorded once for all zones after the loop, so one failed fetch
            // marks every zone as failed.
            var announcementsRead = true;
            foreach (var zoneId in zoneIds)
            {
                // Each zone's schedule outcome is recorded against that zone alone, so one zone
                // failing does not mark the others.
                var scheduleRead = await FetchScheduleAsync(zoneId, ct);
                await RecordAsync(syncStatus, "schedule", [zoneId], scheduleRead, ScheduleFailure, ct);
                reachedServer &= scheduleRead;

                // The announcement list is fetched once per zone in this loop, and &= keeps every
                // iteration running after a failure.
                announcementsRead &= await FetchAnnouncementsAsync(zoneId, ct);
            }

            await RecordAsync(syncStatus, "announcement", zoneIds, announcementsRead, AnnouncementFailure, ct);
            reachedServer &= announcementsRead;

            // Remove stale schedule blocks and zones no longer assigned
            await CleanupStaleZoneDataAsync(zoneIds, ct);

            // Hours and prayer times are recorded against the location from the status read. With
            // no status, or a status that carries no location, the scope is empty and nothing is
            // recorded.
            var hoursRead = await FetchHoursAsync(ct);
            await RecordAsync(syncStatus, "hours", LocationScope(syncStatus), hoursRead, HoursFailure, ct);
            reachedServer &= hoursRead;

            var prayerRead = await FetchPrayerTimesAsync(ct);
            await RecordAsync(syncStatus, "prayer_times", LocationScope(syncStatus), prayerRead, PrayerFailure, ct);
            reachedServer &= prayerRead;

            // Timestamps are taken only from a successful read; a failed read leaves the previous
            // values in place.
            if (syncStatus is not null) State.LastSyncTimestamps = syncStatus.Timestamps;

            // Compute total size
            var allCachedTracks = await _db.CachedTracks.ToListAsync(ct);
            var annCachedTracks = await _db.CachedAnnouncementTracks.ToListAsync(ct);
            // Same sum as in the cache load: cached tracks plus announcement tracks, skipping rows
            // of unknown size.
            State.TotalTrackSizeBytes = allCachedTracks
                .Where(t => t.FileSizeBytes.HasValue)
                .Sum(t => t.FileSizeBytes!.Value)
                + annCachedTracks
                .Where(t => t.FileSizeBytes.HasValue)
                .Sum(t => t.FileSizeBytes!.Value);

            // Megabytes come from integer division by 1024 twice, so 1,572,864 bytes logs as 1.
            _logger.LogInformation("Full sync completed ({Outcome}): {ScheduleCount} zone schedules, {AnnCount} announcements, hours: {HasHours}, totalSize: {Size}MB",
                reachedServer ? "every step reached the server" : "some steps failed",
                State.Schedules.Count, State.Announcements.Count,
                State.WorkingHoursJson != null,
                State.TotalTrackSizeBytes / 1024 / 1024);
        }
        catch (Exception ex)
        {
            // An exception turns the whole sync into a failure, even if earlier steps succeeded.
            reachedServer = false;
            _logger.LogError("Full sync failed: {Message}", ex.Message);
        }

        // Signal a zone change only when zone state actually changed during
        // sync, so that running playback is not reset on every sync.
        if (!ZonesEqual(zonesBefore, State.Zones))
        {
            OnSyncDataChanged?.Invoke("zones");
        }

        // Set before "sync-completed" is raised, so handlers see this sync's outcome.
        LastSyncReachedServer = reachedServer;
        OnSyncDataChanged?.Invoke("sync-completed");
        return reachedServer;
    }

    /// <summary>
    /// The maps are equal when the counts match and every key of a exists in b with a value equal
    /// under ZoneInfoDto's == operator. The count check ensures b has no extra keys.
    /// </summary>
    private static bool ZonesEqual(Dictionary<Guid, ZoneInfoDto> a, Dictionary<Guid, ZoneInfoDto> b)
    {
        if (a.Count != b.Count) return false;
        return a.All(kv => b.TryGetValue(kv.Key, out var other) && other == kv.Value);
    }

    /// <summary>
    /// The location scope of a status read. None when the read failed or
    /// carries no location.
    /// </summary>
    private static IReadOnlyCollection<Guid> LocationScope(StatusSnapshot? status)
        => status is not null && status.LocationId != Guid.Empty ? [status.LocationId] : [];

    /// <summary>
    /// Builds a new client on each call from the named "PlayerApi" registration, so the relative
    /// request paths used here resolve against that client's base address. Returns null when no
    /// config or no JWT is stored, which every caller treats as a failed read.
    /// </summary>
    private async Task<HttpClient?> CreateAuthenticatedClientAsync(CancellationToken ct)
    {
        var config = await _db.GetConfigAsync(ct);
        if (config is null || string.IsNullOrEmpty(config.JwtToken))
        {
            _logger.LogWarning("Cannot create authenticated HTTP client - no JWT");
            return null;
        }

        var client = _httpClientFactory.CreateClient("PlayerApi");
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", config.JwtToken);
        // Each request may take at most 15 seconds. A timeout surfaces as an exception that the
        // calling fetch catches and turns into a failure.
        client.Timeout = TimeSpan.FromSeconds(15);
        return client;
    }

    /// <summary>
    /// Splits the stored comma-separated zone list, trims each entry and drops entries that do not
    /// parse as GUIDs. Example: "&lt;id1&gt;, ,abc,&lt;id2&gt;" yields id1 and id2. Null or empty
    /// input yields an empty list.
    /// </summary>
    private static List<Guid> ParseZoneIds(string? zoneIdsStr)
    {
        if (string.IsNullOrEmpty(zoneIdsStr)) return [];
        return zoneIdsStr.Split(',', StringSplitOptions.RemoveEmptyEntries)
            .Select(s => Guid.TryParse(s.Trim(), out var id) ? id : Guid.Empty)
            .Where(id => id != Guid.Empty)
            .ToList();
    }

    /// <summary>
    /// Single-step hours sync, recorded against the location of its own status read.
    /// </summary>
    public async Task SyncHoursAsync(CancellationToken ct = default)
    {
        var status = await ReadRevisionsAsync(ct);
        var read = await FetchHoursAsync(ct);
        await RecordAsync(status, "hours", LocationScope(status), read, HoursFailure, ct);
    }

    /// <summary>
    /// Reads the location's working-hours string and stores it in State and in the tracked config
    /// row for offline use. No configured location counts as success with nothing to read. A
    /// response without Data sets and persists null hours but still returns true.
    /// </summary>
    private async Task<bool> FetchHoursAsync(CancellationToken ct)
    {
        try
        {
            // The config row is tracked so that the CachedWorkingHoursJson change below is written
            // by SaveChangesAsync.
            var config = await _db.GetConfigAsync(ct,track: true);
            if (config?.LocationId is null) return true;

            var client = await CreateAuthenticatedClientAsync(ct);
            if (client is null) return false;

            var response = await client.GetAsync($"/api/locations/{config.LocationId}/working-hours", ct);
            if (!response.IsSuccessStatusCode)
            {
                _logger.LogWarning("Failed to fetch working hours: {Status}", response.StatusCode);
                return false;
            }

            var json = await response.Content.ReadAsStringAsync(ct);
            var apiResponse = JsonSerializer.Deserialize<ApiResponse<WorkingHoursResponse>>(json, JsonOpts);

            State.WorkingHoursJson = apiResponse?.Data?.WorkingHours;
            State.HasFetchedWorkingHours = true;
            MarkSynced();
            _logger.LogInformation("Synced working hours for location {LocationId}", config.LocationId);

            // Persist hours to SQLite config for offline access
            config.CachedWorkingHoursJson = State.WorkingHoursJson;
            // A failed save throws into the catch below, so the step fails even though State
            // already holds the new hours.
            await _db.SaveChangesAsync(ct);

            OnSyncDataChanged?.Invoke("hours");
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError("Working hours sync failed: {Message}", ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Single-step prayer sync, recorded against the location of its own status read.
    /// </summary>
    public async Task SyncPrayerTimesAsync(CancellationToken ct = default)
    {
        var status = await ReadRevisionsAsync(ct);
        var read = await FetchPrayerTimesAsync(ct);
        await RecordAsync(status, "prayer_times", LocationScope(status), read, PrayerFailure, ct);
    }

    /// <summary>
    /// Fetches the location's adhan settings and prayer times. The settings
    /// endpoint carries the enabled flag and the pause buffers. When adhan is
    /// off, the state is reset and the cached prayer times are cleared.
    /// </summary>
    private async Task<bool> FetchPrayerTimesAsync(CancellationToken ct)
    {
        try
        {
            _logger.LogInformation("SyncPrayerTimesAsync invoked - fetching adhan settings from backend");

            // The config row is tracked: step 1 saves the adhan fields on it, and steps 2 and 4
            // read them back.
            var config = await _db.GetConfigAsync(ct, track: true);
            // No configured location means nothing to read, which counts as success.
            if (config?.LocationId is null) return true;

            var client = await CreateAuthenticatedClientAsync(ct);
            if (client is null)
            {
                _logger.LogWarning("SyncPrayerTimesAsync: no authenticated client (offline?) - skipping");
                return false;
            }

            // Step 1: Settings - enabled switch and pauses.
            var settingsRead = false;
            // When this request fails, the flags already stored in config decide whether prayer
            // times are still read below.
            var settingsResponse = await client.GetAsync($"/api/locations/{config.LocationId}/adhan", ct);
            if (settingsResponse.IsSuccessStatusCode)
            {
                var settingsJson = await settingsResponse.Content.ReadAsStringAsync(ct);
                var settingsApiResponse = JsonSerializer.Deserialize<ApiResponse<AdhanSettingsDto>>(settingsJson, JsonOpts);

                if (settingsApiResponse?.Data is { } settings)
                {
                    config.AdhanEnabled = settings.Enabled;
                    config.AdhanPauseBefore = settings.PauseBefore;
                    config.AdhanResumeAfter = settings.ResumeAfter;
                    await _db.SaveChangesAsync(ct);
                    settingsRead = true;
                }
            }

            // settingsRead becomes the method's result in both later branches, so a failed
            // settings read reports false even when prayer times were read.
            if (!settingsRead)
            {
                _logger.LogWarning("Failed to fetch adhan settings: {Status}", settingsResponse.StatusCode);
            }

            // Step 2: if adhan is explicitly disabled, clear local state and skip the
            // prayer-times call. Backend flipped it off.
            if (!config.AdhanEnabled)
            {
                _logger.LogInformation("Prayer times DISABLED at backend - clearing local state and notifying UI");
                State.AdhanEnabled = false;
                State.TodayPrayerTimes = null;
                State.PrayerPauseBefore = config.AdhanPauseBefore;
                State.PrayerResumeAfter = config.AdhanResumeAfter;

                // Remove cached prayer times from DB so no stale offline playback
                var cachedPrayerTimes = await _db.CachedPrayerTimes.ToListAsync(ct);
                if (cachedPrayerTimes.Count > 0)
                {
                    _db.CachedPrayerTimes.RemoveRange(cachedPrayerTimes);
                    await _db.SaveChangesAsync(ct);
                }

                OnSyncDataChanged?.Invoke("prayer-times");
                // Returns the settings outcome alone, since with adhan off there is no
                // prayer-times read that could fail.
                return settingsRead;
            }

            // Step 3: Prayer times
            var ptResponse = await client.GetAsync($"/api/locations/{config.LocationId}/prayer-times?days=40", ct);
            if (!ptResponse.IsSuccessStatusCode)
            {
                _logger.LogWarning("Failed to fetch prayer times: {Status}", ptResponse.StatusCode);
                return false;
            }

            var ptJson = await ptResponse.Content.ReadAsStringAsync(ct);
            var ptApiResponse = JsonSerializer.Deserialize<ApiResponse<List<PrayerTimeSyncDto>>>(ptJson, JsonOpts);

            // An empty or missing list leaves the existing cache in place instead of wiping it. A
            // non-empty list replaces the whole table with the days that came back.
            if (ptApiResponse?.Data != null && ptApiResponse.Data.Count > 0)
            {
                // Persist into SQLite - full replacement.
                _db.CachedPrayerTimes.RemoveRange(await _db.CachedPrayerTimes.ToListAsync(ct));
                _db.CachedPrayerTimes.AddRange(ptApiResponse.Data.Select(p => new CachedPrayerTime
                { Date = p.Date, Fajr = p.Fajr, Sunrise = p.Sunrise,
                  Dhuhr = p.Dhuhr, Asr = p.Asr, Maghrib = p.Maghrib, Isha = p.Isha }));
                await _db.SaveChangesAsync(ct);

                _logger.LogInformation("Synced {Count} prayer time days", ptApiResponse.Data.Count);
            }

            // Step 4: Always update in-memory state AND notify.
            // Backend confirmed adhan is enabled - even if our local flag was false before,
            // we must propagate the change so the UI and the schedule engine pick it up.
            _logger.LogInformation("Prayer times ENABLED at backend - updating local state and notifying UI");
            // State takes its adhan values from config, which holds either the settings just read
            // or the earlier stored ones.
            State.AdhanEnabled = config.AdhanEnabled;
            State.PrayerPauseBefore = config.AdhanPauseBefore;
            State.PrayerResumeAfter = config.AdhanResumeAfter;

            // Load today's prayer times for immediate use. The date is the
            // location's calendar date, never the server's.
            var today = LocationToday();
            // Same lookup as the cache load: only exactly today's row is used, and when none is
            // cached TodayPrayerTimes keeps its previous value.
            var todayPt = await _db.CachedPrayerTimes
                .FirstOrDefaultAsync(p => p.Date == today, ct);
            if (todayPt is not null)
            {
                State.TodayPrayerTimes = new Dictionary<string, string>
                {
                    ["Fajr"] = todayPt.Fajr,
                    ["Dhuhr"] = todayPt.Dhuhr,
                    ["Asr"] = todayPt.Asr,
                    ["Maghrib"] = todayPt.Maghrib,
                    ["Isha"] = todayPt.Isha
                };

                _logger.LogInformation("Prayer times synced: Fajr={Fajr}, Maghrib={Maghrib}", todayPt.Fajr, todayPt.Maghrib);
            }

            OnSyncDataChanged?.Invoke("prayer-times");
            return settingsRead;
        }
        catch (Exception ex)
        {
            _logger.LogError("Prayer times sync failed: {Message}", ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Single-step schedule sync, recorded against this zone only.
    /// </summary>
    public async Task SyncScheduleAsync(Guid zoneId, CancellationToken ct = default)
    {
        var status = await ReadRevisionsAsync(ct);
        var read = await FetchScheduleAsync(zoneId, ct);
        await RecordAsync(status, "schedule", [zoneId], read, ScheduleFailure, ct);
    }

    /// <summary>
    /// Reads one zone's schedule blocks, replaces State.Schedules and the cached rows for that
    /// zone, then syncs every distinct playlist the blocks name. Returns true only when the
    /// schedule and all its playlists were read. Persistence failures are only logged and do not
    /// change the result.
    /// </summary>
    private async Task<bool> FetchScheduleAsync(Guid zoneId, CancellationToken ct)
    {
        try
        {
            var client = await CreateAuthenticatedClientAsync(ct);
            if (client is null) return false;

            var response = await client.GetAsync($"/api/zones/{zoneId}/schedule", ct);
            if (!response.IsSuccessStatusCode)
            {
                _logger.LogWarning("Failed to fetch schedule for zone {ZoneId}: {Status}", zoneId, response.StatusCode);
                return false;
            }

            var json = await response.Content.ReadAsStringAsync(ct);
            var apiResponse = JsonSerializer.Deserialize<ApiResponse<List<ScheduleBlockDto>>>(json, JsonOpts);

            if (apiResponse?.Data == null) return false;

            // State is set before persisting, so memory holds the new schedule even if the save
            // fails.
            State.Schedules[zoneId] = apiResponse.Data;
            MarkSynced();
            _logger.LogInformation("Synced {Count} schedule blocks for zone {ZoneId}", apiResponse.Data.Count, zoneId);

            // Persist schedule blocks to SQLite
            await PersistScheduleBlocksAsync(zoneId, apiResponse.Data, ct);

            // Also fetch tracks and cache audio for ALL playlists in the schedule.
            // An unread playlist counts as a failure.
            var tracksRead = true;
            // Distinct ensures a playlist used by several blocks is fetched once, and &= keeps
            // fetching after a failure.
            foreach (var playlistId in apiResponse.Data.Select(b => b.PlaylistId).Distinct())
            {
                tracksRead &= await SyncPlaylistTracksAsync(client, playlistId, ct);
            }

            // Remove orphaned playlists + tracks (no longer in any schedule) -
            // but only once every playlist of this zone was read: on a
            // partial failure the orphan pass would otherwise remove the
            // playlist-track link of a schedule it simply did not manage to
            // load on this round.
            if (tracksRead)
            {
                await RemoveOrphanedContentAsync(ct);
            }

            // Raised even after a partial playlist failure, because the block list itself was
            // replaced.
            OnSyncDataChanged?.Invoke("schedule");
            return tracksRead;
        }
        catch (Exception ex)
        {
            _logger.LogError("Schedule sync failed for zone {ZoneId}: {Message}", zoneId, ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Replaces only this zone's cached blocks and leaves other zones' rows alone. All new rows
    /// share one UpdatedAt value.
    /// </summary>
    private async Task PersistScheduleBlocksAsync(Guid zoneId, List<ScheduleBlockDto> blocks, CancellationToken ct)
    {
        try
        {
            // Remove existing blocks for this zone
            var existing = await _db.CachedScheduleBlocks
                .Where(b => b.ZoneId == zoneId)
                .ToListAsync(ct);
            _db.CachedScheduleBlocks.RemoveRange(existing);

            var now = DateTime.UtcNow;
            _db.CachedScheduleBlocks.AddRange(blocks.Select(b =>
            {
                var entity = b.ToCached();
                entity.UpdatedAt = now;
                return entity;
            }));

            await _db.SaveChangesAsync(ct);
        }
        catch (Exception ex)
        {
            _logger.LogWarning("Failed to persist schedule blocks: {Message}", ex.Message);
        }
    }

    /// <summary>
    /// Rebuilds one playlist's links from the server and upserts each track row by id, keeping
    /// download progress where the source is unchanged. Returns false on a refused request, missing
    /// Data or any exception. Returns true after one save and a refresh of State.PlaylistTracks for
    /// this playlist.
    /// </summary>
    internal async Task<bool> SyncPlaylistTracksAsync(HttpClient client, Guid playlistId, CancellationToken ct)
    {
        try
        {
            var response = await client.GetAsync($"/api/playlists/{playlistId}/tracks", ct);
            if (!response.IsSuccessStatusCode)
            {
                _logger.LogWarning("Failed to fetch tracks for playlist {PlaylistId}: {Status}", playlistId, response.StatusCode);
                return false;
            }

            var json = await response.Content.ReadAsStringAsync(ct);
            var apiResponse = JsonSerializer.Deserialize<ApiResponse<List<PlaylistTrackDto>>>(json, JsonOpts);

            if (apiResponse?.Data == null) return false;

            // Remove old playlist-track links
            var existingLinks = await _db.CachedPlaylistTracks
                .Where(pt => pt.PlaylistId == playlistId)
                .ToListAsync(ct);
            // All old links are removed and new ones added with the server's sort order, so after
            // the save the link set mirrors the response.
            _db.CachedPlaylistTracks.RemoveRange(existingLinks);

            // Upsert tracks and create new links
            foreach (var t in apiResponse.Data)
            {
                // FindAsync also returns a row the context already tracks, including one added
                // earlier in this loop, so a track listed twice gets a single row.
                var existing = await _db.CachedTracks.FindAsync([t.Id], ct);
                if (existing != null)
                {
                    // Compare against the last accepted source before the row
                    // is overwritten with the server's values.
                    var sourceChanged = existing.FileUrl.HasChanged(t.FileUrl);
                    // A source change also counts as a size change.
                    var sizeChanged = sourceChanged || existing.FileSizeBytes != t.FileSizeBytes;

                    existing.Pin();
                    existing.Title = t.Title;
                    existing.Artist = t.Artist;
                    existing.Album = t.Album;
                    existing.PrimaryGenre = t.PrimaryGenre;
                    existing.DurationSeconds = t.DurationSeconds;
                    existing.CoverUrl = t.CoverUrl;
                    existing.FileUrl = t.FileUrl;
                    existing.Vendor = t.Vendor;
                    existing.RequiresLicense = t.RequiresLicense;
                    existing.Bpm = t.Bpm;
                    existing.CamelotKey = t.CamelotKey;
                    existing.Vocal = t.Vocal;
                    existing.FileSizeBytes = t.FileSizeBytes;
                    existing.UpdatedAt = DateTime.UtcNow;
                    // The source moved: a download that has not finished starts
                    // over against the new source once a (re)download may start
                    // (a recoverable error or a pending retry); a recorded
                    // permanent failure is settled, and an active download must
                    // not be restarted under its own feet.
                    if (sourceChanged && existing.DownloadStatus != DownloadStatus.Downloaded)
                    {
                        // Example: a Failed track whose URL changed becomes NotDownloaded, with no
                        // error and zero retries. A track in any other unfinished status only has
                        // its retries reset and keeps its status.
                        existing.RetryCount = 0;
                        if (existing.DownloadStatus is DownloadStatus.Failed or DownloadStatus.NotDownloaded)
                        {
                            existing.DownloadStatus = DownloadStatus.NotDownloaded;
                            existing.DownloadError = null;
                        }
                    }
                    else if (sizeChanged && existing.DownloadStatus == DownloadStatus.Downloaded)
                    {
                        // Reached for a Downloaded track whose size or source changed, since a
                        // source change on a Downloaded track falls through the first branch.
                        // Retries and error are cleared, but the status stays Downloaded.
                        existing.RetryCount = 0;
                        existing.DownloadError = null;
                    }
                }
                else
                {
                    // New rows start from the server's fields. The download status keeps the
                    // entity's default unless a matching file is found on disk.
                    var track = new CachedTrack
                    {
                        Id = t.Id,
                        Title = t.Title,
                        Artist = t.Artist,
                        Album = t.Album,
                        PrimaryGenre = t.PrimaryGenre,
                        DurationSeconds = t.DurationSeconds,
                        CoverUrl = t.CoverUrl,
                        FileUrl = t.FileUrl,
                        Vendor = t.Vendor,
                        RequiresLicense = t.RequiresLicense,
                        Bpm = t.Bpm,
                        CamelotKey = t.CamelotKey,
                        Vocal = t.Vocal,
                        FileSizeBytes = t.FileSizeBytes
                    };

                    // Check if file already exists on disk
                    var expectedPath = Path.Combine(_tracksDir, t.Id.ToString());
                    if (File.Exists(expectedPath))
                    {
                        var fi = new FileInfo(expectedPath);
                        // A file is adopted when the server gives no size or the sizes match
                        // exactly. For example, a 4,200,000-byte file against a stated 5,000,000
                        // is left for download.
                        if (!t.FileSizeBytes.HasValue || fi.Length == t.FileSizeBytes.Value)
                        {
                            track.Adopt(expectedPath, t.FileUrl, fi.Length);
                            track.DownloadStatus = DownloadStatus.Downloaded;
                            // Only the first 8 characters of the id are logged.
                            _logger.LogDebug("Track {Id} found on disk ({Size}), marking as downloaded",
                                t.Id.ToString()[..8], fi.Length);
                        }
                    }

                    _db.CachedTracks.Add(track);
                }

                _db.CachedPlaylistTracks.Add(new CachedPlaylistTrack
                {
                    PlaylistId = playlistId,
                    TrackId = t.Id,
                    SortOrder = t.SortOrder
                });
            }

            // One save commits the link removals, the track upserts and the new links together.
            await _db.SaveChangesAsync(ct);

            // Update in-memory track list
            State.PlaylistTracks[playlistId] = apiResponse.Data.Select(t =>
            {
                // The status comes from the context's local tracked rows, so it reflects the
                // upsert just saved. A track not found there shows as NotDownloaded.
                var localTrack = _db.CachedTracks.Local.FirstOrDefault(c => c.Id == t.Id);
                return new SyncTrackDto(t.Id, t.Title, t.Artist, t.Album,
                    t.DurationSeconds, t.CoverUrl, t.FileSizeBytes, t.SortOrder,
                    (localTrack?.DownloadStatus ?? DownloadStatus.NotDownloaded).ToString(),
                    localTrack?.DownloadError);
            }).ToList();

            _logger.LogInformation("Synced {Count} tracks for playlist {PlaylistId}", apiResponse.Data.Count, playlistId);
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogWarning("Playlist tracks sync failed for {PlaylistId}: {Message}", playlistId, ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Refreshes the server-side sync status.
    /// Returns true only when the server answered.
    /// </summary>
    public async Task<bool> SyncStatusAsync(CancellationToken ct = default)
    {
        var config = await _db.GetConfigAsync(ct);
        // Without a stored player id there is no status endpoint to ask, so the result is false.
        if (config?.PlayerId is not { } playerId) return false;
        return await FetchSyncStatusAsync(playerId, ct) is not null;
    }

    /// <summary>
    /// Reads the status endpoint once. Server clock, time zone, device names,
    /// announcement timing and the zone and location revisions all come from
    /// this one answer. Offline, the status is simply null.
    /// </summary>
    private async Task<StatusSnapshot?> FetchSyncStatusAsync(Guid playerId, CancellationToken ct)
    {
        try
        {
            var client = await CreateAuthenticatedClientAsync(ct);
            if (client is null) return null;

            // Taken before the request is sent, so the recorded read time never falls after the
            // server produced its answer. The delivery tracker's clock is used when present.
            var readAt = _delivery?.UtcNow ?? DateTime.UtcNow;
            var response = await client.GetAsync($"/api/players/{playerId}/sync/status", ct);
            if (!response.IsSuccessStatusCode) return null;

            var json = await response.Content.ReadAsStringAsync(ct);
            var apiResponse = JsonSerializer.Deserialize<ApiResponse<SyncStatusResponse>>(json, JsonOpts);
            if (apiResponse?.Data is not { } data) return null;

            _locationClock?.Apply(data.TimeZone, "sync status");

            if (_names is not null)
            {
                var config = await _db.GetConfigAsync(ct);
                // Names are applied only while the device is still paired with the player that was
                // asked, so an answer arriving after a re-pair is not applied to the new pairing.
                if (config?.IsPaired == true && config.PlayerId == playerId)
                {
                    _names.Apply(data.DeviceName, data.OrganizationName, data.LocationName);
                }
            }

            // Failures other than cancellation are logged inside this call and do not fail the
            // status read.
            await KeepAnnouncementTimingAsync(data.AnnouncementTiming, ct);

            MarkSynced();

            // Keys combine the kind with the server's key, such as "schedule:<zone id>" and
            // "announcement:<key>", plus "hours" when present. Values pass through unchanged.
            var timestamps = new Dictionary<string, long>();
            if (data.Schedule is not null)
                foreach (var kvp in data.Schedule)
                    timestamps[$"schedule:{kvp.Key}"] = kvp.Value;
            if (data.Announcements is not null)
                foreach (var kvp in data.Announcements)
                    timestamps[$"announcement:{kvp.Key}"] = kvp.Value;
            if (data.Hours is not null) timestamps["hours"] = data.Hours.Value;

            // A missing revisions list becomes an empty list, never null.
            var revisions = data.Revisions as IReadOnlyList<SyncRevisionEntry> ?? [];
            var snapshot = new StatusSnapshot(timestamps, revisions, readAt, data.LocationId);
            if (_delivery is not null)
            {
                _delivery.NoteRequested(revisions);

                // Server time is in Unix milliseconds; zero or negative values are ignored.
                if (data.ServerTime > 0)
                    _delivery.NoteServerTime(DateTimeOffset.FromUnixTimeMilliseconds(data.ServerTime));

                // Recorded with the snapshot just built, so the time-zone outcome shares this
                // read's revisions and location.
                await RecordTimeZoneAsync(snapshot, data.TimeZone, ct);
            }

            return snapshot;
        }
        catch (Exception ex)
        {
            _logger.LogWarning("Failed to fetch sync status: {Message}", ex.Message);
            return null;
        }
    }

    /// <summary>
    /// Keeps the announcement timing of a status answer in the device config.
    /// A value outside the limits is not kept, and an unchanged one is not
    /// written again.
    /// </summary>
    private async Task KeepAnnouncementTimingAsync(AnnouncementTimingDto? sent, CancellationToken ct)
    {
        if (sent is null) return;

        // Validity is decided by AnnouncementTiming.IsValid. An invalid triple leaves the stored
        // timing as it was.
        var timing = new AnnouncementTiming(sent.DuckSeconds, sent.HoldSeconds, sent.RestoreSeconds);
        if (!timing.IsValid)
        {
            _logger.LogWarning(
                "Sync status: announcement timing {Timing} is outside the limits - not kept", timing);
            return;
        }

        try
        {
            var config = await _db.GetConfigAsync(ct, track: true);
            if (config is null) return;
            // Unchanged values skip the save, so repeated status reads do not rewrite the config.
            if (config.AnnouncementDuckSeconds == timing.DuckSeconds
                && config.AnnouncementHoldSeconds == timing.HoldSeconds
                && config.AnnouncementRestoreSeconds == timing.RestoreSeconds) return;

            config.AnnouncementDuckSeconds = timing.DuckSeconds;
            config.AnnouncementHoldSeconds = timing.HoldSeconds;
            config.AnnouncementRestoreSeconds = timing.RestoreSeconds;
            await _db.SaveChangesAsync(ct);
            _logger.LogInformation(
                "Announcement timing kept: duck {Duck}s, hold {Hold}s, restore {Restore}s",
                timing.DuckSeconds, timing.HoldSeconds, timing.RestoreSeconds);
        }
        // Cancellation is a shutdown signal, not a read error: let it pass.
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            _logger.LogWarning("Failed to keep the announcement timing: {Message}", ex.Message);
        }
    }

    /// <summary>
    /// Records whether the device's clock runs in the location's time zone.
    /// </summary>
    private Task RecordTimeZoneAsync(StatusSnapshot status, string? timeZone, CancellationToken ct)
    {
        // Nothing is recorded without a location clock or when the server sent no time zone.
        if (_locationClock is null || string.IsNullOrWhiteSpace(timeZone)) return Task.CompletedTask;

        // Only the server's value is trimmed, and the match is ordinal: a trailing space is
        // tolerated, but a difference in letter case counts as a mismatch.
        var installed = string.Equals(
            _locationClock.TimeZoneId,
            timeZone.Trim(),
            StringComparison.Ordinal);

        // Success means the installed zone equals the server's zone. The failure text names the
        // server's zone.
        return RecordAsync(
            status, "timezone", LocationScope(status), installed,
            "time zone " + timeZone + " is unknown on this device", ct);
    }

    // These records mirror the backend's ApiResponse<T>/PagedApiResponse<T>.

    private sealed record StatusSnapshot(
        Dictionary<string, long> Timestamps,
        IReadOnlyList<SyncRevisionEntry> Revisions,
        DateTime ReadAt,
        // The location of this read's revisions.
        Guid LocationId);

    /// <summary>
    /// The fetches here look only at Data. Error is kept as a raw JSON element.
    /// </summary>
    internal record ApiResponse<T>(bool Success, T? Data, JsonElement? Error);
    internal record PagedApiResponse<T>(List<T>? Data, PaginationInfo? Pagination);
    internal record PaginationInfo(int Page, int PageSize, int TotalItems);
    private record WorkingHoursResponse(string? WorkingHours);
    private record PlaylistTrackDto(Guid Id, string Title, string Artist, string? Album,
        string? PrimaryGenre, int DurationSeconds, string? CoverUrl, string? FileUrl, string? WaveformUrl,
        string? Vendor, bool RequiresLicense, int SortOrder, int? Bpm, string? CamelotKey, string? Vocal, long? FileSizeBytes);
    private record AnnouncementDetailDto(Guid Id, string Name, AnnouncementTrackDetailDto[]? Tracks);
    private record AnnouncementTrackDetailDto(int SortOrder, Guid? TrackId, string? FileUrl, string? FileName, string? MimeType, long? FileSizeBytes, int DurationSeconds);
    private record AdhanSettingsDto(bool Enabled, string City, int Method, string? Tune,
        int PauseBefore, int ResumeAfter, double? Latitude, double? Longitude);
    /// <summary>
    /// Times are kept as the strings the server sends and are stored unparsed.
    /// </summary>
    private record PrayerTimeSyncDto(DateOnly Date, string? Fajr, string? Sunrise, string? Dhuhr, string? Asr,
        string? Maghrib, string? Isha);
    /// <summary>
    /// Deserialized through this constructor. Members the JSON omits take their default values, and
    /// the nullable dictionaries and lists are null-checked where they are used.
    /// </summary>
    private record SyncStatusResponse(
        Guid PlayerId,
        Guid LocationId,
        List<Guid> ZoneIds,
        Dictionary<string, long>? Schedule,
        Dictionary<string, long>? Announcements,
        long? Hours,
        long ServerTime,
        string? TimeZone = null,
        List<SyncRevisionEntry>? Revisions = null,
        string? DeviceName = null,
        string? LocationName = null,
        string? OrganizationName = null,
        AnnouncementTimingDto? AnnouncementTiming = null);

    /// <summary>
    /// Seconds for each phase, checked against limits by AnnouncementTiming before they are kept.
    /// </summary>
    private record AnnouncementTimingDto(int DuckSeconds, int HoldSeconds, int RestoreSeconds);

    /// <summary>
    /// JSON names are matched to these camelCase property names case-sensitively, because no
    /// case-insensitive option is set. WhenWritingNull affects serialization only. Being internal,
    /// these options are shared with other code in the assembly that reads these responses.
    /// </summary>
    internal static readonly JsonSerializerOptions JsonOpts = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
    };
}
