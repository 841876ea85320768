using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Scheduling;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Services;

/// <summary>
/// Turns <see cref="PlaybackBlockState"/> into action - and lifts the block
/// again when it goes away. On a block it stops all playback; once the block
/// clears it tells the schedule engine to resolve what must be playing right
/// now. Driven by the state's own changed event, so recovery needs no waiting
/// for the next poll.
/// <para>
/// The same path also handles the per-playlist <see cref="UnplayablePlaylistState"/>:
/// a zone currently playing a newly unplayable playlist is stopped, and once a
/// listed playlist is lifted off the set the engine resolves so a zone scheduled
/// for it picks up again - exactly like lifting a subscription block.
/// </para>
/// </summary>
public sealed class PlaybackBlockGuard : IHostedService
{
    private readonly PlaybackBlockState _block;
    private readonly UnplayablePlaylistState _unplayable;
    private readonly IServiceProvider _services;
    private readonly ILogger<PlaybackBlockGuard> _logger;
    /// <summary>
    /// Serialises both handlers, so a stop-all and a schedule resolve never run at the same time.
    /// </summary>
    private readonly SemaphoreSlim _gate = new(1, 1);
    /// <summary>
    /// The set as last acted on, compared with the current one to find lifted entries. It is seeded
    /// at start, so the set restored from disk does not count as newly lifted.
    /// </summary>
    private IReadOnlySet<Guid> _appliedUnplayable = new HashSet<Guid>();

    public PlaybackBlockGuard(
        PlaybackBlockState block,
        UnplayablePlaylistState unplayable,
        IServiceProvider services,
        ILogger<PlaybackBlockGuard> logger)
    {
        _block = block;
        _unplayable = unplayable;
        _services = services;
        _logger = logger;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        // Snapshot taken before subscribing, so only changes after startup are diffed.
        _appliedUnplayable = _unplayable.PlaylistIds;
        _block.Changed += OnBlockChanged;
        _unplayable.Changed += OnUnplayableChanged;
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        _block.Changed -= OnBlockChanged;
        _unplayable.Changed -= OnUnplayableChanged;
        return Task.CompletedTask;
    }

    // The events are raised on the reporting caller's thread; handling on the
    // threadpool keeps audio work off it.
    private void OnBlockChanged() => _ = Task.Run(ApplyCurrentStateAsync);

    private void OnUnplayableChanged() => _ = Task.Run(ApplyUnplayableAsync);

    private async Task ApplyUnplayableAsync()
    {
        await _gate.WaitAsync();
        try
        {
            var current = _unplayable.PlaylistIds;
            // Lifted entries are computed and recorded before the block check. A change during a
            // block is absorbed there, and clearing the block resolves the schedule anyway.
            var lifted = _appliedUnplayable.Any(id => !current.Contains(id));
            _appliedUnplayable = current;

            // A subscription block owns playback while it lasts.
            if (_block.IsBlocked)
            {
                return;
            }

            // An empty set has nothing to stop, so the zone list is not read.
            if (current.Count > 0)
            {
                var audio = _services.GetService<IAudioEngine>();
                if (audio is null)
                {
                    _logger.LogWarning("Unplayable playlists changed but no IAudioEngine registered - nothing to stop");
                }
                else
                {
                    foreach (var zoneId in await ReadZoneIdsAsync())
                    {
                        // A zone with no playback info or no playlist is left alone.
                        if (audio.GetPlaybackInfo(zoneId)?.PlaylistId is { } playlistId
                            && current.Contains(playlistId))
                        {
                            _logger.LogWarning("Zone {ZoneId} is on unplayable playlist {PlaylistId} - stopping", zoneId, playlistId);
                            await audio.StopZoneAsync(zoneId);
                        }
                    }
                }
            }

            // A playlist lifted off the set is playable again: resolve so a
            // zone scheduled for it picks up now instead of at its next event.
            if (lifted)
            {
                var engine = _services.GetService<IScheduleEngine>();
                if (engine is null)
                {
                    _logger.LogWarning("Playlist lifted but no IScheduleEngine registered - cannot resume");
                    // Returning inside the try still releases the gate in the finally.
                    return;
                }

                _logger.LogInformation("Unplayable playlist lifted - resolving current schedule state");
                await engine.ResolveCurrentStateAsync();
            }
        }
        catch (Exception ex)
        {
            // The task from Task.Run is discarded, so failures are logged here and nowhere else.
            _logger.LogError(ex, "Unplayable playlist transition handling failed");
        }
        finally
        {
            _gate.Release();
        }
    }

    private async Task<List<Guid>> ReadZoneIdsAsync()
    {
        // The DbContext is resolved from its own scope and disposed as soon as the ids are listed.
        using var scope = _services.CreateScope();
        var db = scope.ServiceProvider.GetService<PlayerDbContext>();
        if (db is null)
        {
            _logger.LogWarning("No PlayerDbContext registered - cannot list zones to stop");
            // With no context, no zone is listed and so none is stopped.
            return [];
        }
        return await db.CachedZones.AsNoTracking().Select(z => z.Id).ToListAsync();
    }

    // Blocked on a subscription expiry or a location closed by management -
    // each as last answered.
    private async Task ApplyCurrentStateAsync()
    {
        await _gate.WaitAsync();
        try
        {
            var reason = _block.Reason;
            // Any reason other than None stops everything. The return below keeps the schedule
            // from resolving while blocked.
            if (reason != PlaybackBlockReason.None)
            {
                var audio = _services.GetService<IAudioEngine>();
                if (audio is null)
                {
                    _logger.LogWarning("Playback blocked ({Reason}) but no IAudioEngine registered - nothing to stop", reason);
                    return;
                }
                _logger.LogWarning("Playback blocked ({Reason}) - stopping all playback", reason);
                await audio.StopAllAsync();
                return;
            }

            var engine = _services.GetService<IScheduleEngine>();
            if (engine is null)
            {
                _logger.LogWarning("Playback unblocked but no IScheduleEngine registered - cannot resume");
                return;
            }
            _logger.LogInformation("Playback unblocked - resolving current schedule state");
            await engine.ResolveCurrentStateAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Playback block transition handling failed");
        }
        finally
        {
            _gate.Release();
        }
    }
}
