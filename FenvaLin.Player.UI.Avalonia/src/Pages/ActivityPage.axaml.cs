using Avalonia.Controls;
using FenvaLin.Player.UI.Avalonia.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace FenvaLin.Player.UI.Avalonia.Pages;

/// <summary>The desktop Activity tab: the shared activity content over its own view model.</summary>
public partial class ActivityPage : UserControl
{
    public ActivityPage()
    {
        InitializeComponent();
        var vm = ActivatorUtilities.CreateInstance<ActivityViewModel>(AppHost.Services);
        DataContext = vm;
        AttachedToVisualTree += (_, _) => vm.SetVisible(true);
        DetachedFromVisualTree += (_, _) => vm.SetVisible(false);
    }
}
