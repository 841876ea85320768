/*
 * Shows a list of markdown blocks through the Items element, rebuilding its item source whenever
 * Blocks or Culture changes. Heading text is upper-cased with the chosen culture, and every other
 * block passes through unchanged. The static converters turn bound values into Thickness values
 * for top spacing and rule lines.
 */
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Avalonia.Markup.Xaml;
using FenvaLin.Player.UI.Avalonia.Models;
using System.Globalization;
using FenvaLin.Player.Localization;

namespace FenvaLin.Player.UI.Avalonia.Controls;

public partial class MarkdownLiteView : UserControl
{
    public static readonly StyledProperty<IReadOnlyList<MarkdownLiteBlock>?> BlocksProperty =
        AvaloniaProperty.Register<MarkdownLiteView, IReadOnlyList<MarkdownLiteBlock>?>(nameof(Blocks));

    public static readonly StyledProperty<CultureInfo?> CultureProperty =
        AvaloniaProperty.Register<MarkdownLiteView, CultureInfo?>(nameof(Culture));

    public IReadOnlyList<MarkdownLiteBlock>? Blocks
    {
        get => GetValue(BlocksProperty);
        set => SetValue(BlocksProperty, value);
    }

    public CultureInfo? Culture
    {
        get => GetValue(CultureProperty);
        set => SetValue(CultureProperty, value);
    }

    public MarkdownLiteView()
    {
        InitializeComponent();
    }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        // Until Items is set, property changes are ignored rather than rebuilding into a null
        // element.
        if (Items is null)
        {
            return;
        }

        if (change.Property != BlocksProperty && change.Property != CultureProperty)
        {
            return;
        }

        Rebuild();
    }

    private void Rebuild()
    {
        var blocks = Blocks;
        // A null or empty list clears the item source, so blocks from an earlier value are not
        // left on screen.
        if (blocks is null || blocks.Count == 0)
        {
            Items.ItemsSource = null;
            return;
        }

        // If Culture is unset, the current UI culture is used for upper-casing.
        var culture = Culture ?? CultureInfo.CurrentUICulture;
        var projected = new List<MarkdownLiteBlock>(blocks.Count);
        foreach (var block in blocks)
        {
            // The with expression builds a new heading, so the bound Blocks list and its headings
            // keep their text.
            projected.Add(block is MarkdownLiteHeading heading
                ? heading with { Text = LanguageCulture.ToUpper(heading.Text, culture) }
                : block);
        }

        Items.ItemsSource = projected;
    }

    /// <summary>
    /// A top value of 8 gives a Thickness of (0, 8, 0, 0).
    /// </summary>
    public static readonly IValueConverter TopSpacingConverter =
        new FuncValueConverter<double, Thickness>(top => new Thickness(0, top, 0, 0));

    /// <summary>
    /// True gives a 1-unit top border; false gives zero thickness.
    /// </summary>
    public static readonly IValueConverter RuleThicknessConverter =
        new FuncValueConverter<bool, Thickness>(rule => rule ? new Thickness(0, 1, 0, 0) : default);

    public static readonly IValueConverter RulePaddingConverter =
        new FuncValueConverter<bool, Thickness>(rule => rule ? new Thickness(0, 12, 0, 0) : default);
}
