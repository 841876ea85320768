using Avalonia.Controls;

namespace FenvaLin.Player.UI.Avalonia.Controls.Schedule;

/// <summary>
/// Small swatch + display name legend chip for a week section.
/// Stateless: the bound item carries <c>FillBrush</c>, <c>EdgeBrush</c>, <c>Name</c>.
/// </summary>
public partial class ScheduleLegendChipView : UserControl
{
    public ScheduleLegendChipView() => InitializeComponent();
}
