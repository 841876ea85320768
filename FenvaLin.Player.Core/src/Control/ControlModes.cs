namespace FenvaLin.Player.Core.Control;

/// <summary>The control modes a device can run in.</summary>
public static class ControlModes
{
    /// <summary>
    /// These are plain string constants, not enum members; callers compare these exact spellings.
    /// </summary>
    public const string Central = "central";
    public const string OnSite = "on_site";
}
