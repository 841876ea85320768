namespace FenvaLin.Player.Core.Activity;

/// <summary>
/// How many downloads failed for good, and how many are still waiting.
/// </summary>
public sealed record DownloadHealth(int Failed, int Pending);
