namespace FenvaLin.Player.UI.Avalonia.Models;

/// <summary>A "#" line, shown upper-cased.</summary>
public sealed record MarkdownLiteHeading(string Text, double TopSpacing) : MarkdownLiteBlock(Text, TopSpacing);

/// <summary>A "-" or "*" line.</summary>
public sealed record MarkdownLiteBullet(string Text, double TopSpacing) : MarkdownLiteBlock(Text, TopSpacing);

/// <summary>Running text; <see cref="Rule"/> draws a divider above it (after a "---" line).</summary>
public sealed record MarkdownLiteParagraph(string Text, double TopSpacing, bool Rule = false) : MarkdownLiteBlock(Text, TopSpacing);

/// <summary>
/// Turns release notes into blocks: headings, bullets, paragraphs (consecutive lines joined) and
/// rules. Emphasis, links and code marks are dropped to plain text.
/// </summary>
public static class MarkdownLiteParser
{
    private const double BlockGap = 12d;
    private const double BulletGap = 4d;

    public static IReadOnlyList<MarkdownLiteBlock> Parse(string? markdown)
    {
        var blocks = new List<MarkdownLiteBlock>();
        var paragraph = new List<string>();
        var rule = false;

        double Gap(double gap) => blocks.Count == 0 ? 0d : gap;

        void Flush()
        {
            if (paragraph.Count == 0) return;
            blocks.Add(new MarkdownLiteParagraph(string.Join(" ", paragraph), Gap(BlockGap), rule));
            paragraph.Clear();
            rule = false;
        }

        foreach (var raw in (markdown ?? "").Replace("\r\n", "\n").Split('\n'))
        {
            var line = raw.Trim();
            if (line.Length == 0) { Flush(); continue; }
            if (line is "---" or "***" or "___") { Flush(); rule = true; continue; }
            if (line.StartsWith('#'))
            {
                Flush();
                blocks.Add(new MarkdownLiteHeading(Plain(line.TrimStart('#')), Gap(BlockGap)));
                continue;
            }
            if (line.Length > 1 && line[0] is '-' or '*' or '+' && line[1] == ' ')
            {
                Flush();
                var afterBullet = blocks.Count > 0 && blocks[^1] is MarkdownLiteBullet;
                blocks.Add(new MarkdownLiteBullet(Plain(line[2..]), Gap(afterBullet ? BulletGap : BlockGap)));
                continue;
            }
            paragraph.Add(Plain(line));
        }
        Flush();
        return blocks;
    }

    private static string Plain(string text)
    {
        text = text.Trim().Replace("**", "").Replace("__", "").Replace("`", "");
        // [label](url) → label
        return System.Text.RegularExpressions.Regex.Replace(text, @"\[([^\]]*)\]\([^)]*\)", "$1");
    }
}
