/*
 * Each capability maps to the role strings that hold it, and grant queries are answered from that
 * table. IsGranted first switches on the capability's holder: AnyUser is always granted and Device
 * never is. Tenant or Platform capabilities need a Roles entry whose list contains the role under
 * an ordinal, case-sensitive comparison, so a capability missing from the table is denied. For
 * filters Capabilities.All through IsGranted. For example, For("viewer") yields View and Self,
 * while For("superadmin") yields Self plus all 16 platform capabilities.
 */
namespace FenvaLin.SharedKernel.Authorization;

/// <summary>
/// Yetki matrisi, <b>tek kod</b>da. Tenant izinleri rol adlarıyla verilir:
/// <c>owner="owner"</c>, <c>admin="admin"</c>, <c>manager="manager"</c>, <c>viewer="viewer"</c>.
/// Platform: <c>superadmin</c>, <c>customer_admin</c>, <c>billing_admin</c>, <c>support</c>, <c>catalog_admin</c>.
/// Cihaz rolü yoktur; cihaz izinleri hiçbir role verilmez.
/// </summary>
public static class CapabilityGrants
{
    /// <summary>
    /// Aliases for the role constants keep each table row short; as constants, they hold exactly
    /// the strings defined in OrganizationRoles and PlatformRoles.
    /// </summary>
    private const string O = OrganizationRoles.Owner, A = OrganizationRoles.Admin, M = OrganizationRoles.Manager, V = OrganizationRoles.Viewer,
        Super = PlatformRoles.SuperAdmin, Customer = PlatformRoles.CustomerAdmin, Billing = PlatformRoles.BillingAdmin,
        Support = PlatformRoles.Support, Catalog = PlatformRoles.CatalogAdmin;

    /// <summary>İzin → izni olan roller listesi.</summary>
    public static readonly IReadOnlyDictionary<Capability, IReadOnlyList<string>> Roles = new Dictionary<Capability, IReadOnlyList<string>>
    {
        [Capabilities.View] = [O, A, M, V],
        [Capabilities.ContentManage] = [O, A, M],
        [Capabilities.MusicProfileManage] = [O, A, M],
        [Capabilities.DeviceManage] = [O, A, M],
        [Capabilities.PlayerLive] = [O, A],
        [Capabilities.LocationManage] = [O, A],
        [Capabilities.LocationQuota] = [O, A],
        [Capabilities.TeamManage] = [O, A],
        [Capabilities.TeamInvite] = [O, A],
        [Capabilities.OrgCompany] = [O, A],
        [Capabilities.OrgSettings] = [O, A, M],
        [Capabilities.BillingView] = [O],
        [Capabilities.BillingManage] = [O],
        // Platform
        [Capabilities.PlatformPanel] = [Super, Customer, Billing, Support, Catalog],
        [Capabilities.PlatformCustomersRead] = [Super, Customer, Billing, Support],
        [Capabilities.PlatformCustomersOperate] = [Super, Customer, Billing, Support],
        [Capabilities.PlatformCustomerUsers] = [Super, Customer, Billing, Support],
        [Capabilities.PlatformCustomerAccessLogs] = [Super, Customer, Billing, Support],
        [Capabilities.PlatformCustomerSubscription] = [Super, Billing],
        [Capabilities.PlatformCustomerInvoices] = [Super, Billing],
        [Capabilities.PlatformCustomerDelete] = [Super],
        [Capabilities.PlatformBillingCatalog] = [Super, Billing],
        [Capabilities.PlatformMusicCatalog] = [Super, Catalog],
        [Capabilities.PlatformAdmins] = [Super],
        [Capabilities.PlatformCustomerPlaylists] = [Super, Customer, Billing, Support, Catalog],
        [Capabilities.PlatformPlaybackSettings] = [Super],
        [Capabilities.PlatformPlayerReleases] = [Super],
        [Capabilities.PlatformAudioConversion] = [Super],
        [Capabilities.PlatformCustomPlans] = [Super]
    };

    /// <summary>Bu rolün, hesaplanmış bu holder için bu izni var mı?</summary>
    public static bool IsGranted(string role, Capability capability) =>
        capability.Holder switch
        {
            CapabilityHolder.AnyUser => true,
            CapabilityHolder.Device => false,
            _ => role is not null && Roles.TryGetValue(capability, out var r) && r.Contains(role, StringComparer.Ordinal)
        };

    /// <summary>Bu rolün sahip olduğu izinler (hesaplanmış holder'ı eşleşenler).</summary>
    public static IReadOnlyList<Capability> For(string role) =>
        Capabilities.All.Where(c => IsGranted(role, c)).ToList();
}

/// <summary>Tenant üyesi rolleri (<c>owner_member.role</c>): owner &gt; admin &gt; manager &gt; viewer.</summary>
public static class OrganizationRoles
{
    /// <summary>
    /// IsGranted compares these strings ordinally, so a role that differs only in case, such as
    /// "Owner", matches no row and gets only Self.
    /// </summary>
    public const string Owner = "owner", Admin = "admin", Manager = "manager", Viewer = "viewer";
    /// <summary>
    /// Owner appears here but is left out of Assignable below.
    /// </summary>
    public static readonly IReadOnlyList<string> All = [Owner, Admin, Manager, Viewer];
    /// <summary>Atanabilir roller — sahip (owner) atanamaz/kaldırılamaz.</summary>
    public static readonly IReadOnlyList<string> Assignable = [Admin, Manager, Viewer];
}

/// <summary>Platform yönetici rolleri (<c>platform_admin.role</c>).</summary>
public static class PlatformRoles
{
    /// <summary>
    /// No platform role string equals a tenant one. As a result, platform roles receive no Tenant
    /// capability from the table, and tenant roles receive no Platform capability.
    /// </summary>
    public const string SuperAdmin = "superadmin", CatalogAdmin = "catalog_admin", CustomerAdmin = "customer_admin", BillingAdmin = "billing_admin", Support = "support";
    /// <summary>
    /// Example: catalog_admin appears only in the PlatformPanel, PlatformMusicCatalog and
    /// PlatformCustomerPlaylists rows, so For("catalog_admin") returns Self plus those three.
    /// </summary>
    public static readonly IReadOnlyList<string> All = [SuperAdmin, CatalogAdmin, CustomerAdmin, BillingAdmin, Support];
}
