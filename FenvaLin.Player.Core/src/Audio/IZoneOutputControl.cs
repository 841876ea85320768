namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// The engine's output-control surface the output-change monitor drives.
/// </summary>
internal interface IZoneOutputControl
{
    /// <summary>Whether any zone is held waiting for its device.</summary>
    bool HasStubWaitingForDevice();

    /// <summary>Refreshes the output device list.</summary>
    void RefreshDeviceList();

    /// <summary>Reads the current outputs.</summary>
    OutputScan ScanOutputs();

    /// <summary>Holds a zone whose output was lost.</summary>
    void HoldForLostOutput(Guid zoneId);

    /// <summary>Classifies and returns one zone's output.</summary>
    OutputReturn ReleaseForReturn(Guid zoneId);

    /// <summary>Releases one zone's hold.</summary>
    StubRelease ReleaseStub(Guid zoneId);

    /// <summary>Runs one deferred rebuild of a zone.</summary>
    Task RunRebuildAsync(Guid zoneId, CancellationToken rebuild, Func<Task> play);

    /// <summary>The zone's own playing playlist, if any.</summary>
    Guid? PlayingPlaylistOf(Guid zoneId);

    /// <summary>The engine every deferred play rides on.</summary>
    IAudioEngine DeferredPlays { get; }

    /// <summary>Raises the zone's device-lost notification.</summary>
    void RaiseDeviceLost(Guid zoneId, int deviceIndex, string deviceName);

    /// <summary>Raises the zone's device-restored notification.</summary>
    void RaiseDeviceRestored(Guid zoneId, int deviceIndex, string deviceName);
}
