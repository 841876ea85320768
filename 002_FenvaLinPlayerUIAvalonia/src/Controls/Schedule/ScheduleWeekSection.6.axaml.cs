using Avalonia.Controls;

namespace FenvaLin.Player.UI.Avalonia.Controls.Schedule;

/// <summary>
/// Small swatch + display name legend chip for a week section.
/// Stateless: the bound item carries <c>SwatchFill</c>, <c>SwatchStroke</c>, <c>Name</c>.
/// </summary>
public partial class ScheduleWeekSection : UserControl
{
}
