using System.Runtime.CompilerServices;
using Microsoft.Extensions.Configuration;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FenvaLin.Player.Tests.Support;

/// <summary>
/// The whole test run keeps the player's per-user folders (device-id backup, preferences, logs,
/// autostart entries) under one temporary home, never the real user's. Tests run one at a time:
/// the audio stand-in and these folders are process-wide.
/// </summary>
internal static class TestEnvironment
{
    public static string Root { get; } = Path.Combine(Path.GetTempPath(), "fenvalin-tests-" + Environment.ProcessId);

    [ModuleInitializer]
    internal static void Initialize()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data-home"));
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config-home"));
    }

    /// <summary>A fresh folder of its own for one test.</summary>
    public static string NewFolder(string name)
    {
        var path = Path.Combine(Root, name + "-" + Guid.NewGuid().ToString("N")[..8]);
        Directory.CreateDirectory(path);
        return path;
    }

    /// <summary>The settings the core needs, over <paramref name="dir"/>, with the gateway on a closed port.</summary>
    public static IConfiguration CoreSettings(string dir, string gateway = "http://127.0.0.1:5999") => new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
    {
        ["Player:GatewayUrl"] = gateway,
        ["Player:DbPath"] = Path.Combine(dir, "db"),
        ["Player:Download:DataDirectory"] = Path.Combine(dir, "downloads"),
    }).Build();
}
