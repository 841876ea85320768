using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Control;
using FenvaLin.Player.Core.Delivery;
using FenvaLin.Player.Core.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Mqtt;

/// <summary>
/// Translates the messages the platform sends to this player into player
/// actions, and reports back whether each one worked.
///
/// Device-wide commands (<see cref="UnpairAsync"/>,
/// <see cref="RefreshScheduleAsync"/>, <see cref="DataResetAsync"/>,
/// <see cref="RefreshSoundCardsAsync"/> and the three status messages)
/// concern the player as a whole. Playback commands (play, pause, stop,
/// skip, volume) are handled by the zone commands.
///
/// A command this player does not know fails with the answer
/// "unknown command" instead of being dropped.
/// </summary>
public class MqttCommandHandler
{
    private readonly ILogger<MqttCommandHandler> _logger;
    private readonly DeliveryTracker? _delivery;
    private readonly ZoneCommands _zones;
    private readonly ServerStateCommands _serverState;

    /// <summary>
    /// Raised when an <c>unpair</c> command arrives, with the reason given.
    /// </summary>
    public event Func<string, Task>? UnpairRequested;

    /// <summary>
    /// Raised on <c>refresh_soundcards</c> to re-enumerate the audio devices.
    /// Reports whether the re-enumeration happened; a head that has not wired
    /// this handler answers "unsupported".
    /// </summary>
    public event Func<Task<bool>>? RefreshSoundCardsRequested;

    /// <summary>
    /// Raised on <c>refresh_schedule</c>. The hosting app wires this to a
    /// full sync + schedule rebuild.
    ///
    /// <para>Reports whether the work happened, not whether the trigger
    /// arrived. A head that has not wired this handler answers
    /// "unsupported".</para>
    /// </summary>
    public event Func<Task<bool>>? RefreshScheduleRequested;

    /// <summary>
    /// Raised on <c>refresh_data</c> and <c>full_reset</c>: apply the
    /// on-device half of a platform-side reset. <c>true</c> only when every
    /// step of the kind requested has finished. With nothing wired the
    /// command fails as unsupported — same rule as
    /// <see cref="RefreshScheduleRequested"/>.
    /// </summary>
    public event Func<DataResetKind, Task<bool>>? DataResetRequested;

    public MqttCommandHandler(
        ILogger<MqttCommandHandler> logger,
        IAudioEngine audio,
        IServiceScopeFactory scopeFactory,
        SubscriptionStateService subscriptionState,
        LocationQuotaStateService locationQuotaState,
        UnplayablePlaylistState unplayablePlaylists,
        ZoneStateStore? zoneStates = null,
        DeliveryTracker? delivery = null,
        TrackEndIntents? endIntents = null)
    {
        _logger = logger;
        _delivery = delivery;
        // One zone and one server-state command object are built per handler from the injected
        // services.
        _zones = new ZoneCommands(logger, audio, scopeFactory, zoneStates, endIntents);
        _serverState = new ServerStateCommands(logger, subscriptionState, locationQuotaState, unplayablePlaylists);
    }

    /// <summary>
    /// Handle an incoming command and report its outcome to the delivery
    /// tracker, if one is present.
    /// </summary>
    public async Task HandleCommandAsync(MqttCommandEventArgs cmd)
    {
        CommandOutcome outcome;
        try
        {
            // Rejections come back as Failed outcomes, not exceptions, so they reach the tracker
            // through the normal path below.
            outcome = await RunAsync(cmd);
        }
        catch (Exception ex)
        {
            // Whatever threw is still this device's answer to the command;
            // reporting it failed lets the operator retry straight away.
            if (_delivery != null)
            {
                // Reported before rethrowing. The exception still reaches the caller, and no
                // second report follows.
                await _delivery.CompleteCommandAsync(cmd, CommandOutcome.Failed(ex.Message));
            }
            throw;
        }

        if (_delivery != null)
        {
            await _delivery.CompleteCommandAsync(cmd, outcome);
        }
    }

