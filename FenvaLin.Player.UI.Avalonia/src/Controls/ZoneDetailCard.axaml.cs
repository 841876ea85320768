using Avalonia.Controls;
namespace FenvaLin.Player.UI.Avalonia.Controls;

/// <summary>
/// 관리자 Zones 탭 상세 편집 카드 — code-behind.
/// </summary>
public partial class ZoneDetailCard : UserControl
{
    public ZoneDetailCard()
    {
        // Loads the markup layout; named child controls exist only after this call.
        InitializeComponent();
    }
}
