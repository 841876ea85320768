using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Control;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Delivery;
using FenvaLin.Player.Core.Device;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Mqtt;

/// <summary>
/// The zone-level command handlers (skip/play/pause/stop/volume).  The target zones
/// are resolved from the command's <c>zone_id</c> (panel), falling back to all local zones.
/// Every handler answers with a <see cref="CommandOutcome"/>.
/// </summary>
internal sealed class ZoneCommands
{
    private readonly ILogger _logger;
    private readonly IAudioEngine _audio;
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly ZoneStateStore? _zoneStates;
    private readonly TrackEndIntents? _endIntents;

    public ZoneCommands(ILogger logger, IAudioEngine audio, IServiceScopeFactory scopeFactory,
        ZoneStateStore? zoneStates, TrackEndIntents? endIntents)
    {
        _logger = logger;
        _audio = audio;
        _scopeFactory = scopeFactory;
        _zoneStates = zoneStates;
        _endIntents = endIntents;
    }

    public Task<CommandOutcome> PlayAsync(MqttCommandEventArgs cmd) => ForEachZoneAsync(cmd, async zoneId =>
    {
        _logger.LogInformation("Command: play - resuming zone {ZoneId}", zoneId);
        _zoneStates?.ChangeFromCommand(zoneId, new ZoneStateChange(Paused: false));
        await _audio.ResumeZoneAsync(zoneId);
    }, checkin: true);

    public Task<CommandOutcome> PauseAsync(MqttCommandEventArgs cmd) => ForEachZoneAsync(cmd, async zoneId =>
    {
        _logger.LogInformation("Command: pause - pausing zone {ZoneId}", zoneId);
        _zoneStates?.ChangeFromCommand(zoneId, new ZoneStateChange(Paused: true));
        await _audio.PauseZoneAsync(zoneId);
    }, checkin: true);

    public Task<CommandOutcome> StopAsync(MqttCommandEventArgs cmd) => ForEachZoneAsync(cmd, async zoneId =>
    {
        _logger.LogInformation("Command: stop - stopping zone {ZoneId}", zoneId);
        await _audio.StopZoneAsync(zoneId);
    }, checkin: true);

    public async Task<CommandOutcome> VolumeAsync(MqttCommandEventArgs cmd)
    {
        object? raw = null;
        // A null Params gives null here, which is not true, so it is handled like a missing level.
        if (cmd.Params?.TryGetValue("level", out raw) != true)
        {
            _logger.LogWarning("Volume command without 'level' param - ignored");
            return CommandOutcome.Failed("invalid: no level");
        }

        int level;
        try
        {
            // Numeric strings and numbers both parse; out-of-range values are clamped rather than
            // rejected, e.g. 150 becomes 100 and -5 becomes 0. A present but null level reads as
            // 0. Text that is not a number, or a value beyond Int32, throws and lands in the
            // catch.
            level = Math.Clamp(Convert.ToInt32(raw), 0, 100);
        }
        catch (Exception)
        {
            _logger.LogWarning("Volume command with unparseable level '{Level}' - ignored", raw);
            return CommandOutcome.Failed("invalid: unreadable level");
        }

        return await ForEachZoneAsync(cmd, async zoneId =>
        {
            _logger.LogInformation("Command: volume = {Level} on zone {ZoneId}", level, zoneId);
            _zoneStates?.ChangeFromCommand(zoneId, new ZoneStateChange(null, level, null, null));
            // The engine gets the zone state's MusicVolume of the level. Without a state store it
            // gets the level unchanged.
            await _audio.SetVolumeAsync(zoneId, _zoneStates?.Get(zoneId).MusicVolume(level) ?? level);
        }, checkin: false);
    }

    // The panel's skip button is a manual track change.  A skip that could not move anywhere
    // answers "not changed: ..." with the reason, so the panel can show it instead of a bare
    // Done or Failed.
    public async Task<CommandOutcome> SkipAsync(MqttCommandEventArgs cmd)
    {
        // Zones are applied one after another and awaited in turn, so this shared list is never
        // written to concurrently.
        var skips = new List<TrackChangeResult>();
        var perZone = await ForEachZoneAsync(cmd, async zoneId =>
        {
            _logger.LogInformation("Command: skip - next track on zone {ZoneId}", zoneId);
            // announce the deliberate track end this skip causes
            using (_endIntents?.Expect(zoneId, "panel_skip", cmd.CommandId))
                skips.Add(await _audio.SkipAsync(zoneId));
        }, checkin: true);
        // When no zone was resolved the list is empty, so the "no zone" failure passes through
        // unchanged. Identical reasons from several zones appear only once.
        return SkipOutcome(perZone, skips);
    }

