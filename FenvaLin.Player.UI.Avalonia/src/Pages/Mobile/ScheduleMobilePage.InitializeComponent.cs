/*
 * Loads the schedule page's XAML layout into this user control.
 */
using Avalonia;

using Avalonia.Markup.Xaml;

namespace FenvaLin.Player.UI.Avalonia.Pages.Mobile;

public partial class ScheduleMobilePage : global::Avalonia.Controls.UserControl
{
    /// <summary>
    /// Fills this existing instance from its matching XAML, rather than creating a new control.
    /// </summary>
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);
}
