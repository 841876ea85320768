using Avalonia.Controls;
using FenvaLin.Player.UI.Avalonia.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace FenvaLin.Player.UI.Avalonia.Controls;

/// <summary>
/// The on-site control's PIN gate and device-action confirm, laid over the shell and driven by the
/// shared <see cref="OnSiteControlViewModel"/>; without one registered they never show.
/// </summary>
public partial class OnSiteControlDialogs : UserControl
{
    public OnSiteControlDialogs()
    {
        InitializeComponent();
        DataContext = AppHost.Services.GetService<OnSiteControlViewModel>();
    }
}
