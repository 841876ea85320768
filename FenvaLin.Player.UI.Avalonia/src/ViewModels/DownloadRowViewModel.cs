using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FenvaLin.Player.Localization;

namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>Bindable download row. Identity (Id) and display strings are init-only for callers.</summary>
public sealed class DownloadRowViewModel : ObservableObject
{
    private         Guid   _id;
    private         bool   _isAnnouncement;
    private         bool   _isDownloading;
    private         bool   _isQueued;
    private         bool   _isPaused;
    private         bool   _isDone;
    private         bool   _isFailed;
    private double _filePercent;

    public required Guid   Id                  { get => _id;             init => _id = value; }
    public required string Title               { get => _title;          init => _title = value; }
    public required string Subtitle            { get => _subtitle;       init => _subtitle = value; }
    public required bool   IsAnnouncement      { get => _isAnnouncement; init => _isAnnouncement = value; }
    public required string Middle              { get => _middle;         init => _middle = value; }
    public required string Size                { get => _size;           init => _size = value; }
    public required string StatusText          { get => _statusText;     init => _statusText = value; }
    public          bool   IsQueued            { get => _isQueued;       init => _isQueued = value; }
    public          bool   IsPaused            { get => _isPaused;       init => _isPaused = value; }
    public          bool   IsDone              { get => _isDone;         init => _isDone = value; }
    public          bool   IsFailed            { get => _isFailed;       init => _isFailed = value; }
    /// <summary>
    /// A failed row shows neither icon, because both of these are false whenever IsFailed is true.
    /// </summary>
    public          bool   IsMusic             => !_isAnnouncement && !_isFailed;
    public          bool   IsAnnouncementIcon => _isAnnouncement && !_isFailed;

    /// <summary>Whether the row is currently downloading.</summary>
    public bool IsDownloading
    {
        get => _isDownloading;
        init => _isDownloading = value;
    }

    /// <summary>Reports in-flight download state without committing an unrelated row field.</summary>
    /// <param name="inFlight">Row moved into the downloading bin (<see langword="false" /> when
    /// it left).</param>
    /// <param name="percent">Reported 0–100 progress; ignored once it leaves.</param>
    /// <remarks>Drops, instead of artificially resurrecting, state in another bin, so a callback that
    /// raced a Reconcile never lifts an already-finished row. Participates in change
    /// notification; unlike the init-only list fields.</remarks>
    public void SetInFlight(
        bool   inFlight,
        double percent = 0)
    {
        // A row that is neither downloading nor queued ignores the call, so a late progress report
        // cannot put it back in flight.
        if (!_isDownloading && !_isQueued)
        {
            return;
        }
        if (_isDownloading != inFlight)
        {
            _isDownloading = inFlight;
            // Leaving flight always puts the row back in queued, not done.
            _isQueued      = !inFlight;
            RaisePropertyChanged(nameof(IsDownloading));
            RaisePropertyChanged(nameof(IsQueued));
        }
        // The percent is kept as it was, not reset, when the row leaves flight.
        if (inFlight)
        {
            FilePercent = percent;
        }
    }
    public double FilePercent
    {
        get => _filePercent;
        set
        {
            if (SetField(ref _filePercent, value, nameof(FilePercent)))
            {
                RaisePropertyChanged(nameof(FilePercentText));
            }
        }
    }

    /// <summary>Formats the file percent for display.</summary>
    public Func<double, string>? PercentFormatter { get; init; }

    public string FilePercentText => PercentFormatter?.Invoke(_filePercent) ?? "";

