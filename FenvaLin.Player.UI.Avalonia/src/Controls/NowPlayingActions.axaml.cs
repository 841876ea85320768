/*
 * Routes this control's event handlers to the HomeViewModel set as its DataContext; when the
 * context is null or another type, each handler does nothing.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using FenvaLin.Player.UI.Avalonia.ViewModels;

namespace FenvaLin.Player.UI.Avalonia.Controls;

public partial class NowPlayingActions : UserControl
{
    public NowPlayingActions()
    {
        InitializeComponent();
    }

    private HomeViewModel? Home => DataContext as HomeViewModel;

    private void OnShowCards(object? sender, RoutedEventArgs e) => Home?.ShowCards();

    private void OnShowList(object? sender, RoutedEventArgs e) => Home?.ShowList();

    /// <summary>
    /// A null Control also skips the toggle.
    /// </summary>
    private void OnToggleLock(object? sender, RoutedEventArgs e) => Home?.Control?.ToggleLock();
}
