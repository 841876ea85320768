namespace FenvaLin.SharedKernel.Zones;

/// <summary>Zone state akışı — panel/cihaz karşılıklı hariç; TAM <c>"panel"|"device"|"system"</c>.</summary>
public static class ZoneStateSources
{
    /// <summary>
    /// Only these three values are valid sources, and they match exactly.
    /// </summary>
    public const string Panel = "panel";
    public const string Device = "device";
    public const string System = "system";
}
