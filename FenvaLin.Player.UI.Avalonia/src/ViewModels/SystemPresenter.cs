using System;
using System.Collections.Generic;
using System.Linq;
using FenvaLin.Player.Core.Services;
using FenvaLin.Player.Core.Activity;
using FenvaLin.Player.Localization;

namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>Turns the application's device-health report and environment into a System view: the
/// status banner, the checks, the zone rows and the support summary. The UI reads these without
/// knowing how they are derived; times are taken from the given clock, never from the system clock.</summary>
public sealed class SystemPresenter
{
    /// <summary>The Player copy this presenter reads.</summary>
    private ILocalizationService _loc;
    /// <summary>The clock that derived times follow.</summary>
    private TimeProvider _clock;
    public SystemPresenter(ILocalizationService loc, TimeProvider clock) { _loc = loc; _clock = clock; }

    /// <summary>
    /// Read afresh on every access so a language change shows on the next call; methods copy it
    /// into a local so one call uses one language throughout.
    /// </summary>
    private PlayerScope.Player_DeviceHealthScope.Player_DeviceHealth_SystemScope Text { get => _loc.Current.Player.DeviceHealth.System; }

    /// <summary>What the System screen shows as its headline status, and how strong it is. The wording comes
    /// from one fixed order, so a device never shows two failures at once: blocked playback outranks
    /// being offline, which outranks silent zones, failed downloads and a failed sync.</summary>
    public SystemStatusView Status(DeviceHealth? health)
    {
        var text = Text;
        var checks = new ViewList<SystemCheck>(Checks(health));
        if (health is null)
            return new(SystemTone.Neutral, "activity", text.StatusCheckingTitle, text.StatusCheckingDesc, checks);
        // Counted once so the one-zone and several-zone arms agree; one silent zone names its
        // device, several list only zone names.
        var silentZones = health.Zones.Where(z => z.State == ZoneAudioState.DeviceMissing).ToList();
        // The first matching arm wins, so arm order is the priority. A Healthy level never reaches
        // the failure arms, even with a block set. Any other level that matches none of the
        // failure arms falls through to the sync-failed headline.
        return health.Level switch
        {
            HealthLevel.Checking when !health.IsReconnecting => new(SystemTone.Neutral, "activity", text.StatusCheckingTitle, text.StatusCheckingDesc, checks),
            HealthLevel.Checking => new(SystemTone.Neutral, "refresh-cw", text.StatusReconnectingTitle, text.StatusReconnectingDesc, checks),
            HealthLevel.NoZones => new(SystemTone.Neutral, "map-pin", text.StatusNoZonesTitle, text.StatusNoZonesDesc, checks),
            HealthLevel.Healthy => new(SystemTone.Ok, "shield-check", text.StatusHealthyTitle,
                health.Downloads.Pending > 0
                    ? string.Format(health.Downloads.Pending == 1 ? text.StatusHealthyPendingOneFormat : text.StatusHealthyPendingFormat,
                        health.Zones.Count > 1 ? text.StatusHealthyZonesDesc : text.StatusHealthyZoneDesc,
                        health.Downloads.Pending)
                    : string.Format(text.StatusHealthyDoneFormat,
                        health.Zones.Count > 1 ? text.StatusHealthyZonesDesc : text.StatusHealthyZoneDesc),
                checks),
            _ when health.Block != PlaybackBlockReason.None => new(SystemTone.Bad, "ban", text.StatusBlockedTitle,
                health.Block == PlaybackBlockReason.SubscriptionExpired ? text.StatusBlockedSubscriptionDesc : text.StatusBlockedLocationDesc, checks),
            _ when health.Connection == ConnectionHealth.Lost => new(SystemTone.Bad, "wifi-off", text.StatusConnectionTitle, text.StatusConnectionDesc, checks),
            _ when silentZones.Count == 1 => new(SystemTone.Bad, "volume-x",
                string.Format(text.StatusZoneSilentFormat, silentZones[0].ZoneName),
                string.Format(text.StatusDeviceMissingFormat, silentZones[0].Device ?? text.DefaultDevice), checks),
            _ when silentZones.Count > 1 => new(SystemTone.Bad, "volume-x",
                string.Format(text.StatusZonesSilentFormat, silentZones.Count), string.Join(", ", silentZones.Select(z => z.ZoneName)), checks),
            _ when health.Downloads.Failed > 0 => new(SystemTone.Warning, "file-warning", FilesFailed(health.Downloads.Failed), text.StatusFilesFailedDesc, checks),
            _ => new(SystemTone.Warning, "refresh-cw-off", text.StatusSyncFailedTitle, text.StatusSyncFailedDesc, checks),
        };
    }
    /// <summary>"1 download failed" or "6 downloads failed".</summary>
    private string FilesFailed(int count)
    {
        var activity = _loc.Current.Player.DeviceHealth.Activity;
        return CountText.Format(count, activity.DownloadsFailedOneFormat, activity.DownloadsFailedFormat);
    }

