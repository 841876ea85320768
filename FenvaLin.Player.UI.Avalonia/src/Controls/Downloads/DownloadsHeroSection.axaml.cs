/*
 * Defines a user control whose content comes entirely from its paired AXAML markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Controls.Primitives;

namespace FenvaLin.Player.UI.Avalonia.Controls.Downloads;

public partial class DownloadsHeroSection : UserControl
{
    public DownloadsHeroSection()
    {
        // Loads that markup; child controls do not exist before this call.
        InitializeComponent();
    }
}
