using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using FenvaLin.Player.UI.Avalonia.Services;
using FenvaLin.Player.UI.Avalonia.ViewModels;

namespace FenvaLin.Player.UI.Avalonia.Pages.Mobile;

/// <summary>
/// Mobile first-launch pairing surface. It has a brand header and four state frames, each shown
/// through its own visibility binding. The code frame shows the caption, the two code halves, the
/// expiry clock and a 3-step "How to pair" list. The expired frame shows the dimmed code, an expiry
/// line, a Renew-code button, the pairing URL and a note. The waiting frame shows the dimmed code,
/// step bars, a clock, a status line and a note. The error frame shows a warning icon, the message
/// and a Renew-code button. A footer note sits below all frames.
/// </summary>
public partial class PairingMobilePage : UserControl
{
    /// <summary>
    /// All text and frame visibility come from compiled bindings against a PairingViewModel
    /// DataContext; the page keeps no state of its own.
    /// </summary>
    public PairingMobilePage()
    {
        // Builds the tree from the paired XAML; until it runs, no element exists and neither the
        // bindings nor the Renew-code Click handlers are attached.
        AvaloniaXamlLoader.Load(this);
    }

    /// <summary>
    /// Click handler of the Renew-code buttons: asks the view model for a new pairing code.
    /// </summary>
    private async void OnRequestNewCode(object? sender, RoutedEventArgs e) => await ViewModel.RequestNewCodeAsync().ConfigureAwait(true);
}
