using System.Net.NetworkInformation;

namespace FenvaLin.Player.Core.Pairing;

/// <summary>
/// Where network address changes come from, so a test can raise its own.
/// <see cref="System"/> forwards to <see cref="NetworkChange.NetworkAddressChanged"/>, which may
/// throw on a platform without notifications.
/// </summary>
public sealed class NetworkChangeSource
{
    private readonly Action<NetworkAddressChangedEventHandler> _subscribe;
    private readonly Action<NetworkAddressChangedEventHandler> _unsubscribe;

    public NetworkChangeSource(
        Action<NetworkAddressChangedEventHandler> subscribe,
        Action<NetworkAddressChangedEventHandler> unsubscribe)
    {
        _subscribe = subscribe;
        _unsubscribe = unsubscribe;
    }

    /// <summary>The operating system's address-change notifications.</summary>
    public static NetworkChangeSource System { get; } = new(
        h => NetworkChange.NetworkAddressChanged += h,
        h => NetworkChange.NetworkAddressChanged -= h);

    public void Subscribe(NetworkAddressChangedEventHandler handler) => _subscribe(handler);

    public void Unsubscribe(NetworkAddressChangedEventHandler handler) => _unsubscribe(handler);
}
