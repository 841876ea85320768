namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// The media output route: its channel count and a route-changed callback.
/// </summary>
public interface IMediaOutputRoute
{
    /// <summary>Null when the channel count is not readable; the channel
    /// count otherwise.</summary>
    int? ReadChannelCount();

    /// <summary>The route's configuration changed.</summary>
    event Action? Changed;
}
