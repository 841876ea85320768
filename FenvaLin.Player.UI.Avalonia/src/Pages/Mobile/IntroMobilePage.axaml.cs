using Avalonia;
using Avalonia.Animation;
using Avalonia.Animation.Easings;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Styling;
using FenvaLin.Player.Core.Configuration;
using FenvaLin.Player.Localization;
using FenvaLin.Player.UI.Avalonia.Controls;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace FenvaLin.Player.UI.Avalonia.Pages.Mobile;

/// <summary>3-slide orientation intro: art + title + body + dots + Skip/Next.</summary>
public partial class IntroMobilePage : UserControl
{
    private const int SlideCount = 3;
    private readonly ILocalizationService _loc;
    private readonly PlayerConfig _config;
    private readonly SafeAreaWatcher _safeArea;
    private readonly bool _reduceMotion;
    private int _index;
    private bool _advancing;

    // Pointer-based horizontal swipe: how far finger must travel first (cancel tolerance)
    // then the commit distance at release. Deliberately drag-based, not VelocityTracker
    // based, so a slow deliberate drag with pauses still counts.
    private const double SwipeIntentDistance = 12;
    private const double SwipeCommitDistance = 56;

    private int _swipePointerId = -1;
    private Point _swipeOrigin;
    private bool _swipeIntent;

    public IntroMobilePage(bool reduceMotion = false)
    {
        InitializeComponent();
        _reduceMotion = reduceMotion;
        _loc = AppHost.Services.GetRequiredService<ILocalizationService>();
        _config = AppHost.Services.GetRequiredService<IOptions<PlayerConfig>>().Value;
        _safeArea = new SafeAreaWatcher(this, ApplySafeArea);

        if (!_reduceMotion)
        {
            Art1.Classes.Add("anim");
            Art2.Classes.Add("anim");
            Art3.Classes.Add("anim");
            Dot1.Classes.Add("anim");
            Dot2.Classes.Add("anim");
            Dot3.Classes.Add("anim");
        }

        ResetStages();

        // Tunnel routing with handledEventsToo lets the page see drags that start on the buttons
        // and other child controls.
        AddHandler(InputElement.PointerPressedEvent, OnSwipePressed,
            RoutingStrategies.Tunnel, handledEventsToo: true);
        AddHandler(InputElement.PointerMovedEvent, OnSwipeMoved,
            RoutingStrategies.Tunnel, handledEventsToo: true);
        AddHandler(InputElement.PointerReleasedEvent, OnSwipeReleased,
            RoutingStrategies.Tunnel, handledEventsToo: true);
        // Losing capture ends tracking, so the next press can start a new swipe.
        AddHandler(InputElement.PointerCaptureLostEvent, OnSwipeCaptureLost,
            RoutingStrategies.Direct, handledEventsToo: true);

        SkipButton.Content = _loc.Current.Player.Pairing.Intro.Skip;
        Render();

        // The watcher is released when the page leaves the visual tree.
        DetachedFromVisualTree += (_, _) => _safeArea.Dispose();
    }

    public event System.Action? Completed;

    private void ApplySafeArea(Thickness safe)
        => ContentRoot.Margin = new Thickness(22 + safe.Left, 10 + safe.Top, 22 + safe.Right, 26 + safe.Bottom);

    private void OnSkip(object? sender, RoutedEventArgs e) => Completed?.Invoke();

    private async void OnPrimary(object? sender, RoutedEventArgs e)
    {
        // Taps during a running transition are dropped, as in ShiftAsync.
        if (_advancing) return;
        // On the last slide the primary button finishes the intro instead of shifting.
        if (_index >= SlideCount - 1) { Completed?.Invoke(); return; }
        await ShiftAsync(1);
    }

    /// <summary>Shifts by ±1 if in range; reentrant swaps are skipped via <c>_advancing</c>.</summary>
    private async System.Threading.Tasks.Task ShiftAsync(int delta)
    {
        var next = _index + delta;
        // Shifts past either end are ignored, for example a right swipe on the first slide.
        if (next < 0 || next >= SlideCount) return;
        if (_advancing) return;

        // The index moves before the animation starts so that the Render call in the middle of
        // AdvanceAsync shows the new slide. While a transition runs, _advancing drops any further
        // shift, such as a second swipe or tap.
        _index = next;
        // With reduced motion the slide changes at once, and _advancing is never set.
        if (_reduceMotion) { Render(); return; }

        _advancing = true;
        try
        {
            await AdvanceAsync();
        }
        catch (System.Exception ex)
        {
            // Logging is optional here, and GetService may return null.
            var log = AppHost.Services.GetService<Microsoft.Extensions.Logging.ILoggerFactory>();
            log?.CreateLogger<IntroMobilePage>().LogWarning(ex,
                "[Intro] Slide transition failed; applying the slide without animation");
            // A failed transition can leave a stage part way through a fade, so opacity is reset
            // before the slide is shown directly.
            ResetStages();
            Render();
        }
        finally { _advancing = false; }
    }

    private void OnSwipePressed(object? sender, PointerPressedEventArgs e)
    {
        // Only the first pointer is tracked, and other fingers are ignored until it lifts or loses
        // capture.
        if (_swipePointerId != -1) return;
        _swipePointerId = e.Pointer.Id;
        _swipeOrigin = e.GetPosition(this);
        _swipeIntent = false;
    }

