using FenvaLin.Player.Core.Audio;
using static FenvaLin.Player.Localization.PlayerScope;

namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// The player's name for a <see cref="ShuffleRule"/> - "Mode" rather than shuffle settings, which
/// is what the on-screen control shows.
/// </summary>
public static class PlayModeText
{
    /// <summary>
    /// The four pairs cover every combination, so the switch needs no default arm. Label and Tip
    /// must map each pair to matching texts.
    /// </summary>
    public static string Label(ShuffleRule rule, Player_ScheduleScope.Player_Schedule_ScheduleScope s) => (rule.OnLoad, rule.OnEnd) switch
    {
        (false, false) => s.ModeSequential,
        (true, false) => s.ModeShuffleKeep,
        (false, true) => s.ModeSequentialThenShuffle,
        (true, true) => s.ModeShuffleNew,
    };

    /// <summary>
    /// The per-mode tip is placed into ModeTipFormat under the current culture, so each translation
    /// controls the surrounding wording.
    /// </summary>
    public static string Tip(ShuffleRule rule, Player_ScheduleScope.Player_Schedule_ScheduleScope s) => string.Format(
        System.Globalization.CultureInfo.CurrentCulture,
        s.ModeTipFormat,
        (rule.OnLoad, rule.OnEnd) switch
        {
            (false, false) => s.ModeSequentialTip,
            (true, false) => s.ModeShuffleKeepTip,
            (false, true) => s.ModeSequentialThenShuffleTip,
            (true, true) => s.ModeShuffleNewTip,
        });

    /// <summary>The shuffle glyph when any shuffling applies; otherwise the repeat glyph.</summary>
    public static string Icon(ShuffleRule rule) => rule.OnLoad || rule.OnEnd ? "shuffle" : "repeat";
}
