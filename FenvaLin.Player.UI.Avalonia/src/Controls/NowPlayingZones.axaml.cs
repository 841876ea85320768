using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.VisualTree;

namespace FenvaLin.Player.UI.Avalonia.Controls;

/// <summary>
/// Zone area of the now-playing view, in both presentations: zone cards in card view, and in list view
/// the zone rows with a <see cref="ZoneDetailCard"/> beside them.
///
/// The row asks to be revealed by publishing on <see cref="ViewModels.HomeViewModel.RevealRequested"/>
/// rather than by being bound to anything.
/// </summary>
public partial class NowPlayingZones : UserControl
{
    private ViewModels.HomeViewModel? _home;

    public NowPlayingZones()
    {
        InitializeComponent();

        DataContextChanged += (_, _) => Attach(DataContext as ViewModels.HomeViewModel);
        // Unsubscribe on detach so the view model stops holding and calling into a control that is
        // off screen.
        DetachedFromVisualTree += (_, _) => Attach(null);
        // Reattaching may leave DataContext unchanged, so DataContextChanged alone would not
        // resubscribe.
        AttachedToVisualTree += (_, _) => Attach(DataContext as ViewModels.HomeViewModel);
    }

    private void Attach(ViewModels.HomeViewModel? home)
    {
        // Both handlers can pass the same model, and this keeps the handler from being added
        // twice.
        if (ReferenceEquals(_home, home))
        {
            return;
        }
        if (_home is not null)
        {
            _home.RevealRequested -= OnRevealRequested;
        }
        _home = home;
        if (_home is not null)
        {
            _home.RevealRequested += OnRevealRequested;
        }
    }

    private void OnRevealRequested(ViewModels.ZoneRowViewModel row)
    {
        if (_home is null)
        {
            return;
        }

        // List view: the detail card is what gets revealed.
        if (_home.IsListView)
        {
            Detail.BringIntoView();
            return;
        }

        // Card view: the thing being revealed is the card you're looking at.
        if (Cards.ContainerFromItem(row) is not { } container)
        {
            return;
        }
        container.BringIntoView();
        container.GetVisualDescendants().OfType<ZoneCard>().FirstOrDefault()?.Flash();
    }
}
