namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// A source of deferred plays that can be routed through an audio engine.
/// </summary>
public interface IDeferredPlaySource
{
    /// <summary>Every deferred play goes through <paramref name="surface"/>.</summary>
    void RouteDeferredPlaysThrough(IAudioEngine surface);
}
