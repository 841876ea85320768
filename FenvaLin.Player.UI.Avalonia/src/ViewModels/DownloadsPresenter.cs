/*
 * Turns a download status snapshot and live transfer reports into display records for a downloads
 * screen: a header with state, progress bar and chips, one card per stream (music and
 * announcements), paged row lists and sync-source rows. PickKind decides the header state, and
 * Hero and Summary build on it. Card, Page and Row, Now and Why supply the shared pieces. Each
 * call reads the current localization strings and the injected TimeProvider, so the output follows
 * the language and clock in effect at that moment. The class keeps no mutable state between calls,
 * and KeepUnchanged lets callers reuse earlier chip or row lists when their content is equal.
 */
using System.Globalization;
using FenvaLin.Player.Core.Delivery;
using FenvaLin.Player.Core.Download;
using FenvaLin.Player.Localization;

namespace FenvaLin.Player.UI.Avalonia.ViewModels;

// System viza stanja preuzimanja. Čista projekcija; tekst kroz prevođenje.
public sealed class DownloadsPresenter(ILocalizationService loc, TimeProvider clock)
{
    // Stariji izvještaj od ovoga razdoblja pretpostavlja zastoj i ne pokazuje brzinu.
    private static readonly TimeSpan ReportLifetime = TimeSpan.FromSeconds(6);

    /// <summary>
    /// A null report passes through unchanged. A report whose age is at most six seconds is also
    /// returned as is. An older report comes back as a copy with zero speed. For example, a report
    /// received at 10:00:00 and checked at 10:00:07 is 7 s old, so its speed becomes 0, while one
    /// checked at exactly 10:00:06 keeps its speed.
    /// </summary>
    public static DownloadProgressInfo Fresh(DownloadProgressInfo info, DateTimeOffset receivedAt,
                                             DateTimeOffset now)
        => info is null || now - receivedAt <= ReportLifetime ? info : info with { SpeedBytesPerSecond = 0 };

    /// <summary>
    /// Page slices lists with this size, so page n covers entries n*25 through n*25+24.
    /// </summary>
    public const int PageSize = 25;

    // Jednaki nizovi zadržavaju staru instancu, inače bi svaki tik osvježio prikaz.
    public static DownloadsHeroView KeepUnchanged(DownloadsHeroView? old, DownloadsHeroView next)
        => old is not null && old.Chips.SequenceEqual(next.Chips) ? next with { Chips = old.Chips } : next;

    /// <summary>
    /// Works like the header overload, but compares the card's stat rows element by element with
    /// SequenceEqual.
    /// </summary>
    public static DownloadsStreamCard KeepUnchanged(DownloadsStreamCard? old, DownloadsStreamCard next)
        => old is not null && old.Rows.SequenceEqual(next.Rows) ? next with { Rows = old.Rows } : next;

    // Vrsta zaglavlja iz stanja reda i izvještaja o prijenosu.
    public static DownloadsHeroKind PickKind(DownloadStatusSnapshot s,
                                             DownloadProgressInfo? music, DownloadProgressInfo? announcement)
    {
        // The checks run in a fixed order, and the first match wins. With no music or announcement
        // items the header is Empty, even if the queue has entries.
        int total = s.Music.Total + s.Announcements.Total;
        int queued = s.Queue.Count;
        if (total == 0)
            return DownloadsHeroKind.Empty;
        // Low disk space only matters while something is queued, and it takes precedence over
        // Active. For example, with 10 items, 2 queued and the music report flagging low disk, the
        // result is DiskFull.
        if (queued > 0 && (music?.DiskSpaceLow == true || announcement?.DiskSpaceLow == true))
            return DownloadsHeroKind.DiskFull;
        if (queued > 0)
            return DownloadsHeroKind.Active;
        // With nothing queued, any failed entry turns the header into Problem; otherwise it is Ok.
        return s.Failed.Count <= 0 ? DownloadsHeroKind.Ok : DownloadsHeroKind.Problem;
    }

