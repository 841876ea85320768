namespace FenvaLin.SharedKernel.Notifications;

/// <summary>Platform bildirim kanalının sabit kodları — cross-modül (billing ↔ playlist) ortak hakikat, string sihirbazı yok.</summary>
public static class NotificationCodes
{
    /// <summary>
    /// Billing and playlist modules both emit and match these exact strings.
    /// </summary>
    public const string ZoneInterruption = "zone_interruption";
    public const string AnnouncementQuotaPaused = "announcement_quota_paused";
}
