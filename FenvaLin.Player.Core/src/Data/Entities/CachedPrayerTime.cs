/*
 * One date's prayer times under an int Id key, which comes from EF naming convention; each time is
 * a string, empty by default.
 */
namespace FenvaLin.Player.Core.Data.Entities;

public class CachedPrayerTime
{
    public int Id { get; set; }
    public DateOnly Date { get; set; }
    public string Fajr { get; set; } = string.Empty;
    public string Sunrise { get; set; } = string.Empty;
    public string Dhuhr { get; set; } = string.Empty;
    public string Asr { get; set; } = string.Empty;
    public string Maghrib { get; set; } = string.Empty;
    public string Isha { get; set; } = string.Empty;
}
