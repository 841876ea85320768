namespace FenvaLin.Player.Core.Control;

/// <summary>
/// One row of a zone's playback queue (past / current / coming next) with the
/// track number and the icon presented alongside. <c>Number</c> and <c>Icon</c>
/// are null for rows without one.
/// </summary>
public sealed record QueueLine(
    QueueLineKind Kind,
    string? Number,
    string? Icon,
    string Title,
    string? Sub)
{
    /// <summary>
    /// Null and empty both count as no subtitle; Number and Icon count as missing only when null,
    /// so an empty string there still counts as present.
    /// </summary>
    public bool HasSub => !string.IsNullOrEmpty(Sub);
    /// <summary>Separator plus subtitle, empty without one - so the row is one plain concatenation.</summary>
    public string SubText => HasSub ? " · " + Sub : string.Empty;
    public bool HasNumber => Number is not null;
    public bool HasIcon => Icon is not null;
    public bool IsPast => Kind == QueueLineKind.Past;
    public bool IsCurrent => Kind == QueueLineKind.Current;
}
