using System.Text.Json;
using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Control;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Delivery;
using FenvaLin.Player.Core.Mqtt;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Sync;

/// <summary>
/// Reconciles the local zone definitions and the device's zone assignment with
/// the location as seen by the server — the safety net behind the MQTT triggers
/// (<c>zone-list-changed</c> / <c>zone-assignment-changed</c>). Tolerant: a failed
/// authenticated fetch (e.g. a stale token) leaves local state untouched and the
/// next run retries.
/// </summary>
public sealed class LocationZoneReconciler
{
    /// <summary>
    /// Optional dependencies: without _zoneStates no server state is applied or pruned, and without
    /// _delivery no revision is acknowledged.
    /// </summary>
    private readonly PlayerDbContext _db;
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly IAudioEngine _audio;
    private readonly ILogger<LocationZoneReconciler> _logger;
    private readonly ZoneStateStore? _zoneStates;
    private readonly DeliveryTracker? _delivery;

    public LocationZoneReconciler(
        PlayerDbContext db,
        IHttpClientFactory httpClientFactory,
        IAudioEngine audio,
        ILogger<LocationZoneReconciler> logger,
        ZoneStateStore? zoneStates = null,
        DeliveryTracker? delivery = null)
    {
        _db = db;
        _httpClientFactory = httpClientFactory;
        _audio = audio;
        _logger = logger;
        _zoneStates = zoneStates;
        _delivery = delivery;
    }

    /// <summary>
    /// Pulls the location's zone list from the server (authenticated) and hands
    /// it to <paramref name="apply"/> — the engine's definition refresh. Each
    /// item carries the zone's state as reported by the server.
    /// Returns false when the list could not be read or applied.
    /// </summary>
    public async Task<bool> RefreshZoneListAsync(
        Func<IReadOnlyList<ZoneConfigItem>, Task> apply,
        CancellationToken ct = default)
    {
        // The revision the server asked to be echoed (set by the triggering MQTT
        // command); captured now, because the zone fetch takes a while.
        var requested = _delivery?.Requested;
        // Without a location or token nothing is fetched and no outcome is recorded for the
        // requested revision.
        var config = await _db.GetConfigAsync(ct);
        if (config?.LocationId is not { } locationId || locationId == Guid.Empty ||
            string.IsNullOrEmpty(config.JwtToken))
            return false;
        // Null means success; otherwise it is both the return signal and the message sent with the
        // acknowledgement.
        string? failure = null;

        var zones = await PlayerAuthService.FetchLocationZonesAsync(
            _httpClientFactory, locationId, config.JwtToken, _logger, ct);
        if (zones is null)
            failure = "zone list could not be read from the server";
        else
        {
            try
            {
                // The list is built before apply runs, so apply sees a fixed snapshot. An
                // OperationCanceledException propagates only when ct itself was cancelled; any
                // other exception from apply is logged and becomes the failure.
                await apply(zones.Select(z => new ZoneConfigItem(
                        z.Id, z.Name, z.Volume, z.IsActive, z.AudioDevice, z.AudioOutput,
                        z.AgcPreset, z.FadeDuration, z.State?.ToServer()))
                    .ToList());
            }
            catch (Exception ex) when (ex is not OperationCanceledException || !ct.IsCancellationRequested)
            {
                _logger.LogWarning(ex, "Zone list from the server could not be applied");
                failure = "zone list could not be applied: " + ex.Message;
            }
        }

        // Acknowledge the requested revision with the outcome of this run.
        if (requested is { } r && _delivery is not null)
            await _delivery.RecordSyncAsync(r.Revisions, r.At, "zones", [locationId], failure is null, failure, ct);
        return failure is null;
    }

    /// <summary>
    /// Drops a zone from the device — the response to <c>zone-removed</c>.
    /// Order matters: stop the zone's playback first, then remove it from the
    /// local config (<c>ZoneIds</c>). Returns the zone ids that were dropped.
    /// </summary>
    public async Task<IReadOnlyList<Guid>> RemoveAsync(Guid zoneId, CancellationToken ct = default)
    {
        await StopAsync([zoneId], ct);
        // WriteAsync re-reads the config, so the removal applies to the stored list. An id that
        // was not assigned yields an empty result, but its playback has still been stopped.
        return await WriteAsync(current => current.Where(id => id != zoneId).ToList(), ct);
    }

    /// <summary>
    /// Replaces the complete zone id assignment — the response to
    /// <c>zone-assignment-changed</c>. Zones removed from the assignment are
    /// stopped before the assignment is replaced. Returns removed zone ids.
    /// </summary>
    public async Task<IReadOnlyList<Guid>> ReplaceAsync(
        IReadOnlyCollection<Guid> zoneIds,
        CancellationToken ct = default)
    {
        // An empty zoneIds stops every currently assigned zone. The returned ids come from
        // WriteAsync's own read, not from this one.
        var current = await ReadZoneIdsAsync(ct);
        await StopAsync(current.Except(zoneIds).ToList(), ct);
        return await WriteAsync(_ => zoneIds.ToList(), ct);
    }

