using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Text;

namespace FenvaLin.Player.Desktop.Services;

/// <summary>
/// Ties a second launch of FenvaLin Player to the one already running.
///
/// <para>
/// The instance lock and the handoff pipe carry the rule: the first launch holds the lock,
/// a later one hands its request to the holder over the pipe. If no holder answers, the
/// other instances are terminated and the lock is taken over.
/// </para>
/// </summary>
public sealed class SingleInstanceGuard : IDisposable
{
    /// <summary>
    /// The second launch's request for the first to show its window. Background asks the
    /// running instance for nothing visible.
    /// </summary>
    public const string ActivateRequest  = "activate";
    public const string BackgroundRequest = "background";

    /// <summary>
    /// How long the second instance waits for the first to answer.
    /// A hand-off that goes unanswered for this long was not one, and the first instance
    /// is treated as gone — a stale lock must never cost the user their second launch.
    /// </summary>
    public static readonly TimeSpan DefaultHandOffTimeout = TimeSpan.FromSeconds(5);

    /// <summary>
    /// How long Acquire keeps retrying the lock after terminating the other instances.
    /// </summary>
    private static readonly TimeSpan DefaultLockWait = TimeSpan.FromSeconds(5);

    private readonly string   _lockPath;
    private readonly string   _pipeName;
    private readonly Action   _terminateOthers;
    private readonly TimeSpan _handOffTimeout;
    private readonly TimeSpan _lockWait;

    private FileStream?         _lock;
    private CancellationTokenSource? _serverCts;

    public SingleInstanceGuard(
        string lockPath, string pipeName, Action terminateOthers,
        TimeSpan? handOffTimeout = null, TimeSpan? lockWait = null)
    {
        _lockPath         = lockPath;
        _pipeName         = pipeName;
        _terminateOthers  = terminateOthers;
        _handOffTimeout   = handOffTimeout ?? DefaultHandOffTimeout;
        _lockWait         = lockWait       ?? DefaultLockWait;
    }

    public bool HoldsLock => _lock is not null;

    public static SingleInstanceGuard ForCurrentUser(Action terminateOthers)
    {
        string dir = Core.Configuration.PlayerDirectories.Local();
        return new SingleInstanceGuard(
            Path.Combine(dir, "instance.lock"),
            PipeNameFor(Environment.UserName, dir),
            terminateOthers);
    }

    /// <summary>
    /// Derives the pipe name from the user name and the data directory, so separate accounts
    /// get separate pipes.
    /// </summary>
    public static string PipeNameFor(string userName, string scope)
    {
        // SHA-256 of "user|dir", cut to its first 8 bytes, gives 16 hex digits. Every name is
        // "fenvalin-player-" plus those digits, 31 characters, whatever the path length or
        // characters.
        byte[] id = SHA256.HashData(Encoding.UTF8.GetBytes(userName + "|" + scope));
        return "fenvalin-player-" + Convert.ToHexString(id, 0, 8).ToLowerInvariant();
    }

    /// <param name="onRequest">
    /// Runs on the surviving instance when a later launch announces itself. It is where that
    /// instance surfaces its one window; it must not touch this guard.
    /// </param>
    public SingleInstanceOutcome Acquire(string request, Func<string, Task> onRequest)
    {
        // The server starts only after the lock is held, so only the lock holder ever answers on
        // the pipe.
        if (TryTakeLock())
        {
            StartServer(onRequest);
            return SingleInstanceOutcome.Primary;
        }

        // An acknowledged hand-off leaves this guard holding nothing (HoldsLock is false), and the
        // caller is expected to exit.
        if (TryHandOff(request))
        {
            return SingleInstanceOutcome.HandedOff;
        }

        // No holder acknowledged within the hand-off timeout, so the running instances are treated
        // as stuck and terminated.
        _terminateOthers();

        // A process that only just exited can still hold the lock for an instant.
        DateTime until = DateTime.UtcNow + _lockWait;
        // Polls every 100 ms, so the default 5 s wait allows about 50 attempts.
        while (!TryTakeLock())
        {
            // Holding nothing is an acceptable end. Exiting against a kernel that will not
            // let go would end in nothing running at all.
            if (DateTime.UtcNow >= until)  return SingleInstanceOutcome.Primary;

            Thread.Sleep(100);
        }

        StartServer(onRequest);
        return SingleInstanceOutcome.Primary;
    }

