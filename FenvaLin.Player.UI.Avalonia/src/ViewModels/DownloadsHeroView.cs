/*
 * Holds the downloads hero's display values as an immutable record and derives visibility flags
 * from Kind or from empty text, so views bind to booleans instead of comparing kinds.
 */
using System.Collections.Generic;

namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>다운로드 상태별 Hero 표현 — 표시 속성은 <see cref="Kind"/>에서 순수하게 파생.</summary>
public sealed record DownloadsHeroView(
    DownloadsHeroKind Kind,
    string Icon,
    string Title,
    string Description,
    string Percent,
    double BarPercent,
    EmphasisText BarLeft,
    EmphasisText BarRight,
    IReadOnlyList<DownloadsChip> Chips,
    string NowLabel,
    string NowTitle,
    string NowSubtitle,
    double NowPercent,
    string NowText)
{
    public bool IsOk => Kind == DownloadsHeroKind.Ok;
    public bool IsActive => Kind == DownloadsHeroKind.Active;
    /// <summary>
    /// Both Incomplete and DiskFull count as warnings.
    /// </summary>
    public bool IsWarn => Kind is DownloadsHeroKind.Incomplete or DownloadsHeroKind.DiskFull;
    public bool IsEmpty => Kind == DownloadsHeroKind.Empty;
    public bool HasPercent => Percent.Length > 0;
    /// <summary>
    /// DiskFull still shows the bar, but IsBarPaused marks it as paused.
    /// </summary>
    public bool ShowBar => Kind is DownloadsHeroKind.Active or DownloadsHeroKind.DiskFull;
    public bool IsBarPaused => Kind == DownloadsHeroKind.DiskFull;
    /// <summary>
    /// The "now" block appears only when NowTitle has text.
    /// </summary>
    public bool ShowNow => NowTitle.Length > 0;
}
