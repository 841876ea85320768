using Avalonia.Controls;

namespace FenvaLin.Player.UI.Avalonia.Pages.Mobile;

/// <summary>
/// 일정 탭 — 지금 재생 + 다음 일정.
/// </summary>
public partial class ScheduleMobilePage : UserControl
{
    public ScheduleMobilePage()
    {
        // Loads the markup, whose bindings expect a ScheduleMobileViewModel DataContext.
        InitializeComponent();
    }
}
