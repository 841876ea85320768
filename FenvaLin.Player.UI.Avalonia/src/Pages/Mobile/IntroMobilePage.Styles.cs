using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;

namespace FenvaLin.Player.UI.Avalonia.Pages.Mobile
{
    /// <summary>
    /// The intro page's three style sheets, in the order the tree builder adds them: the two
    /// buttons, the copy and page dots, then the illustration shapes. Colours come from theme
    /// resources, so the page follows a theme switch.
    /// </summary>
    public partial class IntroMobilePage : UserControl
    {
        private static Styles CreateButtonStyles() => new()
        {
            Rule<Button>(x => x.OfType<Button>().Class("cta"),
                (Button.BackgroundProperty, Resource("BizAccentPrimary")),
                (Button.ForegroundProperty, Resource("BizTextOnAccent")),
                (Button.CornerRadiusProperty, new CornerRadius(14)),
                (Button.PaddingProperty, new Thickness(18, 14)),
                (Button.HorizontalAlignmentProperty, HorizontalAlignment.Stretch),
                (Button.HorizontalContentAlignmentProperty, HorizontalAlignment.Center),
                (Button.FontWeightProperty, FontWeight.SemiBold)),
            Rule<Button>(x => x.OfType<Button>().Class("ctaghost"),
                (Button.BackgroundProperty, Brushes.Transparent),
                (Button.ForegroundProperty, Resource("BizTextSecondary")),
                (Button.BorderThicknessProperty, new Thickness(0))),
        };

        private static Styles CreateCopyAndDotStyles() => new()
        {
            Rule<TextBlock>(x => x.OfType<TextBlock>().Class("introt"),
                (TextBlock.FontSizeProperty, 24d),
                (TextBlock.FontWeightProperty, FontWeight.Bold),
                (TextBlock.TextWrappingProperty, TextWrapping.Wrap),
                (TextBlock.TextAlignmentProperty, TextAlignment.Center),
                (TextBlock.ForegroundProperty, Resource("BizTextPrimary"))),
            Rule<TextBlock>(x => x.OfType<TextBlock>().Class("introd"),
                (TextBlock.FontSizeProperty, 14.5d),
                (TextBlock.TextWrappingProperty, TextWrapping.Wrap),
                (TextBlock.TextAlignmentProperty, TextAlignment.Center),
                (TextBlock.ForegroundProperty, Resource("BizTextSecondary"))),
            Rule<Border>(x => x.OfType<Border>().Class("dot"),
                (Border.WidthProperty, 7d),
                (Border.HeightProperty, 7d),
                (Border.CornerRadiusProperty, new CornerRadius(4)),
                (Border.BackgroundProperty, Resource("BizBorderStrong"))),
            Rule<Border>(x => x.OfType<Border>().Class("dot").Class("on"),
                (Border.WidthProperty, 20d),
                (Border.BackgroundProperty, Resource("BizAccentPrimary"))),
            Rule<Border>(x => x.OfType<Border>().Class("peek"),
                (Border.BackgroundProperty, Resource("BizBgSurfaceAlt")),
                (Border.CornerRadiusProperty, new CornerRadius(18)),
                (Border.OpacityProperty, 0.6d)),
            Rule<Border>(x => x.OfType<Border>().Class("artcard"),
                (Border.BackgroundProperty, Resource("BizBgSurface")),
                (Border.CornerRadiusProperty, new CornerRadius(22)),
                (Border.PaddingProperty, new Thickness(18))),
        };

        private static Styles CreateArtStyles() => new()
        {
            // Shapes that only carry a class keep their builder's colours; these give the accents.
            Rule<Shape>(x => x.Is<Shape>().Class("a1ring"), (Shape.OpacityProperty, 0.5d)),
            Rule<Shape>(x => x.Is<Shape>().Class("a2glow"), (Shape.OpacityProperty, 0.35d)),
            Rule<Shape>(x => x.Is<Shape>().Class("a3link"), (Shape.OpacityProperty, 0.7d)),
        };

        private static Style Rule<T>(Func<Selector?, Selector> selector, params (AvaloniaProperty Property, object Value)[] setters)
        {
            var style = new Style(selector);
            foreach (var (property, value) in setters)
                style.Setters.Add(new Setter(property, value));
            return style;
        }

        private static DynamicResourceExtension Resource(string key) => new(key);
    }
}
