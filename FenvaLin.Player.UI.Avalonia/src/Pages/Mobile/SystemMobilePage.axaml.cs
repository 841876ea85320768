/*
 * Creates its SystemViewModel through the app's service provider, tells it when the page enters or
 * leaves the visual tree, and asks it to refresh the gateway address on each attach.
 */
using Avalonia.Controls;
using Microsoft.Extensions.DependencyInjection;
using FenvaLin.Player.UI.Avalonia.ViewModels;
using Avalonia;
using Avalonia.Interactivity;

namespace FenvaLin.Player.UI.Avalonia.Pages.Mobile;

public partial class SystemMobilePage : UserControl
{
    public SystemMobilePage()
    {
        InitializeComponent();

        var vm = ActivatorUtilities.CreateInstance<SystemViewModel>(AppHost.Services);
        DataContext = vm;

        // These handlers fire on every attach and detach, so visibility is reported each time, not
        // just once.
        AttachedToVisualTree += (_, _) => vm.SetVisible(true);
        DetachedFromVisualTree += (_, _) => vm.SetVisible(false);
    }
    protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
    {
        base.OnAttachedToVisualTree(e);

        // The type check skips the refresh if DataContext has been replaced with something other
        // than a SystemViewModel.
        if (DataContext is SystemViewModel vm)
            vm.RefreshGatewayAddress();
    }
}
