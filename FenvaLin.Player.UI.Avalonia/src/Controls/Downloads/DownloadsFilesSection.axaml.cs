using Avalonia.Controls;

namespace FenvaLin.Player.UI.Avalonia.Controls.Downloads;

/// <summary>
/// 다운로드 화면 — 파일 목록 섹션.
/// 카드 안에 헤더(제목, 필터 탭), 열 머리글, 파일 행 목록, 페이저, 빈 목록 안내를 담는다.
/// </summary>
public partial class DownloadsFilesSection : UserControl
{
    public DownloadsFilesSection()
    {
        // Loads the markup; its compiled bindings expect a DownloadsViewModel DataContext.
        InitializeComponent();
    }
}
