using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.LogicalTree;
using FenvaLin.Player.UI.Avalonia.ViewModels;

namespace FenvaLin.Player.UI.Avalonia.Controls;

/// <summary>One event-feed row (time, kind icon, title, meta, zone and outcome) of an <see cref="ViewModels.ActivityRow"/>.</summary>
public partial class EventRowControl : UserControl
{
    public EventRowControl() => InitializeComponent();

    /// <summary>A press on a run opens or folds it through the nearest <see cref="ActivityViewModel"/>.</summary>
    private void OnLinePressed(object? sender, PointerPressedEventArgs e)
    {
        if (DataContext is not ActivityRow { IsRun: true } row) return;
        this.GetLogicalAncestors().OfType<Control>().Select(c => c.DataContext)
            .OfType<ActivityViewModel>().FirstOrDefault()?.ToggleRun(row.Key);
    }
}
