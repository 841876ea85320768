/*
 * Keeps, per zone and playlist, a map from track id to shuffled position in the
 * ShuffledTrackOrders table, so a shuffle can be restored later. Each method creates its own
 * service scope and PlayerDbContext, so calls share no database state beyond the zone id.
 * LoadMapAsync lets exceptions escape and returns an empty map when nothing is stored.
 * LoadSavedAsync returns null on no rows or any failure. PersistAsync replaces the stored rows
 * with the queue's kept tracks.
 */
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Data.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// Loads and persists the shuffled track order in the database so the
/// order survives player restarts.
/// </summary>
internal sealed class ShuffleOrderStore
{
    /// <summary>
    /// Every query filters on this zone, so one store serves exactly one zone.
    /// </summary>
    private readonly Guid _zoneId;
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly ILogger _logger;

    public ShuffleOrderStore(Guid zoneId, IServiceScopeFactory scopeFactory, ILogger logger)
    {
        _zoneId = zoneId;
        _scopeFactory = scopeFactory;
        _logger = logger;
    }

    public async Task<Dictionary<Guid, int>?> LoadMapAsync(Guid playlistId)
    {
        // With no rows this yields an empty dictionary, not null, and a repeated TrackId makes
        // ToDictionaryAsync throw.
        using var scope = _scopeFactory.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();

        return await context.ShuffledTrackOrders
            .Where(s => s.ZoneId == _zoneId && s.PlaylistId == playlistId)
            .ToDictionaryAsync(s => s.TrackId, s => s.SortOrder);
    }

    public async Task<Dictionary<Guid, int>?> LoadSavedAsync(Guid playlistId)
    {
        try
        {
            using var scope = _scopeFactory.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();

            var saved = await context.ShuffledTrackOrders
                .Where(s => s.ZoneId == _zoneId && s.PlaylistId == playlistId)
                .OrderBy(s => s.SortOrder)
                .ToListAsync();

            // Null here lets callers treat "no saved order" the same as a load failure.
            if (saved.Count == 0)
                return null;

            return saved.ToDictionary(s => s.TrackId, s => s.SortOrder);
        }
        catch (Exception e)
        {
            _logger.LogWarning("Failed to load shuffle order: {Message}", e.Message);
            return null;
        }
    }

    public async Task PersistAsync(Guid playlistId, TrackQueue queue)
    {
        try
        {
            using var scope = _scopeFactory.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();

            // Clear existing order for this zone+playlist
            var existing = await context.ShuffledTrackOrders
                .Where(s => s.ZoneId == _zoneId && s.PlaylistId == playlistId)
                .ToListAsync();
            // Removals and the adds below are only queued, and both go to the database in the
            // single SaveChangesAsync call.
            context.ShuffledTrackOrders.RemoveRange(existing);

            // Persist only the kept tracks (current + future), in their shuffled order
            var kept = queue.Kept;
            // Positions restart at zero: if Kept is [A, B, C], the rows stored are A=0, B=1, C=2.
            for (var i = 0; i < kept.Count; i++)
            {
                context.ShuffledTrackOrders.Add(new ShuffledTrackOrder
                {
                    ZoneId = _zoneId,
                    PlaylistId = playlistId,
                    TrackId = kept[i].Id,
                    SortOrder = i,
                });
            }

            await context.SaveChangesAsync();
            _logger.LogDebug("[Schedule] Zone {Zone}: Persisted shuffle order ({Count} tracks)", _zoneId.ToString().Substring(0, 8), kept.Count);
        }
        catch (Exception e)
        {
            // Failure is only logged, so the caller cannot tell whether the order was saved.
            _logger.LogWarning("Failed to persist shuffle order: {Message}", e.Message);
        }
    }
}
