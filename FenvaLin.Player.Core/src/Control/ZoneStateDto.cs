/*
 * Turns a zone's stamped state from the server into a ServerZoneState. The typed route
 * deserializes camelCase properties into FieldDto objects. The raw route, Parse, walks a
 * JsonElement and also accepts snake_case names for announcements muted and for changed_at. Both
 * routes default to not paused, volume 100 and not muted, and unparseable stamps become null.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace FenvaLin.Player.Core.Control;

/// <summary>The stamped zone state the server sends - camelCase over the wire.</summary>
public sealed class ZoneStateDto
{
    [JsonPropertyName("paused")]
    public FieldDto<bool>? Paused { get; set; }

    [JsonPropertyName("volume")]
    public FieldDto<int>? Volume { get; set; }

    [JsonPropertyName("muted")]
    public FieldDto<bool>? Muted { get; set; }

    [JsonPropertyName("announcementsMuted")]
    public FieldDto<bool>? AnnouncementsMuted { get; set; }

    /// <summary>
    /// An absent field takes its default value and a null stamp, so a state without volume reads as
    /// volume 100.
    /// </summary>
    public ServerZoneState ToServer() => new(
        Paused?.Value ?? false,
        Volume?.Value ?? 100,
        Muted?.Value ?? false,
        AnnouncementsMuted?.Value ?? false,
        new ZoneStateStamps(
            Stamp(Paused?.ChangedAt),
            Stamp(Volume?.ChangedAt),
            Stamp(Muted?.ChangedAt),
            Stamp(AnnouncementsMuted?.ChangedAt)));

    /// <summary>
    /// Parses one zone state from a raw JSON element, accepting snake_case and
    /// camelCase field names.
    /// </summary>
    public static ServerZoneState? Parse(JsonElement state)
    {
        // Anything other than a JSON object, such as null or an array, yields no state at all.
        if (state.ValueKind != JsonValueKind.Object)
        {
            return null;
        }

        var paused = new[] { "paused" };
        var volume = new[] { "volume" };
        var muted = new[] { "muted" };
        // Candidate names are tried in order, so the snake_case field wins when both spellings are
        // present.
        var remoteMuted = new[] { "announcements_muted", "announcementsMuted" };

        var isPaused = BoolAt(state, paused);
        // Volume must be a JSON number that fits an int. For example, 55.5 fails TryGetInt32, and
        // "55" is a string, so both fall back to 100.
        var level = ValueAt(state, volume) is { ValueKind: JsonValueKind.Number } volumeValue
            && volumeValue.TryGetInt32(out var parsedVolume)
                ? parsedVolume
                : 100;

        return new ServerZoneState(
            isPaused,
            level,
            BoolAt(state, muted),
            BoolAt(state, remoteMuted),
            new ZoneStateStamps(
                ChangedAtAt(state, paused),
                ChangedAtAt(state, volume),
                ChangedAtAt(state, muted),
                ChangedAtAt(state, remoteMuted)));
    }

    /// <summary>
    /// AssumeUniversal treats a timestamp without an offset as UTC. A null or unparseable string
    /// gives null.
    /// </summary>
    private static DateTimeOffset? Stamp(string? value)
        => DateTimeOffset.TryParse(value, CultureInfo.InvariantCulture,
            DateTimeStyles.AssumeUniversal, out var stamp)
            ? stamp
            : null;

    internal static bool BoolAt(JsonElement state, string[] names)
        => ValueAt(state, names) is { } value && value.ValueKind == JsonValueKind.True;

    internal static JsonElement? ValueAt(JsonElement state, string[] names)
        => FieldAt(state, names, "value");

    internal static DateTimeOffset? ChangedAtAt(JsonElement state, string[] names)
    {
        // The changed_at spelling is searched across all names first, and changedAt is tried only
        // if that finds nothing.
        var changedAt = FieldAt(state, names, "changed_at") ?? FieldAt(state, names, "changedAt");
        return changedAt is { ValueKind: JsonValueKind.String } text
            ? Stamp(text.GetString())
            : null;
    }

    /// <summary>
    /// The first name whose field is an object holding the property wins. A field with the wrong
    /// shape is skipped and the next name is tried.
    /// </summary>
    internal static JsonElement? FieldAt(JsonElement state, string[] names, string property)
    {
        foreach (var name in names)
        {
            if (state.TryGetProperty(name, out var field)
                && field.ValueKind == JsonValueKind.Object
                && field.TryGetProperty(property, out var value))
            {
                return value;
            }
        }

        return null;
    }

    /// <summary>One stored field: its value and the instant it changed.</summary>
    public sealed class FieldDto<T>
    {
        [JsonPropertyName("value")]
        public T? Value { get; set; }

        [JsonPropertyName("changedAt")]
        public string? ChangedAt { get; set; }
    }
}