    /// <summary>What the device checks about itself, in a fixed order.</summary>
    private IEnumerable<SystemCheck> Checks(DeviceHealth? health)
    {
        var text = Text;
        if (health is null)
        {
            // Without a report there is nothing to check, and nothing is checked - so nothing reports as
            // a problem.
            yield return new(text.CheckServer, text.CheckReading, SystemTone.Neutral, ActivityLink.None);
            yield return new(text.CheckAudio, text.CheckReading, SystemTone.Neutral, ActivityLink.None);
            // Rows keep the same order and links as with a report, so the content row links to
            // Downloads before any report exists.
            yield return new(text.CheckContent, text.CheckReading, SystemTone.Neutral, ActivityLink.Downloads);
            yield return new(text.LastSync, text.CheckReading, SystemTone.Neutral, ActivityLink.None);
            yield break;
        }

        // A device offline for under a minute, or with no DisconnectedSince, shows as down for 1
        // minute, never 0.
        yield return ServerCheck(health);
        yield return AudioCheck(health);
        yield return ContentCheck(health);
        yield return SyncCheck(health);
    }

    /// <summary>The connection to the server, and how long it has been down when it is.</summary>
    private SystemCheck ServerCheck(DeviceHealth health) => health.Connection switch
    {
        ConnectionHealth.Connected => new(Text.CheckServer, _loc.Current.Player.Sync.Connection.Connected, SystemTone.Ok, ActivityLink.None),
        ConnectionHealth.Reconnecting => new(Text.CheckServer, health.IsReconnecting ? Text.CheckReconnecting : Text.CheckReading, SystemTone.Neutral, ActivityLink.None),
        _ => new(Text.CheckServer, string.Format(Text.CheckDisconnectedFormat,
            Math.Max(1, (int)(_clock.GetUtcNow() - (health.DisconnectedSince ?? _clock.GetUtcNow())).TotalMinutes)), SystemTone.Bad, ActivityLink.None),
    };

    /// <summary>Whether the audio devices of the zones are present.</summary>
    private SystemCheck AudioCheck(DeviceHealth health)
    {
        var text = Text;
        var zones = health.Zones;
        var silent = zones.Count(z => z.State == ZoneAudioState.DeviceMissing);
        // No zones comes first, then any silent zone outranks unknown ones, and one unknown zone
        // keeps the whole check neutral instead of ready.
        if (zones.Count == 0)
            return new(text.CheckAudio, text.CheckNoZones, SystemTone.Neutral, ActivityLink.None);
        if (silent > 0)
            return new(text.CheckAudio, CountText.Format(silent, text.CheckZonesMissingOneFormat, text.CheckZonesMissingFormat), SystemTone.Bad, ActivityLink.None);
        if (zones.Any(z => z.State == ZoneAudioState.Unknown))
            return new(text.CheckAudio, text.Unknown, SystemTone.Neutral, ActivityLink.None);
        // One zone reads as plain ready; three zones read through the ready format with 3.
        return new(text.CheckAudio, zones.Count == 1 ? text.StateReady : string.Format(text.CheckZonesReadyFormat, zones.Count), SystemTone.Ok, ActivityLink.None);
    }

