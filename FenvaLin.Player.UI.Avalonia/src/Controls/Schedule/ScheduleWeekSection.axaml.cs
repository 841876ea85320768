using Avalonia.Controls;

namespace FenvaLin.Player.UI.Avalonia.Controls.Schedule;

/// <summary>
/// 주간 스케줄 섹션 컨트롤의 코드 파일
/// </summary>
public partial class ScheduleWeekSection : UserControl
{
    /// <summary>
    /// ScheduleWeekSection 클래스의 새 인스턴스를 초기화합니다.
    /// </summary>
    public ScheduleWeekSection()
    {
        // Loads the paired .axaml layout; without it the control shows nothing.
        InitializeComponent();
    }
}