    public DownloadsHeroView Hero(DownloadStatusSnapshot s,
                                  DownloadProgressInfo? music, DownloadProgressInfo? announcement)
    {
        var d = loc.Current.Player.Sync.Downloads;
        var kind = PickKind(s, music, announcement);
        int total = s.Music.Total + s.Announcements.Total;
        int local = s.Music.Local + s.Announcements.Local;
        long totalBytes = s.Music.TotalBytes + s.Announcements.TotalBytes;
        long localBytes = s.Music.LocalBytes + s.Announcements.LocalBytes;
        // Bytes of the file currently transferring count as done and are removed from the
        // remaining total. For example, 500 MB remaining with 120 MB in flight gives 380 MB.
        // Math.Max stops the result from going below zero.
        long inFlight = BytesInFlight(music) + BytesInFlight(announcement);
        long remaining = Math.Max(0, s.Music.RemainingBytes + s.Announcements.RemainingBytes - inFlight);
        double speed = Speed(music) + Speed(announcement);
        // The percentage is byte-based when total bytes are known: 300 MB stored plus 100 MB in
        // flight out of 1000 MB gives 40%, clamped to 0–100. Otherwise it falls back to file
        // counts, so 3 of 12 gives 25%, and it is 0 when there is nothing at all.
        double percent = totalBytes > 0
            ? Math.Clamp((localBytes + inFlight) * 100.0 / totalBytes, 0, 100)
            : total > 0 ? local * 100.0 / total : 0;

        var counter = new DownloadsChip("download", EmphasisText.From(d.FilesLocalFormat, $"{local} / {total}"));
        // The disk chip is null when free space is unknown. It is marked as a warning only in the
        // DiskFull state.
        var disk = s.FreeDiskBytes is { } free
            ? new DownloadsChip("hard-drive", EmphasisText.From(d.FreeDiskFormat, FormatSize(free)),
                IsWarn: kind is DownloadsHeroKind.DiskFull)
            : null;
        // Newest completed download across both streams. The Problem and Ok headers use it for
        // their clock chip.
        var latest = Latest(s.Music.LastDownloadedAt, s.Announcements.LastDownloadedAt);

        var chips = new List<DownloadsChip>();
        var bar = EmphasisText.Empty;
        var barline = EmphasisText.Empty;
        string icon, title, desc;
        switch (kind)
        {
            case DownloadsHeroKind.Active:
                (icon, title, desc) = ("download", d.HeroActiveTitle, d.HeroActiveDesc);
                bar = EmphasisText.From(d.BarDoneFormat, FormatSize(localBytes + inFlight), FormatSize(totalBytes));
                // An ETA needs a positive speed. For example, 380 MB remaining at 2 MB/s is 190 s,
                // which FormatEta rounds up to 4 minutes. Without speed, the line shows only the
                // remaining size.
                barline = speed > 0
                    ? EmphasisText.From(d.BarLeftEtaFormat, FormatSize(remaining), FormatEta(remaining / speed))
                    : EmphasisText.From(d.BarLeftFormat, FormatSize(remaining), "");
                chips.Add(counter);
                chips.Add(new DownloadsChip("zap",
                    EmphasisText.From(d.SpeedFormat, speed > 0 ? FormatSize((long)speed) + "/s" : "-")));
                if (disk is not null) chips.Add(disk);
                break;
            case DownloadsHeroKind.DiskFull:
                (icon, title) = ("hard-drive", d.HeroDiskTitle);
                // Falls back to the generic low-disk text when free space was not reported.
                desc = s.FreeDiskBytes is { } freeBytes
                    ? string.Format(d.HeroDiskDescFormat, FormatSize(freeBytes), FormatSize(s.MinDiskSpaceBytes))
                    : d.DiskLow;
                // In this state the bar counts only stored bytes, not the in-flight file.
                bar = EmphasisText.From(d.BarDoneFormat, FormatSize(localBytes), FormatSize(totalBytes));
                barline = EmphasisText.From(d.BarLeftFormat, FormatSize(remaining), "");
                // The disk chip comes first here so the cause of the stall leads the chip row.
                if (disk is not null) chips.Add(disk);
                chips.Add(counter);
                break;
            case DownloadsHeroKind.Problem:
                (icon, title) = ("alert-triangle", string.Format(d.HeroProblemTitleFormat, s.Failed.Count));
                desc = d.HeroProblemDesc;
                chips.Add(counter);
                chips.Add(new DownloadsChip("hard-drive", EmphasisText.From(d.UsedFormat, FormatSize(localBytes))));
                if (latest is { } problemAt)
                    chips.Add(new DownloadsChip("clock", EmphasisText.From(d.LastDownloadedFormat, FormatMoment(problemAt))));
                break;
            case DownloadsHeroKind.Ok:
                (icon, title, desc) = ("check-circle", d.HeroOkTitle, d.HeroOkDesc);
                chips.Add(counter);
                chips.Add(new DownloadsChip("hard-drive", EmphasisText.From(d.UsedFormat, FormatSize(localBytes))));
                if (latest is { } okAt)
                    chips.Add(new DownloadsChip("clock", EmphasisText.From(d.LastDownloadedFormat, FormatMoment(okAt))));
                if (disk is not null) chips.Add(disk);
                break;
            // The Empty state gets no chips and an empty bar.
            default:
                (icon, title, desc) = ("download", d.HeroEmptyTitle, d.HeroEmptyDesc);
                break;
        }
        // Now is only called for Active. Active implies a non-empty queue, which Now relies on
        // when it falls back to s.Queue[0].
        var (nowTitle, nowFile, nowSub, nowPercent, nowText) = kind is not DownloadsHeroKind.Active
            ? ("", "", "", 0.0, "")
            : Now(s, music, announcement);
        // The percent text is filled only for Active and DiskFull, but the numeric percent is
        // passed in every state.
        return new DownloadsHeroView(kind, icon, title, desc,
            kind is DownloadsHeroKind.Active or DownloadsHeroKind.DiskFull ? FormatPercent(percent) : "",
            percent, bar, barline, chips, nowTitle, nowFile, nowSub, nowPercent, nowText);
    }