    /// <summary>Whether the synced content is up to date: failed downloads warn, pending ones are
    /// neutral, and only with neither is the content ready.</summary>
    private SystemCheck ContentCheck(DeviceHealth health)
    {
        var text = Text;
        // Failed outranks pending: 2 failed and 5 pending shows only the failure.
        if (health.Downloads.Failed > 0)
            return new(text.CheckContent, FilesFailed(health.Downloads.Failed), SystemTone.Warning, ActivityLink.Downloads);
        if (health.Downloads.Pending > 0)
            return new(text.CheckContent, CountText.Format(health.Downloads.Pending, text.CheckFilesPendingOneFormat, text.CheckFilesPendingFormat), SystemTone.Neutral, ActivityLink.Downloads);
        return new(text.CheckContent, text.CheckFilesReady, SystemTone.Ok, ActivityLink.Downloads);
    }
    /// <summary>When the device last synced: a warning if that sync did not reach the server or the
    /// device is offline now. A connection that is still being re-established does not count as offline.</summary>
    private SystemCheck SyncCheck(DeviceHealth health)
    {
        // A device that has never synced is neutral, not a warning.
        if (health.LastSyncAt is not { } at) return new(Text.LastSync, Text.CheckNoSync, SystemTone.Neutral, ActivityLink.None);
        // Connecting counts as not offline, so a reached sync stays Ok during a reconnect.
        return new(Text.LastSync, Ago(at), health.LastSyncReachedServer && health.Connection != ConnectionHealth.Lost ? SystemTone.Ok : SystemTone.Warning, ActivityLink.None);
    }

    /// <summary>How long ago something happened, worded as the screens word it.</summary>
    private string Ago(DateTimeOffset at)
    {
        var timeAgo = _loc.Current.Player.Sync.TimeAgo;
        var age = _clock.GetUtcNow() - at;
        // Each step truncates: 59 min 50 s reads as 59 minutes, 90 minutes as 1 hour, 47 hours as
        // 1 day. A time ahead of the clock gives a negative age and reads as just now.
        if (age.TotalMinutes < 1) return timeAgo.JustNow;
        if (age.TotalHours < 1) return string.Format(timeAgo.MinFormat, (int)age.TotalMinutes);
        if (age.TotalDays < 1) return string.Format(timeAgo.HourFormat, (int)age.TotalHours);
        return string.Format(timeAgo.DayFormat, (int)age.TotalDays);
    }

    /// <summary>The label for one zone or for several.</summary>
    public string ZonesLabel(int zoneCount) => zoneCount <= 1 ? Text.ZoneLabel : Text.ZonesLabel;

    /// <summary>Where this device stands right now: the local time and its time zone.
    /// Without a given zone id it shows the IANA id of the clock's local time zone.</summary>
    public string LocationTime(string? timeZoneId) =>
        $"{TimeZoneInfo.ConvertTime(_clock.GetUtcNow(), _clock.LocalTimeZone):HH:mm} · {timeZoneId ?? IanaId(_clock.LocalTimeZone)}";

    /// <summary>The IANA id of a time zone, or its own id when it has none.</summary>
    private static string IanaId(TimeZoneInfo zone) =>
        TimeZoneInfo.TryConvertWindowsIdToIanaId(zone.Id, out var ianaId) ? ianaId : zone.Id;

    /// <summary>The operating system's name, followed by its version when there is one.</summary>
    public static string OperatingSystem(string osName, string? osVersion) =>
        string.IsNullOrWhiteSpace(osVersion) ? osName : osName + " " + osVersion;

