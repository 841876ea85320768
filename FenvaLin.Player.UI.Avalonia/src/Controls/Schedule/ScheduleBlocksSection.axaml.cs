/*
 * Code-behind for an Avalonia user control whose constructor only loads its XAML-defined layout.
 */
using Avalonia.Controls;

namespace FenvaLin.Player.UI.Avalonia.Controls.Schedule;

/// <summary>종일·시간별 일정 블록 섹션.</summary>
public partial class ScheduleBlocksSection : UserControl
{
    public ScheduleBlocksSection()
    {
        InitializeComponent();
    }
}