    // Sažetak zaglavlja ovisno o stanju.
    public EmphasisText Summary(DownloadStatusSnapshot s, DownloadsHeroKind kind, double percent)
    {
        // Ok always reports 100% regardless of the computed percentage. The queue and failure
        // counts use the invariant culture, so digits do not follow the UI language.
        var d = loc.Current.Player.Sync.Downloads;
        int total = s.Music.Total + s.Announcements.Total;
        int local = s.Music.Local + s.Announcements.Local;
        return kind switch
        {
            DownloadsHeroKind.Active =>
                EmphasisText.From(d.SummaryActiveFormat, FormatPercent(percent), s.Queue.Count.ToString(CultureInfo.InvariantCulture)),
            DownloadsHeroKind.Ok =>
                EmphasisText.From(d.SummaryOkFormat, FormatPercent(100), ""),
            DownloadsHeroKind.Problem =>
                EmphasisText.From(d.SummaryProblemFormat, $"{local} / {total}",
                    s.Failed.Count.ToString(CultureInfo.InvariantCulture)),
            DownloadsHeroKind.DiskFull =>
                EmphasisText.From(d.SummaryDiskFormat, d.HeroDiskTitle, ""),
            _ => EmphasisText.Empty
        };
    }

    public DownloadsStreamCard MusicCard(DownloadStatusSnapshot s, DownloadProgressInfo? info)
    {
        var d = loc.Current.Player.Sync.Downloads;
        // The meta line lists at most the first three playlist names, separated by " · ".
        string meta = string.Join(" · ", s.PlaylistNames.Take(3));
        return Card(s.Music, BytesInFlight(info), meta,
            d.TracksLocalOfFormat, d.RemainingTracksFormat);
    }

    public DownloadsStreamCard AnnouncementCard(DownloadStatusSnapshot s, DownloadProgressInfo? info)
    {
        var d = loc.Current.Player.Sync.Downloads;
        // The meta line is the number of active announcements inserted into the localized format.
        string meta = string.Format(d.AnnouncementsPlannedFormat, s.ActiveAnnouncements);
        return Card(s.Announcements, BytesInFlight(info), meta,
            d.FilesLocalOfFormat, d.RemainingFilesFormat);
    }

    // Jedna stranica redaka traženog popisa.
    public IReadOnlyList<DownloadRowViewModel> QueueRows(DownloadStatusSnapshot s, bool paused, int page = 0)
        => Page(s.Queue, s, paused, page);

