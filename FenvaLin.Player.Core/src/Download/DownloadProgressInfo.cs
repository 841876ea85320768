/*
 * Immutable progress snapshot: file and byte totals, transfer speed, current file progress, and
 * whether disk space runs low.
 */
namespace FenvaLin.Player.Core.Download;

public record DownloadProgressInfo(
    string Type,
    int DownloadedFiles,
    int TotalFiles,
    long DownloadedBytes,
    long TotalBytes,
    double SpeedBytesPerSecond,
    string CurrentFileName,
    int CurrentFilePercent,
    long CurrentFileBytes,
    long CurrentFileTotalBytes,
    bool DiskSpaceLow);
