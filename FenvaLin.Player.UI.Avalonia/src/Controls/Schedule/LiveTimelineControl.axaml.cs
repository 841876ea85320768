using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Avalonia;
using Avalonia.Controls;
using FenvaLin.Player.UI.Avalonia.ViewModels;

namespace FenvaLin.Player.UI.Avalonia.Controls.Schedule;

public partial class LiveTimelineControl : UserControl
{
    private const double MinWidthPerLabel = 56;

    private LiveTimelineViewModel? _vm;

    public LiveTimelineControl()
    {
        InitializeComponent();
        DataContextChanged += (_, _) => HookViewModel();
        SizeChanged += (_, _) => UpdateAxisDensity();
    }

    private void HookViewModel()
    {
        // Unhook the previous view model so its hour changes stop updating this axis.
        if (_vm != null)
            _vm.Hours.CollectionChanged -= OnHoursChanged;
        _vm = DataContext as LiveTimelineViewModel;
        if (_vm != null)
            _vm.Hours.CollectionChanged += OnHoursChanged;
        UpdateAxisDensity();
    }

    // Posted: swapping ItemsSource inside the collection's own change notification would
    // reach the axis before it has seen that change.
    private void OnHoursChanged(object? sender, NotifyCollectionChangedEventArgs e) =>
        global::Avalonia.Threading.Dispatcher.UIThread.Post(UpdateAxisDensity);

    /// <summary>
    /// Show every hour label only when each one gets enough width;
    /// otherwise switch the axis to the sparser label set.
    /// </summary>
    private void UpdateAxisDensity()
    {
        if (_vm is null)
        {
            HourAxis.ItemsSource = null;
            return;
        }

        // 140 is the card padding (24 + 24) plus the 80-wide label column and 12 gap, leaving the
        // hour axis width.
        var axisWidth = Bounds.Width - 140;
        var visibleLabels = Math.Max(1, _vm.Hours.Count);
        // Before layout the width is zero or less, so all hours show. Example: 24 hours over 1000
        // px gives about 41.7 each, under 56, so AxisHours is used.
        ObservableCollection<TimelineHourMarkerViewModel> source =
            axisWidth <= 0 || axisWidth / visibleLabels >= MinWidthPerLabel
                ? _vm.Hours
                : _vm.AxisHours;

        if (!ReferenceEquals(HourAxis.ItemsSource, source))
            HourAxis.ItemsSource = source;
    }
}
