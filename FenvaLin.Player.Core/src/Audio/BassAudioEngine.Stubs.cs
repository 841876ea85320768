namespace FenvaLin.Player.Core.Audio;

public partial class BassAudioEngine
{
    /// <summary>A context made by WaitForDevice: no device and no mixer yet, only the play it waits to start.</summary>
    private static bool IsStub(ZoneContext ctx) => ctx.DeviceIndex == -1 && ctx.MasterMixer == 0;

    /// <summary>Whether the zone holds nothing but its announcement — no schedule and no kept play request.</summary>
    private static bool HoldsOnlyAnnouncement(ZoneContext ctx)
        => ZoneOutputHealth.HoldsOnlyAnnouncement(hasSchedule: ctx.Schedule != null, hasKeptRequest: ctx.PendingPlay != null);

    /// <summary>
    /// Takes a stub out of waiting now that its device resolves: the stub goes, so the play builds the
    /// zone afresh on the device. It plays unless the user paused it while it waited; only then is a
    /// rebuild registered. Null when the zone is no longer a stub.
    /// </summary>
    StubRelease IZoneOutputControl.ReleaseStub(Guid zoneId)
    {
        lock (_lock)
        {
            if (!_zones.TryGetValue(zoneId, out var ctx) || !IsStub(ctx)) return null!;

            var deviceIndex = _soundDevices.GetDeviceIndex(ctx.RequestedDeviceName, fallbackToDefault: false);
            var plays = ctx.PendingPlay != null && !ctx.PausedBeforeLoss;
            _zones.Remove(zoneId);
            _devicePausedZones.Remove(zoneId);

            var rebuild = plays ? _rebuilds.Begin(zoneId) : default;
            return new StubRelease(ctx.RequestedDeviceName, deviceIndex, plays, rebuild);
        }
    }
}
