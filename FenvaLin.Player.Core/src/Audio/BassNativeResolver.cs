using System.Reflection;
using System.Runtime.InteropServices;
using Un4seen.Bass;

namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// Routes BASS native-library loads through managed resolution, ahead of the default probe.
/// Without it, a non-system <c>bass*</c> dylib can load from a directory in <c>DYLD_LIBRARY_PATH</c>.
/// </summary>
public static class BassNativeResolver
{
    private static readonly object _gate = new();

    private static bool _registered;

    // Set by RegisterBundled. Null = probe the host tree (see Resolve).
    private static Func<string, string?>? _bundlePath;

    /// <summary>
    /// Desktop / unbundled path: the host folder's <c>runtimes/{rid}/native</c>, then the host folder itself.
    /// Mobile hosts use <see cref="RegisterBundled"/> - their bundles never ship that tree.
    /// </summary>
    public static void Register() => RegisterOnce(null);

    /// <summary>
    /// Binds the native loads of <c>Un4seen.Bass.Bass</c>'s assembly to the copy bundled inside
    /// the app, instead of letting the OS resolve them.
    /// </summary>
    /// <param name="bundlePath">Maps a bass library name to its full path inside the bundle.</param>
    public static void RegisterBundled(Func<string, string?> bundlePath) => RegisterOnce(bundlePath);

    private static void RegisterOnce(Func<string, string?>? bundlePath)
    {
        if (_registered) return;

        lock (_gate)
        {
            if (_registered) return;

            _bundlePath = bundlePath;
            // The runtime accepts one resolver per assembly and throws on a second call, which is
            // why registration is guarded.
            NativeLibrary.SetDllImportResolver(typeof(Bass).Assembly, Resolve);
            _registered = true;
        }
    }

    private static nint Resolve(string libraryName, Assembly assembly, DllImportSearchPath? searchPath)
    {
        // Returning 0 hands every non-bass library back to the default probe.
        if (!libraryName.StartsWith("bass", StringComparison.OrdinalIgnoreCase))
        {
            return 0;
        }

        // Bundled hosts never search the host tree: a failed bundle load returns 0 and the default
        // probe runs.
        if (_bundlePath is { } bundled)
        {
            var bundleFile = bundled(libraryName);
            if (bundleFile is null) return 0;
            NativeLibrary.TryLoad(bundleFile, assembly, DllImportSearchPath.ApplicationDirectory, out var bundlePtr);
            return bundlePtr;
        }

        // Null on any other OS: no candidate path, so the default probe handles it.
        var fileName = ResolveFileName(libraryName);

        if (fileName is null) return 0;

        var rid = GetRid();
        var baseDir = AppContext.BaseDirectory;

        // Some hosts ship the runtimes tree at the executable's own directory rather than
        // at AppContext.BaseDirectory.
        string? hostDir = null;

        try
        {
            var exePath = Environment.ProcessPath;

            if (!string.IsNullOrEmpty(exePath))
            {
                hostDir = Path.GetDirectoryName(exePath);
            }
        }
        catch
        {
            // Fall through to AppContext.BaseDirectory alone.
        }

        // Probe order is executable runtimes folder, executable folder, base runtimes folder, base
        // folder; the first file that loads wins. For "bass" on macOS arm64 the first candidate is
        // runtimes/osx-arm64/native/libbass.dylib.
        var candidates = new List<string>();

        if (hostDir is not null)
        {
            candidates.Add(Path.Combine(hostDir, "runtimes", rid, "native", fileName));
            candidates.Add(Path.Combine(hostDir, fileName));
        }

        candidates.Add(Path.Combine(baseDir, "runtimes", rid, "native", fileName));
        candidates.Add(Path.Combine(baseDir, fileName));

        foreach (var candidate in candidates)
        {
            // A missing or unloadable candidate moves on to the next root.
            if (File.Exists(candidate) && NativeLibrary.TryLoad(candidate, out var handle))
            {
                return handle;
            }
        }

        return 0;
    }

    private static string? ResolveFileName(string libraryName)
    {
        // "bass_fx" becomes "bass_fx.dll" on Windows and "libbass_fx.so" on Linux.
        if (OperatingSystem.IsWindows()) return libraryName + ".dll";
        if (OperatingSystem.IsMacOS()) return "lib" + libraryName + ".dylib";
        if (OperatingSystem.IsLinux()) return "lib" + libraryName + ".so";
        return null;
    }

    private static string GetRid()
    {
        var os = OperatingSystem.IsWindows() ? "win"
               : OperatingSystem.IsMacOS()   ? "osx"
               : OperatingSystem.IsLinux()   ? "linux"
               : "unknown";

        // Unlisted architectures probe the x64 folder.
        var arch = RuntimeInformation.ProcessArchitecture switch
        {
            Architecture.X64   => "x64",
            Architecture.X86   => "x86",
            Architecture.Arm64 => "arm64",
            Architecture.Arm   => "arm",
            _                  => "x64"
        };

        return $"{os}-{arch}";
    }
}
