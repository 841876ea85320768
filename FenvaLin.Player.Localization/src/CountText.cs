namespace FenvaLin.Player.Localization;

/// <summary>
/// Builds count labels such as "X game(s)" with a separate singular and plural format, so
/// that languages whose plural is an entirely different word can be handled.
/// </summary>
public static class CountText
{
    /// <summary>
    /// Returns <paramref name="oneFormat"/> when <paramref name="count"/> is 1, otherwise
    /// <paramref name="manyFormat"/> — both formats are filled with <paramref name="count"/>
    /// via the current locale's number formatting.
    /// </summary>
    public static string Format(int count, string oneFormat, string manyFormat)
        => string.Format(count == 1 ? oneFormat : manyFormat, count);
}
