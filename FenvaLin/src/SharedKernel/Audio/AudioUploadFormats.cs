namespace FenvaLin.SharedKernel.Audio;

public static class AudioUploadFormats
{
    public const string Mp3 = "mp3";

    public static readonly IReadOnlyList<string> Supported = ["mp3", "wav", "ogg", "m4a", "mp4", "flac"];

    /// <summary>
    /// FFmpeg yok → duyuru yalnızca bu kabımlarla direkt kullanılabilir; liste
    /// <c>AudioPipeline</c> <c>AnnouncementDirectReady</c> ile eş olmak zorunda
    /// (shared-kernel'de ses birimi yok; birim testi ikiliği denetler).
    /// </summary>
    public static readonly IReadOnlyList<string> AnnouncementWithoutConversion = ["mp3", "wav", "m4a", "ogg"];
    /// <summary>
    /// ogg and mp4 are accepted uploads but are not in this set, so catalog audio in those formats
    /// needs conversion.
    /// </summary>
    public static readonly IReadOnlyList<string> CatalogWithoutConversion = ["mp3", "flac", "wav", "m4a"];

    public static bool IsSupported(string? format) =>
        format is not null && Supported.Contains(format, StringComparer.Ordinal);

    /// <summary>
    /// Null or empty gives an empty string, which IsSupported rejects. ".MP3" becomes "mp3", which
    /// passes the case-sensitive check in IsSupported.
    /// </summary>
    public static string FromExtension(string? extension) =>
        string.IsNullOrEmpty(extension) ? "" : extension.TrimStart('.').ToLowerInvariant();
}
