namespace FenvaLin.Player.Core.Download;

// A signed URL's query is regenerated every time CMS builds the playlist, so comparing full
// URLs would treat an unchanged object as new on every sync.
public static class RemoteFileIdentity
{
    /// <summary>
    /// Cuts at the first '?' or '#', so "a.mp4?sig=1" becomes "a.mp4". Null or empty gives null.
    /// </summary>
    public static string? Of(string? url)
    {
        if (string.IsNullOrEmpty(url)) return null;
        var cut = url.AsSpan().IndexOfAny('?', '#');
        return cut < 0 ? url : url[..cut];
    }

    /// <summary>
    /// Two null or empty URLs count as unchanged.
    /// </summary>
    public static bool HasChanged(this string? existing, string? incoming)
        => !string.Equals(Of(existing), Of(incoming), StringComparison.Ordinal);
}
