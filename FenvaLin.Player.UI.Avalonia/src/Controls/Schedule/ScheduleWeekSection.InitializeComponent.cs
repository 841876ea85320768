/*
 * Fills this schedule week control with the content declared in its XAML markup.
 */
using FenvaLin.Player.UI.Avalonia.ViewModels.Schedule;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;

namespace FenvaLin.Player.UI.Avalonia.Controls.Schedule;

public partial class ScheduleWeekSection : UserControl
{
    /// <summary>
    /// Avalonia's loader finds the markup by this object's type and populates this instance.
    /// </summary>
    void InitializeComponent() => global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
}
