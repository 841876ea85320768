// Stand-in for the FenvaLin cloud backend (REST + MQTT broker), which can't be had here: the MQTT broker.
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using MQTTnet;
using MQTTnet.Formatter;
using MQTTnet.Protocol;
using MQTTnet.Server;

namespace FenvaLin.Backend.Stub;

/// <summary>
/// MQTT 5 broker on 127.0.0.1 with persistent sessions. It lets in only a paired player as
/// user player_{playerId} with its current token as password, keeps the status messages players
/// publish on fenvalin/+/+/status, and publishes commands and signals to fenvalin/player/{id}/….
/// </summary>
public sealed class Broker
{
    private readonly Store _store;
    private readonly MqttServer _server;

    public Broker(Store store, int port)
    {
        _store = store;
        Port = port;
        var options = new MqttServerOptionsBuilder()
            .WithDefaultEndpoint()
            .WithDefaultEndpointBoundIPAddress(IPAddress.Loopback)
            .WithDefaultEndpointBoundIPV6Address(IPAddress.None)
            .WithDefaultEndpointPort(port)
            .WithPersistentSessions()
            .Build();
        _server = new MqttServerFactory().CreateMqttServer(options);
        _server.ValidatingConnectionAsync += Validate;
        _server.InterceptingPublishAsync += Intercept;
        _server.ClientConnectedAsync += e =>
        {
            _store.Keep("mqtt-connect", PlayerOf(e.UserName), new JsonObject { ["clientId"] = e.ClientId });
            return Task.CompletedTask;
        };
        _server.ClientDisconnectedAsync += e =>
        {
            _store.Keep("mqtt-disconnect", PlayerOf(e.UserName), new JsonObject { ["clientId"] = e.ClientId, ["type"] = e.DisconnectType.ToString() });
            return Task.CompletedTask;
        };
    }

    public int Port { get; }

    public Task StartAsync() => _server.StartAsync();
    public Task StopAsync() => _server.StopAsync();

    public async Task<List<string>> ClientIdsAsync() => (await _server.GetClientsAsync()).Select(c => c.Id).ToList();

    private static Guid? PlayerOf(string? userName)
        => userName is not null && userName.StartsWith("player_", StringComparison.Ordinal)
           && Guid.TryParse(userName["player_".Length..], out var id) ? id : null;

    private Task Validate(ValidatingConnectionEventArgs e)
    {
        bool ok;
        lock (_store.Lock)
        {
            var player = PlayerOf(e.UserName) is { } id ? _store.Player(id) : null;
            ok = player is { Paired: true, Token: not null } && player.Token == e.Password && player.TokenExpiresAt > DateTime.UtcNow;
        }
        if (!ok)
        {
            e.ReasonCode = MqttConnectReasonCode.BadUserNameOrPassword;
            _store.Keep("mqtt-refused", PlayerOf(e.UserName), new JsonObject { ["clientId"] = e.ClientId, ["userName"] = e.UserName });
        }
        else if (e.ProtocolVersion != MqttProtocolVersion.V500) e.ReasonCode = MqttConnectReasonCode.UnsupportedProtocolVersion;
        return Task.CompletedTask;
    }

    private Task Intercept(InterceptingPublishEventArgs e)
    {
        var topic = e.ApplicationMessage.Topic.Split('/');
        if (topic is ["fenvalin", _, _, "status"])
        {
            JsonNode? body;
            var text = e.ApplicationMessage.ConvertPayloadToString();
            try { body = JsonNode.Parse(text); }
            catch (System.Text.Json.JsonException) { body = JsonValue.Create(text); }
            _store.Keep("mqtt-status", PlayerOf(e.UserName), new JsonObject { ["topic"] = e.ApplicationMessage.Topic, ["payload"] = body });
        }
        return Task.CompletedTask;
    }

    /// <summary>A command: {action, command_id, timestamp (server Unix ms), params}; non-retained, QoS 1.</summary>
    public async Task<Guid> CommandAsync(Guid playerId, string action, JsonObject? parameters)
    {
        var commandId = Guid.NewGuid();
        var payload = new JsonObject
        {
            ["action"] = action,
            ["command_id"] = commandId.ToString(),
            ["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            ["params"] = parameters ?? new JsonObject(),
        };
        await PublishAsync($"fenvalin/player/{playerId}/command", payload.ToJsonString());
        _store.Keep("command-sent", playerId, payload);
        return commandId;
    }

    /// <summary>A signal on fenvalin/player/{id}/{subTopic}, e.g. hours or zone/{z}/schedule.</summary>
    public async Task SignalAsync(Guid playerId, string subTopic, JsonNode payload)
    {
        await PublishAsync($"fenvalin/player/{playerId}/{subTopic}", payload.ToJsonString());
        // The control-policy payload can carry a PIN hash; it is kept without it.
        var kept = payload.DeepClone();
        if (kept is JsonObject o) o.Remove("pin_hash");
        _store.Keep("signal-sent", playerId, new JsonObject { ["topic"] = subTopic, ["payload"] = kept });
    }

    private Task PublishAsync(string topic, string payload)
    {
        var message = new MqttApplicationMessageBuilder()
            .WithTopic(topic)
            .WithPayload(Encoding.UTF8.GetBytes(payload))
            .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtLeastOnce)
            .WithRetainFlag(false)
            .Build();
        return _server.InjectApplicationMessage(new InjectedMqttApplicationMessage(message) { SenderClientId = "backend" });
    }
}
