using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Device;

/// <summary>
/// This device's hardware fingerprint: the SHA-256 of the normalized hardware
/// UUID, domain-separated so the digest can never be mistaken for a token or
/// key of another purpose. The raw UUID never leaves the device.
/// </summary>
public sealed class DeviceFingerprint
{
    public const string Header = "X-Device-Fingerprint";
    public const string DeviceIdHeader = "X-Device-Id";

    /// <summary>
    /// Changing this prefix or its version tag changes every digest this device sends.
    /// </summary>
    private const string Domain = "fenvalin-device-fingerprint/v1:";

    /// <summary>
    /// Logged when no hardware UUID is readable on this device.
    /// </summary>
    public static readonly EventId UnavailableEvent = new(4014, "DeviceFingerprintUnavailable");

    private readonly Lazy<string?> _digest;

    public DeviceFingerprint(IDeviceFingerprintSource source, ILogger<DeviceFingerprint> logger)
    {
        // ExecutionAndPublication reads the source and logs at most once per instance. A null
        // result is cached too, so an unreadable source is not retried.
        _digest = new Lazy<string?>(() =>
        {
            string? raw;
            try
            {
                raw = source.Read();
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Hardware fingerprint source failed");
                raw = null;
            }

            var digest = DigestOf(raw);
            if (digest == null)
            {
                logger.LogWarning(UnavailableEvent,
                    "No hardware fingerprint on this device ({Source}) - requests go without one and clone detection is off",
                    source.GetType().Name);
            }

            return digest;
        }, LazyThreadSafetyMode.ExecutionAndPublication);
    }

    /// <summary>The digest for this device, or <c>null</c> when no hardware UUID is readable.</summary>
    public string? Digest => _digest.Value;

    /// <summary>The digest for a raw hardware UUID. Null when there is nothing to digest.</summary>
    public static string? DigestOf(string? raw)
    {
        // Whitespace, then NULs, then whitespace again are trimmed, so " abc\0 " becomes "abc". A
        // value that trims to empty yields null.
        var trimmed = raw?.Trim().Trim('\0').Trim();
        if (string.IsNullOrEmpty(trimmed))
            return null;

        // Upper-casing makes "abc" and "ABC" hash to the same digest.
        var material = Domain + trimmed.ToUpperInvariant();
        var bytes = SHA256.HashData(Encoding.UTF8.GetBytes(material));
        // SHA-256 gives 32 bytes, which is 64 lowercase hex characters.
        return Convert.ToHexStringLower(bytes);
    }
}