    /// <summary>
    /// Done and failed lists are never shown as paused, so Row gives them their own status texts.
    /// </summary>
    public IReadOnlyList<DownloadRowViewModel> DoneRows(DownloadStatusSnapshot s, int page = 0)
        => Page(s.Downloaded, s, paused: false, page);

    public IReadOnlyList<DownloadRowViewModel> FailedRows(DownloadStatusSnapshot s, int page = 0)
        => Page(s.Failed, s, paused: false, page);

    /// <summary>
    /// Combined ordering: items currently downloading come first, then failures, then the rest of
    /// the queue, then finished items. The queue is filtered twice, so every queue entry appears
    /// exactly once.
    /// </summary>
    public IReadOnlyList<DownloadRowViewModel> AllRows(DownloadStatusSnapshot s, bool paused, int page = 0)
        => Page(s.Queue.Where(e => e.State == DownloadEntryState.Downloading)
            .Concat(s.Failed)
            .Concat(s.Queue.Where(e => e.State != DownloadEntryState.Downloading))
            .Concat(s.Downloaded), s, paused, page);

    /// <summary>
    /// Equals the number of entries AllRows draws from, so callers can derive the page count, for
    /// example 60 entries giving 3 pages of 25.
    /// </summary>
    public static int TotalAll(DownloadStatusSnapshot s)
        => s.Queue.Count + s.Failed.Count + s.Downloaded.Count;

    public IReadOnlyList<DownloadsSyncRow> SyncRows(IReadOnlyList<SyncSourceStatus> sources)
    {
        var dl = loc.Current.Player.Sync.Downloads;
        return sources.Select(src =>
        {
            // The panel's newer revision, when the cloud holds one the device has yet to apply.
            var panel = src.NextSyncedAt is { } sn ? FormatMoment(sn) : "";
            // A source that has never synced shows the localized "never" text instead of a time.
            var applied = src.LastSyncedAt is { } sl ? FormatMoment(sl) : dl.Never;
            // A source counts as up to date when it has synced at least once and no newer panel
            // revision is pending.
            var upToDate = src.LastSyncedAt is not null && src.NextSyncedAt is null;
            // An explicit source name wins. Otherwise the name comes from the refresh kind, then
            // from the source id, and any unmatched id falls back to the hours label.
            return new DownloadsSyncRow(
                Name: src.Name ?? src.Kind switch
                {
                    DeliveryRefreshKind.Music => dl.Music,
                    DeliveryRefreshKind.Playlists => dl.SourceSchedule,
                    DeliveryRefreshKind.Announcements => dl.Announcements,
                    _ => src.Id switch
                    {
                        SyncKinds.PrayerTimes => dl.SourcePrayer,
                        SyncKinds.TimeZone => dl.SourceTimeZone,
                        SyncKinds.Zones => dl.SourceZones,
                        _ => dl.SourceHours,
                    },
                },
                PanelChanged: panel,
                Applied: applied,
                PanelLine: panel.Length > 0 ? string.Format(dl.SyncPanelChangedFormat, panel) : "",
                AppliedLine: string.Format(dl.SyncAppliedFormat, applied),
                StatusText: src.Running ? dl.NowStarting
                    : upToDate ? dl.SyncUpToDate
                    : src.LastSyncedAt is null && src.NextSyncedAt is null ? dl.SyncNone
                    : string.Format(dl.SyncPanelChangedFormat, panel),
                IsOk: upToDate && !src.Running,
                IsFailed: false);
        }).ToList();
    }

    private IReadOnlyList<DownloadRowViewModel> Page(IEnumerable<DownloadEntry> entries,
                                                     DownloadStatusSnapshot s, bool paused, int page)
    {
        // Positions are 1-based and cover the whole queue, not just this page, so row 3 on page 2
        // still shows its true queue place. Entries missing from the map get 0.
        var positions = new Dictionary<Guid, int>();
        for (int i = 0; i < s.Queue.Count; i++)
            positions[s.Queue[i].Id] = i + 1;
        // A page past the end yields an empty list.
        return entries.Skip(page * PageSize).Take(PageSize).Select(e => Row(e, s, paused, positions)).ToList();
    }

