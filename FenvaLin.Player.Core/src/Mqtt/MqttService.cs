using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using FenvaLin.Player.Core.Configuration;
using FenvaLin.Player.Core.Delivery;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using MQTTnet;
using MQTTnet.Adapter;
using MQTTnet.Formatter;
using MQTTnet.Packets;
using MQTTnet.Protocol;

namespace FenvaLin.Player.Core.Mqtt;

public class MqttService : IMqttService, IDisposable
{
    /// <summary>
    /// How far ahead of its expiry the JWT is considered due for a refresh.
    /// Generous on purpose: a credential that lapses anywhere en route to the
    /// broker is refused at CONNACK, and the cheap fix is to never present one
    /// that might.
    /// </summary>
    internal static readonly TimeSpan RefreshLeadTime = TimeSpan.FromSeconds(60);

    /// <summary>
    /// Status payloads use lower snake_case names with nulls left out, so a property ZoneId goes
    /// out as "zone_id", and an unset optional field is absent rather than null.
    /// </summary>
    internal static readonly JsonSerializerOptions JsonOpts = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
        DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull
    };

    private readonly ILogger<MqttService> _logger;
    private readonly IMqttClient _mqttClient;
    private readonly IMqttCredentialSource _credentials;
    private readonly TimeProvider _clock;
    private readonly Func<double> _roll;
    private readonly TimeSpan? _clientTimeout;
    private readonly bool _allowPlaintext;
    private MqttConnectionInfo? _connectionInfo;
    private Timer? _heartbeatTimer;
    private readonly ZoneStatusReporter? _statusReporter;
    private readonly MqttInboundRouter _inbound;
    private int _statusTickRunning;
    private volatile bool _disposed;
    private readonly object _reconnectLock = new();
    private ITimer? _reconnectTimer;
    private int _reconnectGeneration;
    private int _reconnectAttempt;
    private bool _authRejected;
    private bool _stopRequested;

    /// <summary>
    /// Bumps once per intent to hold a session: every deliberate
    /// <see cref="ConnectAsync"/> and every deliberate <see cref="DisconnectAsync"/>.
    /// A connect that started under an older generation must not leave the
    /// player connected once it sees a newer one. Guarded by
    /// <see cref="_reconnectLock"/>.
    /// </summary>
    private int _connectionGeneration;

    /// <summary>
    /// The generation of the connection attempt most recently handed to the broker client.
    /// Lets <see cref="OnConnectedAsync"/> tell whether the session that came up still
    /// belongs to the current generation. Guarded by <see cref="_reconnectLock"/>.
    /// </summary>
    private int _connectingGeneration;

    /// <summary>
    /// The latest reconnect-and-subscribe cycle, stale after one from
    /// <see cref="Wake"/>, which supersedes the schedule it cancels. Lets the
    /// supervisor confirm the cycle finished rather than idling a fixed time.
    /// </summary>
    internal Task ReconnectRun { get; private set; } = Task.CompletedTask;

    // One connect attempt at a time: a CONNECT that arrives while another is already on
    // the wire is answered by the broker with a protocol error and closed.
    private readonly SemaphoreSlim _connectGate = new(1, 1);

    /// <summary>
    /// The container's constructor: a new broker client, the system clock and the plaintext switch
    /// from <c>Player:MqttAllowPlaintext</c>.
    /// </summary>
    public MqttService(
        ILogger<MqttService> logger,
        IMqttCredentialSource credentials,
        IOptions<PlayerConfig> config,
        DeliveryTracker? delivery = null,
        IZoneStatusSource? statusSource = null)
        : this(logger, credentials, new MqttClientFactory().CreateMqttClient(), TimeProvider.System, roll: null,
            allowPlaintext: config.Value.MqttAllowPlaintext, statusSource: statusSource, delivery: delivery)
    {
    }

    /// <summary>
    /// The broker client is created by the caller and disposed here.
    /// </summary>
    internal MqttService(
        ILogger<MqttService> logger,
        IMqttCredentialSource credentials,
        IMqttClient client,
        TimeProvider clock,
        Func<double>? roll,
        TimeSpan? clientTimeout = null,
        bool allowPlaintext = false,
        IZoneStatusSource? statusSource = null,
        DeliveryTracker? delivery = null)
    {
        _logger = logger;
        _inbound = new MqttInboundRouter(this, logger, delivery);
        _credentials = credentials;
        _statusReporter = statusSource is null
            ? null
            : new ZoneStatusReporter(statusSource);

        _clock = clock;
        // Supplies the backoff jitter.
        _roll = roll ?? Random.Shared.NextDouble;
        _clientTimeout = clientTimeout;
        _allowPlaintext = allowPlaintext;

        _mqttClient = client;
        _mqttClient.ApplicationMessageReceivedAsync += OnMessageReceivedAsync;
        _mqttClient.DisconnectedAsync += OnDisconnectedAsync;
        _mqttClient.ConnectedAsync += OnConnectedAsync;
    }

    /// <summary>
    /// Payloads are decoded as UTF-8, and the retain flag is passed on so the router can tell
    /// retained state from live messages.
    /// </summary>
    private Task OnMessageReceivedAsync(MqttApplicationMessageReceivedEventArgs args) =>
        _inbound.ReceiveAsync(
            args.ApplicationMessage.Topic,
            Encoding.UTF8.GetString(args.ApplicationMessage.Payload),
            args.ApplicationMessage.Retain);

    /// <summary>The inbound dispatcher, exposed so the identity pipeline can route a one-shot control message through the same checks and events a broadcast control message uses.</summary>
    internal MqttInboundRouter Inbound => _inbound;

    /// <summary>Feeds one inbound message through the dispatcher as though it had arrived from the broker. Used by tests.</summary>
    internal Task ReceiveAsync(string topic, string payload, bool retained) =>
        _inbound.ReceiveAsync(topic, payload, retained);

    /// <summary>True while the status heartbeat is running. Observable so a test can see <see cref="StopHeartbeat"/> take effect.</summary>
    internal bool HeartbeatRunning => _heartbeatTimer is not null;

    // ──────────────── Lifecycle ────────────────

    public bool IsConnected => _mqttClient.IsConnected;

    /// <summary><c>host:port</c> of the broker connected to; null until the first connect.</summary>
    public string? BrokerEndpoint =>
        _connectionInfo is { } c ? $"{c.MqttHost}:{c.MqttPort}" : null;

    /// <inheritdoc cref="ConnectAsync(MqttConnectionInfo, CancellationToken)"/>
    public async Task ConnectAsync(MqttConnectionInfo connectionInfo, CancellationToken ct = default)
    {
        lock (_reconnectLock)
        {
            // Nothing has been changed yet, so the previous connection info and state stay as they
            // were.
            if (ct.IsCancellationRequested)
            {
                // The caller cancelled before the connect started. Honour that and skip.
                _logger.LogInformation("MQTT connect skipped - the caller cancelled before it started");
                return;
            }

            _connectionInfo = connectionInfo;
            _connectionGeneration++;
            // A deliberate connect restarts the backoff from its first step.
            _reconnectAttempt = 0;
            // A fresh credential, or a deliberate start-up against the same one: either way it permits
            // a new connection, so a refusal recorded under the previous one must not be carried in.
            _authRejected = false;
            _stopRequested = false;
            // Any pending timed reconnect would race this attempt, so it is dropped in favour of
            // it.
            CancelReconnectTimer();
        }

        await ConnectCoreAsync(ct);
    }

    private async Task ConnectCoreAsync(CancellationToken ct)
    {
        // The gate wait takes no token, so a cancelled caller still queues behind an attempt
        // already in flight.
        await _connectGate.WaitAsync();
        try
        {
            // Checked inside the gate, so a caller queued behind a successful connect returns here
            // instead of sending a second CONNECT.
            if (_mqttClient.IsConnected)
            {
                _logger.LogDebug("ConnectAsync called while already connected - skipping");
                return;
            }

            if (_disposed || _stopRequested || _connectionInfo is null)
            {
                return;
            }

            // The generation comes back from the same locked read as the connection info. Every
            // later supersession check is made against the intent that was current when this
            // attempt picked its credentials.
            var (connectionInfo, generation) = await ResolveCredentialsAsync(ct);

            if (IsSuperseded(generation))
            {
                // A newer connect or a disconnect arrived while the credentials were being
                // checked, so this attempt no longer wants a connection. More importantly, it
                // must never reach `_mqttClient.ConnectAsync` for a credential the disconnect
                // invalidated.
                return;
            }

            // Null means the credential refresh failed or was overtaken. An overtaken one already
            // returned at the supersession check, so only a failed refresh reaches this and
            // retries under backoff.
            if (connectionInfo is null)
            {
                ScheduleReconnect();
                return;
            }

            // Refused before any socket is opened. The retry goes back through
            // ResolveCredentialsAsync, so a later refresh that supplies a TLS address can still
            // connect.
            if (!connectionInfo.MqttTls && !_allowPlaintext)
            {
                _logger.LogError(
                    "MQTT broker address {Host}:{Port} is plaintext and this player connects over TLS only - not connecting. A local developer broker needs FENVALIN_Player__MqttAllowPlaintext=true",
                    connectionInfo.MqttHost, connectionInfo.MqttPort);
                ScheduleReconnect();
                return;
            }

            // MQTT v5: PlayerID-scoped ClientID, JWT password.
            // clean_session = false  → the broker keeps the session while the player is offline.
            // keep_alive = 30        → 30 s heartbeat.
            var optionsBuilder = new MqttClientOptionsBuilder()
                .WithTcpServer(connectionInfo.MqttHost, connectionInfo.MqttPort, AddressFamily.Unspecified)
                .WithClientId($"player_{connectionInfo.PlayerId}")
                .WithCredentials($"player_{connectionInfo.PlayerId}", connectionInfo.Jwt)
                .WithKeepAlivePeriod(TimeSpan.FromSeconds(30))
                .WithCleanSession(false)
                .WithProtocolVersion(MqttProtocolVersion.V500);

            if (connectionInfo.MqttTls)
            {
                optionsBuilder = optionsBuilder.WithTlsOptions(
                    tls => tls.UseTls(true)
                              .WithTargetHost(connectionInfo.MqttHost)
                              // Revocation lists are not checked; chain and host name still are.
                              .WithRevocationMode(X509RevocationMode.NoCheck));
            }

            if (_clientTimeout is { } timeout)
            {
                optionsBuilder = optionsBuilder.WithTimeout(timeout);
            }

            var options = optionsBuilder.Build();

            // Optional announcement of OS, architecture and version for diagnostics.
            // Nothing depends on any of them being present.
            options.UserProperties = new List<MqttUserProperty>(capacity: 5)
            {
                new("os_name",    RuntimeInformation.OSDescription),
                new("os_arch",    RuntimeInformation.OSArchitecture.ToString()),
                new("app_version", typeof(MqttService).Assembly.GetName().Version?.ToString() ?? "1.0.0"),
                new("hardware",   RuntimeInformation.RuntimeIdentifier),
                new("framework",  RuntimeInformation.FrameworkDescription),
            };

            // Hard-bound the connect: MQTTnet's async connect waits on the CONNACK
            // indefinitely, so a SYN the network silently drops leaves MqttService hung with
            // no reconnect path, no log line, and no heartbeat. `options.Timeout` is applied
            // to the socket connect separately; this covers the CONNECT→CONNACK gap itself.
            using var bounded = CancellationTokenSource.CreateLinkedTokenSource(ct);
            // options.Timeout is _clientTimeout when one was given, otherwise the builder's
            // default.
            bounded.CancelAfter(options.Timeout);

            try
            {
                _logger.LogInformation(
                    "Connecting to EMQX at {Host}:{Port} ({Transport}) as player_{PlayerId}...",
                    connectionInfo.MqttHost, connectionInfo.MqttPort,
                    connectionInfo.MqttTls ? "TLS" : "plaintext", connectionInfo.PlayerId);

                // Recorded before the handshake so OnConnectedAsync can compare the session that
                // comes up against the current connection generation. Without it, a session
                // started for an overtaken connect would subscribe and heartbeat.
                lock (_reconnectLock) _connectingGeneration = generation;
                var result = await _mqttClient.ConnectAsync(options, bounded.Token);

                if (result is not null && result.ResultCode != MqttClientConnectResultCode.Success)
                {
                    _logger.LogError("MQTT connection refused: {Code}", result.ResultCode);
                    // Recorded before rescheduling, so the next attempt already sees the refusal
                    // and re-authenticates first.
                    NoteRefusal(result.ResultCode, generation);
                    ScheduleReconnect();
                    return;
                }

                // A disconnect or a newer connect that arrived while this one was handshaking
                // closes the session again.
                await DropIfSupersededAsync(generation);
                // ConnectedAsync fires on success and handles subscription and heartbeat.
            }
            catch (Exception ex)
            {
                // Only the bound fired and the caller did not cancel, so this was a CONNACK
                // timeout rather than a caller cancellation.
                if (bounded.IsCancellationRequested && !ct.IsCancellationRequested)
                {
                    _logger.LogError(
                        "MQTT connection timed out after {Timeout:0.#}s without a CONNACK",
                        options.Timeout.TotalSeconds);
                }
                else
                {
                    _logger.LogError("MQTT connection failed: {Message}", ex.Message);
                }

                // A refusal comes back in the connect result above, never as an exception.
                ScheduleReconnect();
            }
        }
        finally
        {
            _connectGate.Release();
        }
    }

    /// <summary>
    /// Returns the connection info to connect with, re-authenticating first when the cached JWT is
    /// about to expire or the broker has already refused it. A player holding a credential past its
    /// expiry can no longer connect at all, so waiting for the refusal is not an option.
    /// </summary>
    private async Task<(MqttConnectionInfo? Info, int Generation)> ResolveCredentialsAsync(
        CancellationToken ct)
    {
        MqttConnectionInfo? current;
        bool authRejected;
        int generation;
        lock (_reconnectLock)
        {
            current = _connectionInfo;
            authRejected = _authRejected;
            generation = _connectionGeneration;
        }

        if (current is null || _credentials is null)
        {
            return (current, generation);
        }

        var expiresAt = current.ExpiresAtUtc;
        // A credential with no expiry is never treated as nearly expired and is refreshed only
        // after a refusal. For example, a JWT expiring 12:00:30 checked at 11:59:40 gives 11:59:40
        // + 60 s = 12:00:40, which is past the expiry, so it is refreshed.
        var nearlyExpired = expiresAt is { } exp
            && exp <= _clock.GetUtcNow().UtcDateTime + RefreshLeadTime;

        if (!authRejected && !nearlyExpired)
        {
            return (current, generation);
        }

        _logger.LogInformation(
            "MQTT credentials need a refresh ({Reason}) - re-authenticating before connect",
            authRejected ? "refused by the broker" : $"JWT expires {current.ExpiresAtUtc:u}");

        MqttConnectionInfo? refreshed;
        try
        {
            // From the reconnect timer the token is None, so a hanging refresh is bounded only by
            // the credential source itself.
            refreshed = await _credentials.RefreshAsync(ct);
        }
        catch (Exception ex)
        {
            _logger.LogWarning("MQTT credential refresh threw: {Message}", ex.Message);
            refreshed = null;
        }

        if (refreshed is null)
        {
            _logger.LogWarning("MQTT credential refresh produced nothing - will retry");
            return (null, generation);
        }

        lock (_reconnectLock)
        {
            // A disconnect or a newer connect can land while the HTTP call is in flight, and the
            // credential it returned was minted under a decision that no longer holds. Writing it
            // back would let an unwanted attempt carry on with it.
            if (generation != _connectionGeneration)
            {
                _logger.LogInformation(
                    "MQTT credential refresh overtaken by a newer connect or a disconnect - discarding it");
                // The caller's supersession check then returns without scheduling a reconnect, so
                // a discarded refresh never turns into a retry.
                return (null, generation);
            }

            _connectionInfo = refreshed;
            // The refusal flag is cleared only together with a newly stored credential. A failed
            // refresh leaves it set, so the next attempt re-authenticates again.
            _authRejected = false;
        }

        _logger.LogInformation(
            "MQTT credentials refreshed (JWT expires {ExpiresAt:u})", refreshed.ExpiresAtUtc);

        return (refreshed, generation);
    }

    private bool IsSuperseded(int generation)
    {
        lock (_reconnectLock)
        {
            return _stopRequested || generation != _connectionGeneration;
        }
    }

    private void NoteRefusal(MqttClientConnectResultCode code, int generation)
    {
        // Only an authentication refusal is a reason to go back for fresh credentials.
        // A busy or unavailable broker may well accept the same JWT a moment later.
        if (code is not (MqttClientConnectResultCode.NotAuthorized or MqttClientConnectResultCode.BadUserNameOrPassword))
        {
            return;
        }

        lock (_reconnectLock)
        {
            // Only a refusal for the current generation's credential may force a
            // re-authentication.
            if (generation != _connectionGeneration)
            {
                // A refusal an overtaken connect received late: the credentials it was refused
                // with have been superseded, and the next attempt is using ones that should not
                // be judged by this.
                return;
            }

            _authRejected = true;
        }

        _logger.LogWarning(
            "Broker refused the MQTT credentials ({Code}) - the next attempt re-authenticates first",
            code);
    }

    /// <summary>Stops the heartbeat and any pending reconnect, and closes the broker session.</summary>
    public async Task DisconnectAsync()
    {
        StopHeartbeat();

        lock (_reconnectLock)
        {
            _stopRequested = true;
            // A connect still resolving credentials or handshaking sees this bump and abandons or
            // closes its session.
            _connectionGeneration++;
            CancelReconnectTimer();
        }

        // A handshake not yet finished is not connected here. DropIfSupersededAsync closes it once
        // it completes.
        if (_mqttClient.IsConnected)
        {
            await _mqttClient.DisconnectAsync();
            _logger.LogInformation("Disconnected from EMQX gracefully");
        }
    }

    /// <summary>
    /// Catches the ordering hole between <see cref="DisconnectAsync"/> and
    /// <see cref="ConnectCoreAsync"/>: a disconnect that lands while a connect
    /// is still handshaking finds the client not yet connected, so it cannot
    /// disconnect it, and the bump to the connection generation is what stops
    /// the now-obsolete attempt heartbeating.
    /// </summary>
    private async Task DropIfSupersededAsync(int generation)
    {
        if (!IsSuperseded(generation))
        {
            return;
        }

        // OnConnectedAsync may already have started the heartbeat.
        StopHeartbeat();

        if (!_mqttClient.IsConnected)
        {
            return;
        }

        _logger.LogInformation(
            "MQTT connected after a disconnect or a newer connect was requested - closing it again");
        try
        {
            await _mqttClient.DisconnectAsync();
        }
        catch (Exception ex)
        {
            _logger.LogWarning("Closing the unwanted MQTT connection failed: {Message}", ex.Message);
        }
    }

    private async Task OnConnectedAsync(MqttClientConnectedEventArgs args)
    {
        _logger.LogInformation("Connected to EMQX successfully");

        bool superseded;
        lock (_reconnectLock)
        {
            _reconnectAttempt = 0;
            _authRejected = false;
            CancelReconnectTimer();

            // Decided under the lock `OnDisconnectedAsync` also holds. A close can still land
            // during the subscribe below, so the heartbeat start checks again under the lock.
            superseded = _stopRequested || _connectingGeneration != _connectionGeneration;
        }

        if (superseded)
        {
            // A session that is about to be closed again gets no subscription and no heartbeat.
            _logger.LogInformation(
                "Connected after a disconnect or a newer connect was requested - not subscribing");
            return;
        }

        // Raised before subscribing, so listeners learn of the session even if the subscription
        // fails.
        ConnectionStateChanged?.Invoke(this, true);

        if (_connectionInfo is null)
        {
            return; // No connection info cached — caller didn't call ConnectAsync.
        }

        // Single wildcard subscription instead of per-zone-per-signal subs:
        //   fenvalin/player/{player_id}/#
        //
        // Per-zone subs would be: zones × num-message-types. Subscribing to `#` collapses
        // that to one entry. The topic is PlayerID-scoped, so it already carries every zone
        // this player is entitled to see.
        var wildcardTopic = $"fenvalin/player/{_connectionInfo.PlayerId}/#";

        _logger.LogInformation("Subscribing to wildcard topic: {Topic}", wildcardTopic);
        try
        {
            var subOptions = new MqttClientFactory().CreateSubscribeOptionsBuilder()
                .WithTopicFilter(wildcardTopic, MqttQualityOfServiceLevel.AtLeastOnce)
                .Build();

            await _mqttClient.SubscribeAsync(subOptions);
            _logger.LogInformation("Subscribed to {Topic} - all player signals will arrive here", wildcardTopic);
        }
        catch (Exception ex)
        {
            // A failed subscription is only logged. The heartbeat still starts, and nothing
            // retries the subscription until the next connect.
            _logger.LogError("Failed to subscribe to wildcard topic: {Message}", ex.Message);
        }

        lock (_reconnectLock)
        {
            if (IsSuperseded(_connectingGeneration) || !_mqttClient.IsConnected)
            {
                return;
            }

            StartHeartbeat();
        }
    }

    // ──────────────── Identity: channel + routing events ────────────────

    public event EventHandler<MqttCommandEventArgs>? CommandReceived
    {
        add => _inbound.CommandReceived += value;
        remove => _inbound.CommandReceived -= value;
    }
    public event EventHandler<MqttScheduleEventArgs>? ScheduleUpdateReceived
    {
        add => _inbound.ScheduleUpdateReceived += value;
        remove => _inbound.ScheduleUpdateReceived -= value;
    }
    public event EventHandler<MqttSyncSignalEventArgs>? AnnouncementUpdateReceived
    {
        add => _inbound.AnnouncementUpdateReceived += value;
        remove => _inbound.AnnouncementUpdateReceived -= value;
    }
    public event EventHandler<MqttSyncSignalEventArgs>? HoursUpdateReceived
    {
        add => _inbound.HoursUpdateReceived += value;
        remove => _inbound.HoursUpdateReceived -= value;
    }
    /// <summary>Fires when the server pushes a <c>zone/config</c> message.</summary>
    public event EventHandler<MqttZoneConfigEventArgs>? ZoneConfigReceived
    {
        add => _inbound.ZoneConfigReceived += value;
        remove => _inbound.ZoneConfigReceived -= value;
    }
    /// <summary>Fires when the server pushes a <c>zone/deleted</c> message.</summary>
    public event EventHandler<MqttZoneUpdateEventArgs>? ZoneDeletedReceived
    {
        add => _inbound.ZoneDeletedReceived += value;
        remove => _inbound.ZoneDeletedReceived -= value;
    }
    /// <summary>Fires when the server pushes a <c>zone/location_deleted</c> message.</summary>
    public event EventHandler<MqttLocationDeletedEventArgs>? LocationDeletedReceived
    {
        add => _inbound.LocationDeletedReceived += value;
        remove => _inbound.LocationDeletedReceived -= value;
    }

    /// <summary>Fires when the server pushes a <c>zone/prayer_times_updated</c> message.</summary>
    public event EventHandler? PrayerTimesUpdateReceived
    {
        add => _inbound.PrayerTimesUpdateReceived += value;
        remove => _inbound.PrayerTimesUpdateReceived -= value;
    }

    /// <summary>Fires when the server pushes a <c>zone/timezone_updated</c> message.</summary>
    public event EventHandler<MqttTimeZoneEventArgs>? TimeZoneUpdateReceived
    {
        add => _inbound.TimeZoneUpdateReceived += value;
        remove => _inbound.TimeZoneUpdateReceived -= value;
    }

    /// <summary>Fires when the server pushes a <c>sync/names_updated</c> message.</summary>
    public event EventHandler? NamesUpdateReceived
    {
        add => _inbound.NamesUpdateReceived += value;
        remove => _inbound.NamesUpdateReceived -= value;
    }

    /// <summary>Fires when the server pushes a <c>zone/control_policy</c> message.</summary>
    public event EventHandler<MqttControlPolicyEventArgs>? ControlPolicyReceived
    {
        add => _inbound.ControlPolicyReceived += value;
        remove => _inbound.ControlPolicyReceived -= value;
    }
    /// <summary>
    /// Raised when the player's own broker session comes up or goes down.
    /// </summary>
    public event EventHandler<bool>? ConnectionStateChanged;

    /// <summary>
    /// Publishes one status message on the zone's status topic at QoS 0, unretained.
    /// Does nothing while disconnected or when no zone is known.
    /// </summary>
    public async Task PublishStatusAsync(PlayerStatusMessage status, CancellationToken ct = default)
    {
        if (_connectionInfo is null || !_mqttClient.IsConnected)
        {
            return;
        }

        // The topic carries exactly one zone; the message carries the right one out of the signed set.
        var zoneId = status.ZoneId ?? _connectionInfo.ZoneIds.FirstOrDefault();
        // Guid.Empty is treated as "no zone known".
        if (zoneId == Guid.Empty)
        {
            return;
        }
        var topic = $"fenvalin/{_connectionInfo.OrganizationId}/{zoneId}/status";
        var json = JsonSerializer.Serialize(status, JsonOpts);

        var msg = new MqttApplicationMessageBuilder()
            .WithTopic(topic)
            .WithPayload(json)
            .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtMostOnce)
            .WithRetainFlag(false)
            .Build();

        try
        {
            await _mqttClient.PublishAsync(msg, ct);
        }
        catch (Exception ex)
        {
            _logger.LogWarning("Failed to publish status: {Message}", ex.Message);
        }
    }

    // ──────────────── Status Heartbeat ────────────────

    /// <summary>
    /// Starts the status heartbeat at <see cref="ZoneStatusReporter.SampleInterval"/>.
    /// What is due is decided in <see cref="ZoneStatusReporter"/>; this layer only
    /// publishes the messages on the timer.
    /// </summary>
    private void StartHeartbeat()
    {
        // Stopped first so a second connect replaces the timer instead of running two.
        StopHeartbeat();
        _statusReporter?.Reset();

        // The first round runs one interval after connecting, not immediately. Failures are caught
        // inside PublishDueStatusAsync, since the timer callback cannot observe them.
        _heartbeatTimer = new Timer(async _ => { await PublishDueStatusAsync(); }, null, ZoneStatusReporter.SampleInterval, ZoneStatusReporter.SampleInterval);
    }

    /// <summary>
    /// One report round. Guarded against overlap: a tick that finds the previous
    /// one still publishing is skipped, because two rounds interleaving would let
    /// an older sample land after a newer one.
    /// </summary>
    private async Task PublishDueStatusAsync()
    {
        // Snapshot taken once, so a credential refresh mid-round cannot mix player and zone data
        // from two connection infos.
        var info = _connectionInfo;
        if (_statusReporter is null || info is null || !_mqttClient.IsConnected)
        {
            return;
        }
        // Only one round at a time: 1 means a round is publishing, and the tick that finds it set
        // returns without waiting.
        if (Interlocked.Exchange(ref _statusTickRunning, 1) == 1)
        {
            return;
        }
        try
        {
            var now = _clock.GetUtcNow();
            foreach (var message in _statusReporter.Due(info.PlayerId, info.ZoneIds, now))
            {
                await PublishStatusAsync(message);
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning("Status report failed: {Message}", ex.Message);
        }
        finally
        {
            Volatile.Write(ref _statusTickRunning, 0);
        }
    }

    private void StopHeartbeat()
    {
        // Safe to call when no heartbeat runs. Disposal does not wait for a round already in
        // progress.
        _heartbeatTimer?.Dispose();
        _heartbeatTimer = null;
    }

    // ──────────────── Reconnection ────────────────

    private Task OnDisconnectedAsync(MqttClientDisconnectedEventArgs args)
    {
        lock (_reconnectLock)
        {
            // The close of an earlier connection can arrive after a later one is already
            // up. Acting on it would stop the live session's heartbeat and schedule a
            // needless reconnect.
            if (_mqttClient.IsConnected)
            {
                _logger.LogInformation(
                    "Disconnect event of an earlier MQTT connection arrived after a new one came up - ignoring it ({Reason})",
                    args.Reason);
                return Task.CompletedTask;
            }

            _logger.LogWarning("Disconnected from EMQX: {Reason}", args.Reason);
            StopHeartbeat();
        }

        ConnectionStateChanged?.Invoke(this, false);

        // ScheduleReconnect also refuses while stopped or with no connection info, so a deliberate
        // disconnect does not reconnect.
        if (!_disposed)
        {
            ScheduleReconnect();
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// Brings the reconnect backoff forward after a local network change, such as a new route
    /// or Wi-Fi switching between stations. Cooldown-gated: a switching Wi-Fi fires several
    /// changes in seconds, and each fresh one would otherwise restart a connect attempt.
    /// </summary>
    public void Wake()
    {
        lock (_reconnectLock)
        {
            if (_disposed || _stopRequested || _connectionInfo is null || _mqttClient.IsConnected)
            {
                return;
            }

            var now = _clock.GetUtcNow();
            // _lastWake starts at MinValue, so the first network change always passes the
            // cooldown.
            if (now - _lastWake < ReconnectBackoff.WakeCooldown)
            {
                _logger.LogDebug("Network changed again within the wake cooldown - MQTT backoff left as is");
                return;
            }
            _lastWake = now;

            // With no timer the session is already awake - a connect is in flight - and the next
            // attempt starts at the base delay anyway.
            _reconnectAttempt = 0;
            if (_reconnectTimer is null)
            {
                return;
            }

            _logger.LogInformation("Network changed - MQTT reconnect brought forward");
            // Fires the pending timer at once. Its callback takes the lock after this method
            // releases it, and the generation it captured is still current.
            _reconnectTimer.Change(TimeSpan.Zero, Timeout.InfiniteTimeSpan);
        }
    }

    private DateTimeOffset _lastWake = DateTimeOffset.MinValue;

    private void ScheduleReconnect()
    {
        int generation;

        lock (_reconnectLock)
        {
            if (_connectionInfo is null || _disposed)
            {
                return;
            }

            if (_stopRequested)
            {
                return;
            }

            if (_mqttClient.IsConnected)
            {
                _logger.LogDebug("Reconnect requested but already connected - skipping");
                return;
            }

            // At most one pending reconnect timer exists. Every path that clears it goes through
            // the lock.
            if (_reconnectTimer is not null)
            {
                // A timer is already counting down for the next reconnect attempt;
                // scheduling another one would pile on identical reconnects.
                _logger.LogDebug("Reconnect already scheduled - skipping duplicate request");
                return;
            }

            // The attempt count starts at 1 for the first reconnect after a connect or a wake.
            // _roll supplies the jitter value, from Random.Shared.NextDouble unless a test passes
            // its own.
            _reconnectAttempt++;
            var delay = ReconnectBackoff.ComputeDelay(_reconnectAttempt, _roll());
            _logger.LogInformation(
                "Scheduling MQTT reconnect in {Delay:0.#}s (attempt {Attempt})",
                delay.TotalSeconds, _reconnectAttempt);

            // Captured by the callback so a timer cancelled after its dispatch was queued can
            // recognise itself as stale.
            generation = ++_reconnectGeneration;

            _reconnectTimer = _clock.CreateTimer(_ => OnReconnectTimerFired(generation),
                null, delay, Timeout.InfiniteTimeSpan);
        }
    }

    /// <summary>
    /// Timer callback: dispose the fired timer, clear the slot, then kick the reconnect.
    /// The generation guard drops a callback whose timer was superseded while its
    /// dispatch was already queued — whatever made it stale (re-login, explicit
    /// disconnect) did the claiming and the connecting itself.
    /// </summary>
    private void OnReconnectTimerFired(int generation)
    {
        lock (_reconnectLock)
        {
            // A callback whose timer was cancelled or replaced finds a different generation or an
            // empty slot and does nothing.
            if (generation != _reconnectGeneration || _reconnectTimer is null)
            {
                return;
            }

            _reconnectTimer.Dispose();
            _reconnectTimer = null;
        }

        if (_disposed || _mqttClient.IsConnected)
        {
            return;
        }

        // Kept so the supervisor can await the cycle this timer started.
        ReconnectRun = ReconnectFromTimerAsync();
    }

    /// <summary>
    /// Reconnect entry from the timer. ConnectCoreAsync already handles its own failures
    /// by rescheduling; this catch logs anything else.
    /// </summary>
    private async Task ReconnectFromTimerAsync()
    {
        try
        {
            await ConnectCoreAsync(CancellationToken.None);
        }
        catch (Exception ex)
        {
            _logger.LogError("MQTT reconnect failed: {Message}", ex.Message);
        }
    }

    private void CancelReconnectTimer()
    {
        _reconnectTimer?.Dispose();
        _reconnectTimer = null;
        // Bumping the generation is what disarms a callback already queued when the timer is
        // disposed. Callers hold _reconnectLock.
        _reconnectGeneration++;
    }

    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }

        // Set before anything is torn down, so a disconnect event or timer callback racing with
        // disposal does not schedule a reconnect.
        _disposed = true;
        StopHeartbeat();

        lock (_reconnectLock)
        {
            CancelReconnectTimer();
        }

        // The client belongs to this service once constructed, and its event handlers are never
        // detached.
        _mqttClient.Dispose();
    }
}
