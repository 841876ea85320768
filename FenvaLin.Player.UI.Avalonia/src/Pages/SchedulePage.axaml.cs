/*
 * Builds the schedule view model from the app's service container and tells it when the page is
 * shown or hidden. Each size change feeds ApplyLayout, which rearranges the card grid only when
 * the narrow/wide state flips.
 */
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using FenvaLin.Player.UI.Avalonia.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace FenvaLin.Player.UI.Avalonia.Pages;

// 스케줄 화면 — 구역 탭 + 주간 스트립 + 블록 카드(왼쪽) + 공지 카드(오른쪽,
// 좁은 폭에서는 아래로) + 타임라인.
public partial class SchedulePage : UserControl
{
    public const double NarrowWidth = 1036;
    /// <summary>
    /// Null until the first size change, so the first layout call always applies.
    /// </summary>
    private bool? _narrow;

    public SchedulePage()
    {
        InitializeComponent();
        var vm = ActivatorUtilities.CreateInstance<ScheduleViewModel>(AppHost.Services);
        DataContext = vm;
        // 화면 표시 여부를 뷰모델에 알린다.
        AttachedToVisualTree += (_, _) => vm.SetVisible(true);
        DetachedFromVisualTree += (_, _) => vm.SetVisible(false);
        SizeChanged += (_, e) => ApplyLayout(e.NewSize.Width < NarrowWidth);
    }

    private void ApplyLayout(bool narrow)
    {
        // For example, widths 1200 then 1100 are both wide, so only the first rebuilds the grid.
        if (_narrow == narrow) return;
        _narrow = narrow;
        Cards.ColumnDefinitions = narrow
            ? new ColumnDefinitions("*")
            : new ColumnDefinitions("2*,18,*");
        Cards.RowDefinitions = narrow
            ? new RowDefinitions("Auto,18,Auto")
            : new RowDefinitions("Auto");
        // Wide puts announcements in column 2, past the 18-unit gap. Narrow puts them in row 2,
        // below the gap row.
        Grid.SetColumn(AnnouncementsCard, narrow ? 0 : 2);
        Grid.SetRow(AnnouncementsCard, narrow ? 2 : 0);
    }
}