    /// <summary>
    /// A skip&apos;s receipt: the per-zone outcome when any zone actually moved on, otherwise
    /// the distinct per-zone reasons prefixed "not changed: ".
    /// </summary>
    internal static CommandOutcome SkipOutcome(CommandOutcome perZone, IReadOnlyList<TrackChangeResult> results) =>
        results.Count == 0 || results.Any(r => r.Moved) ? perZone
        : CommandOutcome.Failed($"not changed: {string.Join(", ", results.Select(r => r.Outcome).Distinct())}");

    // ---------------------------------------------------------------- plumbing

    private async Task<CommandOutcome> ForEachZoneAsync(
        MqttCommandEventArgs cmd, Func<Guid, Task> apply, bool checkin = false)
    {
        // An exception from one zone ends the loop. The remaining zones and the check-in are then
        // skipped, and the exception reaches the caller.
        var zones = await ResolveTargetZonesAsync(cmd.Params);
        foreach (var zoneId in zones)
            await apply(zoneId);

        // A manual change is a state change: check in right away instead of
        // waiting for the next periodic slot
        if (checkin)
            TriggerImmediateCheckin(cmd.Action);

        return zones.Count > 0
            ? CommandOutcome.Done
            : CommandOutcome.Failed("no zone to apply it to");
    }

    // A failed check-in is only logged at debug: the command itself succeeded,
    // and the next periodic check-in will retry anyway.
    private void TriggerImmediateCheckin(string action)
    {
        // This is fire-and-forget. The scope is created inside the task because the task outlives
        // this call. Every exception is caught here, so none goes unobserved.
        _ = Task.Run(async () =>
        {
            try
            {
                using var scope = _scopeFactory.CreateScope();
                await scope.ServiceProvider.GetRequiredService<IDeviceCheckinService>().CheckinAsync();
                _logger.LogDebug("Immediate check-in after {Action} command completed", action);
            }
            catch (Exception ex)
            {
                _logger.LogDebug(ex, "Immediate check-in after {Action} command failed - next periodic check-in will catch up", action);
            }
        });
    }

    /// <summary>
    /// Resolve the zones a command applies to. A panel command carries its zone in
    /// <c>zone_id</c>; a payload without it falls back to all locally configured
    /// zones (<c>DeviceConfig.ZoneIds</c>).
    /// </summary>
    private async Task<List<Guid>> ResolveTargetZonesAsync(Dictionary<string, object?>? cmdParams)
    {
        // A zone_id that is missing, unparseable or Guid.Empty falls back to all configured zones.
        // ToString lets both a Guid and a string value parse.
        if (cmdParams != null &&
            cmdParams.TryGetValue("zone_id", out var raw) &&
            Guid.TryParse(raw?.ToString(), out var parsed) && parsed != Guid.Empty)
        {
            return [parsed];
        }

        try
        {
            using var scope = _scopeFactory.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();
            var config = await db.GetConfigAsync();

            // Without a config row, or with blank ZoneIds, the result is empty and the command
            // answers "no zone to apply it to".
            if (string.IsNullOrWhiteSpace(config?.ZoneIds))
                return [];

            // Entries are trimmed and empty ones dropped, so "a, ,b" yields two candidates.
            // Unparseable entries are silently skipped. Duplicates are kept, so a zone listed
            // twice is applied twice.
            return config.ZoneIds
                .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(s => Guid.TryParse(s, out var g) ? g : Guid.Empty)
                .Where(g => g != Guid.Empty)
                .ToList();
        }
        catch (Exception ex)
        {
            // A database failure also yields no zones, so the command fails instead of throwing.
            _logger.LogError(ex, "Failed to resolve target zones for MQTT command");
            return [];
        }
    }
}
