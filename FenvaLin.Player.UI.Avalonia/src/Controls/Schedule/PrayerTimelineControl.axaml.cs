using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using FenvaLin.Player.UI.Avalonia.ViewModels;

namespace FenvaLin.Player.UI.Avalonia.Controls.Schedule;

/// <summary>
/// Full-width panel showing today's prayer bars (colored) with a markers strip
/// above them and a current-time marker across the bars.
/// </summary>
public partial class PrayerTimelineControl : UserControl
{
    public PrayerTimelineControl()
    {
        // Loads the markup, whose compiled bindings expect a ScheduleViewModel as DataContext.
        InitializeComponent();
    }
}
