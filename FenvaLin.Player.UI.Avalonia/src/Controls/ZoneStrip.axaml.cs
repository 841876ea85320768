/*
 * Passes the row view model of the control that raised a chip event to the home view model's
 * Reveal method.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using FenvaLin.Player.UI.Avalonia.ViewModels;

namespace FenvaLin.Player.UI.Avalonia.Controls;

public partial class ZoneStrip : UserControl
{
    public ZoneStrip()
    {
        InitializeComponent();
    }

    private void OnChip(object? sender, RoutedEventArgs e)
    {
        // Nothing happens unless the sender's DataContext is a ZoneRowViewModel and this control's
        // DataContext is a HomeViewModel.
        if (sender is Control { DataContext: ZoneRowViewModel row } && DataContext is HomeViewModel home)
            home.Reveal(row);
    }
}
