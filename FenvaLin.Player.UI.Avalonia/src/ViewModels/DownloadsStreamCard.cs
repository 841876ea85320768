using System.Collections.Generic;

namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>탭 본문 아래 스트림 현황 카드 — ratio bar + 범례 + 통계 행.</summary>
public sealed record DownloadsStreamCard(
    string Meta,
    string LocalCount,
    string OfTotal,
    int Local,
    int Downloading,
    int Waiting,
    int Failed,
    string LocalLegend,
    string DownloadingLegend,
    string WaitingLegend,
    string FailedLegend,
    IReadOnlyList<DownloadsStatRow> Rows);
