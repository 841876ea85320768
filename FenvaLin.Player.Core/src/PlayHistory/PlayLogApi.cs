using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Data.Entities;
using FenvaLin.Player.Core.Device;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.PlayHistory;

/// <summary>Uploads this device's play log to the server through the <c>PlayerApi</c> client, with the device's
/// own operational token. The server answers per record.</summary>
public class PlayLogApi
{
    /// <summary>The largest batch of records sent in one upload.</summary>
    public const int MaxBatchSize = 500;

    /// <summary>The error code the server answers with when a batch exceeds its own limit.</summary>
    private const string BatchTooLargeCode = "PLAY_LOG_BATCH_TOO_LARGE";

    private readonly IServiceScopeFactory _scopeFactory;
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly ILogger<PlayLogApi> _logger;

    public PlayLogApi(IServiceScopeFactory scopeFactory, IHttpClientFactory httpClientFactory,
        ILogger<PlayLogApi> logger)
    {
        _scopeFactory = scopeFactory;
        _httpClientFactory = httpClientFactory;
        _logger = logger;
    }

    /// <summary>Uploads one batch as this device, with its own operational token. Nothing is throwable back:
    /// a connectivity miss and any unsuccessful answer come out as <c>Unavailable</c>; a 400 with the batch-too-large
    /// code as <c>BatchTooLarge</c>; and a successful answer names each record the server accepted and each it
    /// refused with the code it refused it for.</summary>
    public virtual async Task<PlayLogUploadResult> UploadAsync(IReadOnlyList<PlayLog> records,
        CancellationToken ct = default)
    {
        Guid playerId;
        string operationalToken;
        // The scope, and the PlayerDbContext in it, is disposed before the request goes out, so
        // the context is not held open while waiting on the network.
        using (var scope = _scopeFactory.CreateScope())
        {
            // No device row at all - or not registered yet - means there is no identity to send.
            var config = await scope.ServiceProvider.GetRequiredService<PlayerDbContext>().GetConfigAsync(ct);
            if (config?.PlayerId is not { } id || string.IsNullOrEmpty(config.JwtToken))
                return PlayLogUploadResult.Failed(PlayLogUploadOutcome.Unavailable);
            playerId = id;
            operationalToken = config.JwtToken;
        }

        // Built outside the try so the catch can still name the URL in its log line.
        var url = $"/api/players/{playerId}/play-logs";
        try
        {
            var client = _httpClientFactory.CreateClient("PlayerApi");
            using var request = new HttpRequestMessage(HttpMethod.Post, url);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", operationalToken);
            // Skipped goes out only as true. PlayedSeconds goes out only when positive or skipped:
            // 0 seconds and skipped sends playedSeconds 0 with skipped true, while 0 seconds and
            // not skipped omits both. PlayedAt is taken as UTC whatever Kind it was stored with,
            // so it is sent with offset +00:00.
            request.Content = JsonContent.Create(new UploadBody(records.Select(RecordOf).ToList()), options: JsonOpts);

            // If ct itself is cancelled, the OperationCanceledException passes the catch filter
            // and reaches the caller. An HttpClient timeout, with ct still live, is caught and
            // ends as Unavailable.
            using var response = await client.SendAsync(request, ct);
            // The body is read before the status check because both the per-record answer and the
            // error code come from it.
            var content = await response.Content.ReadAsStringAsync(ct);
            if (response.IsSuccessStatusCode)
            {
                // An empty or non-JSON body makes Deserialize throw, which ends in the catch as
                // Unavailable. A body of null or one without data takes the branch below.
                var answer = JsonSerializer.Deserialize<Envelope>(content, JsonOpts)?.Data;
                if (answer is null)
                {
                    _logger.LogWarning("Play log upload {Url}: {Status} without an answer body - kept for the next round",
                        url, (int)response.StatusCode);
                    return PlayLogUploadResult.Failed(PlayLogUploadOutcome.Unavailable);
                }
                // A missing list counts as empty. A refusal without a code is dropped: for
                // accepted [a] and rejected [{b,"X"},{c,null}], the result accepts a, rejects b
                // for X, and names c in neither list.
                return new PlayLogUploadResult(PlayLogUploadOutcome.Answered,
                    answer.Accepted ?? new List<Guid>(),
                    (answer.Rejected ?? new List<RejectedDto>())
                        .Where(r => r.Code is not null)
                        .Select(r => new PlayLogRejection(r.Id, r.Code!))
                        .ToList());
            }

            // Only a 400 carrying exactly this code is BatchTooLarge. Any other 400 falls through
            // to Unavailable.
            if (response.StatusCode == HttpStatusCode.BadRequest &&
                DeviceRejection.ErrorCodeOf(content) == BatchTooLargeCode)
            {
                _logger.LogWarning("Play log upload {Url}: {Count} records over the server's batch limit",
                    url, records.Count);
                return PlayLogUploadResult.Failed(PlayLogUploadOutcome.BatchTooLarge);
            }
            // Every other unsuccessful status, 401 included, ends as Unavailable, so the records
            // stay stored locally.
            DeviceRejection.LogUnsuccessful(_logger, "Play log upload", response.StatusCode, content);
            return PlayLogUploadResult.Failed(PlayLogUploadOutcome.Unavailable);
        }
        catch (Exception ex) when (ex is not OperationCanceledException || !ct.IsCancellationRequested)
        {
            // No connectivity, a timeout - whatever kept the upload from being received.
            _logger.LogInformation("Play log upload {Url} not delivered: {Message}", url, ex.Message);
            return PlayLogUploadResult.Failed(PlayLogUploadOutcome.Unavailable);
        }
    }

