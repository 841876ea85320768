using FenvaLin.Player.Core.Data.Entities;
using FenvaLin.Player.Core.Mqtt;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Delivery;

/// <summary>
/// Drains the delivery-report queue to the server. A round runs when reports are queued, when the
/// broker session comes back, when the tracker flushes, and otherwise every
/// <see cref="RetryInterval"/>, so reports held back by an outage go out once the server answers
/// again. On start it settles the commands the previous run left unfinished and trims the store.
/// </summary>
public sealed class DeliveryReportUploader : BackgroundService
{
    /// <summary>How long the queue waits for the next round when nothing asks for one sooner.</summary>
    internal static readonly TimeSpan RetryInterval = TimeSpan.FromMinutes(1);

    private readonly DeliveryStore _store;
    private readonly DeliveryReportApi _api;
    private readonly DeliveryTracker _tracker;
    private readonly ILogger<DeliveryReportUploader> _logger;
    private readonly IMqttService? _mqtt;

    // One upload at a time: a flush and a queued round must not send the same rows twice.
    private readonly SemaphoreSlim _gate = new(1, 1);
    private readonly SemaphoreSlim _nudge = new(0, 1);

    public DeliveryReportUploader(
        DeliveryStore store,
        DeliveryReportApi api,
        DeliveryTracker tracker,
        ILogger<DeliveryReportUploader> logger,
        IMqttService? mqtt = null)
    {
        _store = store;
        _api = api;
        _tracker = tracker;
        _logger = logger;
        _mqtt = mqtt;
    }

    public override Task StartAsync(CancellationToken cancellationToken)
    {
        _tracker.AttachUploader(UploadAsync);
        _tracker.ReportsQueued += Nudge;
        if (_mqtt is not null)
        {
            _mqtt.ConnectionStateChanged += OnConnectionStateChanged;
        }

        return base.StartAsync(cancellationToken);
    }

    public override Task StopAsync(CancellationToken cancellationToken)
    {
        _tracker.ReportsQueued -= Nudge;
        if (_mqtt is not null)
        {
            _mqtt.ConnectionStateChanged -= OnConnectionStateChanged;
        }

        // Waits for the round in flight, up to the host's own shutdown budget.
        return base.StopAsync(cancellationToken);
    }

    private void OnConnectionStateChanged(object? sender, bool connected)
    {
        if (connected)
        {
            Nudge();
        }
    }

    private void Nudge()
    {
        // A round already asked for covers this one too.
        try
        {
            _nudge.Release();
        }
        catch (SemaphoreFullException)
        {
        }
    }

    protected override async Task ExecuteAsync(CancellationToken ct)
    {
        try
        {
            await _tracker.RecoverAsync(ct);
            await _store.TrimAsync(await _store.CurrentPlayerAsync(ct), ct);
        }
        catch (Exception ex) when (!ct.IsCancellationRequested)
        {
            _logger.LogWarning("Delivery store upkeep failed: {Message}", ex.Message);
        }

        while (!ct.IsCancellationRequested)
        {
            try
            {
                await UploadAsync(ct);
                await _nudge.WaitAsync(RetryInterval, ct);
            }
            catch (OperationCanceledException) when (ct.IsCancellationRequested)
            {
                return;
            }
            catch (Exception ex)
            {
                _logger.LogWarning("Delivery report upload failed: {Message}", ex.Message);
                try
                {
                    await Task.Delay(RetryInterval, ct);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Sends the current player's queued reports, oldest first, in batches the server takes,
    /// until the queue is empty or the server cannot be reached. Answered rows leave the queue,
    /// the refused ones with them: the server has decided on those and will not take them later.
    /// </summary>
    private async Task UploadAsync(CancellationToken ct)
    {
        await _gate.WaitAsync(ct);
        try
        {
            if (await _store.CurrentPlayerAsync(ct) is not { } playerId)
            {
                return;
            }

            var batchSize = DeliveryReportApi.MaxBatchSize;
            for (;;)
            {
                var batch = await _store.PendingAsync(playerId, batchSize, ct);
                if (batch.Count == 0)
                {
                    return;
                }

                var result = await _api.SendAsync(playerId, batch, ct);
                switch (result.Outcome)
                {
                    case DeliveryReportOutcome.Answered:
                        foreach (var rejected in result.Rejected)
                        {
                            _logger.LogWarning("Delivery report {Type} #{Index} refused by the server: {Code}",
                                rejected.Type, rejected.Index, rejected.Code);
                        }

                        await _store.DeleteReportsAsync(Ids(batch), ct);
                        break;

                    case DeliveryReportOutcome.BatchTooLarge when batch.Count > 1:
                        // Halved until the server takes it: 200, 100, 50 ...
                        batchSize = batch.Count / 2;
                        break;

                    case DeliveryReportOutcome.BatchTooLarge:
                        // A single report over the limit can never be taken; kept, it would hold
                        // up the whole queue.
                        _logger.LogWarning("Delivery report {Id} over the server's limit on its own - dropped",
                            batch[0].Id);
                        await _store.DeleteReportsAsync(Ids(batch), ct);
                        break;

                    default:
                        // Kept for the next round.
                        return;
                }
            }
        }
        finally
        {
            _gate.Release();
        }
    }

    private static List<long> Ids(List<DeliveryReport> batch) => batch.ConvertAll(r => r.Id);
}
