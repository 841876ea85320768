using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using FenvaLin.Player.UI.Avalonia.ViewModels;

namespace FenvaLin.Player.UI.Avalonia.Controls;

/// <summary>
/// One line of the Activity status card: what is wrong, since when, and a link to the page that
/// reports on it (opened through the nearest <see cref="ActivityViewModel"/>).
/// </summary>
public partial class StatusTimelineRowControl : UserControl
{
    public StatusTimelineRowControl() => InitializeComponent();

    private void OnOpenLink(object? sender, RoutedEventArgs e)
    {
        if (DataContext is not ActivityStatusItem item) return;
        this.GetLogicalAncestors().OfType<Control>().Select(c => c.DataContext)
            .OfType<ActivityViewModel>().FirstOrDefault()?.OpenLink(item.Link);
    }
}
