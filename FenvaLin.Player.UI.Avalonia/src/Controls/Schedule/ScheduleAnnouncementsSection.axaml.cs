/*
 * Code-behind for a user control whose visual content comes entirely from its paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Styling;

namespace FenvaLin.Player.UI.Avalonia.Controls.Schedule;

public partial class ScheduleAnnouncementsSection : UserControl
{
    public ScheduleAnnouncementsSection()
    {
        // Builds this control's children from that XAML; without this call the control stays
        // empty.
        AvaloniaXamlLoader.Load(this);
    }
}
