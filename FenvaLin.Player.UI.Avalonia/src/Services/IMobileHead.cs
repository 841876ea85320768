using FenvaLin.Player.UI.Avalonia.Layout;

namespace FenvaLin.Player.UI.Avalonia.Services;

/// <summary>What a mobile head (Android, iOS) supplies to the shared mobile root view.</summary>
public interface IMobileHead
{
    /// <summary>The launch splash shown first; it may implement <see cref="ILaunchSplash"/>.</summary>
    object CreateLaunchView();

    /// <summary>The platform's tab-bar chrome.</summary>
    MobileShellChrome Chrome { get; }

    /// <summary>Called on the UI thread once pairing is verified (e.g. to start a foreground service).</summary>
    void OnPaired();

    /// <summary>The OS "reduce motion" setting.</summary>
    bool ReduceMotionRequested();
}

/// <summary>A launch view that plays out before the first page may replace it.</summary>
public interface ILaunchSplash
{
    event Action Completed;
}
