using System.Reflection;
using FenvaLin.Player.Core.Download;

namespace FenvaLin.Player.Core.Configuration;

/// <summary>
/// The player's settings, bound from the <c>Player</c> section (<c>appsettings.json</c>, then
/// <c>FENVALIN_Player__*</c> environment variables). Relative paths are taken from
/// <see cref="GetDataPath"/>.
/// </summary>
public class PlayerConfig
{
    /// <summary>
    /// The gateway the device talks to until a registration binds it to one. No built-in value:
    /// start-up refuses to run without a valid one.
    /// </summary>
    public string GatewayUrl { get; set; } = string.Empty;

    /// <summary>The dashboard host shown on the pairing screen.</summary>
    public string PanelHost { get; set; } = string.Empty;

    /// <summary>The version this player reports; defaults to the running application's version.</summary>
    public string AppVersion { get; set; } = DefaultAppVersion();

    /// <summary>Update feed; empty means the gateway's own feed for this player's variant.</summary>
    public string UpdateFeedUrl { get; set; } = string.Empty;

    /// <summary>The folder of the database and the state files; empty means alongside the downloads.</summary>
    public string? DbPath { get; set; }

    /// <summary>
    /// Lets the MQTT connection run without TLS when the gateway offers a plaintext broker. Off by
    /// default; only for a local or test broker.
    /// </summary>
    public bool MqttAllowPlaintext { get; set; }

    public DownloadConfig Download { get; set; } = new();

    public CheckinConfig Checkin { get; set; } = new();

    /// <summary>The player's base data folder, the per-user local folder.</summary>
    public string GetDataPath() => PlayerDirectories.Local();

    /// <summary>The download folder: <see cref="DownloadConfig.DataDirectory"/>, made absolute.</summary>
    public string GetDownloadDirectory() =>
        Path.GetFullPath(string.IsNullOrWhiteSpace(Download.DataDirectory) ? "data" : Download.DataDirectory,
            GetDataPath());

    /// <summary>The folder of the database: <see cref="DbPath"/> when set, else the download folder.</summary>
    public string GetDbPath() =>
        string.IsNullOrWhiteSpace(DbPath) ? GetDownloadDirectory() : Path.GetFullPath(DbPath, GetDataPath());

    internal static string DefaultAppVersion()
    {
        var assembly = Assembly.GetEntryAssembly() ?? typeof(PlayerConfig).Assembly;
        var version = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
                      ?? assembly.GetName().Version?.ToString()
                      ?? "0.0.0";
        // The build metadata after '+' (a commit hash) is not part of the version.
        var plus = version.IndexOf('+');
        return plus >= 0 ? version[..plus] : version;
    }
}
