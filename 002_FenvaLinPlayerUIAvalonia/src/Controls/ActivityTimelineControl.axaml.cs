using Avalonia.Controls;

namespace FenvaLin.Player.UI.Avalonia.Controls;

/// <summary>One event-feed row (time, kind icon, title, meta, zone and outcome) of an <see cref="ViewModels.ActivityRow"/>.</summary>
public partial class EventRowControl : UserControl
{
    public EventRowControl() => InitializeComponent();
}
