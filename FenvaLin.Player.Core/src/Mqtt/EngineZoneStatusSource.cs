using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Control;
using FenvaLin.Player.Core.Sync;

namespace FenvaLin.Player.Core.Mqtt;

/// <summary>
/// The zone status read from the audio engine's own state: the track, playlist, position and
/// level it holds, and which of the <see cref="ZoneStatusStates"/> the zone is in. Null for a
/// zone neither the engine nor the synced data knows.
/// </summary>
public sealed class EngineZoneStatusSource(IAudioEngine audio, ISyncService sync, ZoneStateStore zoneStates)
    : IZoneStatusSource
{
    public PlayerStatusMessage? Read(Guid playerId, Guid zoneId)
    {
        var info = audio.GetPlaybackInfo(zoneId);
        var known = sync.State.Zones.TryGetValue(zoneId, out var zone);
        if (info is null && !known)
            return null;

        // A lost output outranks everything the zone holds; a held zone plays nothing.
        var state = audio.IsZoneDeviceDisconnected(zoneId) ? ZoneStatusStates.NoOutput
            : audio.IsZoneTracksUnplayable(zoneId) ? ZoneStatusStates.TracksUnplayable
            : audio.IsZonePlaying(zoneId) ? ZoneStatusStates.Playing
            : info?.IsPaused == true ? ZoneStatusStates.Paused
            : info is not null || audio.IsZoneResident(zoneId) ? ZoneStatusStates.Stopped
            : ZoneStatusStates.Idle;

        // Without a track the level is the one the zone would play at.
        var volume = info?.Volume ?? zoneStates.Get(zoneId).MusicVolume(zone?.Volume ?? 100);
        return new PlayerStatusMessage(playerId, zoneId, info?.TrackId, info?.PlaylistId,
            info?.PositionSeconds ?? 0, volume, state, info?.TrackTitle, info?.ArtistName);
    }
}
