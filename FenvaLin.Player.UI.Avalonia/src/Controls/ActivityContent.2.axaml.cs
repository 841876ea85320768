using Avalonia.Controls;

namespace FenvaLin.Player.UI.Avalonia.Controls;

public partial class ActivityContent : UserControl
{
}
