/*
 * Keeps, for each zone and playlist, the last track the engine started there. The service hooks
 * TrackStarted when the host starts and unhooks it when the host stops. Each start launches a save
 * that is not awaited. The save reads the zone's current playlist, inserts or updates the (zone,
 * playlist) row with the track and a UTC time, and logs any failure instead of throwing.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Data.Entities;

namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// Subscribes to <see cref="IAudioEngine.TrackStarted"/> and persists a
/// <see cref="PlaybackPosition"/> (zone + playlist + last track) for every (zone, playlist)
/// pair the audio engine transitions onto.
/// </summary>
public sealed class PlaybackPositionRecorder : IHostedService
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly IAudioEngine _audio;
    private readonly ILogger<PlaybackPositionRecorder> _logger;

    public PlaybackPositionRecorder(
        IServiceScopeFactory scopeFactory,
        IAudioEngine audio,
        ILogger<PlaybackPositionRecorder> logger)
    {
        _scopeFactory = scopeFactory;
        _audio = audio;
        _logger = logger;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        _audio.TrackStarted += OnTrackStarted;
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        _audio.TrackStarted -= OnTrackStarted;
        return Task.CompletedTask;
    }

    /// <summary>
    /// The task is discarded, so nothing here sees its outcome; SavePlaybackPositionAsync has to
    /// catch its own errors, which its try/catch does.
    /// </summary>
    private void OnTrackStarted(Guid zoneId, Guid trackId)
    {
        // Fire-and-forget the DB write - we don't want to block the audio thread.
        _ = SavePlaybackPositionAsync(zoneId, trackId);
    }

    private async Task SavePlaybackPositionAsync(Guid zoneId, Guid trackId)
    {
        try
        {
            // The playlist comes from the engine's state when this line runs, not from the event.
            // A zone with no playlist, or an empty id, saves nothing.
            var info = _audio.GetPlaybackInfo(zoneId);
            if (info?.PlaylistId is null || info.PlaylistId == Guid.Empty)
                return; // not in playlist mode

            var playlistId = info.PlaylistId.Value;
            // Each save gets its own scope, so it gets a fresh PlayerDbContext that is disposed
            // when the save returns.
            using var scope = _scopeFactory.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();

            // A found row is updated in place. A missing one is added, so each pair stays a single
            // row.
            var position = await db.PlaybackPositions.FindAsync(zoneId, playlistId);
            if (position is null)
            {
                position = new PlaybackPosition
                {
                    ZoneId = zoneId,
                    PlaylistId = playlistId,
                    LastTrackId = trackId,
                    UpdatedAt = DateTime.UtcNow,
                };
                db.PlaybackPositions.Add(position);
            }
            else
            {
                position.LastTrackId = trackId;
                position.UpdatedAt = DateTime.UtcNow;
            }
            await db.SaveChangesAsync();
        }
        catch (Exception ex)
        {
            // Only the message is logged. The stored position keeps its previous track.
            _logger.LogWarning("Failed to save playback position: {Message}", ex.Message);
        }
    }
}
