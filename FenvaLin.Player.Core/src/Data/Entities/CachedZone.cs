/*
 * Cached playback zone keyed by Id, with Volume defaulting to 100, optional audio device, output
 * and AgcPreset names, and FadeDuration defaulting to 3.
 */
namespace FenvaLin.Player.Core.Data.Entities;

public class CachedZone
{
    public Guid Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public int Volume { get; set; } = 100;

    public bool IsActive { get; set; } = true;
    public string? AudioDevice { get; set; }

    public string? AudioOutput { get; set; }
    public string? AgcPreset { get; set; }

    public int FadeDuration { get; set; } = 3;

    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
}