    /// <summary>Every zone with its channel and its playback state, in the order the server lists them.</summary>
    public IEnumerable<SystemZoneRow> Zones(DeviceHealth? health)
    {
        // Unlike Checks, a missing report gives no rows at all.
        if (health is null) yield break;
        var text = Text;
        foreach (var zone in health.Zones)
        {
            // Playing with IsSilent means the device is there but nothing sounds; this reads as
            // not playing, which differs from the Silent state's missing device.
            var notPlaying = zone is { State: ZoneAudioState.Ready, IsSilent: true };
            yield return new(zone.ZoneName, zone.Device ?? text.DefaultDevice, Channel(zone.Output),
                notPlaying ? text.StateNotPlaying
                : zone.State switch { ZoneAudioState.Ready => text.StateReady, ZoneAudioState.DeviceMissing => text.StateMissing, _ => text.Unknown },
                zone.State, notPlaying);
        }
    }

    /// <summary>The channel a zone plays on: left, right or both.</summary>
    public string Channel(string output) => output?.Trim().ToLowerInvariant() switch
    {
        null or "" or "stereo" => Text.DefaultChannel,
        "left" => Text.ChannelLeft,
        "right" => Text.ChannelRight,
        _ => output,
    };

    /// <summary>The device summary a user can copy into a support message. Every item stands on its own
    /// line; the organization and the location only when they are known.</summary>
    public string SupportText(string playerId, string deviceName, string product, string version, string operatingSystem, string mqtt, string gateway, string gatewayState, string broker, string? organization = null, string? location = null)
    {
        var text = Text;
        var lines = new string?[]
        {
            $"{text.PlayerId}: {playerId}", $"{text.DeviceName}: {deviceName}",
            organization == null ? null : $"{text.Tenant}: {organization}",
            location == null ? null : $"{text.Location}: {location}",
            $"{product} · {version}", $"{text.OperatingSystem}: {operatingSystem}",
            $"{text.ServerMqtt}: {mqtt}", $"{text.StreamGateway}: {gateway} ({gatewayState})",
            $"{text.BrokerHost}: {broker}",
        };
        // OfType drops the null entries, so an unknown organization or location leaves no empty
        // line. Lines are joined with "\n" on every platform.
        return string.Join("\n", lines.OfType<string>());
    }

    /// <summary>
    /// The pairing date as day, month word and year in the given zone; the day is not padded, so
    /// the 5th reads "5".
    /// </summary>
    public static string FormatPairDate(DateTime? pairedAtUtc, TimeZoneInfo zone, ILocalizationService loc)
    {
        // A device never paired shows a dash.
        if (pairedAtUtc is null) return "-";
        // SpecifyKind relabels the value as UTC without shifting it, so a value stored as Local or
        // Unspecified is still read as UTC before conversion.
        var dt = TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(pairedAtUtc.Value, DateTimeKind.Utc), zone);
        return $"{dt.Day} {Core.Scheduling.CalendarWords.Month(loc, dt.Month)} {dt.Year}";
    }
    /// <summary>
    /// Uptime in its two largest units, e.g. 1 day 5 h 40 min gives days and hours, and 90 minutes
    /// gives 1 hour 30 minutes.
    /// </summary>
    public static string FormatUptime(TimeSpan t, PlayerScope.Player_DeviceHealthScope.Player_DeviceHealth_SystemScope sys)
    {
        string Days(int n) => CountText.Format(n, sys.UptimeDaysOneFormat, sys.UptimeDaysFormat);
        string Hours(int n) => CountText.Format(n, sys.UptimeHoursOneFormat, sys.UptimeHoursFormat);
        string Minutes(int n) => CountText.Format(n, sys.UptimeMinutesOneFormat, sys.UptimeMinutesFormat);
        // A whole number of days still shows its hours, so exactly 2 days reads with 0 hours.
        if (t.TotalDays >= 1) return Days((int)t.TotalDays) + " " + Hours(t.Hours);
        if (t.TotalHours >= 1) return Hours((int)t.TotalHours) + " " + Minutes(t.Minutes);
        if (t.TotalMinutes >= 1) return Minutes((int)t.TotalMinutes);
        // Under a minute shows seconds only, truncated: 59.9 s reads as 59.
        return CountText.Format((int)t.TotalSeconds, sys.UptimeSecondsOneFormat, sys.UptimeSecondsFormat);
    }
}