    private DownloadRowViewModel Row(DownloadEntry e, DownloadStatusSnapshot s, bool paused,
                                     Dictionary<Guid, int> positions)
    {
        var d = loc.Current.Player.Sync.Downloads;
        // Only downloading and waiting entries can show as paused.
        bool queuedOrActive = e.State is DownloadEntryState.Downloading or DownloadEntryState.Waiting;
        // Finished rows show their stream kind in the middle column. Failed rows show attempts as
        // "retries/max", except when no source exists, where it stays empty. All other rows get
        // the Why explanation.
        var row = new DownloadRowViewModel
        {
            Id = e.Id,
            Title = e.Title,
            Subtitle = e.Subtitle ?? "",
            IsAnnouncement = e.Kind == DownloadKind.Announcement,
            Middle = e.State switch
            {
                DownloadEntryState.Local => e.Kind == DownloadKind.Music ? d.Music : d.AnnouncementKind,
                DownloadEntryState.Failed => e.Failure == DownloadFailureReason.NoSource
                    ? ""
                    : string.Format(d.AttemptsFormat, e.RetryCount, s.MaxRetries),
                _ => Why(e, s.MaxRetries),
            },
            Size = FormatSize(e.SizeBytes),
            StatusText = e.State switch
            {
                DownloadEntryState.Local => e.DownloadedAt is { } at ? FormatMoment(at) : "",
                DownloadEntryState.Failed => FailureText(e.Failure),
                _ => paused
                    ? d.StatusPaused
                    : string.Format(d.StatusQueuedFormat, positions.GetValueOrDefault(e.Id)),
            },
            IsDownloading = !paused && e.State == DownloadEntryState.Downloading,
            IsQueued = !paused && e.State == DownloadEntryState.Waiting,
            IsPaused = paused && queuedOrActive,
            IsDone = e.State == DownloadEntryState.Local,
            IsFailed = e.State == DownloadEntryState.Failed,
            PercentFormatter = FormatPercent,
        };
        // When paused, the paused flag replaces the downloading and queued flags; finished and
        // failed flags do not depend on pause.
        return row;
    }

    // Postotak zaokružen naniže, kroz prevedeni oblik.
    public string FormatPercent(double percent)
        => string.Format(loc.Current.Player.Sync.Downloads.PercentFormat, (int)Math.Floor(percent));

    // Trenutak ljudskim jezikom.
    public string FormatMoment(DateTimeOffset at)
    {
        var t = loc.Current.Player.Sync.Downloads;
        // The date is compared in the clock's local time zone. Today and yesterday get relative
        // texts; older moments show day, month and time without a year.
        var local = TimeZoneInfo.ConvertTime(at, clock.LocalTimeZone);
        var today = clock.GetLocalNow().Date;
        string time = local.ToString("HH:mm", CultureInfo.InvariantCulture);
        if (local.Date == today)
            return string.Format(t.TodayAtFormat, time);
        if (local.Date == today.AddDays(-1))
            return string.Format(t.YesterdayAtFormat, time);
        return local.ToString("dd.MM HH:mm", CultureInfo.InvariantCulture);
    }

    // Proteklo razdoblje zaglavlja osvježivanja i sinkronizacije.
    public string FormatAgo(DateTimeOffset at)
    {
        var a = loc.Current.Player.Sync.TimeAgo;
        // A time in the future gives a negative span and shows as "just now". Each unit is
        // truncated, so 90 minutes reads as 1 hour and 47 hours as 1 day.
        var span = clock.GetUtcNow() - at;
        if (span.TotalSeconds < 60) return a.JustNow;
        if (span.TotalMinutes < 60) return string.Format(a.MinFormat, (int)span.TotalMinutes);
        if (span.TotalHours < 24) return string.Format(a.HourFormat, (int)span.TotalHours);
        return string.Format(a.DayFormat, (int)span.TotalDays);
    }