    /// <summary>The body of a batch upload.</summary>
    private sealed record UploadBody(List<UploadRecord> Records);

    /// <summary>One record, with every reference carried as a plain id; the optional fields are left out of the
    /// JSON when they have no value.</summary>
    private sealed record UploadRecord(
        Guid Id,
        Guid ZoneId,
        Guid? TrackId,
        string? TrackTitle,
        string? ArtistName,
        int DurationSeconds,
        DateTimeOffset PlayedAt,
        [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] int? PlayedSeconds,
        [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] Guid? AnnouncementId,
        [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] string? EndReason,
        [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] Guid? EndCommandId,
        [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] bool? Skipped,
        [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] Guid? PlaylistId,
        [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] string? PlaylistName);

    /// <summary>The log row as an upload record, with the wall clock marked as the UTC instant it is.</summary>
    private static UploadRecord RecordOf(PlayLog log) => new(
        Id: log.Id,
        ZoneId: log.ZoneId,
        TrackId: log.TrackId,
        TrackTitle: log.TrackTitle,
        ArtistName: log.ArtistName,
        DurationSeconds: log.DurationSeconds,
        PlayedAt: new DateTimeOffset(DateTime.SpecifyKind(log.PlayedAt, DateTimeKind.Utc)),
        PlayedSeconds: PlayedSecondsOf(log),
        AnnouncementId: log.AnnouncementId,
        EndReason: log.EndReason,
        EndCommandId: log.EndCommandId,
        Skipped: log.Skipped ? true : null,
        PlaylistId: log.PlaylistId,
        PlaylistName: log.PlaylistName);

    /// <summary>The log's own listened seconds, or none when the log has no positive count and was not skipped.</summary>
    internal static int? PlayedSecondsOf(PlayLog log) => log.PlayedSeconds > 0 || log.Skipped ? log.PlayedSeconds : null;

    /// <summary>
    /// CamelCase shapes the outgoing property names. The answer DTOs name their properties
    /// explicitly, and case-insensitive matching covers any other casing the server uses.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOpts = new()
    {
        PropertyNameCaseInsensitive = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
    };

    /// <summary>The envelope every answer travels in.</summary>
    private sealed class Envelope
    {
        [JsonPropertyName("data")] public AnswerDto? Data { get; set; }
    }

    /// <summary>What the server answered per record.</summary>
    private sealed class AnswerDto
    {
        [JsonPropertyName("accepted")] public List<Guid>? Accepted { get; set; }

        [JsonPropertyName("rejected")] public List<RejectedDto>? Rejected { get; set; }
    }

    /// <summary>One refused record and the code it was refused for.</summary>
    private sealed class RejectedDto
    {
        [JsonPropertyName("id")] public Guid Id { get; set; }

        [JsonPropertyName("code")] public string? Code { get; set; }
    }
}
