namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// Turns the once-a-second check into one duck per prayer a day, with the restore it owes.
/// The pause may come after a prayer too - a plan is usually loaded at or past its time - so
/// the span decides taking it: from pause-before the prayer to resume-after it.
/// </summary>
public sealed class PrayerDuckTracker
{
    private readonly HashSet<string> _fired = [];
    /// <summary>
    /// Keyed by date and name like _fired, but not cleared at midnight, so a restore still owed
    /// across the day change is still delivered.
    /// </summary>
    private readonly Dictionary<string, DateTime> _restoreAt = [];
    private DateOnly _firedDate = DateOnly.MinValue;

    /// <summary>
    /// Clears what has fired and the restores still owed, so a new region's prayers are decided afresh.
    /// </summary>
    public void Reset()
    {
        _fired.Clear();
        _restoreAt.Clear();
        _firedDate = DateOnly.MinValue;
    }

    /// <summary>
    /// Forgets what has fired but keeps the restores still owed, so changed prayer times are
    /// decided afresh while a duck already taken still gets its volume back.
    /// </summary>
    public void ForgetFired() => _fired.Clear();

    public readonly record struct Duck(string Name, TimeOnly PrayerTime, DateTime RestoreAt);

    public IReadOnlyList<Duck> TakeDue(
        DateTime now,
        DateOnly today,
        IEnumerable<(string Name, TimeOnly Time)> prayers,
        int pauseBeforeMin,
        int resumeAfterMin)
    {
        // A new date drops the fired set. Old keys could never match again anyway, since every key
        // carries its date.
        if (today != _firedDate)
        {
            _fired.Clear();
            _firedDate = today;
        }

        List<Duck> due = [];
        foreach (var (name, time) in prayers)
        {
            var key = $"{today:yyyyMMdd}_{name}";
            if (_fired.Contains(key))
            {
                continue;
            }

            // Example: prayer 12:30, pause 5 and resume 10 give a span from 12:25 to 12:40. A
            // first check at 12:41 marks the prayer fired with no duck.
            var prayer = today.ToDateTime(time);
            var restore = prayer.AddMinutes(resumeAfterMin);
            if (now < prayer.AddMinutes(-pauseBeforeMin))
            {
                continue; // too early - the clock reaches it and this runs again
            }

            _fired.Add(key); // whichever way this ends, it is decided for the day
            if (now > restore)
            {
                continue; // the plan arrived after the whole span - the adhan is over, stay
            }

            _restoreAt[key] = restore;
            due.Add(new Duck(name, time, restore));
        }

        return due;
    }

    /// <summary>
    /// Restores are kept per prayer, so each duck is restored once, when its time has come.
    /// </summary>
    public IReadOnlyList<string> TakeRestores(DateTime now)
    {
        // Collected into a list first, because entries cannot be removed while the dictionary is
        // being enumerated.
        var due = _restoreAt
            .Where(kv => now >= kv.Value)
            .Select(kv => kv.Key)
            .ToList();
        foreach (var key in due)
        {
            _restoreAt.Remove(key);
        }

        return due;
    }
}
