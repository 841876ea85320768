using Avalonia.Controls;
using FenvaLin.Player.Core.Pairing;
using FenvaLin.Player.Host.Shell;
using FenvaLin.Player.UI.Avalonia.Layout;
using FenvaLin.Player.UI.Avalonia.Services;
using Microsoft.Extensions.DependencyInjection;

namespace FenvaLin.Player.MobileHead;

/// <summary>
/// A phone-sized window around RootView. The launch route is the head's: a paired device starts
/// the player and goes to the tab shell; otherwise the intro on the first run, else pairing. An
/// unpair from the backend brings the pairing page back.
/// </summary>
internal sealed class ExampleWindow : Window
{
    public ExampleWindow(IServiceProvider services)
    {
        Title = "FenvaLin Player — mobile head example";
        Width = 420;
        Height = 860;
        var root = new RootView(new ExampleHead());
        Content = root;

        bool paired;
        using (var scope = services.CreateScope())
            paired = scope.ServiceProvider.GetRequiredService<IPairingService>().IsPairedAsync().GetAwaiter().GetResult();
        var lifecycle = services.GetRequiredService<PlayerLifecycleService>();
        lifecycle.UnpairRequested += () => Avalonia.Threading.Dispatcher.UIThread.Post(root.ShowPairing);
        if (paired)
        {
            _ = lifecycle.StartAsync();
            root.ShowShell();
        }
        else if (services.GetRequiredService<IUiPreferences>().Get(RootView.IntroSeenPreferenceKey) == "true")
            root.ShowPairing();
        else
            root.ShowIntro();
    }
}
