/*
 * Untyped string key-value persistence; Get may return null, which reads as unset.
 */
namespace FenvaLin.Player.Core.Update;

/// <summary>
/// A plain key-value store for UI preferences that should survive a restart
/// but are not device state.
/// </summary>
public interface IUpdatePreferenceStore
{
    string? Get(string key);
    void Set(string key, string value);
}
