/*
 * The numeric values set the queue order, so Retry sorts last, after Low.
 */
namespace FenvaLin.Player.Core.Download;

/// <summary>
/// Queue priority - lower value downloads first.
/// </summary>
public enum DownloadPriority
{
    Critical = 0,
    High = 1,
    Normal = 2,
    Low = 3,
    Retry = 4
}
