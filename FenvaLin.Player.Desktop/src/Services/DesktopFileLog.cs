using FenvaLin.Player.Core.Configuration;
using Microsoft.Extensions.Logging;
using Serilog;

namespace FenvaLin.Player.Desktop.Services;

/// <summary>
/// The desktop's file log for support reports: a daily file under the per-user data folder,
/// kept for a week. The static Serilog logger writes it; the DI logging forwards to it.
/// </summary>
internal static class DesktopFileLog
{
    public static string Directory => Path.Combine(PlayerDirectories.Local(), "logs");

    public static Serilog.ILogger CreateLogger() =>
        new LoggerConfiguration()
            .MinimumLevel.Information()
            .WriteTo.File(Path.Combine(Directory, "player-.log"),
                rollingInterval: RollingInterval.Day, retainedFileCountLimit: 7,
                outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {SourceContext} {Message:lj}{NewLine}{Exception}")
            .CreateLogger();

    public static void AddTo(ILoggingBuilder log) => log.AddSerilog(dispose: false);
}
