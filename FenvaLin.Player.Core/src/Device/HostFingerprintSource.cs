/*
 * Read picks one reader by the running platform and returns its identifier, or null on any other
 * platform. Each reader returns null instead of throwing, and Read's own catch absorbs anything
 * left, so callers only ever get a string or null. Nothing is cached: every call reads again.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace FenvaLin.Player.Core.Device;

/// <summary>
/// The machine's durable identifier per operating system: on Linux the board UUID
/// (<c>/sys/class/dmi/id/product_uuid</c>), else the machine id; on macOS the
/// <c>IOPlatformUUID</c>; on Windows the machine GUID. Absent when none is readable; never
/// throws.
/// </summary>
public sealed partial class HostFingerprintSource : IDeviceFingerprintSource
{
    /// <summary>
    /// Order is priority: Select is lazy, so a later file is read only when every earlier one gave
    /// null.
    /// </summary>
    private static readonly string[] LinuxSources =
    [
        "/sys/class/dmi/id/product_uuid",
        "/etc/machine-id",
        "/var/lib/dbus/machine-id"
    ];

    public string? Read()
    {
        try
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                return LinuxSources.Select(ReadFile).FirstOrDefault(v => v is not null);
            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                return ReadMacPlatformUuid();
            if (OperatingSystem.IsWindows())
                return ReadWindowsMachineGuid();
        }
        catch
        {
            // Any failure means "no fingerprint here".
        }

        return null;
    }

    private static string? ReadFile(string path)
    {
        try
        {
            if (!File.Exists(path))
                return null;
            // Trims whitespace, then NUL padding, then whitespace again, so "abc\n\0" becomes
            // "abc"; a blank file counts as absent.
            var value = File.ReadAllText(path).Trim().Trim('\0').Trim();
            return value.Length > 0 ? value : null;
        }
        catch
        {
            // product_uuid is readable by root only on most systems.
            return null;
        }
    }

    private static string? ReadMacPlatformUuid()
    {
        using var process = Process.Start(new ProcessStartInfo("/usr/sbin/ioreg", "-rd1 -c IOPlatformExpertDevice")
        {
            RedirectStandardOutput = true,
            UseShellExecute = false,
            CreateNoWindow = true
        });
        if (process is null)
            return null;

        // Reading all output before waiting keeps the child from blocking on a full pipe.
        var output = process.StandardOutput.ReadToEnd();
        // Waits at most 5000 ms; on timeout the process is killed and no id is returned.
        if (!process.WaitForExit(5000))
        {
            process.Kill();
            return null;
        }

        var match = PlatformUuid().Match(output);
        // Group 1 is the quoted value after "IOPlatformUUID" =.
        return match.Success ? match.Groups[1].Value : null;
    }

    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    private static string? ReadWindowsMachineGuid()
    {
        // The 64-bit registry view is read even from a 32-bit process.
        using var key = Microsoft.Win32.RegistryKey
            .OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64)
            .OpenSubKey(@"SOFTWARE\Microsoft\Cryptography");
        // A missing key or a value that is not a string yields null.
        return key?.GetValue("MachineGuid") as string;
    }

    [GeneratedRegex("\"IOPlatformUUID\"\\s*=\\s*\"([^\"]+)\"")]
    private static partial Regex PlatformUuid();
}
