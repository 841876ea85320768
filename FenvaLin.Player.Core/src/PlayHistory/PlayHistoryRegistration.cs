using FenvaLin.Player.Core.Audio;
using Microsoft.Extensions.DependencyInjection;

namespace FenvaLin.Player.Core.PlayHistory;

public static class PlayHistoryRegistration
{
    public static IServiceCollection AddPlayHistory(this IServiceCollection services)
    {
        services.AddSingleton<PlayLogRecorder>();
        // One instance serves as both the injectable singleton and the hosted service, so callers
        // reach the running recorder.
        services.AddHostedService(sp => sp.GetRequiredService<PlayLogRecorder>());

        services.AddSingleton<PlayLogApi>();
        services.AddSingleton<PlayLogUploader>();
        // The uploader follows the same shared-instance pattern.
        services.AddHostedService(sp => sp.GetRequiredService<PlayLogUploader>());

        return services;
    }
}
