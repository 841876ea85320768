using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Data.Entities;

namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// The playback timeline's plan for ONE zone: which playlist is due, and with which shuffle rule.
/// </summary>
public sealed record ZoneTarget(Guid PlaylistId, ShuffleRule Shuffle, bool RuleChangeCutsTrack = false)
{
    /// <summary>
    /// The plan of a covering block: its playlist and its two shuffle order-functions. Whether the
    /// block's rule change cuts the playing track travels along.
    /// </summary>
    public static ZoneTarget Of(CachedScheduleBlock block) =>
        new(block.PlaylistId, new ShuffleRule(block.ShuffleOnLoad, block.ShuffleOnEnd), block.RuleChangeCutsTrack);

    /// <summary>
    /// The loop the zone plays while the block is active, the heard member FIRST and any further
    /// members behind it.
    /// </summary>
    public IReadOnlyList<ZoneTarget> Loop { get; init; } = [];

    /// <summary>
    /// The playlists of the covering blocks, each once and in order.
    /// </summary>
    public IReadOnlyList<Guid> Covering { get; init; } = [];

    /// <summary>
    /// Builds the plan from the heard members of a loop — one playlist per member — and the
    /// covering blocks.
    /// </summary>
    public static ZoneTarget LoopOf(
        IReadOnlyList<CachedScheduleBlock> heard, IEnumerable<CachedScheduleBlock> covering)
    {
        // An empty heard list yields no target rather than a loop without a first member. Indexing
        // members[0] would throw here.
        if (heard.Count == 0)
        {
            return null;
        }

        // Each member keeps the default empty Loop and Covering; only the returned target carries
        // the full lists.
        var members = heard.Select(Of).ToList();
        // The target is a copy of the first heard member, so its playlist and rule are the heard
        // one. Its own Loop still lists that member as element 0, e.g. heard [A, B] gives target A
        // with Loop [A, B].
        return members[0] with
        {
            Loop = members,
            Covering = covering.Select(b => b.PlaylistId).Distinct().Order().ToList(),
        };
    }

    /// <summary>
    /// The audio half of the target: every loop member's playlist with its two order
    /// functions, and the covering playlists. Built on demand from the value members, so the
    /// computed value never rides the equality semantics.
    /// </summary>
    public ZoneLoop ZoneLoop =>
        new([.. Loop.Select(t => new LoopList(t.PlaylistId, t.Shuffle))], Covering);
}

/// <summary>
/// One zone's sound card ON the machine: which playlist loads, at what volume it sits, whether
/// the sound is paused, which rule it plays with and whether a playlist switch is pending.
/// </summary>
/// <param name="PlaylistId">The playlist the sound plays.</param>
/// <param name="Volume">The int volume the audio ports report.</param>
/// <param name="IsPaused">Whether the playing sound is paused.</param>
/// <param name="Shuffle">The sound's current rule — null when unknown.</param>
/// <param name="Switch">A switch away that is committed but not yet carried out.
/// See <see cref="PendingPlaylistSwitch"/>.</param>
public sealed record ZoneStream(
    Guid? PlaylistId, int Volume, bool IsPaused, ShuffleRule? Shuffle = null, PendingPlaylistSwitch Switch = null);

/// <summary>
/// One zone's acoustic reality on ONE machine: the sound on the card and whether the zone is
/// delivering audio at all.
/// </summary>
/// <param name="Stream">The sound on the machine's sound card — what the output ports report.</param>
/// <param name="Playing">The sound is audible or the zone output is open.</param>
/// <param name="Resident">The resident fallback occupies the zone.</param>
/// <param name="AnnouncementPlaying">A voice play overlays the zone's music right now.</param>
/// <param name="NoOutput">The zone delivers no output.</param>
/// <param name="Hold">Our pause→resume handover — see <see cref="ZoneOutputHold"/>.</param>
/// <param name="Loop">The loop the ports hold right now — members and covering playlists — or
/// null when nothing is known of it.</param>
public sealed record ZoneSound(
    ZoneStream Stream, bool Playing, bool Resident, bool AnnouncementPlaying, bool NoOutput,
    ZoneOutputHold Hold, ZoneLoop Loop = null);

/// <summary>
/// One zone's plan and sound-on-card reality together — the input pair of the continuous
/// action decision.
/// </summary>
/// <param name="ZoneActive">Whether the zone is active.</param>
/// <param name="Target">The plan for this zone — the due music — or null when the timeline
/// knows no music.</param>
/// <param name="Volume">The volume we last set this zone to.</param>
/// <param name="Paused">Whether our pause has been delivered to this zone.</param>
/// <param name="Sound">What the zone's sound card holds right now — and with it whether the
/// sound is delivered.</param>
public sealed record ZoneSituation(
    bool ZoneActive, ZoneTarget Target, int Volume, bool Paused, ZoneSound Sound);
