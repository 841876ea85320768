/*
 * Sends a player's delivery reports to the server in one authorized POST and turns the reply into
 * a DeliveryReportResult. SendAsync first reads the token from the database in a short-lived
 * scope, then builds the body with BodyOf, sends it, and sorts the response into Answered,
 * BatchTooLarge or Unavailable. Any failure other than the caller's cancellation becomes
 * Unavailable rather than an exception.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Data.Entities;
using FenvaLin.Player.Core.Device;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Delivery;

/// <summary>
/// Отправка отчётов о доставке: POST /api/players/{id}/delivery-reports.
///
/// Контракт:
/// - до 200 записей в теле (MaxBatchSize);
/// - HTTP 2xx - ответ получен; в answer.rejected перечислены сигналы, которые сервер НЕ принял
///   (type + index + code). Остальные он принял, ретрай не нужен;
/// - 400 DELIVERY_REPORT_TOO_LARGE - пачка целиком слишком велика, её нужно дробить и переслать;
/// - прочие коды, пустой ответ и сетевые ошибки - отчёты остаются до следующего раунда.
///
/// Токен берётся из device_config в момент отправки. Если конфигурация принадлежит другому плееру
/// или токена нет, запрос не отправляется.
/// </summary>
public class DeliveryReportApi
{
    /// <summary>
    /// SendAsync does not check the list length against this value; it sends whatever list it is
    /// given.
    /// </summary>
    public const int MaxBatchSize = 200;
    private const string TooLargeCode = "DELIVERY_REPORT_TOO_LARGE";

    /// <summary>
    /// Shared by request serialization and response parsing: camelCase turns SignalItem.ScopeId
    /// into scopeId, and a null Reason is left out of the JSON rather than sent as null.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOpts = new()
    {
        PropertyNameCaseInsensitive = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
    };

    private readonly IServiceScopeFactory _scopeFactory;
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly ILogger<DeliveryReportApi> _logger;

    public DeliveryReportApi(
        IServiceScopeFactory scopeFactory,
        IHttpClientFactory httpClientFactory,
        ILogger<DeliveryReportApi> logger)
    {
        _scopeFactory = scopeFactory;
        _httpClientFactory = httpClientFactory;
        _logger = logger;
    }

    // virtual - тестам достаточно замокать отправку, не разворачивая ни HttpClient, ни DI.
    public virtual async Task<DeliveryReportResult> SendAsync(
        Guid playerId,
        IReadOnlyList<DeliveryReport> reports,
        CancellationToken ct = default)
    {
        string? token;
        // The scope, and its DbContext, is disposed once the token is copied out, so no database
        // context stays open during the network call.
        using (var scope = _scopeFactory.CreateScope())
        {
            var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();
            var cfg = await db.GetConfigAsync(ct);
            // No request is made in these cases, and the caller sees the same Unavailable outcome
            // as for a network failure.
            if (cfg is null || cfg.PlayerId != playerId || string.IsNullOrEmpty(cfg.JwtToken))
                return DeliveryReportResult.Failed(DeliveryReportOutcome.Unavailable);
            token = cfg.JwtToken;
        }

        var body = BodyOf(reports);
        var url = $"/api/players/{playerId}/delivery-reports";
        try
        {
            var http = _httpClientFactory.CreateClient("PlayerApi");
            using var request = new HttpRequestMessage(HttpMethod.Post, url);
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            request.Content = JsonContent.Create(body, options: JsonOpts);

            using var response = await http.SendAsync(request, ct);
            // The body is read as text once because it serves both the success parse and the
            // error-code lookup below.
            var resBody = await response.Content.ReadAsStringAsync(ct);
            if (response.IsSuccessStatusCode)
            {
                // Data is null when the body is "null" or has no data member. A malformed body
                // makes Deserialize throw, which the catch below turns into Unavailable.
                var answer = JsonSerializer.Deserialize<Envelope>(resBody, JsonOpts)?.Data;
                if (answer is null)
                {
                    _logger.LogWarning("Delivery report {Url}: {Status} without an answer body - kept for the next round",
                        url, (int)response.StatusCode);
                    return DeliveryReportResult.Failed(DeliveryReportOutcome.Unavailable);
                }
                // A missing rejected list means an empty rejection list, so every report counts as
                // accepted; a missing type or code becomes an empty string.
                return new DeliveryReportResult(
                    DeliveryReportOutcome.Answered,
                    (answer.Rejected ?? new List<RejectedDto>())
                        .Select(r => new DeliveryReportRejection(r.Type ?? "", r.Index, r.Code ?? ""))
                        .ToList());
            }

            // Only a 400 carrying this exact error code means splitting; any other 400 falls
            // through to Unavailable.
            if (response.StatusCode == HttpStatusCode.BadRequest
                && DeviceRejection.ErrorCodeOf(resBody) == TooLargeCode)
            {
                _logger.LogWarning("Delivery report {Url}: {Count} items over the server's limit", url, reports.Count);
                return DeliveryReportResult.Failed(DeliveryReportOutcome.BatchTooLarge);
            }

            DeviceRejection.LogUnsuccessful(_logger, "Delivery report", response.StatusCode, resBody);
            return DeliveryReportResult.Failed(DeliveryReportOutcome.Unavailable);
        }
        catch (Exception ex) when (ex is not OperationCanceledException || ct.IsCancellationRequested == false)
        {
            _logger.LogInformation("Delivery report {Url} not delivered: {Message}", url, ex.Message);
            return DeliveryReportResult.Failed(DeliveryReportOutcome.Unavailable);
        }
    }

    /// <summary>
    /// Тело отчёта: сигналы (CommandId == null) и команды (CommandId задан) - отдельными списками.
    /// </summary>
    internal static ReportBody BodyOf(IReadOnlyList<DeliveryReport> reports) => new(
        reports.Where(r => r.CommandId is null)
            .Select(r => new SignalItem(r.Kind ?? "", r.ScopeId, r.Revision, r.Stage, r.Reason))
            .ToList(),
        reports.Where(r => r.CommandId is not null)
            .Select(r => new CommandItem(r.CommandId!.Value, r.Stage, r.Reason))
            .ToList());

    internal sealed record ReportBody(List<SignalItem> Signals, List<CommandItem> Commands);
    internal sealed record SignalItem(string Kind, Guid ScopeId, long Revision, string Stage, string? Reason);
    internal sealed record CommandItem(Guid CommandId, string Stage, string? Reason);

    /// <summary>
    /// The server's answer is nested under a top-level data member; other members of the response
    /// are ignored.
    /// </summary>
    private sealed class Envelope { [JsonPropertyName("data")] public AnswerDto? Data { get; set; } }
    private sealed class AnswerDto { [JsonPropertyName("rejected")] public List<RejectedDto>? Rejected { get; set; } }
    private sealed class RejectedDto
    {
        [JsonPropertyName("type")] public string? Type { get; set; }
        /// <summary>
        /// Defaults to 0 when the server omits index.
        /// </summary>
        [JsonPropertyName("index")] public int Index { get; set; }
        [JsonPropertyName("code")] public string? Code { get; set; }
    }
}
