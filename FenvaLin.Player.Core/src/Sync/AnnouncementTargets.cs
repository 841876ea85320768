using System;
using System.Collections.Generic;
using System.Linq;

namespace FenvaLin.Player.Core.Sync;

/// <summary>
/// Duyurunun hedef zone kimliklerini virgulle ayrilmis metin olarak
/// saklamak ve geri okumak icin saf yardimcilar.
/// </summary>
public static class AnnouncementTargets
{
    /// <summary>
    /// Guid's default string form contains no commas, so a comma splits ids without ambiguity.
    /// </summary>
    private const char Separator = ',';

    /// <summary> Secilen zone kimlikleri -> saklanacak metin; null girdi null doner. </summary>
    public static string? Format(IEnumerable<Guid>? zoneIds)
        => zoneIds is null ? null : string.Join(Separator, zoneIds);

    /// <summary> Saklanan metin -> Guid[]; bos/yoksa null. Gecersiz parcalar atlanir. </summary>
    public static Guid[]? Parse(string? stored)
    {
        // Only null or empty text gives null. Text such as ", ,x" yields an empty array instead.
        if (string.IsNullOrEmpty(stored)) return null;
        return stored.Split(Separator, StringSplitOptions.RemoveEmptyEntries)
            .Select(s => Guid.TryParse(s.Trim(), out var id) ? id : Guid.Empty)
            .Where(id => id != Guid.Empty)
            .ToArray();
    }
}
