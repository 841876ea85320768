namespace FenvaLin.Player.Core.Device;

/// <summary>
/// Sends the device fingerprint with every request of the player HTTP client,
/// unless the request already carries one.
/// </summary>
public sealed class DeviceFingerprintHandler : DelegatingHandler
{
    private readonly DeviceFingerprint _fingerprint;

    public DeviceFingerprintHandler(DeviceFingerprint fingerprint)
    {
        _fingerprint = fingerprint;
    }

    protected override Task<HttpResponseMessage> SendAsync(
        HttpRequestMessage request, CancellationToken ct)
    {
        var digest = _fingerprint.Digest;
        // A fingerprint header already set on the request wins. Without a digest the request goes
        // out with no header, and the value bypasses header format validation.
        if (digest is not null && !request.Headers.Contains(DeviceFingerprint.Header))
            request.Headers.TryAddWithoutValidation(DeviceFingerprint.Header, digest);

        return base.SendAsync(request, ct);
    }
}
