/*
 * Creates a downloads view model from app services and reports the page's visibility to it.
 */
using Avalonia.Controls;
using FenvaLin.Player.UI.Avalonia.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace FenvaLin.Player.UI.Avalonia.Pages.Mobile
{
    public partial class DownloadsMobilePage : UserControl
    {
        public DownloadsMobilePage()
        {
            InitializeComponent();

            // Constructor arguments come from AppHost.Services, so the view model itself need not
            // be registered.
            var vm = ActivatorUtilities.CreateInstance<DownloadsViewModel>(AppHost.Services);
            DataContext = vm;

            // These handlers run on each attach and detach.
            AttachedToVisualTree += (_, __) => vm.SetVisible(true);
            DetachedFromVisualTree += (_, __) => vm.SetVisible(false);
        }
    }
}
