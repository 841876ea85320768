using System.Collections.Concurrent;
using Avalonia.Media.Imaging;

namespace FenvaLin.Player.UI.Avalonia.Services;

/// <summary>
/// Cover art by URL, downloaded once per process and shared by every zone showing the same track.
/// A file path or file URI is read from disk. A failed load gives null and is tried again next time.
/// </summary>
public static class CoverImageCache
{
    private const int MaxEntries = 64;
    private static readonly HttpClient s_http = new() { Timeout = TimeSpan.FromSeconds(15) };
    private static readonly ConcurrentDictionary<string, Lazy<Task<Bitmap?>>> s_cache = new();

    public static async Task<Bitmap?> GetOrLoadAsync(string url)
    {
        if (string.IsNullOrWhiteSpace(url)) return null;
        if (s_cache.Count >= MaxEntries) s_cache.Clear();

        var entry = s_cache.GetOrAdd(url, u => new Lazy<Task<Bitmap?>>(() => LoadAsync(u)));
        var bitmap = await entry.Value.ConfigureAwait(false);
        if (bitmap is null) s_cache.TryRemove(new KeyValuePair<string, Lazy<Task<Bitmap?>>>(url, entry));
        return bitmap;
    }

    private static async Task<Bitmap?> LoadAsync(string url)
    {
        try
        {
            if (Uri.TryCreate(url, UriKind.Absolute, out var uri) && uri.Scheme is "http" or "https")
            {
                var bytes = await s_http.GetByteArrayAsync(uri).ConfigureAwait(false);
                return new Bitmap(new MemoryStream(bytes));
            }
            var path = uri is { IsFile: true } ? uri.LocalPath : url;
            return File.Exists(path) ? new Bitmap(path) : null;
        }
        catch (Exception)
        {
            // Unreachable host, missing file or undecodable image: no cover.
            return null;
        }
    }
}
