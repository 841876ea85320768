/*
 * Registers the BASS.NET license at most once per process: a static flag checked before and again
 * inside a lock keeps concurrent first callers from registering twice.
 */
using Un4seen.Bass;

namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// Registers the BASS.NET license so the assembly accepts calls.
/// </summary>
public static class BassLicense
{
    private const string Email = "registration@license.example";
    private const string Key = "YOUR_BASS_NET_REGISTRATION_KEY";

    private static readonly object _gate = new();
    private static bool _registered;

    public static void EnsureRegistered()
    {
        if (_registered) return;

        lock (_gate)
        {
            // Checked again here because another thread may have registered while this one waited
            // on the lock.
            if (_registered) return;

            BassNet.Registration(Email, Key);
            // Set only after Registration returns, so if that call throws, the flag stays false
            // and the next call tries again.
            _registered = true;
        }
    }
}
