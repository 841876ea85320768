using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using FenvaLin.Player.Core.Delivery;
using FenvaLin.Player.Core.Services;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Mqtt;

/// <summary>
/// Handles the three server-state command types: subscription status,
/// location quota status and unplayable playlists.
/// </summary>
internal sealed class ServerStateCommands
{
    private readonly ILogger _logger;
    private readonly SubscriptionStateService _subscriptionState;
    private readonly LocationQuotaStateService _locationQuotaState;
    private readonly UnplayablePlaylistState _unplayablePlaylists;

    public ServerStateCommands(
        ILogger logger,
        SubscriptionStateService subscriptionState,
        LocationQuotaStateService locationQuotaState,
        UnplayablePlaylistState unplayablePlaylists)
    {
        _logger = logger;
        _subscriptionState = subscriptionState;
        _locationQuotaState = locationQuotaState;
        _unplayablePlaylists = unplayablePlaylists;
    }

    /// <summary>
    /// Null Params, a missing key, a null value and a blank string all fail. The status text is
    /// passed on unvalidated.
    /// </summary>
    public CommandOutcome ApplySubscriptionStatus(MqttCommandEventArgs cmd)
    {
        // Non-string values reach Update as their ToString text.
        var status = cmd.Params != null && cmd.Params.TryGetValue("status", out var value)
            ? value?.ToString()
            : null;

        if (string.IsNullOrWhiteSpace(status))
        {
            _logger.LogWarning("subscription_status command without 'status' param - ignored");
            return CommandOutcome.Failed("invalid: no status");
        }

        _logger.LogInformation("Command: subscription_status = {Status}", status);
        _subscriptionState.Update(status);
        return CommandOutcome.Done;
    }

    public CommandOutcome ApplyLocationQuotaStatus(MqttCommandEventArgs cmd)
    {
        if (!TryReadLocationQuotaStatus(
                cmd.Params,
                out var locationId,
                out var quotaClosed,
                out var occurredAt))
        {
            _logger.LogWarning(
                "location_quota_status command without a valid location_id / quota_closed / occurred_at - ignored");
            return CommandOutcome.Failed("invalid: location_id, quota_closed or occurred_at");
        }

        _logger.LogInformation(
            "Command: location_quota_status location={LocationId} closed={Closed} occurredAt={OccurredAt}",
            locationId, quotaClosed, occurredAt);
        _locationQuotaState.ApplyCommand(locationId, quotaClosed, occurredAt);
        return CommandOutcome.Done;
    }

    public CommandOutcome ApplyUnplayablePlaylists(MqttCommandEventArgs cmd)
    {
        if (!TryReadUnplayablePlaylists(
                cmd.Params,
                out var playlistIds,
                out var occurredAt))
        {
            _logger.LogWarning(
                "unplayable_playlists command without a valid playlist_ids / occurred_at - ignored");
            return CommandOutcome.Failed("invalid: playlist_ids or occurred_at");
        }

        _logger.LogInformation(
            "Command: unplayable_playlists count={Count} occurredAt={OccurredAt}",
            playlistIds.Count, occurredAt);
        _unplayablePlaylists.ApplyCommand(playlistIds, occurredAt);
        return CommandOutcome.Done;
    }

    /// <summary>
    /// Strict extraction of the location_quota_status payload. Missing, wrongly
    /// typed or out-of-range values are rejected (the caller logs and ignores)
    /// rather than guessed at. Doubles are accepted for occurred_at because the
    /// JSON-decode path surfaces numbers as double; anything non-finite or
    /// negative is rejected.
    /// </summary>
    internal static bool TryReadLocationQuotaStatus(
        Dictionary<string, object?>? cmdParams,
        out Guid locationId,
        out bool quotaClosed,
        out long occurredAtUnixMs)
    {
        locationId = Guid.Empty;
        quotaClosed = false;
        occurredAtUnixMs = 0;

        if (cmdParams == null) return false;

        // An unparsable id and Guid.Empty are both rejected.
        if (!cmdParams.TryGetValue("location_id", out var rawLocationId) ||
            !Guid.TryParse(rawLocationId?.ToString(), out locationId) ||
            locationId == Guid.Empty)
            return false;

        // Only a boxed bool counts: the string "true" or the number 1 is rejected.
        if (!cmdParams.TryGetValue("quota_closed", out var rawClosed) || rawClosed is not bool closed)
            return false;
        quotaClosed = closed;

        return TryReadOccurredAt(cmdParams, out occurredAtUnixMs);
    }

    /// <summary>
    /// Strict extraction of the unplayable_playlists payload. playlist_ids arrives
    /// as a JSON-encoded string array: any malformed entry rejects the whole
    /// command rather than half-applying it, so one bad message can never
    /// call a playing playlist unplayable by accident. occurred_at follows the
    /// same rules as location_quota_status.
    /// </summary>
    internal static bool TryReadUnplayablePlaylists(
        Dictionary<string, object?>? cmdParams,
        out IReadOnlyCollection<Guid> playlistIds,
        out long occurredAtUnixMs)
    {
        playlistIds = Array.Empty<Guid>();
        occurredAtUnixMs = 0;

        if (cmdParams == null) return false;

        // Must be a string holding JSON, not an already decoded list. Any other type fails.
        if (!cmdParams.TryGetValue("playlist_ids", out var rawIds) || rawIds is not string encoded)
            return false;

        var ids = new List<Guid>();
        try
        {
            using var doc = JsonDocument.Parse(encoded);
            // "[]" passes and yields an empty set. Duplicate ids are kept as sent.
            if (doc.RootElement.ValueKind != JsonValueKind.Array) return false;
            foreach (var element in doc.RootElement.EnumerateArray())
            {
                if (element.ValueKind != JsonValueKind.String ||
                    !Guid.TryParse(element.GetString(), out var id) || id == Guid.Empty)
                    return false;
                ids.Add(id);
            }
        }
        catch (JsonException)
        {
            // Malformed JSON does not carry a playlist set - ignore
            // the whole command rather than guess.
            return false;
        }

        // playlistIds is assigned only after everything passed, so a rejected command reports an
        // empty set.
        if (!TryReadOccurredAt(cmdParams, out occurredAtUnixMs)) return false;

        playlistIds = ids;
        return true;
    }

    /// <summary>Numbers travel as double in the JSON params; long and a numeric string are accepted too. Non-finite or negative values are rejected.</summary>
    private static bool TryReadOccurredAt(
        Dictionary<string, object?> cmdParams,
        out long occurredAtUnixMs)
    {
        occurredAtUnixMs = 0;

        if (!cmdParams.TryGetValue("occurred_at", out var rawOccurredAt) || rawOccurredAt == null)
            return false;

        switch (rawOccurredAt)
        {
            case double d:
                if (!double.IsFinite(d) || d < 0) return false;
                // The cast truncates the fraction: 1234.9 becomes 1234.
                occurredAtUnixMs = (long)d;
                return true;
            case long l:
                if (l < 0) return false;
                occurredAtUnixMs = l;
                return true;
            // "-5" and "12.5" both fail here and fall to default.
            case string s when long.TryParse(s, out var parsed) && parsed >= 0:
                occurredAtUnixMs = parsed;
                return true;
            default:
                return false;
        }
    }
}
