namespace FenvaLin.Player.Desktop.Services;

/// <summary>
/// Holds a second launch's desktop action — today that is the "show the window" the caller
/// handler asks for — until <see cref="Open"/> fires, once per process.
/// </summary>
/// <remarks>
/// <see cref="Open"/> and <see cref="HandleAsync"/> may run on different threads. Only an
/// <see cref="SingleInstanceGuard.ActivateRequest"/> shows the window; any other request
/// still waits for the gate and then does nothing.
/// </remarks>
public sealed class LaterLaunchGate
{
    /// <summary>
    /// RunContinuationsAsynchronously keeps an awaiting HandleAsync from resuming inline on
    /// whichever thread calls Open.
    /// </summary>
    private readonly TaskCompletionSource<(
        Func<Action, Task>  OnUiThread,
        Action              ShowWindow)> _ready =
        new(TaskCreationOptions.RunContinuationsAsynchronously);

    /// <summary>
    /// TrySetResult makes any later Open a no-op, so the first callbacks stay in force for the
    /// whole process.
    /// </summary>
    public void Open(Func<Action, Task> onUiThread, Action showWindow) =>
        _ready.TrySetResult((onUiThread, showWindow));

    public async Task HandleAsync(string request)
    {
        (Func<Action, Task> onUiThread, Action showWindow) = await _ready.Task;
        await onUiThread(request is SingleInstanceGuard.ActivateRequest
                             ? showWindow
                             : static () => { });
    }
}
