/*
 * An immutable record holding a queued track's id, title and artist, compared by value.
 */
namespace FenvaLin.Player.Core.Audio;

public sealed record QueuedTrack(Guid Id, string Title, string Artist);
