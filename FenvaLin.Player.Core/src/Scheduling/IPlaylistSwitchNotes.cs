/*
 * An async, read-only lookup keyed by playlist id; a null result is normal, not a failure.
 */
namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// Reads the note attached to switching into a playlist, keyed by the playlist id.
/// Absent = none.
/// </summary>
public interface IPlaylistSwitchNotes
{
    Task<PlaylistSwitchNote?> ReadSwitchAsync(Guid playlistId, CancellationToken ct = default);
}
