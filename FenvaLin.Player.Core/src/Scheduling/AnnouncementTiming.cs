using System;
using FenvaLin.Player.Core.Data.Entities;
using FenvaLin.SharedKernel.Announcements;

namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// 알림 점유 타이밍의 값 — duck(낮추기)·hold·restore 초를 한 값으로 묶는다.
/// 중심은 <see cref="DeviceConfig"/>의
/// <c>AnnouncementDuckSeconds</c>·<c>AnnouncementHoldSeconds</c>·<c>AnnouncementRestoreSeconds</c>.
///
/// **비어 있거나 규칙에 맞지 않으면 첫 설치 초깃값 = <see cref="Initial"/>(1초·1초·2초)** —
/// 검증은 <see cref="AnnouncementDuckTiming"/>의 규칙을 따른다.
/// </summary>
/// <param name="DuckSeconds">낮추기로만 줄이는 기간(초).</param>
/// <param name="HoldSeconds">멈춘 채 점유하는 기간(초).</param>
/// <param name="RestoreSeconds">되돌아가는 페이드 기간(초).</param>
public sealed record AnnouncementTiming(int DuckSeconds, int HoldSeconds, int RestoreSeconds)
{
    /// <summary>첫 설치 초깃값 — <c>1초 · 1초 · 2초</c>.</summary>
    public static readonly AnnouncementTiming Initial = new(
        AnnouncementDuckTiming.DuckDefaultSeconds, AnnouncementDuckTiming.HoldDefaultSeconds, AnnouncementDuckTiming.RestoreDefaultSeconds);

    /// <summary>낮추기로만 줄이는 기간.</summary>
    public TimeSpan Duck => TimeSpan.FromSeconds(DuckSeconds);

    /// <summary>멈춘 채 점유하는 기간.</summary>
    public TimeSpan Hold => TimeSpan.FromSeconds(HoldSeconds);

    /// <summary>되돌아가는 페이드 기간.</summary>
    public TimeSpan Restore => TimeSpan.FromSeconds(RestoreSeconds);

    /// <summary>세 값이 값의 규칙(<see cref="AnnouncementDuckTiming"/>)을 지킨다.</summary>
    public bool IsValid => AnnouncementDuckTiming.IsValidDuck(DuckSeconds)
        && AnnouncementDuckTiming.IsValidHold(HoldSeconds)
        && AnnouncementDuckTiming.IsValidRestore(RestoreSeconds);

    /// <summary>프로필의 타이밍 — 프로필이 없거나, 비었거나, 규칙에 맞지 않으면 <see cref="Initial"/>.</summary>
    public static AnnouncementTiming Of(DeviceConfig config)
        => config?.AnnouncementDuckSeconds is { } d
           && config.AnnouncementHoldSeconds is { } h
           && config.AnnouncementRestoreSeconds is { } r
           && new AnnouncementTiming(d, h, r) is { IsValid: true } timing
            ? timing
            : Initial;
}