    /// <summary>
    /// Opening with <see cref="FileShare.None"/> is the lock — exactly one process can hold
    /// it. The OS drops the lock when this process ends, however it ended.
    /// </summary>
    private bool TryTakeLock()
    {
        try
        {
            string? dir = Path.GetDirectoryName(_lockPath);
            if (dir is not null) Directory.CreateDirectory(dir);

            // The file's content is never written; the open handle is the lock. _lock is assigned
            // only when the open succeeds.
            _lock = new FileStream(
                _lockPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            return true;
        }
        catch (IOException)
        {
            return false;            // another instance holds it, or it is mid-teardown
        }
        catch (UnauthorizedAccessException)
        {
            return false;
        }
    }

    private bool TryHandOff(string request)
    {
        // The second instance is about to ask the first to take focus. On Windows a foreground
        // change is refused unless the requesting side grants it, so grant any process first.
        if (OperatingSystem.IsWindows()) AllowAnyForeground();

        try
        {
            // One token covers both the connect and the reply, so the timeout bounds the whole
            // exchange, not each step.
            using var cts = new CancellationTokenSource(_handOffTimeout);
            using var pipe = new NamedPipeClientStream(
                ".", _pipeName, PipeDirection.InOut, PipeOptions.CurrentUserOnly | PipeOptions.Asynchronous);
            pipe.ConnectAsync(cts.Token).GetAwaiter().GetResult();

            // No BOM, so the server's first ReadLine returns exactly the request text. AutoFlush
            // sends the line before the read below waits.
            using var writer = new StreamWriter(pipe, new UTF8Encoding(false), bufferSize: -1, leaveOpen: true)
            {
                AutoFlush = true,
            };
            using var reader = new StreamReader(pipe, Encoding.UTF8, leaveOpen: true);

            writer.WriteLine(request);
            // Only an exact "ok" line counts. A closed pipe (null) or any other reply returns
            // false, and Acquire then terminates the other instances.
            return reader.ReadLineAsync(cts.Token).AsTask().GetAwaiter().GetResult() == Ack;
        }
        catch (Exception)
        {
            // A timeout also lands here, as an OperationCanceledException.
            return false;            // nothing there, or nothing here at all
        }
    }

    private void StartServer(Func<string, Task> onRequest)
    {
        _serverCts = new CancellationTokenSource();
        var ct = _serverCts.Token;

        // Fire-and-forget: ServeAsync catches its own exceptions. The token only stops the task if
        // cancellation comes before it starts.
        _ = Task.Run(() => ServeAsync(onRequest, ct), ct);
    }

    /// <summary>
    /// One pipe instance at a time: requests are answered one after another.
    /// </summary>
    private async Task ServeAsync(Func<string, Task> onRequest, CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            try
            {
                // A fresh single-instance server per loop serves one client and is disposed. A
                // client arriving meanwhile waits in ConnectAsync, within its own timeout.
                await using var server = new NamedPipeServerStream(
                    _pipeName, PipeDirection.InOut, maxNumberOfServerInstances: 1,
                    PipeTransmissionMode.Byte, PipeOptions.CurrentUserOnly | PipeOptions.Asynchronous);
                await server.WaitForConnectionAsync(ct);

                using var requestCts = CancellationTokenSource.CreateLinkedTokenSource(ct);
                // Bounds a client that connects but never sends a line. That cancellation is not
                // ct's, so it reaches the general catch and the loop continues.
                requestCts.CancelAfter(_handOffTimeout);

                using var reader = new StreamReader(server, Encoding.UTF8, leaveOpen: true);
                await using var writer = new StreamWriter(
                    server, new UTF8Encoding(false), bufferSize: -1, leaveOpen: true)
                {
                    AutoFlush = true,
                };

                string? request = await reader.ReadLineAsync(requestCts.Token);
                // The client closed without sending anything: no ack, wait for the next
                // connection.
                if (request is null) continue;

                // The ack is written only after onRequest completes, so the time onRequest takes
                // counts against the client's hand-off timeout.
                await onRequest(request);
                await writer.WriteLineAsync(Ack);
            }
            catch (OperationCanceledException) when (ct.IsCancellationRequested)
            {
                break;
            }
            catch (Exception)
            {
                // A bad client must not end the server — that is how a second launch would
                // otherwise become necessary again.
                try { await Task.Delay(200, ct); } catch (OperationCanceledException) { break; }
            }
        }
    }

    public void Dispose()
    {
        // Stops the serve loop first. Nulling both fields makes a repeated Dispose do nothing, and
        // disposing the lock frees it for the next launch.
        _serverCts?.Cancel();
        _serverCts?.Dispose();
        _serverCts = null;

        _lock?.Dispose();
        _lock = null;
    }

    private const string Ack = "ok";

    /// <summary>
    /// -1 is ASFW_ANY: it grants every process the right to set the foreground window.
    /// </summary>
    private const int AsfwAny = -1;

    [DllImport("user32.dll")]
    [SupportedOSPlatform("windows")]
    private static extern bool AllowSetForegroundWindow(int processId);

    [SupportedOSPlatform("windows")]
    private static void AllowAnyForeground()
    {
        try   { AllowSetForegroundWindow(AsfwAny); }
        catch                 { /* best effort; the activation request itself still lands */ }
    }
}
