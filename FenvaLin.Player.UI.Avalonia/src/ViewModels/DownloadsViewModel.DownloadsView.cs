namespace FenvaLin.Player.UI.Avalonia.ViewModels;

public sealed record EmphasisText(string Lead, string Bold, string Tail)
{
    /// <summary>No text at all — both slots empty, so the TextBlocks collapse.</summary>
    public static readonly EmphasisText Empty = new("", "", "");

    /// <summary>
    /// Splits a composed format around its bold slot - <c>"… {0} …, {1}"</c> - so a
    /// translator can place the number anywhere without the view concatenating pieces.
    /// </summary>
    public static EmphasisText From(string format, string bold, string plain = "")
    {
        // {1} is replaced first, so only {0} splits the text.
        var composed = format.Replace("{1}", plain);
        // "Got {0} of {1}" with bold "3" and plain "10" gives "Got ", "3", " of 10".
        var at = composed.IndexOf("{0}", StringComparison.Ordinal);
        // Without {0}, everything goes into Lead and bold is dropped.
        return at < 0
            ? new EmphasisText(composed, "", "")
            : new EmphasisText(composed[..at], bold, composed[(at + 3)..]);
    }
}

/// <summary>One chip in the hero's progress row — the web <c>chip-live</c>/<c>chip</c>.</summary>
public sealed record DownloadsChip(string Icon, EmphasisText Text, bool IsWarn = false);
