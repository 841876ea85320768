using System;
using FenvaLin.Player.Localization;
using CountText = FenvaLin.Player.Localization.CountText;

namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// 일정 블록의 내용 표시 — 트랙 수·길이(필요하면 실패 개수), 짧은 상태 라벨, 아이콘 이름.
/// 짧은 상태 라벨은 다운로드 상태(<see cref="PlaylistContent"/>)에서 뽑는다.
/// 아이콘 이름은 <see cref="ScheduleContentState"/>에서 온다.
/// </summary>
/// <param name="Text">
/// 메인 — <c>"Main · 트랙 8곡 · 17분"</c>, 재생목록 이름이 비었으면 <c>"트랙 8곡 · 17분"</c>.
/// </param>
/// <param name="StateText">상태 — <c>"5곡 실패"</c>·<c>"모두 받음"</c>·<c>"3/8곡 받음"</c>. 없으면 "".</param>
/// <param name="State">상태 묶음 — 표시 전용.</param>
/// <param name="Icon">아이콘 이름.</param>
public sealed record BlockContent(string Text, string StateText, ScheduleContentState State, string Icon)
{
    /// <summary>재생목록 정보(트랙 수·길이)가 있나.</summary>
    public bool HasText => Text.Length > 0;

    /// <summary>상태 줄이 있나.</summary>
    public bool HasState => StateText.Length > 0;

    /// <summary>
    /// 일정 블록 콘텐츠의 조립 — 트랙 수·길이·상태로.
    /// 재생목록 이름은 라벨과 이름이 모두 있을 때만 붙고, 재생목록 없음(<paramref name="content"/> = null)·0곡은 상태 없는 "없음".
    /// </summary>
    public static BlockContent Of(ILocalizationService loc, string label, string playlistName, PlaylistContent? content)
    {
        var s = loc.Current.Player.Schedule.Schedule;
        // The playlist name is shown only when a label is also present.
        var name = !string.IsNullOrEmpty(label) && !string.IsNullOrEmpty(playlistName) ? playlistName : "";
        if (content is null || content.Tracks == 0)
            return Make(name, "", ScheduleContentState.None);

        var meta = Join(CountText.Format(content.Tracks, s.TracksCountOneFormat, s.TracksCountFormat),
                        Duration(loc, content.DurationSeconds));
        if (name.Length > 0) meta = Join(name, meta);

        // Failures are checked first, so a block with any failed track shows Bad even when every
        // other track is already local.
        if (content.Failed > 0)
            return Make(meta, string.Format(s.TracksFailedFormat, content.Failed), ScheduleContentState.Bad);
        // Tracks is at least 1 here because of the early return above, so a fully local block
        // never falls through to the "not yet" label.
        if (content.Local == content.Tracks) return Make(meta, s.TracksAllLocal, ScheduleContentState.Ok);
        if (content.Local == 0) return Make(meta, s.TracksNotYet, ScheduleContentState.Waiting);
        return Make(meta, string.Format(s.TracksProgressFormat, content.Local, content.Tracks), ScheduleContentState.Busy);
    }

    /// <summary>시간 표시 "17분" — 분 단위 반올림(중간값은 올림). 60분 이상은 시간·분으로.</summary>
    public static string Duration(ILocalizationService loc, int seconds)
    {
        var s = loc.Current.Player.Schedule.Schedule;
        // Rounding happens before the hour split: 90s gives 2 minutes, 29s gives 0, and 3599s
        // rounds to 60 minutes and shows as one hour.
        var minutes = (int)Math.Round(seconds / 60.0, MidpointRounding.AwayFromZero);
        var hours = minutes / 60;
        var rest = minutes % 60;
        if (hours == 0) return string.Format(s.DurationShortMinuteFormat, rest);
        return rest == 0
            ? string.Format(s.DurationShortHourFormat, hours)
            : string.Format(s.DurationShortHourMinuteFormat, hours, rest);
    }

    /// <summary>
    /// None and Waiting share the fallback icon.
    /// </summary>
    private static BlockContent Make(string text, string stateText, ScheduleContentState state)
        => new(text, stateText, state, state switch
        {
            ScheduleContentState.Ok => "check-circle",
            ScheduleContentState.Busy => "download",
            ScheduleContentState.Bad => "alert-circle",
            _ => "cloud",
        });

    private static string Join(string a, string b) => a + " · " + b;
}
