using System.Linq;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Media;
using FenvaLin.Player.UI.Avalonia.Controls.Schedule;
using FenvaLin.Player.UI.Avalonia.ViewModels;
namespace FenvaLin.Player.UI.Avalonia.Controls;

/// <summary>
/// 슬롯 미디어스테이지.
/// 커버 + 트랙/정보/시간 진행바 + 사유 패널.
/// compact/large class에 따라 커버 크기와 트랙 글꼴 크기(16/24px)가 바뀐다.
/// </summary>
public partial class ZoneStage : UserControl
{
    public ZoneStage() { InitializeComponent(); }

    /// <summary>커버 탭 → 존 풀스크린 (부모 HomeViewModel.OpenFullscreen).</summary>
    private void OnCoverPressed(object? sender, PointerPressedEventArgs e)
    {
        // Taps are ignored unless the DataContext is a zone row.
        if (DataContext is not ZoneRowViewModel row) return;
        // The nearest logical ancestor whose DataContext is a HomeViewModel opens the zone; with
        // no such ancestor the tap does nothing.
        this.GetLogicalAncestors().OfType<Control>().Select(c => c.DataContext)
            .OfType<HomeViewModel>().FirstOrDefault()?.OpenFullscreen(row);
    }
}
