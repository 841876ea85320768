namespace FenvaLin.Player.Core.Update;

/// <summary>
/// <c>IUpdateProvider</c> of a store-managed build: the store delivers updates, so the player
/// itself never offers one and has nothing to download or apply.
/// </summary>
public sealed class StoreManagedUpdateProvider : IUpdateProvider
{
    public bool CanApplyInPlace => false;

    public Task<UpdateCheckResult?> CheckAsync(CancellationToken ct = default) =>
        Task.FromResult<UpdateCheckResult?>(null);

    public Task DownloadAsync(IProgress<int> progress, CancellationToken ct = default) =>
        throw new NotSupportedException("Updates of a store-managed build come from the store.");

    public Task ApplyAndRestartAsync(bool background, CancellationToken ct = default) =>
        throw new NotSupportedException("Updates of a store-managed build come from the store.");
}
