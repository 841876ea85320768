/*
 * Banner control that resolves an UpdateViewModel from the app's service container as its data
 * context and forwards each button click to it.
 */
using FenvaLin.Player.UI.Avalonia.ViewModels;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Microsoft.Extensions.DependencyInjection;

namespace FenvaLin.Player.UI.Avalonia.Controls;

public partial class UpdateBanner : UserControl
{
    public UpdateBanner()
    {
        AvaloniaXamlLoader.Load(this);
        // GetService returns null when no view model is registered, leaving the banner without a
        // data context.
        DataContext = AppHost.Services.GetService<UpdateViewModel>();
    }

    /// <summary>
    /// Null when DataContext is missing or of another type, so every handler then ignores the
    /// click.
    /// </summary>
    private UpdateViewModel? Vm => DataContext as UpdateViewModel;

    private void OnViewNotes(object? sender, RoutedEventArgs e) => Vm?.ViewNotes();

    private void OnPrimary(object? sender, RoutedEventArgs e) => Vm?.RequestPrimary();

    private void OnLater(object? sender, RoutedEventArgs e) => Vm?.Later();

    private void OnCancel(object? sender, RoutedEventArgs e) => Vm?.CancelDownload();

    private void OnRetry(object? sender, RoutedEventArgs e) => Vm?.Retry();
}