    // Ljudski oblik procijenjene duljine preostalog preuzimanja.
    public string FormatEta(double seconds)
    {
        var d = loc.Current.Player.Sync.Downloads;
        // Seconds are rounded up, and anything under a minute shows at least 1 second. For
        // example, 61 s becomes 2 minutes, and 3725 s becomes 1 hour and 2 minutes because the
        // minute remainder is truncated.
        long total = (long)Math.Ceiling(seconds);
        if (total < 60) return string.Format(d.EtaSecondsFormat, Math.Max(1, total));
        if (total < 3600) return string.Format(d.EtaMinutesFormat, (long)Math.Ceiling(total / 60.0));
        return string.Format(d.EtaHoursFormat, total / 3600, total % 3600 / 60);
    }

    /// <summary>
    /// Uses 1024-based steps with one decimal, so 1536 bytes gives 1.5 KB. The decimal separator
    /// follows the current culture, and values under 1024 stay as whole bytes.
    /// </summary>
    public static string FormatSize(long bytes)
    {
        if (bytes >= 1024L * 1024 * 1024)
            return $"{bytes / (1024.0 * 1024 * 1024):0.0} GB";
        if (bytes >= 1024L * 1024)
            return $"{bytes / (1024.0 * 1024):0.0} MB";
        if (bytes >= 1024)
            return $"{bytes / 1024.0:0.0} KB";
        return $"{bytes} B";
    }

    private DownloadsStreamCard Card(DownloadStreamStatus stream, long inFlight, string meta,
                                     string ofFormat, string remainingFormat)
    {
        var d = loc.Current.Player.Sync.Downloads;
        // Remaining work counts downloading plus waiting items. The stream is complete when the
        // stored count equals the total.
        int target = stream.Downloading + stream.Waiting;
        bool complete = stream.Local == stream.Total;
        // As in the header, the in-flight file counts as stored and is removed from the remaining
        // bytes, floored at zero.
        long local = stream.LocalBytes + inFlight;
        long remaining = Math.Max(0, stream.RemainingBytes - inFlight);
        return new DownloadsStreamCard(
            Meta: meta,
            LocalCount: stream.Local.ToString(CultureInfo.InvariantCulture),
            OfTotal: string.Format(ofFormat, stream.Total),
            Local: stream.Local, Downloading: stream.Downloading,
            Waiting: stream.Waiting, Failed: stream.Failed,
            LocalLegend: string.Format(d.LegendLocalFormat, stream.Local),
            DownloadingLegend: string.Format(d.LegendDownloadingFormat, stream.Downloading),
            WaitingLegend: string.Format(d.LegendWaitingFormat, stream.Waiting),
            FailedLegend: string.Format(d.LegendFailedFormat, stream.Failed),
            Rows:
            [
                new DownloadsStatRow(d.LocalSize,
                    complete ? FormatSize(local)
                             : string.Format(d.LocalOfSizeFormat, FormatSize(local), FormatSize(stream.TotalBytes))),
                new DownloadsStatRow(d.Remaining,
                    target > 0 ? string.Format(remainingFormat, target, FormatSize(remaining)) : d.None,
                    IsOk: target == 0),
                new DownloadsStatRow(d.Failed,
                    stream.Failed > 0 ? string.Format(d.FailedCountFormat, stream.Failed) : d.None,
                    IsOk: stream.Failed == 0, IsBad: stream.Failed > 0),
                new DownloadsStatRow(d.LastDownloaded,
                    stream.LastDownloadedAt is { } at ? FormatMoment(at) : d.Never),
            ]);
    }

