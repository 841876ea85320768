namespace FenvaLin.Player.Core.Control;

/// <summary>
/// What the player may do locally, pushed from the cloud.
/// </summary>
public sealed record ControlPolicy(
    string Mode,
    bool AnnouncementMuteVisible,
    string? PinHash,
    string? Version)
{
    /// <summary>The fail-safe reset, and what a player gets when the
    /// server hasn't answered yet: everything server-driven.</summary>
    public static readonly ControlPolicy Default = new("central", false, null, null);

    /// <summary>
    /// Exact, case-sensitive match; any other mode, including an unknown one, counts as not on
    /// site.
    /// </summary>
    public bool IsOnSite => Mode == "on_site";

    /// <summary>
    /// An empty string still counts as a PIN; only null means none.
    /// </summary>
    public bool HasPin => PinHash is not null;
}

/// <summary>
/// A PUT-acknowledged write the server hasn't got to yet, stored as the
/// operation and replayed through the ordinary PUT.
/// </summary>
[System.Text.Json.Serialization.JsonPolymorphic(TypeDiscriminatorPropertyName = "op")]
[System.Text.Json.Serialization.JsonDerivedType(typeof(LowerModeOp), "lower_mode")]
[System.Text.Json.Serialization.JsonDerivedType(typeof(SetPinOp), "set_pin")]
[System.Text.Json.Serialization.JsonDerivedType(typeof(RemovePinOp), "remove_pin")]
public abstract record PendingPolicyOp;

/// <summary>
/// PIN-gated mode lower. Only ever to a server-driven mode.
/// </summary>
public sealed record LowerModeOp(string PolicyVersion) : PendingPolicyOp;

/// <summary>
/// PIN set or change. <paramref name="CurrentPin"/> is null on a
/// central-mode set - no PIN exists to prove.
/// </summary>
public sealed record SetPinOp(string? CurrentPin, string NewPin, string LocalHash) : PendingPolicyOp;

/// <summary>PIN removal. Requires the current PIN, so <paramref name="CurrentPin"/> is required.</summary>
public sealed record RemovePinOp(string CurrentPin) : PendingPolicyOp;
