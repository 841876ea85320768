/*
 * Defines the player's two tabs, Downloads and System, as an enum.
 */
namespace FenvaLin.Player.Host.Shell;

public enum PlayerTab { Downloads, System }