    /// <summary>
    /// Whether <paramref name="zones"/> differs from the cached definitions
    /// ONLY in server-managed state (the pause flags) - the fallback logs it as
    /// "states only" instead of repeating the definition warnings of the broken
    /// MQTT path. Any other change - membership, name, whether the zone is
    /// active, device, output, AGC preset or fade duration - decides false.
    /// </summary>
    public async Task<bool> IsStateOnlyChangeAsync(
        IReadOnlyList<ZoneConfigItem> zones, CancellationToken ct = default)
    {
        var local = await ReadZoneIdsAsync(ct);
        // Compared as sets, so order and duplicates do not matter here; the count check below then
        // rules out cached zones beyond this list.
        if (!local.ToHashSet().SetEquals(zones.Select(z => z.Id))) return false;
        var cached = await _db.CachedZones.AsNoTracking()
            .ToDictionaryAsync(z => z.Id, ct);
        // Volume and the state are not compared, so a change in them alone still yields true.
        return cached.Count == zones.Count && zones.All(z =>
            cached.TryGetValue(z.Id, out var c) &&
            c.Name == z.Name && c.IsActive == z.IsActive &&
            c.AudioDevice == z.AudioDevice && c.AudioOutput == z.AudioOutput &&
            c.AgcPreset == z.AgcPreset && c.FadeDuration == z.FadeDuration);
    }

    /// <summary>
    /// Periodic fallback (check-in tick): drops ids from ZoneIds that are not
    /// (or no longer) in the server's current zone list — covers missed
    /// zone-removed messages. Only prunes on a confirmed answer; a failed fetch
    /// leaves local state untouched. Returns removed zone ids.
    /// </summary>
    public async Task<IReadOnlyList<Guid>> DropZonesMissingFromLocationAsync(
        CancellationToken ct = default)
    {
        var config = await _db.GetConfigAsync(ct);
        if (config?.LocationId is not { } locationId || locationId == Guid.Empty ||
            string.IsNullOrEmpty(config.JwtToken))
            return [];

        // With no zones assigned nothing is fetched, so no server state is refreshed either.
        var current = ParseZoneIds(config.ZoneIds);
        if (current.Count == 0)
            return [];

        var zones = await PlayerAuthService.FetchLocationZonesAsync(
            _httpClientFactory, locationId, config.JwtToken, _logger, ct);
        // Null means the fetch failed. An empty list is a confirmed answer, and every local zone
        // then counts as missing.
        if (zones is null)
            return [];

        // The check-in fetch also refreshes the server state of the zones in
        // this device's list (covers a lost ::state command).
        if (_zoneStates is not null)
        {
            foreach (var (id, state) in DeviceControlApi.StatesOf(
                         zones.Where(z => current.Contains(z.Id))))
                _zoneStates.ApplyServer(id, state);
        }

        var onServer = zones.Select(z => z.Id).ToHashSet();
        var missing = current.Where(id => !onServer.Contains(id)).ToList();
        if (missing.Count == 0)
            return [];

        _logger.LogWarning("Check-in fallback: zone(s) {Zones} no longer exist at location {LocationId} - dropping",
            string.Join(", ", missing), locationId);
        await StopAsync(missing, ct);
        // Applied to the list WriteAsync reads, so ids assigned since the read above are kept.
        return await WriteAsync(fresh => fresh.Except(missing).ToList(), ct);
    }

    private async Task StopAsync(IReadOnlyList<Guid> zoneIds, CancellationToken ct)
    {
        // Each zone is stopped on its own; a failed stop is logged and the
        // remaining zones are still stopped.
        foreach (var zoneId in zoneIds)
        {
            // A cancellation propagates: the remaining zones are not stopped and the caller never
            // reaches WriteAsync.
            try { await _audio.StopZoneAsync(zoneId, ct); }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                _logger.LogWarning(ex, "StopZoneAsync failed for dropped zone {ZoneId}", zoneId);
            }
        }
    }

    /// <summary>Read+modify+write of <c>DeviceConfig.ZoneIds</c>; returns ids that were removed.</summary>
    private async Task<IReadOnlyList<Guid>> WriteAsync(
        Func<List<Guid>, List<Guid>> next,
        CancellationToken ct)
    {
        // Tracked, so SaveChangesAsync persists the change.
        var config = await _db.GetConfigAsync(ct, track: true);
        // No config row: nothing is written and no cached state is pruned.
        if (config is null) return [];

        var current = ParseZoneIds(config.ZoneIds);

        var updated = next(current);
        // An empty list is stored as null, which ParseZoneIds reads back as empty. For example,
        // [a, b] is stored as "a,b".
        config.ZoneIds = updated.Count > 0 ? string.Join(",", updated) : null;
        await _db.SaveChangesAsync(ct);
        // Zones no longer assigned must not keep their cached state.
        _zoneStates?.Retain(updated);

        // Only ids from the stored list are reported; ids added by next never appear here.
        return current.Except(updated).ToList();
    }

    private async Task<List<Guid>> ReadZoneIdsAsync(CancellationToken ct)
        => ParseZoneIds((await _db.GetConfigAsync(ct))?.ZoneIds);

    /// <summary>Comma-separated guid list (invalid pieces are ignored).</summary>
    private static List<Guid> ParseZoneIds(string? csv)
    {
        if (string.IsNullOrEmpty(csv)) return [];
        // Example: " a , ,x" gives [a]. Unparsable pieces and Guid.Empty are dropped, while
        // duplicates are kept.
        return csv.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(s => Guid.TryParse(s, out var id) ? id : Guid.Empty)
            .Where(id => id != Guid.Empty)
            .ToList();
    }
}
