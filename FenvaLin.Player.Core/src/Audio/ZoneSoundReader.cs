using FenvaLin.Player.Core.Scheduling;

namespace FenvaLin.Player.Core.Audio;

public static class ZoneSoundReader
{
    /// <summary>
    /// What the engine is sounding in a zone, read into one snapshot: its stream, whether it plays,
    /// is resident or announces, its device state, output hold and loop.
    /// </summary>
    public static ZoneSound ReadZoneSound(this IAudioEngine audio, Guid zoneId)
    {
        // The stream part is null when there is no playback info. Every other field is read by its
        // own separate call.
        var info = audio.GetPlaybackInfo(zoneId);

        return new ZoneSound(
            info is null ? null : new ZoneStream(info.PlaylistId, info.Volume, info.IsPaused, info.Order?.Rule, info.Switch),
            audio.IsZonePlaying(zoneId),
            audio.IsZoneResident(zoneId),
            audio.IsAnnouncementPlaying(zoneId),
            audio.IsZoneDeviceDisconnected(zoneId),
            audio.GetOutputHold(zoneId),
            audio.GetLoop(zoneId));
    }
}
