/*
 * Each named permission is a static instance that pairs a lowercase dotted key with a
 * CapabilityHolder, and the instances are grouped into lists. The holder decides how
 * CapabilityGrants.IsGranted treats a capability. AnyUser passes for any role and Device fails for
 * every role. Tenant and Platform capabilities are looked up in CapabilityGrants.Roles.
 * CapabilityGrants.For walks All, so All limits what any role can be reported to hold.
 */
namespace FenvaLin.SharedKernel.Authorization;

/// <summary>Adlandırılmış statik izinler (uygulama davranışı buna başlar).</summary>
public static class Capabilities
{
    // ---- Tenant paneli (müşteri tarafı) ----
    public static readonly Capability View = new("view", CapabilityHolder.Tenant);
    /// <summary>
    /// The AnyUser holder makes IsGranted return true before the role table is read, so every role
    /// string, even an unknown one, gets Self; it has no Roles entry and needs none.
    /// </summary>
    public static readonly Capability Self = new("self", CapabilityHolder.AnyUser);
    public static readonly Capability ContentManage = new("content.manage", CapabilityHolder.Tenant);
    /// <summary>Müzik &amp; plan kuralları (Fırsatlar): yükleme, sync, asistan, kuota talebi, plan/kural CRUD.</summary>
    public static readonly Capability MusicProfileManage = new("music-profile.manage", CapabilityHolder.Tenant);
    public static readonly Capability DeviceManage = new("device.manage", CapabilityHolder.Tenant);
    public static readonly Capability PlayerLive = new("player.live", CapabilityHolder.Tenant);
    public static readonly Capability LocationManage = new("location.manage", CapabilityHolder.Tenant);
    public static readonly Capability LocationQuota = new("location.quota", CapabilityHolder.Tenant);
    public static readonly Capability TeamManage = new("team.manage", CapabilityHolder.Tenant);
    public static readonly Capability TeamInvite = new("team.invite", CapabilityHolder.Tenant);
    public static readonly Capability OrgCompany = new("org.company", CapabilityHolder.Tenant);
    public static readonly Capability OrgSettings = new("org.settings", CapabilityHolder.Tenant);
    /// <summary>
    /// Billing view and manage are granted only to owner in the role table, so admin gets neither.
    /// </summary>
    public static readonly Capability BillingView = new("billing.view", CapabilityHolder.Tenant);
    public static readonly Capability BillingManage = new("billing.manage", CapabilityHolder.Tenant);

    // ---- Platform paneli ----
   public static readonly Capability PlatformPanel = new("platform.panel", CapabilityHolder.Platform);
    /// <summary>
    /// Platform-holder capabilities are matched only against platform role strings. No tenant role
    /// string appears in their Roles rows, so a tenant owner or admin never receives them.
    /// </summary>
    public static readonly Capability PlatformCustomersRead = new("platform.customers.read", CapabilityHolder.Platform);
    public static readonly Capability PlatformCustomersOperate = new("platform.customers.operate", CapabilityHolder.Platform);
    public static readonly Capability PlatformCustomerUsers = new("platform.customers.users", CapabilityHolder.Platform);
    public static readonly Capability PlatformCustomerAccessLogs = new("platform.customers.access-logs", CapabilityHolder.Platform);
    public static readonly Capability PlatformCustomerSubscription = new("platform.customers.subscription", CapabilityHolder.Platform);
    public static readonly Capability PlatformCustomerInvoices = new("platform.customers.invoices", CapabilityHolder.Platform);
    /// <summary>
    /// Only superadmin holds this, so customer_admin and billing_admin can operate on customers but
    /// cannot delete them.
    /// </summary>
    public static readonly Capability PlatformCustomerDelete = new("platform.customers.delete", CapabilityHolder.Platform);
    public static readonly Capability PlatformBillingCatalog = new("platform.billing-catalog", CapabilityHolder.Platform);
    /// <summary>Platforma ses yükleme + fakir profili onayı — content.manage'ten ayrıldı (istemciler kendi katalogunu görmez).</summary>
    public static readonly Capability PlatformMusicCatalog = new("platform.music-catalog", CapabilityHolder.Platform);
    public static readonly Capability PlatformAdmins = new("platform.admins", CapabilityHolder.Platform);
    /// <summary>
    /// Unlike the customer read and operate capabilities, this row also includes catalog_admin, so
    /// all five platform roles hold it.
    /// </summary>
    public static readonly Capability PlatformCustomerPlaylists = new("platform.customers.playlists", CapabilityHolder.Platform);

    public static readonly Capability PlatformPlaybackSettings = new("platform.playback-settings", CapabilityHolder.Platform);
    public static readonly Capability PlatformPlayerReleases = new("platform.player-releases", CapabilityHolder.Platform);
    public static readonly Capability PlatformAudioConversion = new("platform.audio-conversion", CapabilityHolder.Platform);

    /// <summary>Müşteriye özel paket (ARGE'ye anlaşıldı) — standart listede görünmez.</summary>
    public static readonly Capability PlatformCustomPlans = new("platform.custom-plans", CapabilityHolder.Platform);
    // ---- Cihaz (bearer xor header-api-key; rol yok) ----
    public static readonly Capability DeviceSync = new("device.sync", CapabilityHolder.Device);
    /// <summary>
    /// The Device holder makes IsGranted return false for every role string, so neither device
    /// capability is ever granted through roles, and neither has a Roles entry.
    /// </summary>
    public static readonly Capability DeviceReport = new("device.report", CapabilityHolder.Device);

    public static readonly IReadOnlyList<Capability> Device = [DeviceSync, DeviceReport];

    /// <summary>
    /// Static initializers run in textual order, so this list must stay below every field it names
    /// or it would capture null entries. It holds all 32 capabilities declared above. For returns
    /// matches in this order, and a capability left out here is never returned by For even if Roles
    /// grants it.
    /// </summary>
    public static readonly IReadOnlyList<Capability> All =
    [
        View, Self, ContentManage, MusicProfileManage, DeviceManage, PlayerLive, LocationManage, LocationQuota,
        TeamManage, TeamInvite, OrgCompany, OrgSettings, BillingView, BillingManage,
        PlatformPanel, PlatformCustomersRead, PlatformCustomersOperate, PlatformCustomerUsers, PlatformCustomerAccessLogs,
        PlatformCustomerSubscription, PlatformCustomerInvoices, PlatformCustomerDelete, PlatformBillingCatalog, PlatformMusicCatalog, PlatformAdmins,
        PlatformCustomerPlaylists, PlatformPlaybackSettings, PlatformPlayerReleases, PlatformAudioConversion, PlatformCustomPlans,
        DeviceSync, DeviceReport,
    ];
}
