using System.Runtime.InteropServices;

namespace FenvaLin.Player.Core.Configuration;

/// <summary>
/// The build variant of this player, <c>{os}-{form factor}-{architecture}</c>, e.g.
/// <c>windows-desktop-x64</c>, as the update feeds name it.
/// </summary>
public static class PlayerVariantResolver
{
    /// <summary>The variant, or null on an operating system or architecture without one.</summary>
    public static string? Resolve()
    {
        string? os = OperatingSystem.IsWindows() ? "windows"
            : OperatingSystem.IsMacOS() ? "macos"
            : OperatingSystem.IsLinux() ? "linux"
            : null;
        string? arch = RuntimeInformation.OSArchitecture switch
        {
            Architecture.X64 => "x64",
            Architecture.Arm64 => "arm64",
            Architecture.X86 => "x86",
            _ => null
        };
        return os is null || arch is null ? null : $"{os}-desktop-{arch}";
    }
}
