namespace FenvaLin.Player.Core.Update;

/// <summary>
/// Host guncelleme sureci durum makinesi.
///
///   Idle -> Available -> Downloading -> ReadyToRestart -> Applying
///   -> Failed (indirme/dogrulama/swap basarisiz)
///   -> Snoozed (kullanici surumu erteledi)
///
/// Host ViewModel'i bu durumu <see cref="UpdateStateService"/> uzerinden
/// okur; durumu host degistirmez (salt-okunur yansi).
/// </summary>
public abstract record UpdateState
{
    /// <summary>Henuz bir kontrol yapilmadi (uygulama acilis durumu).</summary>
    public sealed record Idle : UpdateState;

    /// <summary>
    /// Yeni surum var — kullanici banner'i gorecek. SizeBytes/DownloadUrl
    /// indirme surecine paslanir.
    /// </summary>
    public sealed record Available(
        string Version,
        string NotesMarkdown,
        System.DateTimeOffset? PublishedAt,
        long? SizeBytes,
        string DownloadUrl) : UpdateState;

    /// <summary>
    /// Indirme suruyor; yuzde ilerleme.
    /// </summary>
    public sealed record Downloading(int PercentComplete) : UpdateState;

    /// <summary>
    /// Dosya indirildi, yeniden baslatma bekleniyor.
    /// </summary>
    public sealed record ReadyToRestart : UpdateState;

    /// <summary>
    /// Guncelleme uygulaniyor.
    /// </summary>
    public sealed record Applying : UpdateState;

    /// <summary>
    /// Indirme/dogrulama/swap basarisiz; <c>CanRetry</c> tekrar denenip
    /// denenemeyecegini belirtir.
    /// </summary>
    public sealed record Failed(string Reason, bool CanRetry) : UpdateState;

    /// <summary>
    /// Kullanici "Daha sonra" demis — <c>Version</c> surumu <c>Until</c>
    /// zamanina kadar ertelenir.
    /// </summary>
    public sealed record Snoozed(System.DateTimeOffset Until, string Version) : UpdateState;
}