    private void OnSwipeMoved(object? sender, PointerEventArgs e)
    {
        // Once intent is set, later moves are not checked again, so capture happens only once per
        // drag.
        if (e.Pointer.Id != _swipePointerId || _swipeIntent) return;

        var delta = e.GetPosition(this) - _swipeOrigin;
        if (System.Math.Abs(delta.X) < SwipeIntentDistance) return;
        // Predominantly horizontal drags only — vertical scroll intent must not
        // hijack slide navigation.
        if (System.Math.Abs(delta.X) <= System.Math.Abs(delta.Y)) return;

        _swipeIntent = true;
        // Capture so we still receive Moved/Released once the finger leaves the surface.
        e.Pointer.Capture(this);
    }

    private void OnSwipeReleased(object? sender, PointerReleasedEventArgs e)
    {
        if (e.Pointer.Id != _swipePointerId) return;

        // Only horizontal travel from the press point counts. A release at -70 moves to the next
        // slide, and one at -40 does nothing.
        var delta = e.GetPosition(this).X - _swipeOrigin.X;
        // Intent is copied before the reset below clears it.
        var hadIntent = _swipeIntent;
        _swipePointerId = -1;
        _swipeIntent = false;

        // No published horizontal intent (never crossed the intent slop, or cancelled once
        // vertical) means this was a tap — must activate exactly none of the swipe gestures.
        if (!hadIntent || System.Math.Abs(delta) < SwipeCommitDistance) return;
        // A drag to the left (negative delta) goes forward. Transition errors are caught inside
        // ShiftAsync.
        _ = ShiftAsync(delta < 0 ? +1 : -1);
    }

    private void OnSwipeCaptureLost(object? sender, PointerCaptureLostEventArgs e)
    {
        if (e.Pointer.Id != _swipePointerId) return;
        _swipePointerId = -1;
        _swipeIntent = false;
    }

    private async System.Threading.Tasks.Task AdvanceAsync()
    {
        // Both stages fade out together, and the slide is swapped only once they are invisible, so
        // the old and new content never show at the same time.
        var exits = new[] { BuildExit().RunAsync(ArtStage), BuildExit().RunAsync(CopyStage) };
        await System.Threading.Tasks.Task.WhenAll(exits);

        Render();

        var enters = new[] { BuildEnter().RunAsync(ArtStage), BuildEnter().RunAsync(CopyStage) };
        await System.Threading.Tasks.Task.WhenAll(enters);

        // Opacity goes back to full here so that a stage that stopped part way through a fade is
        // not left dim.
        ResetStages();
    }

    /// <summary>Clears any animated opacity left behind when an animation got cancelled mid-flight.</summary>
    private void ResetStages()
    {
        ArtStage.Opacity = 1;
        CopyStage.Opacity = 1;
    }

    /// <summary>
    /// A whole change takes 110 ms out plus 180 ms in, which is 290 ms.
    /// </summary>
    private static Animation BuildExit()
        => BuildSlideAnimation(110, new CubicEaseIn(), fromOpacity: 1, toOpacity: 0);

    private static Animation BuildEnter()
        => BuildSlideAnimation(180, new CubicEaseOut(), fromOpacity: 0, toOpacity: 1);

    /// <summary>
    /// Opacity-only animation used for both the exit and the enter half of a slide change.
    /// </summary>
    private static Animation BuildSlideAnimation(int milliseconds, Easing easing, double fromOpacity, double toOpacity)
        => new()
        {
            Duration = System.TimeSpan.FromMilliseconds(milliseconds),
            Easing = easing,
            FillMode = FillMode.Forward,
            Children =
            {
                new KeyFrame { Cue = new Cue(0), Setters = { new Setter(Visual.OpacityProperty, fromOpacity) } },
                new KeyFrame { Cue = new Cue(1), Setters = { new Setter(Visual.OpacityProperty, toOpacity) } },
            },
        };

    private void Render()
    {
        var s = _loc.Current.Player.Pairing.Intro;

        Art1Host.IsVisible = _index == 0;
        Art2Host.IsVisible = _index == 1;
        Art3Host.IsVisible = _index == 2;

        Title1.Text = s.Slide1Title; Body1.Text = s.Slide1Body;
        // The second slide's body is built from configuration, not a fixed string.
        Title2.Text = s.Slide2Title; Body2.Text = IntroCopy.Slide2Body(_loc, _config);
        Title3.Text = s.Slide3Title; Body3.Text = s.Slide3Body;

        Copy1.Opacity = _index == 0 ? 1 : 0;
        Copy2.Opacity = _index == 1 ? 1 : 0;
        Copy3.Opacity = _index == 2 ? 1 : 0;

        SetDot(Dot1, _index == 0); SetDot(Dot2, _index == 1); SetDot(Dot3, _index == 2);

        // Adjacent-slide "peek" affordance: a faint hint that there are slides on
        // either side of the current one. First slide shows only the right peek, the last only the left.
        PeekLeft.Opacity = _index > 0 ? 0.55 : 0;
        PeekRight.Opacity = _index < SlideCount - 1 ? 0.55 : 0;

        PrimaryButton.Content = _index == SlideCount - 1 ? s.GoToPairing : s.Next;
    }

    private static void SetDot(Border dot, bool active)
    {
        if (active) dot.Classes.Add("on"); else dot.Classes.Remove("on");
    }
}
