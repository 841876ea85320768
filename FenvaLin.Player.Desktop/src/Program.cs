using System.Diagnostics;
using Avalonia;
using FenvaLin.Player.Desktop.Services;
using Serilog;
using Velopack;

namespace FenvaLin.Player.Desktop;

internal static class Program
{
    /// <summary>
    /// Velopack first (it may start the exe with hook arguments), then the file log, then the
    /// single-instance guard; a launch that handed off to the running instance exits with the
    /// code <see cref="HandOffExit"/> gives it.
    /// </summary>
    [STAThread]
    public static int Main(string[] args)
    {
        VelopackApp.Build().Run();
        Log.Logger = DesktopFileLog.CreateLogger();
        try
        {
            using var guard = SingleInstanceGuard.ForCurrentUser(TerminateOthers);
            var request = args.Contains("--background", StringComparer.OrdinalIgnoreCase)
                ? SingleInstanceGuard.BackgroundRequest
                : SingleInstanceGuard.ActivateRequest;
            // Not awaited: the guard acknowledges only after this returns, and the gate opens
            // only once the window and tray exist.
            var outcome = guard.Acquire(request, r => { _ = App.LaterLaunches.HandleAsync(r); return Task.CompletedTask; });
            if (outcome == SingleInstanceOutcome.HandedOff)
            {
                var exit = HandOffExit.For(outcome, args);
                if (exit.Message is not null) Console.Error.WriteLine(exit.Message);
                return exit.ExitCode;
            }
            return BuildAvaloniaApp().StartWithClassicDesktopLifetime(args, Avalonia.Controls.ShutdownMode.OnExplicitShutdown);
        }
        catch (Exception ex)
        {
            Log.Fatal(ex, "FenvaLin Player terminated unexpectedly");
            throw;
        }
        finally
        {
            Log.CloseAndFlush();
        }
    }

    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .With(new MacOSPlatformOptions { DisableDefaultApplicationMenuItems = true })
            .LogToTrace();

    /// <summary>
    /// Ends the other processes of this program that did not answer the hand-off.
    /// </summary>
    private static void TerminateOthers()
    {
        using var self = Process.GetCurrentProcess();
        // Started as "dotnet FenvaLin.Player.Desktop.dll" the name is the shared host's, which
        // every other .NET program of the machine has too: nothing is ended then.
        if (string.Equals(self.ProcessName, "dotnet", StringComparison.OrdinalIgnoreCase)) return;
        foreach (var other in Process.GetProcessesByName(self.ProcessName))
        {
            using (other)
            {
                if (other.Id == self.Id) continue;
                try
                {
                    other.Kill(entireProcessTree: true);
                    other.WaitForExit(5000);
                }
                catch (Exception ex)
                {
                    Log.Warning(ex, "Could not end the unanswering instance {Pid}", other.Id);
                }
            }
        }
    }
}
