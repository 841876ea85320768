/*
 * Abstract base record pairing a block's Text with its TopSpacing value.
 */
namespace FenvaLin.Player.UI.Avalonia.Models;

public abstract record MarkdownLiteBlock(
    string Text,
    double TopSpacing);