    /// <summary>
    /// Checks run in order: retained filter, then validity window, then dispatch. Each rejection is
    /// a Failed outcome.
    /// </summary>
    private async Task<CommandOutcome> RunAsync(MqttCommandEventArgs cmd)
    {
        // Retained copies of these actions are refused before the validity window is checked.
        // Refresh_schedule is the only known action left out, so a retained one still runs if it
        // is inside the window.
        if (cmd.IsRetained && IsRealtimeCommand(cmd.Action))
        {
            _logger.LogWarning(
                "Ignoring stale retained {Action} command (id: {CommandId}) - likely from a previous session",
                cmd.Action,
                cmd.CommandId);
            return CommandOutcome.Failed("retained: delivered from a previous session");
        }

        // The validity window applies to every command, retained or not.
        if (_delivery != null &&
            _delivery.IsStale(cmd.SentAt, out var age))
        {
            // Without a delivery tracker there is no validity window, and every command passes
            // this check.
            _logger.LogWarning(
                "Ignoring {Action} command (id: {CommandId}) published {Age:0}s ago - past the server's window",
                cmd.Action, cmd.CommandId, age.TotalSeconds);
            return CommandOutcome.Failed($"expired: arrived {age.TotalSeconds:0}s after it was sent");
        }

        // Matching is case-insensitive, so "PLAY" runs the play command.
        switch (cmd.Action.ToLowerInvariant())
        {
            case "unpair":
                return await UnpairAsync(cmd);
            case "play":
                return await _zones.PlayAsync(cmd);
            case "pause":
                return await _zones.PauseAsync(cmd);
            case "stop":
                return await _zones.StopAsync(cmd);
            case "skip":
                return await _zones.SkipAsync(cmd);
            case "volume":
                return await _zones.VolumeAsync(cmd);
            case "refresh_schedule":
                return await RefreshScheduleAsync();
            case "refresh_data":
            // Both fall through to one handler, and the kind is chosen there from the action name.
            case "full_reset":
                return await DataResetAsync(cmd);
            case "refresh_soundcards":
                return await RefreshSoundCardsAsync();
            case "subscription_status":
                return _serverState.ApplySubscriptionStatus(cmd);
            case "location_quota_status":
                return _serverState.ApplyLocationQuotaStatus(cmd);
            case "unplayable_playlists":
                return _serverState.ApplyUnplayablePlaylists(cmd);
            default:
                // A command the platform sends but this player does not know.
                _logger.LogWarning("Unknown MQTT command: {Action}", cmd.Action);
                return CommandOutcome.Failed("unknown command");
        }
    }

    private async Task<CommandOutcome> UnpairAsync(MqttCommandEventArgs cmd)
    {
        // Falls back to the default text when there are no params, no reason key, or its ToString
        // returns null.
        var reason = cmd.Params?.TryGetValue("reason", out var r) == true
            ? r?.ToString() ?? "Unpaired by administrator"
            : "Unpaired by administrator";

        _logger.LogWarning("Received MQTT unpair command. Reason: {Reason}", reason);

        // The outcome is reported and flushed before UnpairRequested is
        // raised, because nothing is left to carry it afterwards.
        if (_delivery != null)
        {
            await _delivery.CompleteCommandAsync(cmd, CommandOutcome.Done);
            await _delivery.FlushAsync();
        }

        // With no subscriber the command still reports Done.
        if (UnpairRequested != null)
        {
            // With several subscribers, invoking the event awaits only the task of the last one.
            await UnpairRequested(reason);
        }

        return CommandOutcome.Done;
    }

    private async Task<CommandOutcome> RefreshScheduleAsync()
    {
        _logger.LogInformation("Command: refresh_schedule - triggering full sync + schedule rebuild");
        if (RefreshScheduleRequested == null)
        {
            _logger.LogWarning("refresh_schedule received but no handler wired on this head");
            return CommandOutcome.Failed("unsupported on this device");
        }

        // With several subscribers, the bool of the last one alone decides the outcome.
        return await RefreshScheduleRequested() ? CommandOutcome.Done : CommandOutcome.Failed("sync did not reach the server for every step");
    }

    /// <summary>
    /// <c>refresh_data</c> requests a refresh-only reset; <c>full_reset</c>
    /// requests a full one. The kind is decided by which command was sent.
    /// </summary>
    private async Task<CommandOutcome> DataResetAsync(MqttCommandEventArgs cmd)
    {
        // Case-insensitive like the dispatch switch, so any casing of full_reset gives a full
        // reset.
        var kind = cmd.Action.Equals("full_reset", StringComparison.OrdinalIgnoreCase)
            ? DataResetKind.Full
            : DataResetKind.Refresh;
        _logger.LogInformation("Command: {Action} - data reset ({Kind})", cmd.Action, kind);

        if (DataResetRequested == null)
        {
            _logger.LogWarning("{Action} received but no handler wired on this head", cmd.Action);
            return CommandOutcome.Failed("unsupported on this device");
        }

        // False means some step of the requested kind did not finish.
        return await DataResetRequested(kind) ? CommandOutcome.Done : CommandOutcome.Failed("data reset step failed; playback resumed on what was left");
    }

    private async Task<CommandOutcome> RefreshSoundCardsAsync()
    {
        _logger.LogInformation("Command: refresh_soundcards - re-enumerating audio devices");
        if (RefreshSoundCardsRequested == null)
        {
            return CommandOutcome.Failed("unsupported on this device");
        }

        return await RefreshSoundCardsRequested() ? CommandOutcome.Done : CommandOutcome.Failed("sound device list did not reach the server");
    }

    /// <summary>
    /// Commands that must not be acted on when they arrive as retained
    /// messages, since those may be left over from a previous session.
    /// </summary>
    private static bool IsRealtimeCommand(string action)
        => action.ToLowerInvariant() is "unpair" or "volume" or "play"
            or "stop" or "skip" or "pause" or "refresh_soundcards"
            or "subscription_status" or "location_quota_status" or "unplayable_playlists" or "refresh_data" or "full_reset";
}
