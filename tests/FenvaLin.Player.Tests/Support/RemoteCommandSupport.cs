using System.Net.Http.Json;
using System.Text.Json.Nodes;
using MQTTnet;
using MQTTnet.Formatter;
using MQTTnet.Protocol;

namespace FenvaLin.Player.Tests.Support;

/// <summary>
/// Remote-command helpers: send a command through the backend stand-in's admin endpoint and wait for
/// the player's terminal delivery report on it; and, for what the stand-in never sends (a retained
/// or an old command, the same command twice), publish on the player's topic over the stand-in's
/// broker as a second client signed in with the player's own token.
/// </summary>
internal static class RemoteCommandSupport
{
    public static async Task<Guid> PlayerIdAsync(BackendHost backend) =>
        Guid.Parse((await backend.Admin.GetFromJsonAsync<JsonArray>("/admin/players"))![0]!["playerId"]!.GetValue<string>());

    /// <summary>Sends the command to every player and returns the player's final report on it.</summary>
    public static async Task<JsonObject> CommandAsync(BackendHost backend, string action, object? parameters = null)
    {
        var sent = await backend.PostAsync("/admin/players/all/command", new Dictionary<string, object?>
        {
            ["action"] = action, ["params"] = parameters ?? new { },
        });
        return await ReportAsync(backend, sent![0]!["commandId"]!.GetValue<string>());
    }

    /// <summary>The first report past "received" on the command: applied, or failed with its reason.</summary>
    public static async Task<JsonObject> ReportAsync(BackendHost backend, string commandId)
    {
        JsonObject? report = null;
        await PlayerHost.WaitUntil(async () => (report = (await ReportsAsync(backend, commandId))
            .FirstOrDefault(r => r["stage"]!.GetValue<string>() != "received")) is not null,
            TimeSpan.FromSeconds(20), $"the delivery report on {commandId}");
        return report!;
    }

    public static async Task<List<JsonObject>> ReportsAsync(BackendHost backend, string commandId) =>
        (await backend.RecordsAsync("delivery-reports"))
            .SelectMany(r => r!["body"]!["commands"]!.AsArray())
            .Select(c => c!.AsObject())
            .Where(c => c["commandId"]!.GetValue<string>() == commandId)
            .ToList();

    /// <summary>A command payload as the backend writes it, sent <paramref name="age"/> ago.</summary>
    public static string Command(string action, Guid commandId, TimeSpan age = default, object? parameters = null) =>
        new JsonObject
        {
            ["action"] = action,
            ["command_id"] = commandId.ToString(),
            ["timestamp"] = (DateTimeOffset.UtcNow - age).ToUnixTimeMilliseconds(),
            ["params"] = JsonNode.Parse(System.Text.Json.JsonSerializer.Serialize(parameters ?? new { })),
        }.ToJsonString();

    /// <summary>Publishes on <c>fenvalin/player/{id}/command</c> over the stand-in's broker.</summary>
    public static async Task PublishCommandAsync(BackendHost backend, Guid playerId, string payload, bool retain = false)
    {
        // The stand-in hands the same token to every authenticate call until it nears expiry.
        using var auth = await backend.Admin.PostAsJsonAsync($"/api/players/{playerId}/authenticate", new { });
        auth.EnsureSuccessStatusCode();
        var token = (await auth.Content.ReadFromJsonAsync<JsonObject>())!["data"]!["token"]!.GetValue<string>();

        using var client = new MqttClientFactory().CreateMqttClient();
        await client.ConnectAsync(new MqttClientOptionsBuilder()
            .WithTcpServer("127.0.0.1", backend.MqttPort)
            .WithClientId("console-" + Guid.NewGuid().ToString("N")[..8])
            .WithCredentials($"player_{playerId}", token)
            .WithProtocolVersion(MqttProtocolVersion.V500)
            .Build());
        await client.PublishAsync(new MqttApplicationMessageBuilder()
            .WithTopic($"fenvalin/player/{playerId}/command")
            .WithPayload(payload)
            .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtLeastOnce)
            .WithRetainFlag(retain)
            .Build());
        await client.DisconnectAsync();
    }
}
