/*
 * Shows a home page whose view model is built from the app's service container, and closes its
 * fullscreen view on a close event or a backdrop press.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using FenvaLin.Player.UI.Avalonia.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace FenvaLin.Player.UI.Avalonia.Pages;

public partial class HomePage : UserControl
{
    public HomePage()
    {
        InitializeComponent();
        // CreateInstance fills constructor arguments from AppHost.Services, so HomeViewModel need
        // not be registered itself.
        DataContext = ActivatorUtilities.CreateInstance<HomeViewModel>(AppHost.Services);
    }

    private void OnFullscreenClose(object? sender, RoutedEventArgs e)
    {
        if (DataContext is HomeViewModel viewModel)
        {
            viewModel.CloseFullscreen();
        }
    }

    private void OnFullscreenBackdropPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        if (DataContext is HomeViewModel viewModel)
        {
            viewModel.CloseFullscreen();
        }
        e.Handled = true;
    }

    private void OnFullscreenPanelPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // Marking presses on the panel handled stops them from routing on to parent handlers.
        e.Handled = true;
    }
}
