using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Device;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Pairing;

/// <summary>
/// The <c>--reset-pairing</c> start option: forgets the local pairing before anything starts, so
/// the player comes up on the pairing screen. Only the local record changes; the backend is not
/// told.
/// </summary>
public static class LocalPairingReset
{
    public const string Option = "--reset-pairing";

    /// <summary>Whether the command line asks for a reset. The executable path may be among the args.</summary>
    public static bool IsRequested(IReadOnlyList<string> args) =>
        args.Any(a => string.Equals(a, Option, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Clears the stored pairing and the server-given names when the command line asks for it.
    /// A failure is logged and start-up goes on with the pairing as it was.
    /// </summary>
    public static void ApplyIfRequested(IServiceProvider services, string[] args, ILogger logger)
    {
        if (!IsRequested(args))
            return;

        try
        {
            using var scope = services.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();
            // Start-up has no synchronization context yet, so waiting here cannot deadlock.
            var config = db.GetConfigAsync(track: true).GetAwaiter().GetResult();
            // No config row means there is no pairing to clear.
            if (config is not null)
            {
                config.ClearPairing();
                db.SaveChanges();
            }

            services.GetService<DeviceNames>()?.Clear();
            logger.LogWarning("Local pairing reset ({Option}): this device starts unpaired", Option);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Local pairing reset ({Option}) failed - the stored pairing is unchanged", Option);
        }
    }
}
