using FenvaLin.Player.Core.Update;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Desktop.Services;

/// <summary>
/// Asks the primary provider first and the fallback when the primary finds nothing or fails.
/// Download, apply and <see cref="CanApplyInPlace"/> go to whichever provider gave the last
/// result.
/// </summary>
public sealed class CompositeUpdateProvider(
    IUpdateProvider primary, IUpdateProvider fallback, ILogger<CompositeUpdateProvider> logger) : IUpdateProvider
{
    private volatile IUpdateProvider _current = primary;

    public bool CanApplyInPlace => _current.CanApplyInPlace;

    public async Task<UpdateCheckResult?> CheckAsync(CancellationToken ct = default)
    {
        try
        {
            if (await primary.CheckAsync(ct) is { } found)
            {
                _current = primary;
                return found;
            }
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            logger.LogWarning(ex, "Primary update provider failed - asking the fallback");
        }

        var result = await fallback.CheckAsync(ct);
        _current = result is null ? primary : fallback;
        return result;
    }

    public Task DownloadAsync(IProgress<int> progress, CancellationToken ct = default) =>
        _current.DownloadAsync(progress, ct);

    public Task ApplyAndRestartAsync(bool background, CancellationToken ct = default) =>
        _current.ApplyAndRestartAsync(background, ct);
}
