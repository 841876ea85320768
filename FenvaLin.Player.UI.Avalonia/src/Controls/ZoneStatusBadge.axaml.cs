#nullable enable
using Avalonia.Controls;

namespace FenvaLin.Player.UI.Avalonia.Controls;

/// <summary>
/// Compact pill badge showing a colored dot (carries state via color) and an
/// optional SVG icon plus label text.
/// </summary>
public partial class ZoneStatusBadge : UserControl
{
    public ZoneStatusBadge()
    {
        // XAML bindings are typed against ZoneRowViewModel, the DataContext the row passes down.
        InitializeComponent();
    }
}
