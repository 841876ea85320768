namespace FenvaLin.Billing.Entities;

/// <summary>Paket fiyat artışı bildirim süresi — yazma kuralı (taslak tarih) ile yetki hesabı (aktif fiyat hangi tarihte) aynı hakikati kullansın diye TEK yerde.</summary>
public static class PriceChangeNoticePeriod
{
    /// <summary>
    /// Increases need 30 days' notice: a price drafted on day 0 is active from day 30 at the
    /// earliest.
    /// </summary>
    public const int MinimumDays = 30;
}
