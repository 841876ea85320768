using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace FenvaLin.Player.UI.Avalonia.Controls;

/// <summary>
/// 구역 출력 한 줄 = 스피커 아이콘 · 17/09번 출력 정보(현재 제목)
/// · 17/09번 출력 관련자(맨 오른쪽).
/// </summary>
public partial class ZoneOutputLine : UserControl
{
    public ZoneOutputLine()
    {
        // Bindings resolve at runtime against whatever DataContext the parent supplies.
        InitializeComponent();
    }
}
