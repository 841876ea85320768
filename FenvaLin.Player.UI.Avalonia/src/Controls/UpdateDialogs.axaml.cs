using Avalonia.Controls;
using FenvaLin.Player.UI.Avalonia.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace FenvaLin.Player.UI.Avalonia.Controls;

/// <summary>
/// The update's release-notes and "may interrupt playback" dialogs, laid over the shell. Both follow
/// the shared <see cref="UpdateViewModel"/>; without one registered they never show.
/// </summary>
public partial class UpdateDialogs : UserControl
{
    public UpdateDialogs()
    {
        InitializeComponent();
        DataContext = AppHost.Services.GetService<UpdateViewModel>();
    }
}
