namespace FenvaLin.Player.Core.Audio;

/// <summary>What happens to a zone's audio when its block ends.</summary>
public enum BlockEndStop
{
    /// <summary>
    /// DropZone is the zero value, so an unset BlockEndStop means DropZone.
    /// </summary>
    DropZone,
    KeepMixer,
    FadeOut,
}
