using FenvaLin.Player.Localization;
using CountText = FenvaLin.Player.Localization.CountText;

namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// 재생목록이 들렸는지 알려 주는 일정 표시 줄 — 종류와 표시 글자.
/// </summary>
/// <param name="Kind">종류 — 글자·강조는 UI 쪽이 이 값으로 고른다.</param>
/// <param name="Text">표시 글자.</param>
public sealed record ScheduleHearLine(ScheduleHearKind Kind, string Text)
{
    /// <summary>아이콘 이름.</summary>
    public string Icon => Kind switch
    {
        ScheduleHearKind.InTurn => "repeat",
        ScheduleHearKind.SamePlaylist => "copy",
        ScheduleHearKind.NotHeard => "eye-off",
        _ => "alert-triangle",
    };

    /// <summary>경고 강조 — 안 나온 재생목록만.</summary>
    public bool IsWarning => Kind == ScheduleHearKind.Never;
}
