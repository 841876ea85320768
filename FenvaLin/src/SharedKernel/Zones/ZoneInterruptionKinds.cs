/*
 * Two lowercase string codes, paused and muted, naming zone interruption kinds.
 */
namespace FenvaLin.SharedKernel.Zones;

public static class ZoneInterruptionKinds
{
    public const string Paused = "paused";
    public const string Muted = "muted";
}
