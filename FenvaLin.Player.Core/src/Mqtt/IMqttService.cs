/*
 * The host opens the broker session with MqttConnectionInfo, follows it through IsConnected and
 * ConnectionStateChanged, publishes whole status snapshots, and receives server instructions as
 * typed events. Some events carry data: commands, schedule revisions, zone configuration, the
 * timezone, control policy, and a deleted zone or location. The others are bare signals that tell
 * the host to re-run one of its syncs. Wake covers a stalled socket, so a dead link is noticed
 * without waiting for keep-alive to expire.
 */
namespace FenvaLin.Player.Core.Mqtt;

/// <summary>
/// The player's broker session: connect, subscribe, and emit domain messages by event.
/// Nothing here depends on MQTTnet or touches the database.
/// </summary>
public interface IMqttService
{
    /// <summary>
    /// The current link state. ConnectionStateChanged reports its transitions.
    /// </summary>
    bool IsConnected { get; }

    /// <summary>`host:port` of the active session, for diagnostics - empty when idle.</summary>
    string? BrokerEndpoint { get; }

    /// <summary>
    /// Takes the details that a credential refresh produced. BrokerEndpoint reflects this session
    /// once it is active.
    /// </summary>
    Task ConnectAsync(MqttConnectionInfo connectionInfo, CancellationToken ct = default);
    /// <summary>
    /// Takes no cancellation token, unlike ConnectAsync.
    /// </summary>
    Task DisconnectAsync();

    /// <summary>
    /// Cuts a dead connection to the socket so the driver's disconnect callback fires
    /// now instead of at keep-alive expiry.
    /// </summary>
    void Wake();

    /// <summary>
    /// Publishes this player's whole status snapshot once.
    /// </summary>
    Task PublishStatusAsync(PlayerStatusMessage status, CancellationToken ct = default);

    /// <summary>Fires when the server orders a play/pause/stop.</summary>
    event EventHandler<MqttCommandEventArgs>? CommandReceived;

    /// <summary>
    /// Fires when the server publishes a schedule revision.
    /// </summary>
    event EventHandler<MqttScheduleEventArgs>? ScheduleUpdateReceived;

    /// <summary>
    /// A zone's announcement mapping changed (empty payload).
    /// </summary>
    event EventHandler<MqttSyncSignalEventArgs>? AnnouncementUpdateReceived;

    /// <summary>A zone configuration arrived.</summary>
    event EventHandler<MqttZoneConfigEventArgs>? ZoneConfigReceived;

    /// <summary>A zone was deleted.</summary>
    event EventHandler<MqttZoneUpdateEventArgs>? ZoneDeletedReceived;

    /// <summary>
    /// Working hours update needed. Empty-payload signal, like
    /// <see cref="AnnouncementUpdateReceived"/> - the host re-runs its working-hours sync.
    /// </summary>
    event EventHandler<MqttSyncSignalEventArgs>? HoursUpdateReceived;

    /// <summary>
    /// Prayer time update needed. Like <see cref="HoursUpdateReceived"/>, an
    /// empty-payload signal: the host re-runs its prayer-time sync.
    /// </summary>
    event EventHandler? PrayerTimesUpdateReceived;

    /// <summary>The zone's timezone changed.</summary>
    event EventHandler<MqttTimeZoneEventArgs>? TimeZoneUpdateReceived;

    /// <summary>Names changed (empty payload).</summary>
    event EventHandler? NamesUpdateReceived;

    /// <summary>This device's location was deleted.</summary>
    event EventHandler<MqttLocationDeletedEventArgs>? LocationDeletedReceived;

    /// <summary>
    /// The manual play controls changed, carried inside the payload - see
    /// <see cref="MqttControlPolicyEventArgs.Payload"/>.
    /// </summary>
    event EventHandler<MqttControlPolicyEventArgs>? ControlPolicyReceived;

    /// <summary>
    /// Reports link changes as a bare bool rather than through a custom event-args type.
    /// </summary>
    event EventHandler<bool>? ConnectionStateChanged;
}
