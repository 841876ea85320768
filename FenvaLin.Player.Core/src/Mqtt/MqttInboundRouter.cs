/*
 * Turns MQTT topic and payload pairs for a player into typed events, each raised with the sender
 * object given at construction. ReceiveAsync splits the topic and sends command topics to
 * HandleCommandAsync. For every other topic, when a delivery tracker is present, it first admits
 * the signal to the tracker, classified by SignalKindOf. RouteSignal then passes it to a per-topic
 * handler. Commands are dropped when the tracker reports a duplicate, but signals are routed
 * whether or not a tracker exists. Exceptions thrown anywhere under ReceiveAsync are caught and
 * logged there, and the two config handlers also catch their own parse errors.
 */
using FenvaLin.Player.Core.Control;
using Microsoft.Extensions.Logging;
using FenvaLin.Player.Core.Delivery;
using System.Text.Json;

namespace FenvaLin.Player.Core.Mqtt;

/// <summary>
/// Translates broker messages into player events. The router owns no MQTT
/// connection; it takes the sender separately and raises every event on its
/// behalf.
/// </summary>
internal sealed class MqttInboundRouter(
    object sender,
    ILogger logger,
    FenvaLin.Player.Core.Delivery.DeliveryTracker? delivery)
{
    /// <summary>
    /// Raised only for commands the tracker did not mark as duplicates, or for every parsed command
    /// when no tracker is supplied.
    /// </summary>
    public event EventHandler<MqttCommandEventArgs>? CommandReceived;
    public event EventHandler<MqttScheduleEventArgs>? ScheduleUpdateReceived;
    public event EventHandler<MqttSyncSignalEventArgs>? AnnouncementUpdateReceived;
    public event EventHandler<MqttSyncSignalEventArgs>? HoursUpdateReceived;
    public event EventHandler<MqttZoneConfigEventArgs>? ZoneConfigReceived;
    public event EventHandler<MqttZoneUpdateEventArgs>? ZoneDeletedReceived;
    public event EventHandler<MqttLocationDeletedEventArgs>? LocationDeletedReceived;
    public event EventHandler? PrayerTimesUpdateReceived;
    public event EventHandler<MqttTimeZoneEventArgs>? TimeZoneUpdateReceived;
    public event EventHandler? NamesUpdateReceived;
    public event EventHandler<MqttControlPolicyEventArgs>? ControlPolicyReceived;

    /// <summary>
    /// The retained flag is passed through unchanged to the tracker and to the command event.
    /// </summary>
    public async Task ReceiveAsync(string topic, string payload, bool retained)
    {
        // A 500-character payload logs its first 200 characters plus an ellipsis. The bytes field
        // logs the character count, not an encoded byte length.
        var preview = payload.Length > 200 ? payload[..200] + "…" : payload;
        // A control-policy payload can carry a PIN hash, so its preview is replaced before
        // logging.
        if (topic.EndsWith("/control-policy", StringComparison.Ordinal))
            preview = "(redacted)";
        logger.LogInformation("[MQTT RX] topic={Topic} retain={Retain} bytes={Bytes} payload={Preview}",
            topic, retained, payload.Length, string.IsNullOrEmpty(preview) ? "(empty)" : preview);
        try
        {
            // fenvalin/player/{playerId}/command
            // fenvalin/player/{playerId}/zone/{zoneId}/schedule
            // fenvalin/player/{playerId}/hours
            var segments = topic.Split('/');
            // The first segment is never checked, so any prefix is accepted. Topics with fewer
            // than four segments, or whose second segment is not "player", are dropped without a
            // log.
            if (segments.Length < 4 || segments[1] != "player")
            {
                return;
            }
            // Everything after the player id is joined back together, so
            // "fenvalin/player/{p}/zone/{z}/schedule" yields "zone/{z}/schedule". That matches no
            // named case, and zone topics are recognised by their segments instead.
            var subTopic = string.Join('/', segments[3..]);

            // An unparseable player id leaves playerId as Guid.Empty, and the message is still
            // processed.
            Guid.TryParse(segments[2], out var playerId);

            if (subTopic == "command")
            {
                await HandleCommandAsync(playerId, topic, payload, retained);
                return;
            }

            // The tracker sees the signal before any event is raised. Its result is not consulted,
            // so signals are never suppressed here.
            if (delivery != null)
            {
                // Kind may be null for signals that are not stored, and it is still passed on.
                var (kind, zoneId) = SignalKindOf(segments, subTopic, payload);
                await delivery.AdmitSignalAsync(playerId, topic, payload, retained, kind, zoneId);
            }

            RouteSignal(segments, subTopic, payload);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Error handling MQTT message on '{Topic}': {Message}", topic, ex.Message);
        }
    }

    /// <summary>
    /// Classifies a signal topic for the delivery tracker: the signal kind and,
    /// for zone-level schedule and announcement signals, the zone id. Kind is
    /// null for anything that is not a stored signal (zone deletion and
    /// location deletion keep their direct handling).
    /// </summary>
    internal static (string? Kind, Guid? ZoneId) SignalKindOf(string[] segments, string subTopic, string payload)
    {
        // Player-level sub-topics are matched first. A player-level config payload whose event is
        // location_deleted gets no kind; any other player-level config payload, including
        // malformed JSON, counts as zones.
        switch (subTopic)
        {
            case "hours": return ("hours", null);
            case "prayer-times": return ("prayer_times", null);
            case "timezone": return ("timezone", null);
            case "config": return EventOf(payload) == "location_deleted" ? (null, null) : ("zones", null);
        }
        // Needs at least six segments and a zone id that parses as a Guid; otherwise the result
        // falls through to (null, null).
        if (segments.Length >= 6 && segments[3] == "zone" && Guid.TryParse(segments[4], out var zoneId))
        {
            switch (segments[5])
            {
                case "schedule": return ("schedule", zoneId);
                case "announcement": return ("announcement", zoneId);
                // Every zone-level config payload, whatever its event, classifies as zones with no
                // zone id.
                case "config": return ("zones", null);
            }
        }
        // Names, control-policy and unknown sub-topics end here with no kind.
        return (null, null);
    }

    /// <summary>
    /// The envelope's "event" value, or null for malformed payloads and
    /// payloads without an event.
    /// </summary>
    private static string? EventOf(string payload)
    {
        // Returns null when the JSON is invalid, the root is not an object, or "event" is missing
        // or not a string.
        try
        {
            using var doc = JsonDocument.Parse(payload);
            return doc.RootElement.ValueKind == JsonValueKind.Object
                   && doc.RootElement.TryGetProperty("event", out var e)
                   && e.ValueKind == JsonValueKind.String
                ? e.GetString()
                : null;
        }
        catch (JsonException) { return null; }
    }

    /// <summary>
    /// A missing "action" or a non-string action or command_id throws. The exception reaches the
    /// catch in ReceiveAsync, so the command is neither admitted nor raised.
    /// </summary>
    private async Task HandleCommandAsync(Guid playerId, string topic, string payload, bool retained)
    {
        using var doc = JsonDocument.Parse(payload);
        var root = doc.RootElement;

        var action = root.GetProperty("action").GetString() ?? "";
        // A missing or unparseable command_id leaves Guid.Empty, which is still passed to the
        // tracker.
        var commandId = Guid.Empty;
        if (root.TryGetProperty("command_id", out var idProp))
            Guid.TryParse(idProp.GetString(), out commandId);
        // Only a JSON integer counts as a Unix-millisecond send time. A string or fractional
        // number gives null.
        DateTimeOffset? sentAt = root.TryGetProperty("timestamp", out var tsProp)
                                 && tsProp.ValueKind == JsonValueKind.Number
                                 && tsProp.TryGetInt64(out var ms)
            ? DateTimeOffset.FromUnixTimeMilliseconds(ms)
            : null;

        var cmdParams = ReadCommandParams(root);

        logger.LogInformation("MQTT command received: {Action} (id: {CommandId}, retained: {Retained})",
            action, commandId, retained);

        // Stays null when no tracker is configured.
        long? inboxId = null;
        if (delivery != null)
        {
            var admission = await delivery.AdmitCommandAsync(playerId, topic, payload, retained, commandId);
            // The tracker decides duplicates from what it is given, including the command id. A
            // duplicate returns before any event is raised.
            if (admission.IsDuplicate)
            {
                logger.LogInformation(
                    "MQTT command {Action} (id: {CommandId}) arrived before - not run again", action, commandId);
                return;
            }
            inboxId = admission.InboxId;
        }
        
        CommandReceived?.Invoke(sender, new MqttCommandEventArgs
        {
            Action = action,
            Params = cmdParams,
            CommandId = commandId,
            IsRetained = retained,
            PlayerId = playerId,
            SentAt = sentAt,
            InboxId = inboxId
        });
    }

    /// <summary>
    /// Returns null, not an empty dictionary, when "params" is absent or is not an object. A
    /// repeated key keeps its last value because the indexer overwrites.
    /// </summary>
    private static Dictionary<string, object?>? ReadCommandParams(JsonElement root)
    {
        if (!root.TryGetProperty("params", out var paramsEl) || paramsEl.ValueKind != JsonValueKind.Object)
            return null;
        
        var dict = new Dictionary<string, object?>();
        foreach (var prop in paramsEl.EnumerateObject())
        {
            // Numbers become double, so 5 becomes 5.0. Arrays, objects and JSON null become their
            // raw text, so null becomes the string "null".
            dict[prop.Name] = prop.Value.ValueKind switch
            {
                JsonValueKind.String => prop.Value.GetString(),
                JsonValueKind.Number => prop.Value.GetDouble(),
                JsonValueKind.True => true,
                JsonValueKind.False => false,
                _ => prop.Value.GetRawText()
            };
        }
        
        return dict;
    }

    private void RouteSignal(string[] segments, string subTopic, string payload)
    {
        // Each case matches the whole sub-topic, so only player-level topics with exactly one
        // trailing segment reach these cases.
        switch (subTopic)
        {
            case "hours":
                HandleHoursSignal();
                break;
            case "config":
                HandleZoneConfig(payload);
                break;
            case "prayer-times":
                logger.LogInformation("Prayer times update signal received");
                PrayerTimesUpdateReceived?.Invoke(sender, EventArgs.Empty);
                break;
            case "timezone":
                HandleTimeZoneSignal(payload);
                break;
            case "names":
                logger.LogInformation("Names update signal received");
                NamesUpdateReceived?.Invoke(sender, EventArgs.Empty);
                break;
            case "control-policy":
                HandleControlPolicySignal(payload);
                break;
            default:
            {
                // Zone topics fall to default because their joined sub-topic starts with "zone/".
                if (segments.Length >= 6 && segments[3] == "zone")
                {
                    RouteZoneSignal(segments, payload);
                    break;
                }
                // Unmatched topics are logged at debug level only, after the tracker has already
                // seen them.
                logger.LogDebug("Unhandled MQTT sub-topic: {SubTopic}", subTopic);
                break;
            }
        }
    }

    private void RouteZoneSignal(string[] segments, string payload)
    {
        // An unparseable zone id becomes Guid.Empty, and the event is still raised with it. Signal
        // names other than the three below are ignored without a log.
        Guid.TryParse(segments[4], out var zoneId);
        var signal = segments[5];

        if (signal == "schedule")
        {
            logger.LogInformation("Schedule update signal for zone {ZoneId}", zoneId);
            ScheduleUpdateReceived?.Invoke(sender,
                new MqttScheduleEventArgs { ZoneId = zoneId });
        }
        else if (signal == "announcement")
        {
            logger.LogInformation("Announcement update signal for zone {ZoneId}", zoneId);
            AnnouncementUpdateReceived?.Invoke(sender,
                new MqttSyncSignalEventArgs { ZoneId = zoneId, SignalType = "announcement" });
        }
        else if (signal == "config")
        {
            HandleZoneConfigSignal(zoneId, payload);
        }
    }

    /// <summary>
    /// Hours are location-level, so the event uses Guid.Empty as its zone id.
    /// </summary>
    private void HandleHoursSignal()
    {
        logger.LogInformation("Working hours update signal received");
        HoursUpdateReceived?.Invoke(sender,
            new MqttSyncSignalEventArgs { ZoneId = Guid.Empty, SignalType = "hours" });
    }

    /// <summary>
    /// fenvalin/player/{player_id}/timezone: location-level, carries the time zone
    /// name and the location id.
    /// </summary>
    internal void HandleTimeZoneSignal(string payload)
    {
        // Parse errors are not caught here. Through RouteSignal they reach the catch in
        // ReceiveAsync, while a direct caller must handle them itself.
        using var doc = JsonDocument.Parse(payload);
        var root = doc.RootElement;
        var tz = root.TryGetProperty("time_zone", out var tzEl) && tzEl.ValueKind == JsonValueKind.String
            ? tzEl.GetString()
            : null;
        // A missing, non-string or unparseable location_id gives Guid.Empty and does not stop the
        // event; only a blank time_zone does.
        var locationId = root.TryGetProperty("location_id", out var locEl)
                         && locEl.ValueKind == JsonValueKind.String
                         && Guid.TryParse(locEl.GetString(), out var loc)
            ? loc
            : Guid.Empty;
        if (string.IsNullOrWhiteSpace(tz))
        {
            logger.LogWarning("Time zone signal without time_zone - ignored");
            return;
        }
        logger.LogInformation("Time zone signal received: {TimeZone} (location {LocationId})", tz, locationId);
        TimeZoneUpdateReceived?.Invoke(sender, new MqttTimeZoneEventArgs { LocationId = locationId, TimeZone = tz });
    }

    /// <summary>
    /// fenvalin/player/{player_id}/control-policy: the location's mode and version,
    /// the announcement mute flag and an optional PIN hash. The timestamp is
    /// the publisher's millisecond stamp.
    /// </summary>
    internal void HandleControlPolicySignal(string payload)
    {
        // A JSON error propagates to the caller, as in HandleTimeZoneSignal.
        using var doc = JsonDocument.Parse(payload);
        var root = doc.RootElement;
        string? Str(string name) => root.TryGetProperty(name, out var el) && el.ValueKind == JsonValueKind.String
            ? el.GetString()
            : null;
        var mode = Str("mode");
        var version = Str("version");
        // Both mode and version must be non-blank strings. A numeric version, for instance, reads
        // as null and drops the signal.
        if (string.IsNullOrWhiteSpace(mode) || string.IsNullOrWhiteSpace(version))
        {
            logger.LogWarning("Control policy signal without mode or version - ignored");
            return;
        }
        // An absent field, or any value other than true, reads as false.
        var muteVisible = root.TryGetProperty("announcement_mute_visible", out var muteEl)
                          && muteEl.ValueKind == JsonValueKind.True;
        // pin_hash is optional and becomes null when absent or not a string.
        var policy = new ControlPolicy(mode, muteVisible, Str("pin_hash"), version);
        // The cast gives the conditional a nullable type, because var supplies no target type for
        // the null branch.
        var publishedAt = root.TryGetProperty("timestamp", out var tsEl)
                          && tsEl.ValueKind == JsonValueKind.Number
                          && tsEl.TryGetInt64(out var ms)
            ? DateTimeOffset.FromUnixTimeMilliseconds(ms)
            : (DateTimeOffset?)null;
        logger.LogInformation("Control policy signal received: mode {Mode}, version {Version}, published {PublishedAt}",
            mode, version, publishedAt);
        ControlPolicyReceived?.Invoke(sender, new MqttControlPolicyEventArgs { Policy = policy, PublishedAt = publishedAt });
    }

    /// <summary>
    /// A player-level config payload carries either a location deletion or the full zone list.
    /// Errors are caught here, so they are logged under this message rather than the generic one in
    /// ReceiveAsync.
    /// </summary>
    private void HandleZoneConfig(string payload)
    {
        logger.LogInformation("Config signal received on player-level topic");
        try
        {
            using var doc = JsonDocument.Parse(payload);
            var root = doc.RootElement;

            // A non-string "event" makes GetString throw, and the catch below handles it.
            if (root.TryGetProperty("event", out var eventProp) && eventProp.GetString() == "location_deleted")
            {
                // A missing location_id gives Guid.Empty. A non-string one throws and is caught
                // below.
                var locId = root.TryGetProperty("location_id", out var lp) && Guid.TryParse(lp.GetString(), out var parsed) ? parsed : Guid.Empty;
                logger.LogWarning("Location deleted signal received: {LocationId}", locId);
                LocationDeletedReceived?.Invoke(sender, new MqttLocationDeletedEventArgs { LocationId = locId });
                return;
            }

            // An absent or non-array "zones" gives an empty list, and the event is still raised
            // with zero zones.
            var zones = ReadZoneConfigItems(root);
            logger.LogInformation("Zone config: {Count} zone(s) - {Names}",
                zones.Count, string.Join(", ", zones.Select(z => z.Name)));
            ZoneConfigReceived?.Invoke(sender, new MqttZoneConfigEventArgs { Zones = zones });
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Failed to parse zone config payload: {Message}", ex.Message);
        }
    }

    /// <summary>
    /// Missing fields take defaults: volume 100, active true, fade 3, and null for device, output,
    /// preset and state. A field with the wrong JSON type throws, for example volume "80" as a
    /// string, and that aborts the whole list rather than one zone.
    /// </summary>
    private static List<ZoneConfigItem> ReadZoneConfigItems(JsonElement root)
    {
        var zones = new List<ZoneConfigItem>();
        if (!root.TryGetProperty("zones", out var zonesEl) || zonesEl.ValueKind != JsonValueKind.Array)
            return zones;
        
        foreach (var z in zonesEl.EnumerateArray())
        {
            var id = z.TryGetProperty("id", out var idProp) && Guid.TryParse(idProp.GetString(), out var parsed)
                ? parsed
                : Guid.Empty;
            var name = z.TryGetProperty("name", out var nameProp) ? nameProp.GetString() ?? "" : "";
            var volume = z.TryGetProperty("volume", out var volProp) ? volProp.GetInt32() : 100;
            // An absent is_active reads as true. When present, it must be a JSON boolean.
            var isActive = !z.TryGetProperty("is_active", out var activeProp) || activeProp.GetBoolean();
            var device = z.TryGetProperty("audio_device", out var devProp) ? devProp.GetString() : null;
            var output = z.TryGetProperty("audio_output", out var outProp) ? outProp.GetString() : null;
            var preset = z.TryGetProperty("agc_preset", out var presetProp) ? presetProp.GetString() : null;
            var fade = z.TryGetProperty("fade_duration", out var fadeProp) ? fadeProp.GetInt32() : 3;
            // An optional "state" object carries the zone's desired state.
            var state = z.TryGetProperty("state", out var stateJson)
                ? ZoneStateDto.Parse(stateJson)
                : null;
            zones.Add(new ZoneConfigItem(id, name, volume, isActive, device, output, preset, fade, state));
        }
        
        return zones;
    }

    /// <summary>
    /// Only zone_deleted raises an event. Any other event on a zone config topic is logged and
    /// otherwise ignored.
    /// </summary>
    private void HandleZoneConfigSignal(Guid zoneId, string payload)
    {
        try
        {
            using var doc = JsonDocument.Parse(payload);
            var root = doc.RootElement;
            var eventType = root.TryGetProperty("event", out var evProp) ? evProp.GetString() ?? "" : "";
            
            logger.LogInformation("Zone config signal: {Event} for zone {ZoneId}", eventType, zoneId);
            
            if (eventType == "zone_deleted")
            {
                ZoneDeletedReceived?.Invoke(sender, new MqttZoneUpdateEventArgs { ZoneId = zoneId, EventType = eventType });
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Failed to parse zone config signal: {Message}", ex.Message);
        }
    }
}
