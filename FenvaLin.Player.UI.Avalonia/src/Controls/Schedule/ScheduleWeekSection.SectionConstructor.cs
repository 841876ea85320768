/*
 * Creates the user control and builds its markup-defined content during construction.
 */
using Avalonia.Controls;

namespace FenvaLin.Player.UI.Avalonia.Controls.Schedule;

public partial class ScheduleWeekSection : UserControl
{
    public ScheduleWeekSection()
    {
        InitializeComponent();
    }
}
