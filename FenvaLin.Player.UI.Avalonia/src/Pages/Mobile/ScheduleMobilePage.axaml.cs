/*
 * Gives the mobile schedule page its own view model and tells it when the page enters or leaves
 * the visual tree.
 */
using FenvaLin.Player.UI.Avalonia.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using global::Avalonia.Controls;
using global::Avalonia.Interactivity;

namespace FenvaLin.Player.UI.Avalonia.Pages.Mobile;

public partial class ScheduleMobilePage : UserControl
{
    public ScheduleMobilePage()
    {
        InitializeComponent();

        // ActivatorUtilities fills constructor arguments from AppHost.Services, so the view model
        // type itself needn't be registered.
        var vm = ActivatorUtilities.CreateInstance<ScheduleViewModel>(AppHost.Services);
        DataContext = vm;
        AttachedToVisualTree   += (_, _) => vm.SetVisible(true);
        DetachedFromVisualTree += (_, _) => vm.SetVisible(false);
    }
}
