namespace FenvaLin.Player.Core.Download;

/// <summary>
/// Transfer rate over the last few seconds, computed from the byte counts
/// handed to the download callbacks. Meant to live for the whole synchronization
/// so files keep contributing to it after one download finishes and before the
/// next one reports progress; the per-file counters passed in are relative to
/// that file.
/// </summary>
public sealed class DownloadSpeedMeter
{
    /// <summary>
    /// Samples older than this are dropped, so the rate reflects about the last 5 seconds.
    /// </summary>
    static readonly TimeSpan Window = TimeSpan.FromSeconds(5);

    readonly TimeProvider _clock;
    readonly Queue<(DateTimeOffset At, long Total)> _samples = new();
    long _streamBytes;
    long _fileBytes;

    public DownloadSpeedMeter(TimeProvider? clock = null)
        => _clock = clock ?? TimeProvider.System;

    /// A file starts and its byte counts start over.
    public void BeginFile() => _fileBytes = 0;

    /// Bytes settled for the current file so far.
    public void Record(long fileBytes)
    {
        // Adds only the growth since this file's last report. After BeginFile the first report
        // adds its full count, so the total keeps rising across files.
        _streamBytes += fileBytes - _fileBytes;
        _fileBytes = fileBytes;
        var now = _clock.GetUtcNow();
        _samples.Enqueue((now, _streamBytes));
        Trim(now);
    }

    public double BytesPerSecond()
    {
        // Trimming first lets the rate fall to 0 once no progress has arrived within the window.
        Trim(_clock.GetUtcNow());
        // One sample gives no interval to divide by.
        if (_samples.Count < 2) return 0;
        var (firstAt, firstTotal) = _samples.Peek();
        var (lastAt, lastTotal) = _samples.Last();
        var seconds = (lastAt - firstAt).TotalSeconds;
        // Samples at 0 s with 1,000,000 and at 4 s with 5,000,000 give 1,000,000 B/s; a zero span
        // gives 0.
        return seconds <= 0 ? 0 : (lastTotal - firstTotal) / seconds;
    }

    void Trim(DateTimeOffset now)
    {
        while (_samples.Count > 0 && now - _samples.Peek().At > Window) _samples.Dequeue();
    }
}
