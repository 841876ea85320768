using Avalonia.Controls;

namespace FenvaLin.Player.UI.Avalonia.Controls.Schedule;

/// <summary>
/// Legend chip pair naming the start and end of the in-turn window in the schedule timeline header;
/// hidden entirely when there is no resolved in-turn window.
/// </summary>
public partial class TimelineInTurnLegend : UserControl
{
    public TimelineInTurnLegend()
    {
        // Loads the XAML, whose IsVisible binding hides this while InTurn is null.
        InitializeComponent();
    }
}
