/*
 * Test doubles for showing RootView headlessly: TestMobileHead supplies the platform hooks
 * RootView asks for and counts pairing callbacks, and ShownRoot builds a RootView over such a head
 * inside a ShownPage, with helpers that drain the UI queue before reading or after clicking.
 */
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using FenvaLin.Player.UI.Avalonia.Layout;
using FenvaLin.Player.UI.Avalonia.Services;

namespace FenvaLin.Player.Tests.Support;

/// <summary>
/// For the mobile library tests: the part a mobile head plays for RootView, and the
/// RootView shown in a window (with the binding errors logged meanwhile).
/// </summary>
internal sealed class TestMobileHead(bool animatedSplash = false, bool reduceMotion = true) : IMobileHead
{
    public Splash LaunchView { get; } = new(animatedSplash);
    public int Paired { get; private set; }

    /// <summary>
    /// Only an animated head hands out the Splash, whose Finish a test calls to raise Completed;
    /// otherwise a plain text block stands in.
    /// </summary>
    public object CreateLaunchView() => animatedSplash ? LaunchView : new TextBlock { Text = "splash" };
    public MobileShellChrome Chrome => MobileShellChrome.Android;
    /// <summary>
    /// Counts calls so tests can assert how many times pairing was reported.
    /// </summary>
    public void OnPaired() => Paired++;
    public bool ReduceMotionRequested() => reduceMotion;

    public sealed class Splash(bool animated) : Border, ILaunchSplash
    {
        public event Action? Completed;
        public void Finish() => Completed?.Invoke();
        public bool Animated => animated;
    }
}

internal sealed class ShownRoot : IDisposable
{
    private readonly ShownPage _shown;

    public RootView Root { get; }
    public TestMobileHead Head { get; }

    public ShownRoot(TestMobileHead head)
    {
        Head = head;
        _shown = new ShownPage(() => new RootView(head));
        Root = (RootView)_shown.Page;
    }

    /// <summary>What the root shows now.</summary>
    public object? Current
    {
        get
        {
            Dispatcher.UIThread.RunJobs();
            // Reads the view inside RootView's content host; the cast throws when RootView's
            // content is not a ContentControl.
            return ((ContentControl)Root.Content!).Content;
        }
    }

    public static List<string> Texts(Control page) => ShownPage.TextsOf(page);

    /// <summary>
    /// Ordinal substring match, so a text counts when it contains the wanted words anywhere.
    /// </summary>
    public static bool Shows(Control page, string text) => Texts(page).Any(t => t.Contains(text, StringComparison.Ordinal));

    public static void Click(Button button)
    {
        button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Dispatcher.UIThread.RunJobs();
    }

    public static Button Named(Control page, string name) =>
        page.GetVisualDescendants().OfType<Button>().First(b => b.Name == name);

    /// <summary>The binding errors Avalonia logged while the root was up.</summary>
    public IReadOnlyList<string> BindingErrors => _shown.BindingErrors;

    public void Dispose() => _shown.Dispose();
}
