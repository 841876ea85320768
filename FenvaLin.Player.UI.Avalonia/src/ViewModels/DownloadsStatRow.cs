namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>통계 그리드 행(라벨/값 + ok/bad 강조).</summary>
public sealed record DownloadsStatRow(string Label, string Value, bool IsOk = false, bool IsBad = false);
