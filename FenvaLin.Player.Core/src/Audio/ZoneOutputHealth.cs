using FenvaLin.Player.Core.Data.Entities;
using Un4seen.Bass;

namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// The decisions around a zone's lost output device and its return — the parts of the engine that
/// are decisions rather than audio, so they can be tested without a device behind them.
/// </summary>
internal static class ZoneOutputHealth
{
    /// <summary>
    /// This is the first wait after a loss. With no wait set, ReturnWaitElapsed never reports it
    /// elapsed.
    /// </summary>
    public static readonly TimeSpan FirstReturnWait = TimeSpan.FromSeconds(30);
    /// <summary>
    /// Failed waits run 30 s, 60 s, 120 s, 240 s, then 300 s each time after, since 480 s is
    /// capped.
    /// </summary>
    public static readonly TimeSpan MaxReturnWait = TimeSpan.FromMinutes(5);

    /// <summary>Whether a zone's output is paused because its device is gone.</summary>
    public static bool IsOutputLost(BASSActive masterState) => masterState == BASSActive.BASS_ACTIVE_PAUSED_DEVICE;

    /// <summary>
    /// Whether a return is worth attempting: the table has changed since <paramref name="tableAtLoss"/>
    /// and is what <paramref name="previousTable"/> already held.
    /// </summary>
    public static bool ShouldAttemptReturn(string tableAtLoss, string previousTable, string currentTable) =>
        currentTable != tableAtLoss && currentTable == previousTable;

    /// <summary>Whether <paramref name="sinceLoss"/> has reached <paramref name="wait"/>; never when there is no wait.</summary>
    public static bool ReturnWaitElapsed(TimeSpan? wait, TimeSpan sinceLoss) => wait is { } waited && sinceLoss >= waited;

    /// <summary>The wait after one that failed — <see cref="FirstReturnWait"/> at first, then doubling up to <see cref="MaxReturnWait"/>.</summary>
    public static TimeSpan NextReturnWait(TimeSpan? failedWait) => failedWait is { } waited
        ? TimeSpan.FromTicks(Math.Min(waited.Ticks * 2, MaxReturnWait.Ticks))
        : FirstReturnWait;

    /// <summary>
    /// The play an output comes back to — the kept one if there is one, else what was playing;
    /// <c>null</c> when neither names a playlist.
    /// </summary>
    public static (Guid PlaylistId, int Volume, ShuffleRule Rule)? RebuildPlay(
        (Guid PlaylistId, int Volume, ShuffleRule Rule)? kept,
        (Guid PlaylistId, int Volume, ShuffleRule Rule)? playing)
    {
        // Guid.Empty counts as naming no playlist, so that play is passed over.
        if (kept is { } keptPlay && keptPlay.PlaylistId != Guid.Empty) return keptPlay;
        if (playing is { } play && play.PlaylistId != Guid.Empty) return play;
        return null;
    }

    /// <summary>
    /// What an output comes back to, unless the zone was <paramref name="paused"/> — then nothing.
    /// </summary>
    public static (Guid PlaylistId, int Volume, ShuffleRule Rule)? ReturnPlay(
        (Guid PlaylistId, int Volume, ShuffleRule Rule)? kept,
        (Guid PlaylistId, int Volume, ShuffleRule Rule)? playing,
        bool paused) =>
        paused ? null : RebuildPlay(kept, playing);

    /// <summary>
    /// The hold of a zone whose output is away: the playlist and rule it comes back to, and whether it
    /// is paused — as it was paused at the loss when the loss was marked.
    /// </summary>
    public static ZoneOutputHold Hold(
        (Guid PlaylistId, int Volume, ShuffleRule Rule)? kept,
        (Guid PlaylistId, int Volume, ShuffleRule Rule)? playing,
        bool lossMarked,
        bool isPaused,
        bool pausedForLoss)
    {
        // The paused state is kept even with nothing to return to. Once the loss is marked, the
        // pause recorded at the loss wins over the current one.
        if (RebuildPlay(kept, playing) is not { } play)
            return new ZoneOutputHold(null, lossMarked ? pausedForLoss : isPaused, null);

        // The playlist and the rule come from the same play, so kept and playing are never mixed.
        return new ZoneOutputHold(play.PlaylistId, lossMarked ? pausedForLoss : isPaused, play.Rule);
    }

    /// <summary>Whether only an announcement is held — neither a schedule nor a kept request.</summary>
    public static bool HoldsOnlyAnnouncement(bool hasSchedule, bool hasKeptRequest) => !hasSchedule && !hasKeptRequest;

    /// <summary>
    /// Whether the output has played up to what was rendered; a played count that is not known
    /// (negative) counts as played.
    /// </summary>
    public static bool OutputHasPlayed(long playedBytes, long renderedBytes) =>
        playedBytes < 0 || playedBytes >= renderedBytes;
}
