namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// The single short fade that every deliberate track change uses instead of
/// a hard cut. The incoming track starts once the outgoing one has faded out.
/// </summary>
internal static class RequestedChangeFade
{
    /// <summary>The change fade's length; the incoming waits the outgoing body out.</summary>
    public static readonly TimeSpan FadeOut = TimeSpan.FromSeconds(1);

    /// <summary>
    /// 1 second gives 1000.
    /// </summary>
    public static int FadeOutMs => (int)FadeOut.TotalMilliseconds;

    /// <summary>
    /// Starts the selection after the fade-out. When <paramref name="fadingOut"/>
    /// is true, <paramref name="waitFadeOut"/> waits up to <see cref="FadeOut"/>
    /// first, and the result is <see cref="SchedulePlayer.TrackStart.Halted"/>
    /// if that wait does not complete.
    /// </summary>
    public static SchedulePlayer.TrackStart StartAfter(bool fadingOut,
        Func<TimeSpan, bool> waitFadeOut, Func<SchedulePlayer.TrackStart> start)
    {
        // A failed or timed-out wait halts the change and never calls start. Without a fade-out,
        // the start runs at once.
        if (fadingOut && !waitFadeOut(FadeOut)) return SchedulePlayer.TrackStart.Halted;
        return start();
    }

    /// <summary>
    /// Starts a selection after its lead-in: <paramref name="leadIn"/>, when
    /// given, is awaited first, and then <paramref name="start"/> runs.
    /// </summary>
    public static async Task<T> StartAfterAsync<T>(Task? leadIn, Func<T> start)
    {
        // A null lead-in starts at once.
        if (leadIn is not null) await leadIn;
        return start();
    }
}