    // Zaglavlje "Sad se preuzima".
    private (string Title, string File, string Sub, double Percent, string PercentText) Now(
        DownloadStatusSnapshot s, DownloadProgressInfo? music, DownloadProgressInfo? announcement)
    {
        var d = loc.Current.Player.Sync.Downloads;
        // The music report is preferred when both reports name a current file.
        var info = music?.CurrentFileName is not null ? music
            : announcement?.CurrentFileName is not null ? announcement : null;
        // Stavka se traži u redu po identifikatoru trenutne datoteke; bez nje se prikazuje prva u redu.
        var entry = info is not null && Guid.TryParse(info.CurrentFileName, out var id)
            ? s.Queue.FirstOrDefault(e => e.Id == id) : null;
        // When no queue entry matches the reported id, the first queued entry is shown instead.
        // This requires a non-empty queue.
        var shown = entry ?? s.Queue[0];

        // Music titles get their subtitle appended; announcements show the title alone.
        var title = shown.Subtitle is { Length: > 0 } && shown.Kind == DownloadKind.Music
            ? $"{shown.Title} · {shown.Subtitle}"
            : shown.Title;
        var kindText = shown.Kind == DownloadKind.Music ? d.Music : d.AnnouncementKind;
        var sub = string.Format(d.NowDownloadingSubFormat, kindText, Why(shown, s.MaxRetries));

        // Without a matched entry the heading reads as "next" with 0% and the starting text. A
        // matched entry only exists when info was non-null, which the null-forgiving operator
        // relies on.
        return entry is null
            ? (d.NowNext, title, sub, 0, d.NowStarting)
            : (d.NowDownloading, title, sub, info!.CurrentFilePercent,
               string.Format(d.NowDownloadingBytesFormat, FormatSize(info.CurrentFileBytes),
                             FormatSize(info.CurrentFileTotalBytes), FormatPercent(info.CurrentFilePercent)));
    }

    private string FailureText(DownloadFailureReason failure)
    {
        var d = loc.Current.Player.Sync.Downloads;
        // Reasons without their own text, including None, map to the generic failure text.
        return failure switch
        {
            DownloadFailureReason.NotFound => d.FailureNotFound,
            DownloadFailureReason.SizeMismatch => d.FailureSizeMismatch,
            DownloadFailureReason.NoSource => d.FailureNoSource,
            DownloadFailureReason.Stalled => d.FailureStalled,
            DownloadFailureReason.ConnectionLost => d.FailureConnectionLost,
            DownloadFailureReason.ServerError => d.FailureServerError,
            _ => d.FailureOther
        };
    }

    // Kratko, emocionalno lišeno objašnjenje, uvijek napomenom iz podataka:
    // zahtjev za odmah i ponovo uhvaćeni imaju prednost pred mjestima iz rasporeda.
    private string Why(DownloadEntry entry, int maxRetries)
    {
        var d = loc.Current.Player.Sync.Downloads;
        // Retries are explained first. A known failure reason is included, and unlimited retries
        // omit the attempt count.
        if (entry.RetryCount > 0)
        {
            if (entry.Failure != DownloadFailureReason.None)
                return entry.RetriesWithoutLimit
                    ? string.Format(d.WhyRetryNoLimitFormat, FailureText(entry.Failure))
                    : string.Format(d.WhyRetryReasonFormat, entry.RetryCount, maxRetries, FailureText(entry.Failure));
            return string.Format(d.WhyRetryFormat, entry.RetryCount, maxRetries);
        }
        // Critical priority comes next, with separate texts for announcements and music.
        if (entry.Priority == DownloadPriority.Critical)
            return entry.Kind != DownloadKind.Music ? d.WhyAnnouncementNow : d.WhyNow;
        // Schedule starts are compared with the clock's local date: today and tomorrow get
        // relative texts, and any other day, past ones included, shows day, month and time.
        if (entry.ScheduleStart is not DateTime start) return d.WhyQueued;
        var today = clock.GetLocalNow().Date;
        string time = start.ToString("HH:mm", CultureInfo.InvariantCulture);
        if (start.Date == today) return string.Format(d.TodayAtFormat, time);
        if (start.Date == today.AddDays(1)) return string.Format(d.TomorrowAtFormat, time);
        return start.ToString("dd.MM HH:mm", CultureInfo.InvariantCulture);
    }
/// <summary>
/// In-flight bytes count only while the report names a current file; otherwise they are 0.
/// </summary>
private static long BytesInFlight(DownloadProgressInfo? info)
        => info?.CurrentFileName is not null ? info.CurrentFileBytes : 0;

    /// <summary>
    /// A missing report or negative speed counts as 0, so the combined speed is never negative.
    /// </summary>
    private static double Speed(DownloadProgressInfo? info)
        => Math.Max(0, info?.SpeedBytesPerSecond ?? 0);

    /// <summary>
    /// Returns the later of two times, or whichever one is set, or null when neither is set.
    /// </summary>
    private static DateTimeOffset? Latest(DateTimeOffset? a, DateTimeOffset? b)
        => a is { } x && b is { } y ? (x > y ? x : y) : a ?? b;
}
