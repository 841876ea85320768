/*
 * Resets host data by passing four step delegates and the reset kind to DataReset.RunAsync. Every
 * step shares one DI scope and the sync session opened from the surface at the start, so the
 * database context and the session stay alive until the reset finishes. The session is reported
 * back to the surface even if the server sync throws. Control policy and zone states are restored
 * only when a ControlSyncService was supplied.
 */
using System.Threading.Tasks;
using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Control;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Download;
using FenvaLin.Player.Core.Scheduling;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Sync;

/// <summary>
/// Host seviyesinde veri sifirlama. <see cref="IHostSyncSurface"/> uzerinden
/// ortak <see cref="DataReset"/> akisini calistirir: oynatmayi durdur ->
/// indirilmis dosyalari ve sync takibini temizle -> sunucudan yeniden sync
/// (varsa kontrol politikasi ve zone state'leri geri yuklenir) -> indirme
/// kuyruklarini ve programi yeniden kur.
/// </summary>
public sealed class HostDataReset(
    IServiceScopeFactory scopeFactory,
    IHostSyncSurface surface,
    IScheduleEngine scheduleEngine,
    IAudioEngine audio,
    MusicDownloadManager musicDownloads,
    AnnouncementDownloadManager announcementDownloads,
    ILogger logger,
    ControlSyncService? controlSync = null)
{
    public async Task<bool> RunAsync(DataResetKind kind)
    {
        // The scope is disposed only after the awaited reset returns, so the step delegates that
        // use it run while it is still valid.
        using var scope = scopeFactory.CreateScope();
        var sync = surface.Open(scope);
        return await DataReset.RunAsync(
            kind,
            new DataResetSteps(
                StopPlayback: async () =>
                {
                    await scheduleEngine.StopAsync();
                    await audio.StopAllAsync();
                },
                ForgetDownloadedFiles: async () =>
                {
                    await DataReset.ForgetDownloadedFilesAsync(scope.ServiceProvider.GetRequiredService<PlayerDbContext>(), logger);
                    await sync.ResetTrackingAsync();
                },
                ReloadFromServer: async () =>
                {
                    try
                    {
                        await DataReset.SyncFromServerAsync(sync);
                    }
                    finally
                    {
                        // Sync basarisiz olsa da surface'e oturum geri bildirilir.
                        surface.Applied(sync);
                    }

                    // This is reached only if the sync did not throw, because an exception still
                    // propagates after the finally block runs.
                    if (controlSync is not null)
                    {
                        await controlSync.RefreshPolicyAsync();
                        await controlSync.RestoreZoneStatesAsync();
                    }
                },
                ResumePlayback: async () =>
                {
                    // These calls only signal the download managers, so the schedule rebuild is
                    // not held up waiting for the queues.
                    musicDownloads.SignalQueueRebuild();
                    announcementDownloads.SignalQueueRebuild();
                    await scheduleEngine.RebuildAllAsync();
                }),
            logger);
    }
}
