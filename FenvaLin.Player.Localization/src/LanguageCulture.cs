using System.Globalization;
using System.Text;

namespace FenvaLin.Player.Localization;

/// <summary>
/// Maps the player's ISO-639-1 language codes to .NET cultures (used for ToUpper/ToLower and
/// word-boundary splitting).
/// </summary>
public static class LanguageCulture
{
    private const char Tonos = '\u0301';     // combining acute accent (Unicode NFD)
    private const char Dialytika = '\u0308'; // combining diaeresis

    /// <summary>en-US for English, the Turkish locale for Turkish, Greek for Greek;
    /// anything unknown falls back to en-US.</summary>
    public static CultureInfo For(ILocalizationService loc) => For(loc.CurrentLanguage);

    /// <inheritdoc cref="For(ILocalizationService)"/>
    public static CultureInfo For(string language) => language switch
    {
        "tr" => CultureInfo.GetCultureInfo("tr-TR"),
        "el" => CultureInfo.GetCultureInfo("el-GR"),
        _ => CultureInfo.GetCultureInfo("en-US"),
    };

    /// <summary>
    /// Uppercases <paramref name="text"/> under <paramref name="culture"/>. Greek is uppercased
    /// the modern monotonic way: accents are dropped (ΆΔΟΙΑ → ΑΔΟΙΑ, not ΑΔΟΪΑ) — the Greek
    /// monotonic system has no separate accented capitals — while an accent that splits a
    /// diphthong becomes a diaeresis on its second vowel (άι → ΑΪ). All other cultures are
    /// uppercased unchanged.
    /// </summary>
    public static string ToUpper(string text, CultureInfo culture) => culture.TextInfo.ToUpper(
        culture.TwoLetterISOLanguageName == "el" ? WithoutGreekTonos(text) : text);

    private static string WithoutGreekTonos(string text)
    {
        // Decomposing splits each precomposed accented letter into base letter plus combining
        // mark, so ά becomes α followed by U+0301 and the tonos can be handled on its own.
        string decomposed = text.Normalize(NormalizationForm.FormD);
        var sb = new StringBuilder(decomposed.Length);
        for (int i = 0; i < decomposed.Length; i++)
        {
            char c = decomposed[i];
            // Keep every character except an acute that follows a Greek letter or a diaeresis. An
            // acute after a Latin letter, as in é, survives unchanged.
            if (c != Tonos || sb.Length == 0 || (!IsGreek(sb[^1]) && sb[^1] != Dialytika))
            {
                sb.Append(c);
                continue;
            }

            // The accent sits after a Greek letter or a combining diaeresis. On a diphthong
            // (an open vowel followed by a close one — ΆΙ, ΈΥ, ...) it marks the vowels as
            // separate: move it onto the close vowel as a diaeresis (ΆΙ → ΑΪ) unless that vowel
            // already carries its own diaeresis, in which case the mark is dropped. Elsewhere it
            // is a tonos: drop it.
            if (i + 1 < decomposed.Length && OpensDiphthong(sb[^1]) && ClosesDiphthong(decomposed[i + 1]))
            {
                // The length check guards the lookahead at the end of the string. If the close
                // vowel already carries a diaeresis, nothing is added and the tonos is simply
                // lost.
                if (i + 2 == decomposed.Length || decomposed[i + 2] != Dialytika)
                {
                    // ++i consumes the close vowel so the loop won't append it a second time. The
                    // diaeresis goes after it, so recomposition yields ϊ or ϋ.
                    sb.Append(decomposed[++i]).Append(Dialytika);
                }
            }
        }

        // Recompose so ι + U+0308 becomes ϊ again before culture uppercasing turns it into Ϊ.
        return sb.ToString().Normalize(NormalizationForm.FormC);
    }

    /// <summary>
    /// Tested on the preceding output character. After FormD that is a bare base letter or a
    /// combining mark, never a precomposed accented letter.
    /// </summary>
    private static bool IsGreek(char c) => c >= '\u0370' && c <= '\u03FF'; // Greek + Coptic block

    /// <summary>α ε ο υ — the vowels that combine into Greek diphthongs.</summary>
    private static bool OpensDiphthong(char c) => char.ToLowerInvariant(c) is 'α' or 'ε' or 'ο' or 'υ';

    /// <summary>ι υ — the second vowels of Greek diphthongs.</summary>
    private static bool ClosesDiphthong(char c) => char.ToLowerInvariant(c) is 'ι' or 'υ';
}
