/*
 * Hosts the downloads view, building its view model from the app's service container and telling
 * it whether the page is currently in the visual tree.
 */
using Avalonia.Controls;
using Microsoft.Extensions.DependencyInjection;
using FenvaLin.Player.UI.Avalonia.Controls.Downloads;
using FenvaLin.Player.UI.Avalonia.ViewModels;

namespace FenvaLin.Player.UI.Avalonia.Pages;

public partial class DownloadsPage : UserControl
{
    public DownloadsPage()
    {
        InitializeComponent();

        var vm = ActivatorUtilities.CreateInstance<DownloadsViewModel>(AppHost.Services);
        DataContext = vm;

        // Visibility follows attach and detach, so the view model is flagged visible only while
        // the page is on screen.
        AttachedToVisualTree += (_, _) => vm.SetVisible(true);
        DetachedFromVisualTree += (_, _) => vm.SetVisible(false);
    }
}
