namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>
/// 컨텐츠 다운로드 관리 화면의 동기화 결과 한 행.
/// - 심의 컨텐츠명 / 패널 변경 사항 / 패널의 변경 사항
/// - StatusText: "[성공] 디바이스 업데이트 완료" 또는 "[실패] <사유>"
/// </summary>
public sealed record DownloadsSyncRow(
    string Name,
    string PanelChanged,
    string Applied,
    string PanelLine,
    string AppliedLine,
    string StatusText,
    bool IsOk,
    bool IsFailed)
{
    /// <summary>처리 전(대기 줄·배지 없음). IsOk·IsFailed가 모두 False일 때.</summary>
    public bool IsNone => !IsOk && !IsFailed;
}
