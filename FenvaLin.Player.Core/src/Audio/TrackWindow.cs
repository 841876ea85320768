using FenvaLin.Player.Core.Data.Entities;

namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// Which tracks a zone still has near it, and how <see cref="QueuedTrack"/>s
/// are read out of the queue — kept together so the order rows, the previous
/// track and the next track all name one track the same way.
/// </summary>
internal static class TrackWindow
{
    private const int RowCount = 4;

    /// <summary>
    /// The tracks nearest the head, for the app's previews. Up to four rows
    /// in all: played tracks before the head, at least one of them when there
    /// is one, and the tracks ahead of it. A played track that can no longer
    /// be played — <paramref name="playable"/> says no — is left out, while
    /// the rows keep their positions in the list.
    /// </summary>
    /// <returns>At most four rows, in list order.</returns>
    public static List<ListedTrack> Around(IReadOnlyList<CachedTrack> tracks, int index, Func<CachedTrack, bool>? playable)
    {
        var played = new List<ListedTrack>();
        // Played rows are collected nearest-first, skipping unplayable ones. Row numbers are
        // 1-based list positions, so a gap in them marks a skipped track.
        for (var i = index - 1; i >= 0 && played.Count < RowCount; i--)
        {
            if (playable == null || playable(tracks[i]))
            {
                played.Add(new ListedTrack(i + 1, Named(tracks[i])));
            }
        }

        var ahead = tracks.Count - 1 - index;
        // At least one played row stays when there is one, and the rest of the four go ahead. For
        // example, index 2 of 10 with 2 played gives ahead 7, one played row and three ahead.
        // Index 8 of 10 gives ahead 1, three played and one ahead.
        var keepPlayed = Math.Min(played.Count, Math.Max(1, RowCount - ahead));
        var keepAhead = Math.Min(ahead, RowCount - keepPlayed);
        var tail = new List<ListedTrack>(keepPlayed + keepAhead);
        // Reversed from nearest-first back into list order.
        for (var i = keepPlayed - 1; i >= 0; i--)
        {
            tail.Add(played[i]);
        }

        for (var i = index + 1; i <= index + keepAhead; i++)
        {
            tail.Add(new ListedTrack(i + 1, Named(tracks[i])));
        }

        return tail;
    }

    public static QueuedTrack Named(CachedTrack track)
    {
        return new QueuedTrack(track.Id, track.Title, track.Artist);
    }
}
