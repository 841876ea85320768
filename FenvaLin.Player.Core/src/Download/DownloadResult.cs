/*
 * Immutable outcome: a success flag, an optional error, and the bytes transferred.
 */
namespace FenvaLin.Player.Core.Download;

public record DownloadResult(bool Success, string? Error, long BytesDownloaded);
