using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Platform;

namespace FenvaLin.Player.UI.Avalonia.Controls;

/// <summary>
/// Hands a page the platform's safe-area insets (notch, status and navigation bars): once when the
/// page is attached to its window and again on every change, until disposed. The mobile root turns
/// automatic safe-area padding off, so each full-screen page applies the insets itself.
/// </summary>
public sealed class SafeAreaWatcher : IDisposable
{
    private readonly Control _owner;
    private readonly Action<Thickness> _apply;
    private IInsetsManager? _insets;

    public SafeAreaWatcher(Control owner, Action<Thickness> apply)
    {
        _owner = owner;
        _apply = apply;
        _owner.AttachedToVisualTree += OnAttached;
        _owner.DetachedFromVisualTree += OnDetached;
        if (TopLevel.GetTopLevel(owner) is not null) Attach();
    }

    private void OnAttached(object? sender, VisualTreeAttachmentEventArgs e) => Attach();

    private void OnDetached(object? sender, VisualTreeAttachmentEventArgs e) => Detach();

    private void Attach()
    {
        Detach();
        _insets = TopLevel.GetTopLevel(_owner)?.InsetsManager;
        if (_insets is null) return;
        _insets.SafeAreaChanged += OnSafeAreaChanged;
        _apply(_insets.SafeAreaPadding);
    }

    private void Detach()
    {
        if (_insets is null) return;
        _insets.SafeAreaChanged -= OnSafeAreaChanged;
        _insets = null;
    }

    private void OnSafeAreaChanged(object? sender, SafeAreaChangedArgs e) => _apply(e.SafeAreaPadding);

    public void Dispose()
    {
        _owner.AttachedToVisualTree -= OnAttached;
        _owner.DetachedFromVisualTree -= OnDetached;
        Detach();
    }
}
