using FenvaLin.Player.Core.Sync;

namespace FenvaLin.Player.Core.Activity;

/// <summary>One zone's audio output and how it is doing.</summary>
public sealed record ZoneAudioHealth(Guid ZoneId, string ZoneName, string Device, string Output, ZoneAudioState State, bool IsSilent = false);