    /// <summary>Copies every field of <paramref name="next" />, raising only
    /// what changed. Icon is derived from announcement flag + failed state.</summary>
    private void Take(DownloadRowViewModel next)
    {
        // Id changes here only when called from ReuseInPlace, which pairs rows by position.
        // Reconcile calls Take only on rows with matching ids.
        SetField(ref _id, next._id, nameof(Id));
        SetField(ref _title, next._title, nameof(Title));
        SetField(ref _subtitle, next._subtitle, nameof(Subtitle));
        SetField(ref _middle, next._middle, nameof(Middle));
        SetField(ref _size, next._size, nameof(Size));
        SetField(ref _statusText, next._statusText, nameof(StatusText));
        SetField(ref _isDownloading, next._isDownloading, nameof(IsDownloading));
        SetField(ref _isQueued, next._isQueued, nameof(IsQueued));
        SetField(ref _isPaused, next._isPaused, nameof(IsPaused));
        SetField(ref _isDone, next._isDone, nameof(IsDone));
        bool flagsChanged = SetField(ref _isAnnouncement, next._isAnnouncement, nameof(IsAnnouncement));
        // The |= operator still runs this SetField even when the first one reported a change.
        flagsChanged      |= SetField(ref _isFailed, next._isFailed, nameof(IsFailed));
        // IsMusic and IsAnnouncementIcon have no backing field, so their changes are raised here.
        if (flagsChanged)
        {
            RaisePropertyChanged(nameof(IsMusic));
            RaisePropertyChanged(nameof(IsAnnouncementIcon));
        }
    }
    private string _title           = "";
    private string _subtitle        = "";
    private string _middle          = "";
    private string _size            = "";
    private string _statusText      = "";

    /// <summary>
    /// <para>Updates the bound collection to match the source list of download rows.</para>
    /// <para>Patches rows in place instead of rebuilding the collection, so progress bars and list scroll stay stable.</para>
    /// </summary>
    public static void Reconcile(
        ObservableCollection<DownloadRowViewModel> shown,
        IReadOnlyList<DownloadRowViewModel> next)
    {
        HashSet<Guid> shownIds = [.. shown.Select(r => r.Id)];
        // With no shared ids, rows are patched by position instead of diffed. This also covers an
        // empty shown list or an empty next list.
        if (!next.Any(r => shownIds.Contains(r.Id)))
        {
            ReuseInPlace(shown, next);
            return;
        }
        HashSet<Guid> nextIds  = [.. next.Select(r => r.Id)];
        // Walks backwards so that removals do not shift the indexes still to be visited.
        for (int index = shown.Count - 1; index >= 0; index--)
        {
            if (!nextIds.Contains(shown[index].Id))
            {
                shown.RemoveAt(index);
            }
        }
        // After each step, shown[0..position] matches next[0..position] by id. For example, with
        // shown [A,B,C] and next [C,A,D]: B is removed, C is moved to 0, A is patched and D is
        // inserted, giving [C,A,D].
        for (int position = 0; position < next.Count; position++)
        {
            DownloadRowViewModel snapshot = next[position];
            if (position < shown.Count && shown[position].Id == snapshot.Id)
            {
                shown[position].Take(snapshot);
                continue;
            }
            // Earlier positions are already settled, so the search starts after the current one.
            int found = IndexOf(shown, snapshot.Id, position + 1);
            if (found < 0)
            {
                // The snapshot instance itself joins the collection and is the object patched
                // later.
                shown.Insert(position, snapshot);
                continue;
            }
            // Move keeps the existing row instance, so its bindings and progress survive.
            shown.Move(found, position);
            shown[position].Take(snapshot);
        }
        // Rows left past next.Count matched no position, such as a second row with a repeated id.
        while (shown.Count > next.Count)
        {
            shown.RemoveAt(shown.Count - 1);
        }
    }

    /// <summary>No shared ids: patch whatever already exists in place,
    /// add or remove at the ends only.</summary>
    private static void ReuseInPlace(
        ObservableCollection<DownloadRowViewModel> shown,
        IReadOnlyList<DownloadRowViewModel>        next)
    {
        int minimum = Math.Min(shown.Count, next.Count);
        for (int position = 0; position < minimum; position++)
        {
            // Each kept row takes another download's Id and data. For example, with 3 shown and 5
            // next, 3 rows are patched and 2 are appended.
            shown[position].Take(next[position]);
            shown[position].FilePercent = next[position].FilePercent;
        }
        while (shown.Count > next.Count)
        {
            shown.RemoveAt(shown.Count - 1);
        }
        for (int position = minimum; position < next.Count; position++)
        {
            shown.Add(next[position]);
        }
    }

    private static int IndexOf(
        ObservableCollection<DownloadRowViewModel> rows,
        Guid                                       id,
        int                                        from)
    {
        for (int position = from; position < rows.Count; position++)
        {
            if (rows[position].Id == id)
            {
                return position;
            }
        }
        return -1;
    }
}
