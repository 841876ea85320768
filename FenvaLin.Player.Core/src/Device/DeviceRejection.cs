using System.Net;
using System.Text.Json;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Device;

/// <summary>
/// Reads the backend's error bodies for the one thing every device call must tell apart: the
/// server refusing this device, as opposed to a transient failure on the way (proxy, gateway,
/// outage). A refusal always carries its code in the body, <c>{"error":{"code":"..."}}</c>;
/// a bare status without that body is never taken as one.
/// </summary>
public static class DeviceRejection
{
    /// <summary>The error code of an identity the backend holds for another device.</summary>
    public const string ClonedCode = "DEVICE_IDENTITY_CLONED";

    /// <summary>Logged when the backend says this identity belongs to another device.</summary>
    public static readonly EventId ClonedEvent = new(4010, "DeviceIdentityCloned");

    /// <summary>Logged when the backend explicitly refuses this device.</summary>
    public static readonly EventId RejectedEvent = new(4011, "DeviceRejected");

    /// <summary>Logged when a device call failed without an explicit refusal.</summary>
    public static readonly EventId FailedEvent = new(4012, "DeviceCallFailed");

    /// <summary>
    /// True when the answer says this identity belongs to another device: 409 (or 403) with
    /// the clone code.
    /// </summary>
    public static bool IsCloned(HttpStatusCode status, string? body) =>
        status is HttpStatusCode.Conflict or HttpStatusCode.Forbidden
        && ErrorCodeOf(body) == ClonedCode;

    /// <summary>
    /// The code of an explicit device rejection, or null when the answer is not one and must be
    /// treated as transient. Only the statuses that refuse the caller itself (401, 403, 404,
    /// 410, and the clone's 409) count, and only with a code in the body.
    /// </summary>
    public static string? Read(HttpStatusCode status, string? body)
    {
        if (IsCloned(status, body))
            return ClonedCode;

        return status is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden
            or HttpStatusCode.NotFound or HttpStatusCode.Gone
            ? ErrorCodeOf(body)
            : null;
    }

    /// <summary>
    /// The code of a body shaped like <c>{"error":{"code":"..."}}</c>; null for any other body,
    /// an empty one or one that is not JSON.
    /// </summary>
    public static string? ErrorCodeOf(string? body)
    {
        if (string.IsNullOrWhiteSpace(body))
            return null;

        try
        {
            using var doc = JsonDocument.Parse(body);
            return doc.RootElement.ValueKind == JsonValueKind.Object
                   && doc.RootElement.TryGetProperty("error", out var err)
                   && err.ValueKind == JsonValueKind.Object
                   && err.TryGetProperty("code", out var code)
                   && code.ValueKind == JsonValueKind.String
                ? code.GetString()
                : null;
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>Cuts <paramref name="text"/> to at most <paramref name="max"/> characters for a log line.</summary>
    public static string Truncate(string? text, int max)
    {
        if (string.IsNullOrEmpty(text))
            return string.Empty;
        return text.Length <= max ? text : text[..max] + "…";
    }

    /// <summary>
    /// Logs a non-success answer of <paramref name="what"/> under the event that fits it: clone,
    /// explicit rejection, or plain failure.
    /// </summary>
    public static void LogUnsuccessful(ILogger logger, string what, HttpStatusCode status, string? body)
    {
        if (IsCloned(status, body))
        {
            logger.LogWarning(ClonedEvent, "{What} refused ({Status} {Code}): this identity belongs to another device",
                what, (int)status, ClonedCode);
            return;
        }

        var code = Read(status, body);
        if (code is not null)
        {
            logger.LogWarning(RejectedEvent, "{What} refused by backend ({Status} {Code})",
                what, (int)status, code);
            return;
        }

        logger.LogWarning(FailedEvent, "{What} failed: {Status} {Code}. Body: {Body}",
            what, (int)status, ErrorCodeOf(body) ?? "(no code)", Truncate(body, 200));
    }
}
