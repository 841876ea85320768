namespace FenvaLin.Player.Core.Download;

/// <summary>
/// What a HEAD pre-check learned of a remote file. <see cref="Skipped"/>: the server does not
/// answer HEAD, so there is nothing to judge by. Otherwise the answer's status, the size it
/// announced (null when none), or the error that kept an answer from coming.
/// </summary>
public sealed record RemoteFileCheck(bool Skipped, int? StatusCode = null, long? SizeBytes = null, string? Error = null)
{
    public static RemoteFileCheck Skip { get; } = new(true);

    public static RemoteFileCheck Answered(int statusCode, long? sizeBytes = null) => new(false, statusCode, sizeBytes);

    public static RemoteFileCheck Failed(string error) => new(false, Error: error);

    /// <summary>404 - the file is gone for good.</summary>
    public bool IsNotFound => StatusCode == 404;

    /// <summary>A 2xx answer; <see cref="SizeBytes"/> is then what the server says the file holds.</summary>
    public bool Succeeded => !Skipped && Error is null && StatusCode is >= 200 and < 300;

    /// <summary>
    /// The failure in the download error vocabulary (<see cref="DownloadRules"/>): "HTTP 404",
    /// "HTTP 503", or the transport error.
    /// </summary>
    public string DescribeFailure()
        => Error ?? (StatusCode is { } code ? DownloadRules.ServerErrorPrefix + code : "No answer");
}
