using Avalonia.Controls;
using Avalonia.Interactivity;
using FenvaLin.Player.UI.Avalonia.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace FenvaLin.Player.UI.Avalonia.Pages;

/// <summary>
/// Unpaired-state landing page.  Renders the pairing code and a Request new
/// code affordance that drives <see cref="PairingViewModel.RequestNewCodeAsync"/>.
/// The layout shows the logo, the code display, a secondary action, an error
/// line and a status dot.
/// </summary>
public partial class PairingPage : UserControl
{
    public PairingViewModel ViewModel { get; }

    public PairingPage()
    {
        InitializeComponent();
        // ActivatorUtilities builds a fresh view model for each page, filling constructor
        // arguments from AppHost.Services.
        ViewModel = ActivatorUtilities.CreateInstance<PairingViewModel>(AppHost.Services);
        DataContext = ViewModel;
    }

    private void OnRequestNewCode(object? sender, RoutedEventArgs e)
    {
        // The task is discarded, so nothing awaits it here; the IsRequesting binding disables the
        // button meanwhile.
        _ = ViewModel.RequestNewCodeAsync();
    }
}
