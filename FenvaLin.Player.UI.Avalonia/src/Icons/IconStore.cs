using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Avalonia.Platform;
using Avalonia.Media;

namespace FenvaLin.Player.UI.Avalonia.Icons;

/// <summary>
/// Loads SVG icon assets from embedded Avalonia resources and converts them to
/// StreamGeometry path data strings. StreamGeometry.Parse expects pure-d pathdata,
/// but the icon assets hold the full &lt;svg&gt;...&lt;/svg&gt; markup — this bridge
/// extracts the geometry at runtime.
/// </summary>
public static class IconStore
{
    private const string ResourceUriPrefix = "avares://FenvaLin.Player.UI.Avalonia/Resources/Icons/";

    /// <summary>
    /// Names match case-insensitively, so "Play" and "play" share one entry. Failed loads are
    /// cached as an empty string, so a missing asset is never retried.
    /// </summary>
    private static readonly Dictionary<string, string> _pathCache = new(StringComparer.OrdinalIgnoreCase);
    private static readonly object _lock = new();

    private static readonly Regex _pathRegex = new(@"<path\s+[^>]*d=""([^""]+)""", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    private static readonly Regex _circleRegex = new(@"<circle\s+[^>]*cx=""([^""]+)""\s+cy=""([^""]+)""\s+r=""([^""]+)""", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    private static readonly Regex _lineRegex = new(@"<line\s+([^>]*?)/?>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    private static readonly Regex _rectRegex = new(@"<rect\s+([^>]*)>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    private static readonly Regex _polylineRegex = new(@"<polyline\s+[^>]*points=""([^""]+)""", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    private static readonly Regex _polygonRegex = new(@"<polygon\s+[^>]*points=""([^""]+)""", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    /// <summary>
    /// Only double-quoted, non-empty attribute values are picked up.
    /// </summary>
    private static readonly Regex _attrRegex = new(@"(\w+)=""([^""]+)""", RegexOptions.Compiled);
    private static readonly Regex _leadingRelativeMoveRegex = new(
        @"^\s*m\s*([-+]?(?:\d*\.\d+|\d+\.?\d*))\s*[, ]?\s*([-+]?(?:\d*\.\d+|\d+\.?\d*))(.*)$",
        RegexOptions.Compiled | RegexOptions.Singleline);

    public static string GetPathData(string name)
    {
        if (string.IsNullOrWhiteSpace(name)) return string.Empty;
        // Loading runs inside the lock, so a slow first load blocks other callers, but each name
        // is converted only once.
        lock (_lock)
        {
            if (_pathCache.TryGetValue(name, out var cached)) return cached;
            var pathData = LoadAndConvert(name);
            _pathCache[name] = pathData;
            return pathData;
        }
    }

    private static string LoadAndConvert(string name)
    {
        try
        {
            // The name is the file stem with no escaping, so "play" loads play.svg from the icons
            // folder.
            var uri = new Uri(ResourceUriPrefix + name + ".svg");
            using var stream = AssetLoader.Open(uri);
            using var reader = new StreamReader(stream);
            return ConvertSvgToPathData(reader.ReadToEnd());
        }
        catch
        {
            // Any failure, such as a missing asset or a malformed URI, yields empty path data,
            // which the caller then caches.
            return string.Empty;
        }
    }

    /// <summary>
    /// Converts an SVG <c>&lt;svg&gt;</c> element to StreamGeometry-compatible
    /// path data. Handles paths, circles, lines, rects, polylines, and polygons.
    /// </summary>
    private static string ConvertSvgToPathData(string svg)
    {
        // Shapes are emitted grouped by element kind (paths, circles, lines, rects, polylines,
        // polygons), not in document order.
        var sb = new StringBuilder();
        // Invariant culture keeps '.' as the decimal separator; a comma-decimal device locale
        // would otherwise emit path data StreamGeometry cannot parse.
        var ci = CultureInfo.InvariantCulture;

        // 1. Convert <path d="..." />
        foreach (Match m in _pathRegex.Matches(svg))
        {
            AppendShape(sb, m.Groups[1].Value);
        }

        // 2. Convert <circle cx cy r />
        foreach (Match m in _circleRegex.Matches(svg))
        {
            // The circle regex only matches cx, cy and r in that order.
            if (TryParseNumber(m.Groups[1].Value, out var cx) &&
                TryParseNumber(m.Groups[2].Value, out var cy) &&
                TryParseNumber(m.Groups[3].Value, out var r))
            {
                var left = cx - r;
                var right = cx + r;
                // Two half-circle arcs are used because a single arc whose start and end coincide
                // draws nothing. For cx=12, cy=12, r=4 this gives "M 8 12 A 4 4 0 1 0 16 12 A 4 4
                // 0 1 0 8 12".
                AppendShape(sb, string.Format(ci,
                    "M {0} {1} A {2} {2} 0 1 0 {3} {1} A {2} {2} 0 1 0 {0} {1}",
                    left, cy, r, right));
            }
        }

        // 3. Convert <line x1 y1 x2 y2 />
        foreach (Match m in _lineRegex.Matches(svg))
        {
            var attrs = ParseAttrs(m.Groups[1].Value);
            if (attrs.TryGetValue("x1", out var x1) && TryParseNumber(x1, out var x1v) &&
                attrs.TryGetValue("y1", out var y1) && TryParseNumber(y1, out var y1v) &&
                attrs.TryGetValue("x2", out var x2) && TryParseNumber(x2, out var x2v) &&
                attrs.TryGetValue("y2", out var y2) && TryParseNumber(y2, out var y2v))
            {
                AppendShape(sb, string.Format(ci, "M {0} {1} L {2} {3}", x1v, y1v, x2v, y2v));
            }
        }

        // 4. Convert <rect width height rx? />
        foreach (Match m in _rectRegex.Matches(svg))
        {
            var attrs = ParseAttrs(m.Groups[1].Value);
            if (attrs.TryGetValue("width", out var ws) && attrs.TryGetValue("height", out var hs) &&
                TryParseNumber(ws, out var w) && TryParseNumber(hs, out var h))
            {
                attrs.TryGetValue("x", out var xs);
                attrs.TryGetValue("y", out var ys);
                // Missing or unparsable x and y fall back to 0, since a failed TryParseNumber also yields 0.
                TryParseNumber(xs ?? "0", out var x); TryParseNumber(ys ?? "0", out var y);
                attrs.TryGetValue("rx", out var rxs);
                TryParseNumber(rxs ?? "0", out var rx);
                if (rx > 0)
                {
                    // rx is used for both corner radii and ry is ignored. For x=2, y=3, w=20,
                    // h=10, rx=2 the path starts "M 4 3 h 16" and each vertical edge runs 6.
                    AppendShape(sb, string.Format(ci,
                        "M {0} {1} h {2} a {3} {3} 0 0 1 {3} {3} v {4} a {3} {3} 0 0 1 -{3} {3} h -{2} a {3} {3} 0 0 1 -{3} -{3} v -{4} a {3} {3} 0 0 1 {3} -{3} z",
                        x + rx, y, w - 2 * rx, rx, h - 2 * rx));
                }
                else
                {
                    AppendShape(sb, string.Format(ci, "M {0} {1} h {2} v {3} h -{2} z", x, y, w, h));
                }
            }
        }

        // 5. Convert <polyline points="..." /> and <polygon points="..." />
        foreach (Match m in _polylineRegex.Matches(svg))
        {
            AppendShape(sb, PointsToPath(m.Groups[1].Value, closePath: false));
        }

        foreach (Match m in _polygonRegex.Matches(svg))
        {
            AppendShape(sb, PointsToPath(m.Groups[1].Value, closePath: true));
        }

        return sb.ToString().Trim();
    }

    private static void AppendShape(StringBuilder sb, string shape)
    {
        if (string.IsNullOrWhiteSpace(shape)) return;
        if (sb.Length > 0) sb.Append(' ');
        // Inside one StreamGeometry all shapes share a single current point, so a
        // relative first command continues from the previous shape's last point
        // instead of its own M — at small icon sizes that glues strokes together.
        // Promote a leading relative `m` to an absolute `M` — never a later `m` or
        // `l`, which are deliberate subpath continuations.
        sb.Append(AbsolutiseLeadingMove(shape));
    }

    private static string AbsolutiseLeadingMove(string shape)
    {
        var match = _leadingRelativeMoveRegex.Match(shape);
        if (!match.Success) return shape;

        // For example, "m2 3 4 5" becomes "M 2 3 l 4 5", and "m2,3h4" becomes "M 2 3 h4".
        var rest = match.Groups[3].Value.Trim(' ', ',', '\t', '\r', '\n');
        // After a coordinate pair an implicit command repeat is a line-to (`l`) per
        // SVG, not a relative move — promoting the bare pair to `m` would turn the
        // remaining pairs into subpaths.
        var tail = rest.Length == 0 ? string.Empty :
            char.IsLetter(rest[0]) ? " " + rest : " l " + rest;
        return $"M {match.Groups[1].Value} {match.Groups[2].Value}{tail}";
    }

    private static string PointsToPath(string pointsAttr, bool closePath)
    {
        var parts = pointsAttr.Split([' ', ',', '\t', '\r', '\n'], StringSplitOptions.RemoveEmptyEntries);
        // Fewer than two points or an odd token count drops the shape; tokens are copied without
        // numeric checks.
        if (parts.Length < 4 || parts.Length % 2 != 0) return string.Empty;
        var sb = new StringBuilder();
        sb.Append("M ").Append(parts[0]).Append(' ').Append(parts[1]);
        for (var i = 2; i < parts.Length; i += 2)
        {
            sb.Append(" L ").Append(parts[i]).Append(' ').Append(parts[i + 1]);
        }
        if (closePath) sb.Append(" Z");
        return sb.ToString();
    }

    private static Dictionary<string, string> ParseAttrs(string fragment)
    {
        var attrs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (Match m in _attrRegex.Matches(fragment))
            attrs[m.Groups[1].Value] = m.Groups[2].Value;
        return attrs;
    }

    private static bool TryParseNumber(string s, out double value)
        => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
}
