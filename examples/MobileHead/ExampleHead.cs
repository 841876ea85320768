using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using FenvaLin.Player.UI.Avalonia.Layout;
using FenvaLin.Player.UI.Avalonia.Services;

namespace FenvaLin.Player.MobileHead;

/// <summary>The example's head: a short launch splash, Android tab-bar chrome, motion on.</summary>
internal sealed class ExampleHead : IMobileHead
{
    public object CreateLaunchView() => new LaunchSplash();

    public MobileShellChrome Chrome => MobileShellChrome.Android;

    public void OnPaired() { }

    public bool ReduceMotionRequested() => false;
}

/// <summary>The brand name for 1.5 s once it is on screen, then <see cref="Completed"/>.</summary>
internal sealed class LaunchSplash : Border, ILaunchSplash
{
    public event Action? Completed;

    public LaunchSplash()
    {
        Child = new TextBlock
        {
            Text = "FenvaLin Player",
            FontSize = 28,
            FontWeight = FontWeight.Bold,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
        };
        Loaded += (_, _) => DispatcherTimer.RunOnce(() => Completed?.Invoke(), TimeSpan.FromSeconds(1.5));
    }
}

/// <summary>The UI preferences as a small JSON file in the per-user data folder of the example.</summary>
internal sealed class ExamplePreferences : JsonFilePreferences
{
    public ExamplePreferences() : base(Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FenvaLin", "MobileHeadExample", "preferences.json")) { }
}
