using Avalonia.Controls;

namespace FenvaLin.Player.UI.Avalonia.Controls.Schedule;

public partial class ScheduleCompactLanes : UserControl
{
    /// <summary>
    /// Loads the XAML lanes; compiled bindings expect a ScheduleDayRow DataContext.
    /// </summary>
    public ScheduleCompactLanes() => InitializeComponent();
}
