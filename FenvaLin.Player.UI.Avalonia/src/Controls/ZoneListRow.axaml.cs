using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using FenvaLin.Player.UI.Avalonia.ViewModels;

namespace FenvaLin.Player.UI.Avalonia.Controls;

// ZoneListRow — the manage list's zone row. Selecting the row fires HomeViewModel.Select;
// the controls cluster isolates its presses so a pick there never selects the row.
//
// Responsive: below the 760px width class the row reflows — name and status share the
// first line, output-now takes the second, and the controls the third, in their card
// arrangement.
public partial class ZoneListRow : UserControl
{
    public const double NarrowWidth = 760;

    /// <summary>
    /// Must match the XAML's initial ColumnDefinitions, because this restores the wide grid after a
    /// narrow pass.
    /// </summary>
    private const string WideColumns = "1.1*,136,2*,460";

    private bool? _narrow;

    internal static string RowsOf(bool narrow) => narrow ? "Auto,Auto,Auto" : "Auto";

    public ZoneListRow()
    {
        InitializeComponent();
        // The comparison is strict, so a width of exactly 760 keeps the wide layout.
        SizeChanged += (_, e) => ApplyLayout(e.NewSize.Width < NarrowWidth);
    }

    private void ApplyLayout(bool narrow)
    {
        // _narrow starts null, so the first size change always applies a layout, even a wide one.
        // After that, the grid is rebuilt only when the width crosses the threshold.
        if (_narrow == narrow)
        {
            return;
        }

        _narrow = narrow;
        Layout.ColumnDefinitions = narrow
            ? new ColumnDefinitions("*,Auto")
            : new ColumnDefinitions(WideColumns);
        Layout.RowDefinitions = new RowDefinitions(RowsOf(narrow));
        Place(NameCell, 0, 0, 1);
        Place(BadgeCell, 0, 1, 1);
        // When narrow, output-now and controls span both "*,Auto" columns, on rows 1 and 2.
        Place(NowCell, narrow ? 1 : 0, narrow ? 0 : 2, narrow ? 2 : 1);
        Place(ControlsCell, narrow ? 2 : 0, narrow ? 0 : 3, narrow ? 2 : 1);
        ControlsBar.Classes.Set("mobile", narrow);
        ControlsBar.Arrangement = ArrangementOf(narrow);
    }

    internal static ZoneControlsArrangement ArrangementOf(bool narrow) => narrow
        ? ZoneControlsArrangement.Card
        : ZoneControlsArrangement.Row;

    private static void Place(Control control, int row, int column, int columnSpan)
    {
        Grid.SetRow(control, row);
        Grid.SetColumn(control, column);
        Grid.SetColumnSpan(control, columnSpan);
    }

    /// <summary>
    /// Uses the nearest logical ancestor whose DataContext is a HomeViewModel. With none, Select
    /// does nothing.
    /// </summary>
    private HomeViewModel? Home => this.GetLogicalAncestors()
        .OfType<Control>()
        .Select(c => c.DataContext)
        .OfType<HomeViewModel>()
        .FirstOrDefault();

    private void Select()
    {
        if (DataContext is ZoneRowViewModel row)
        {
            Home?.Select(row);
        }
    }

    private void OnSelect(object? sender, RoutedEventArgs e) => Select();

    // Presses anywhere on the row select it, not only those on the name cell's button.
    private void OnRowPressed(object? sender, PointerPressedEventArgs e) => Select();

    // Presses inside the controls cluster must not select the row.
    private void OnControlsPressed(object? sender, PointerPressedEventArgs e) => e.Handled = true;
}
