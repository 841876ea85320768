namespace FenvaLin.Player.Host.Shell;

/// <summary>
/// In-process event bus: services publish typed state changes, the shell subscribes to paint.
/// Current holds the last published snapshot so a late subscriber can replay it.
/// </summary>
public sealed class PlayerEventBus
{
    /// <summary>
    /// A subscriber reading before any Publish gets this idle, unpaired, disconnected snapshot.
    /// </summary>
    public PlayerStateChanged Current { get; private set; } = new("idle", false, false);

    public event Action<PlayerStateChanged>? StateChanged;

    public void Publish(PlayerStateChanged snapshot)
    {
        // Set before invoking, so handlers that read Current see this snapshot.
        Current = snapshot;
        StateChanged?.Invoke(snapshot);
    }

    /// <summary>
    /// These events are not stored, so a subscriber that joins later never sees past ones.
    /// </summary>
    public event Action<string>? AnnouncementStarted;
    public event Action? AnnouncementEnded;
    public event Action<string, int>? PrayerStarted;   // prayerName, resumeAfter
    public event Action? PrayerEnded;

    public void RaiseAnnouncementStarted(string name) => AnnouncementStarted?.Invoke(name);
    public void RaiseAnnouncementEnded() => AnnouncementEnded?.Invoke();
    public void RaisePrayerStarted(string name, int resumeAfter) => PrayerStarted?.Invoke(name, resumeAfter);
    public void RaisePrayerEnded() => PrayerEnded?.Invoke();

    /// <summary>Asks the shell to switch to the given tab.</summary>
    public event Action<PlayerTab>? TabRequested;

    public void RaiseTabRequested(PlayerTab tab) => TabRequested?.Invoke(tab);
}

public sealed record PlayerStateChanged(string Status, bool IsPaired, bool IsMqttConnected);
