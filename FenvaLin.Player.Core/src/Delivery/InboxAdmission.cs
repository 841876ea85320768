namespace FenvaLin.Player.Core.Delivery;

/// <summary>
/// The result of storing an incoming message in the inbox.
/// </summary>
/// <param name="InboxId">The inbox row, to mark processed once the command finishes - null when running
/// untracked, in which case there is nothing to mark.</param>
/// <param name="IsDuplicate">Whether the message was already in the inbox</param>
public readonly record struct InboxAdmission(long? InboxId, bool IsDuplicate = false)
{
    /// <summary>A command already in the inbox - the work was done by the earlier run.</summary>
    public static readonly InboxAdmission Duplicate = new((long?)null, true);

    /// <summary>The inbox could not take it - running it untracked beats the player serving nothing.</summary>
    public static readonly InboxAdmission Untracked = new(null, false);
}
