/*
 * The update flow is check, then download with progress, then apply and restart. CanApplyInPlace
 * decides whether that last step replaces the binary itself.
 */
namespace FenvaLin.Player.Core.Update;

/// <summary>
/// Checks for, stages, and applies an application update. The implementation is
/// platform specific.
/// </summary>
public interface IUpdateProvider
{
    /// <summary>The newer version on offer, or null when there is none.</summary>
    Task<UpdateCheckResult?> CheckAsync(CancellationToken ct = default);

    /// <summary>
    /// True on platforms that can replace and relaunch the running binary themselves.
    /// False where the update must be applied through the platform's own installer.
    /// </summary>
    bool CanApplyInPlace { get; }

    /// <summary>
    /// IProgress&lt;int&gt; carries progress as whole numbers.
    /// </summary>
    Task DownloadAsync(IProgress<int> progress, CancellationToken ct = default);
    Task ApplyAndRestartAsync(bool background, CancellationToken ct = default);
}
