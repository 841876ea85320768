using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Styling;
using Avalonia.Threading;

namespace FenvaLin.Player.UI.Avalonia.Controls;

/// <summary>
/// One zone card: name, output line, status badge, stage and controls bar.
/// The card's warn/compact/large classes follow the bound zone; the stage
/// takes its height from the compact/large classes.
/// </summary>
public partial class ZoneCard : UserControl
{
    public ZoneCard() => InitializeComponent();

    /// <summary>Adds the flash class to the card and removes it again
    /// after 1.4 seconds.</summary>
    public void Flash()
    {
        // Call this on the UI thread, since it changes the card's classes directly.
        Card.Classes.Add("flash");
        // The timer fires on the UI dispatcher, so removing the class there is allowed.
        DispatcherTimer.RunOnce(() => Card.Classes.Remove("flash"),
            TimeSpan.FromMilliseconds(1400));
    }
}
