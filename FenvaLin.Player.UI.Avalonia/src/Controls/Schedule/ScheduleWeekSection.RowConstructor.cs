/*
 * Constructs the week section control, building its declared layout through InitializeComponent in
 * the constructor.
 */
using Avalonia.Controls;
using FenvaLin.Player.UI.Avalonia.ViewModels;

namespace FenvaLin.Player.UI.Avalonia.Controls.Schedule;

public partial class ScheduleWeekSection : UserControl
{
    public ScheduleWeekSection()
    {
        InitializeComponent();
    }
}
