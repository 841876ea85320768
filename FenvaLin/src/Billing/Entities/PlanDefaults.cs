namespace FenvaLin.Billing.Entities;

/// <summary>Paket tanımı için sabit platform değerleri (plan form körlenmesi: tek paket → varsayılanlar).</summary>
public static class PlanDefaults
{
    /// <summary>Ek mekan başına bölge hakkı (hak canlı hesap: ZonesPerLocation + n×ZonesPerExtraLocation).</summary>
    public const int ZonesPerExtraLocation = 2;
}
