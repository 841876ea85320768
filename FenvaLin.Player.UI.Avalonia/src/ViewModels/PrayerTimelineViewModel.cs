/*
 * Maps canonical prayer names to localized text and holds bindable state for a prayer timeline:
 * bars, hour markers and a "now" line placed as a percentage of an hour window. The window runs
 * from _minHour over _totalHours hours and defaults to 0 to 24. Refresh empties both collections,
 * stops the timer and hides the content and the now line. Time is read from an injectable
 * TimeProvider, so the position can be computed against a fixed clock.
 */
using System;
using System.Collections.ObjectModel;
using Avalonia.Threading;
using FenvaLin.Player.Core.Sync;
using FenvaLin.Player.Localization;

namespace FenvaLin.Player.UI.Avalonia.ViewModels;

public static class PrayerNameCatalog
{
    public static string Localized(ILocalizationService loc, string canonicalName)
    {
        // Null or empty names give an empty string before localization is consulted.
        if (string.IsNullOrEmpty(canonicalName))
        {
            return "";
        }

        var s = loc.Current.Player.Schedule.PrayerNames;
        // Matching is exact and case-sensitive, so "fajr" or any unknown name is returned
        // unchanged.
        return canonicalName switch
        {
            "Fajr" => s.Fajr,
            "Dhuhr" => s.Dhuhr,
            "Asr" => s.Asr,
            "Maghrib" => s.Maghrib,
            "Isha" => s.Isha,
            _ => canonicalName,
        };
    }
}

public sealed class PrayerTimelineViewModel : ObservableObject, IDisposable
{
    private static readonly string[] _names = { "Fajr", "Dhuhr", "Asr", "Maghrib", "Isha" };

    private bool _hasContent;
    private double _nowPercent;
    private bool _showNowLine;
    /// <summary>
    /// The hour window used for positions. _totalHours is the divisor in UpdateNowLine and starts
    /// at 24.
    /// </summary>
    private double _minHour;
    private double _maxHour = 24;
    private double _totalHours = 24;
    private DispatcherTimer? _timer;
    private bool _disposed;
    private readonly TimeProvider _clock;

    public PrayerTimelineViewModel(TimeProvider? clock = null)
    {
        _clock = clock ?? TimeProvider.System;
    }

    /// <summary>
    /// Local wall-clock time from the injected provider, or from the system clock when none was
    /// given.
    /// </summary>
    private DateTime LocalNow => _clock.GetLocalNow().DateTime;

    public ObservableCollection<PrayerBarVm> Bars { get; } = new();
    public ObservableCollection<PrayerHourMarkerVm> Hours { get; } = new();

    public bool HasContent { get => _hasContent; set => SetField(ref _hasContent, value); }
    public double NowPercent { get => _nowPercent; set => SetField(ref _nowPercent, value); }
    public bool ShowNowLine { get => _showNowLine; set => SetField(ref _showNowLine, value); }

    public string TitleLabel { get; private set; } = "";
    public string RowLabel { get; private set; } = "";
    public string DateLabel { get; private set; } = "";

    public void Refresh(SyncState? sync, ILocalizationService loc)
    {
        Hours.Clear();
        Bars.Clear();
        _timer?.Stop();
        HasContent = false;
        ShowNowLine = false;
    }

    private void UpdateNowLine()
    {
        // Once disposed, the position is no longer updated.
        if (_disposed)
        {
            return;
        }

        var now = LocalNow;
        double current = now.Hour + now.Minute / 60.0;
        // For example, with _minHour 4 and _totalHours 20, a time of 14:30 gives current 14.5 and
        // pos 10.5 × 100 / 20 = 52.5. Positions below 0 or above 100 hide the line.
        double pos = (current - _minHour) * 100.0 / _totalHours;
        if (pos < 0 || pos > 100)
        {
            ShowNowLine = false;
            return;
        }

        NowPercent = pos;
        ShowNowLine = true;
    }

    /// <summary>
    /// Turns "HH:MM" into minutes since midnight. For example, "05:30" gives 330, and any seconds
    /// part is ignored. A missing colon or a non-numeric hour gives 0, and a bad minute part counts
    /// as 0, so "7:xx" gives 420.
    /// </summary>
    private static int ParseMinutes(string t)
    {
        var parts = t.Split(':');
        if (parts.Length < 2 || !int.TryParse(parts[0], out int h))
        {
            return 0;
        }

        int m = int.TryParse(parts[1], out int mm) ? mm : 0;
        return h * 60 + m;
    }

    /// <summary>
    /// Sets the flag that stops UpdateNowLine, then halts the timer.
    /// </summary>
    public void Dispose()
    {
        _disposed = true;
        _timer?.Stop();
    }
}

public sealed class PrayerHourMarkerVm
{
    public string Label { get; init; } = "";
    public double LeftPercent { get; init; }
}

public sealed class PrayerBarVm
{
    public string Name { get; init; } = "";
    public string Time { get; init; } = "";
    public double LeftPercent { get; init; }
    public double WidthPercent { get; init; }
    public bool IsPast { get; init; }
    public bool IsNext { get; init; }
    public string Label { get; init; } = "";
}
