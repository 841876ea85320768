using Avalonia.Controls;

namespace FenvaLin.Player.UI.Avalonia.Controls;

/// <summary>
/// 구역 진단 카드 — 구역 머리(제목·이름·출력 줄·상태 배지) 아래에 한 줄 카드 3칸
/// (무대 미리보기 / 현재 줄·반복 칩·사이클 비율 / 편성 블록 띠·블록 행)을 ZoneCardGrid 격자로 보여준다.
/// </summary>
public partial class ZoneDetailCard : UserControl
{
    public ZoneDetailCard()
    {
        // Loads the XAML, whose bindings expect a TimelineZoneLaneViewModel DataContext.
        InitializeComponent();
    }
}
