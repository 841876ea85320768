/*
 * Builds the intro page's visual tree in code: a themed background around a four-row grid holding
 * a skip button, an illustration carousel, stacked title and description blocks, and a footer with
 * page dots and the main button. Every control that the rest of the class uses is kept in a field
 * and registered by name in one name scope, which is attached to the page and completed only after
 * the whole tree exists. The three illustrations are fixed 240×150 canvases made of shapes whose
 * colours are bound to theme resources, so they follow theme changes. Only the first slide's art
 * and copy start out shown. Many shapes carry class names (a1cone, a2packet, k1, s1 and so on)
 * that page styles can target.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Layout;
using Avalonia.Media;
using Path = Avalonia.Controls.Shapes.Path;

namespace FenvaLin.Player.UI.Avalonia.Pages.Mobile
{
    public partial class IntroMobilePage : UserControl
    {
        /// <summary>
        /// Each field is assigned once while the tree is built, and the same object is registered
        /// in the name scope under the field's name.
        /// </summary>
        private Grid ContentRoot;
        private Button SkipButton;
        private Border PeekLeft;
        private Panel ArtStage;
        private Viewbox Art1Host;
        private Canvas Art1;
        private Viewbox Art2Host;
        private Canvas Art2;
        private Viewbox Art3Host;
        private Canvas Art3;
        private Border PeekRight;
        private Panel CopyStage;
        private StackPanel Copy1;
        private StackPanel Copy2;
        private StackPanel Copy3;
        private TextBlock Title1;
        private TextBlock Body1;
        private TextBlock Title2;
        private TextBlock Body2;
        private TextBlock Title3;
        private TextBlock Body3;
        private Border Dot1;
        private Border Dot2;
        private Border Dot3;
        private Button PrimaryButton;

        /// <summary>
        /// Adds the three page styles, then builds rows 0–3 (skip button, carousel, copy, footer)
        /// inside a Border whose background follows the BizBgPrimary resource. Every Named call
        /// must run before nameScope.Complete, because a completed scope takes no more
        /// registrations. The grid's "Auto,*,Auto,Auto" rows give the carousel whatever height the
        /// other three rows leave.
        /// </summary>
        private void InitializeComponent()
        {
            var nameScope = new NameScope();

            Styles.Add(CreateButtonStyles());
            Styles.Add(CreateCopyAndDotStyles());
            Styles.Add(CreateArtStyles());

            ContentRoot = Named(nameScope, new Grid
            {
                RowDefinitions = new RowDefinitions("Auto,*,Auto,Auto"),
                Margin = new Thickness(22, 10, 22, 26)
            }, "ContentRoot");

            var background = new Border { Child = ContentRoot };
            UseResource(background, Border.BackgroundProperty, "BizBgPrimary");
            Content = background;

            SkipButton = Named(nameScope, new Button { HorizontalAlignment = HorizontalAlignment.Right }, "SkipButton");
            SkipButton.Classes.Add("ctaghost");
            SkipButton.Click += OnSkip;
            Grid.SetRow(SkipButton, 0);
            ContentRoot.Children.Add(SkipButton);

            ContentRoot.Children.Add(BuildCarousel(nameScope));
            ContentRoot.Children.Add(BuildCopyStage(nameScope));
            ContentRoot.Children.Add(BuildFooter(nameScope));

            NameScope.SetNameScope(this, nameScope);
            nameScope.Complete();
        }

        /// <summary>
        /// Lays out the side peeks in the two Auto columns and the art card in the star column
        /// between them. This method assigns ArtStage before any AddArtHost call, because
        /// AddArtHost adds its host to that panel.
        /// </summary>
        private Grid BuildCarousel(INameScope nameScope)
        {
            var carousel = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
                ColumnSpacing = 10,
                Margin = new Thickness(0, 6, 0, 12)
            };
            // Row 1 is the star row of ContentRoot, so the carousel stretches to fill the free
            // height.
            Grid.SetRow(carousel, 1);

            PeekLeft = Named(nameScope, new Border(), "PeekLeft");
            PeekLeft.Classes.Add("peek");
            Grid.SetColumn(PeekLeft, 0);
            carousel.Children.Add(PeekLeft);

            ArtStage = Named(nameScope, new Panel(), "ArtStage");
            var card = new Border { Child = ArtStage };
            card.Classes.Add("artcard");
            Grid.SetColumn(card, 1);
            carousel.Children.Add(card);

            // Each canvas is built first and then wrapped, so its name is registered before its
            // host's name.
            Art1 = BuildArt1(nameScope);
            Art1Host = AddArtHost(nameScope, "Art1Host", Art1, true);
            Art2 = BuildArt2(nameScope);
            Art2Host = AddArtHost(nameScope, "Art2Host", Art2, false);
            Art3 = BuildArt3(nameScope);
            Art3Host = AddArtHost(nameScope, "Art3Host", Art3, false);

            PeekRight = Named(nameScope, new Border(), "PeekRight");
            PeekRight.Classes.Add("peek");
            Grid.SetColumn(PeekRight, 2);
            carousel.Children.Add(PeekRight);

            return carousel;
        }

        /// <summary>
        /// A Uniform Viewbox scales the fixed 240×150 canvas to fit the card without changing its
        /// shape. Hidden hosts use IsVisible = false, so they take no part in layout, unlike the
        /// copy blocks.
        /// </summary>
        private Viewbox AddArtHost(INameScope nameScope, string name, Canvas art, bool visible)
        {
            var host = Named(nameScope, new Viewbox { Stretch = Stretch.Uniform, Child = art }, name);
            if (!visible)
            {
                host.IsVisible = false;
            }
            ArtStage.Children.Add(host);
            return host;
        }

        private Canvas BuildArt1(INameScope nameScope)
        {
            // Every shape below is placed in this 240-by-150 coordinate space.
            var art = Named(nameScope, new Canvas { Width = 240, Height = 150 }, "Art1");

            var body = AddRectangle(art, 14, 30, 66, 90, 14, "SetupArtBody");
            UseResource(body, Shape.StrokeProperty, "SetupArtLine");
            body.StrokeThickness = 2;

            // The three circles share one centre: 38 + 18/2 = 47 and 43.4 + 7.2/2 = 47, with y 52
            // in both cases.
            AddEllipse(art, 38, 43, 18, "SetupArtDeep");
            AddEllipse(art, 43.4, 48.4, 7.2, "BizTextTertiary");
            // This circle and the outer cone are concentric too: 26 + 42/2 = 47 and 34 + 26/2 =
            // 47, with centre y 90.
            AddEllipse(art, 26, 69, 42, "SetupArtDeep");

            var outerCone = AddEllipse(art, 34, 77, 26, "SetupArtMuted");
            outerCone.Classes.Add("a1cone");
            // A centre origin makes any scale the styles apply grow evenly around the circle's
            // middle.
            outerCone.RenderTransformOrigin = RelativePoint.Center;

            var innerCone = AddEllipse(art, 41, 84, 12, "BizAccentPrimary");
            innerCone.Classes.Add("a1cone");
            innerCone.RenderTransformOrigin = RelativePoint.Center;

            // The three rings share the same geometry and position and differ only in their r1, r2
            // and r3 classes. Their left-middle origin makes a scale spread outward from the edge
            // nearest the speaker.
            foreach (var ring in new[] { "r1", "r2", "r3" })
            {
                // The arc from (0,0) to (0,46) with radius 26 bulges about 26 − √(26² − 23²) ≈
                // 13.9 units, so stretching it into a 14×46 box barely distorts it.
                var path = AddStrokePath(art, 92, 60, 14, 46, "M0 0A26 26 0 0 1 0 46", "BizAccentPrimary", 3.5);
                path.Classes.Add("a1ring");
                path.Classes.Add(ring);
                path.Opacity = 0.42;
                path.RenderTransformOrigin = new RelativePoint(0, 0.5, RelativeUnit.Relative);
            }

            // The bars stand on one baseline at y 118 (for example 76 + 42 and 48 + 70) and sit 14
            // units apart. Each bar's bottom-centre origin makes a vertical scale grow upward from
            // that line.
            AddBar(art, 134, 76, 9, 42, 4.5, 0.55, "a1bar", "k1");
            AddBar(art, 148, 56, 9, 62, 4.5, 0.75, "a1bar", "k2");
            AddBar(art, 162, 82, 9, 36, 4.5, 0.6, "a1bar", "k3");
            AddBar(art, 176, 48, 9, 70, 4.5, null, "a1bar", "k4");
            AddBar(art, 190, 70, 9, 48, 4.5, 0.8, "a1bar", "k5");
            AddBar(art, 204, 60, 9, 58, 4.5, 0.65, "a1bar", "k6");
            AddBar(art, 218, 86, 9, 32, 4.5, 0.5, "a1bar", "k7");

            return art;
        }

        private Canvas BuildArt2(INameScope nameScope)
        {
            var art = Named(nameScope, new Canvas { Width = 240, Height = 150 }, "Art2");

            // Draws a window with a title bar line at y 43 and three small circles near its
            // top-left corner.
            var window = AddRectangle(art, 10, 26, 112, 98, 13, "SetupArtBody");
            UseResource(window, Shape.StrokeProperty, "SetupArtLine");
            window.StrokeThickness = 2;

            AddRectangle(art, 11, 43, 110, 2, 0, "SetupArtLine");

            AddEllipse(art, 21.2, 32.2, 5.6, "BizAccentPrimary");
            AddEllipse(art, 30.2, 32.2, 5.6, "BizTextTertiary");
            AddEllipse(art, 39.2, 32.2, 5.6, "BizTextTertiary");

            AddRectangle(art, 22, 56, 42, 8, 4, "BizAccentPrimary");
            AddRectangle(art, 22, 72, 88, 6, 3, "SetupArtFaint");
            AddRectangle(art, 22, 85, 66, 6, 3, "SetupArtFaint");
            AddRectangle(art, 22, 98, 80, 6, 3, "SetupArtFaint");

            // A null fill leaves this circle as an outline only. The inner dot shares its centre
            // at (104, 88).
            var toggle = AddEllipse(art, 97, 81, 14, null);
            UseResource(toggle, Shape.StrokeProperty, "SetupArtFaint");
            toggle.StrokeThickness = 2;

            AddEllipse(art, 101.4, 85.4, 5.2, "BizAccentPrimary");

            // Draws six 2×2 marks at x 126, 134 … 166 along y 74–76.
            for (var left = 126; left <= 166; left += 8)
            {
                AddRectangle(art, left, 74, 2, 2, 0, "SetupArtLine");
            }

            // The packet's vertical centre, 70 + 10/2 = 75, lines up with the dotted track.
            var packet = AddRectangle(art, 124, 70, 16, 10, 5, "BizAccentPrimary");
            packet.Classes.Add("a2packet");
            packet.RenderTransformOrigin = RelativePoint.Center;

            // The outline extends 4 units past the device on every side (172 vs 176, 60 vs 52). It
            // starts fully transparent, so it shows only if a style changes its opacity.
            var glow = AddRectangle(art, 172, 36, 60, 78, 19, null);
            glow.Classes.Add("a2glow");
            UseResource(glow, Shape.StrokeProperty, "BizAccentPrimary");
            glow.StrokeThickness = 2.5;
            glow.Opacity = 0;
            glow.RenderTransformOrigin = RelativePoint.Center;

            var device = AddRectangle(art, 176, 40, 52, 70, 15, "SetupArtDeep");
            UseResource(device, Shape.StrokeProperty, "SetupArtLine");
            device.StrokeThickness = 2;

            // These bars share a baseline at y 90, for example 60 + 30 and 54 + 36.
            AddBar(art, 187, 60, 6, 30, 3, 0.6, "a2bar", "m1");
            AddBar(art, 196, 54, 6, 36, 3, null, "a2bar", "m2");
            AddBar(art, 205, 58, 6, 32, 3, 0.8, "a2bar", "m3");
            AddBar(art, 214, 64, 6, 26, 3, 0.55, "a2bar", "m4");

            return art;
        }

        private Canvas BuildArt3(INameScope nameScope)
        {
            var art = Named(nameScope, new Canvas { Width = 240, Height = 150 }, "Art3");

            // The geometry's three circles and rounded base span exactly 0–103 by 0–67, so
            // Stretch.Fill into a 103×67 box leaves it undistorted. The F1 (nonzero) fill rule
            // makes the overlapping circles fill as one shape.
            var cloud = Place(art, new Path
            {
                Stretch = Stretch.Fill,
                Opacity = 0.4,
                Data = Geometry.Parse("F1 M0,39 a20,20 0 1,0 40,0 a20,20 0 1,0 -40,0                                             M25,27 a27,27 0 1,0 54,0 a27,27 0 1,0 -54,0                                             M67,41 a18,18 0 1,0 36,0 a18,18 0 1,0 -36,0                                             M13,41 A13,13 0 0 0 13,67 H89 A13,13 0 0 0 89,41 H13 Z")
            }, 68, 1, 103, 67);
            cloud.Classes.Add("a3cloud");
            UseResource(cloud, Shape.FillProperty, "SetupArtMuted");

            // This sub-canvas covers the whole art at its origin, so its children use the same
            // coordinates as the parent.
            var link = Place(art, new Canvas { Opacity = 0.12 }, 0, 0, 240, 150);
            link.Classes.Add("a3link");
            AddRectangle(link, 118, 72, 4, 4, 2, "BizAccentPrimary");
            AddRectangle(link, 118, 83, 4, 4, 2, "BizAccentPrimary");
            AddRectangle(link, 118, 94, 4, 2, 2, "BizAccentPrimary");

            // The cross's centre, (109 + 11, 75 + 9) = (120, 84), is the middle of the link marks
            // that span x 118–122 and y 72–96.
            var cut = AddStrokePath(art, 109, 75, 22, 18, "M0 0L22 18M22 0L0 18", "BizError", 4);
            cut.Classes.Add("a3cut");
            cut.RenderTransformOrigin = RelativePoint.Center;

            var tray = AddRectangle(art, 34, 100, 172, 46, 16, "SetupArtBody");
            UseResource(tray, Shape.StrokeProperty, "SetupArtLine");
            tray.StrokeThickness = 2;

            // The slots after the first are spaced 20 units apart inside the tray.
            var slots = new double[] { 56, 76, 96, 116, 136 };
            // Each slot first gets a faint track at 0.2 opacity.
            foreach (var left in slots)
            {
                var slot = AddRectangle(art, left, 110, 11, 27, 5.5, "BizAccentPrimary");
                slot.Opacity = 0.2;
            }

            // Then a full-opacity bar is drawn over each track with the same geometry, tagged s1
            // to s5 so styles can address each bar on its own.
            for (var i = 0; i < slots.Length; i++)
            {
                AddBar(art, slots[i], 110, 11, 27, 5.5, null, "a3bar", "s" + (i + 1));
            }

            var arrow = AddStrokePath(art, 165, 112, 14, 18, "M7 0V17M0 11L7 18L14 11", "BizTextTertiary", 2.6);
            arrow.StrokeJoin = PenLineJoin.Round;

            return art;
        }

        /// <summary>
        /// CopyStage is assigned before any AddCopy call, because AddCopy adds each block to it.
        /// </summary>
        private Panel BuildCopyStage(INameScope nameScope)
        {
            CopyStage = Named(nameScope, new Panel { Margin = new Thickness(2, 0, 2, 0) }, "CopyStage");
            Grid.SetRow(CopyStage, 2);

            Copy1 = AddCopy(nameScope, 1, true, out Title1, out Body1);
            Copy2 = AddCopy(nameScope, 2, false, out Title2, out Body2);
            Copy3 = AddCopy(nameScope, 3, false, out Title3, out Body3);

            return CopyStage;
        }

        /// <summary>
        /// Registers the block and its title and body as "Copy", "Title" and "Body" followed by the
        /// index. Hidden blocks get opacity 0 rather than being collapsed, so all three still take
        /// part in layout, and the shared panel sizes to the tallest of them.
        /// </summary>
        private StackPanel AddCopy(INameScope nameScope, int index, bool visible, out TextBlock title, out TextBlock body)
        {
            var copy = Named(nameScope, new StackPanel { VerticalAlignment = VerticalAlignment.Top }, "Copy" + index);
            if (!visible)
            {
                copy.Opacity = 0;
            }

            title = Named(nameScope, new TextBlock(), "Title" + index);
            title.Classes.Add("introt");
            copy.Children.Add(title);

            body = Named(nameScope, new TextBlock(), "Body" + index);
            body.Classes.Add("introd");
            copy.Children.Add(body);

            CopyStage.Children.Add(copy);
            return copy;
        }

        /// <summary>
        /// Stacks the page dots above the main button in the last grid row.
        /// </summary>
        private StackPanel BuildFooter(INameScope nameScope)
        {
            var footer = new StackPanel
            {
                Spacing = 18,
                Margin = new Thickness(0, 26, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
            Grid.SetRow(footer, 3);

            var dots = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 7,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            Dot1 = AddDot(nameScope, dots, "Dot1");
            // The "on" class marks the first page as the current one at start-up.
            Dot1.Classes.Add("on");
            Dot2 = AddDot(nameScope, dots, "Dot2");
            Dot3 = AddDot(nameScope, dots, "Dot3");
            footer.Children.Add(dots);

            PrimaryButton = Named(nameScope, new Button(), "PrimaryButton");
            PrimaryButton.Classes.Add("cta");
            PrimaryButton.Click += OnPrimary;
            footer.Children.Add(PrimaryButton);

            return footer;
        }

        private static Border AddDot(INameScope nameScope, StackPanel dots, string name)
        {
            var dot = Named(nameScope, new Border(), name);
            dot.Classes.Add("dot");
            dots.Children.Add(dot);
            return dot;
        }

        /// <summary>
        /// Sets Name and registers the element in the given scope, so both lookups find it. Each
        /// name must be unique within the scope.
        /// </summary>
        private static T Named<T>(INameScope nameScope, T element, string name) where T : StyledElement
        {
            element.Name = name;
            nameScope.Register(name, element);
            return element;
        }

        /// <summary>
        /// Binds the property to a resource observable instead of copying the value once, so the
        /// property updates when the resource for the key changes, such as on a theme switch.
        /// </summary>
        private static void UseResource(StyledElement element, AvaloniaProperty property, string key)
        {
            element.Bind(property, element.GetResourceObservable(key));
        }

        /// <summary>
        /// A Canvas does not stretch its children, so each shape gets an explicit size next to its
        /// left and top offsets.
        /// </summary>
        private static T Place<T>(Canvas canvas, T control, double left, double top, double width, double height) where T : Control
        {
            Canvas.SetLeft(control, left);
            Canvas.SetTop(control, top);
            control.Width = width;
            control.Height = height;
            canvas.Children.Add(control);
            return control;
        }

        /// <summary>
        /// A radius of 0 leaves the corners square. A null fill leaves the shape unfilled for
        /// outline-only use.
        /// </summary>
        private static Rectangle AddRectangle(Canvas canvas, double left, double top, double width, double height, double radius, string? fill)
        {
            var rectangle = Place(canvas, new Rectangle(), left, top, width, height);
            if (radius > 0)
            {
                rectangle.RadiusX = radius;
                rectangle.RadiusY = radius;
            }
            if (fill != null)
            {
                UseResource(rectangle, Shape.FillProperty, fill);
            }
            return rectangle;
        }

        /// <summary>
        /// One size sets both width and height, so the result is always a circle whose centre is
        /// (left + size/2, top + size/2).
        /// </summary>
        private static Ellipse AddEllipse(Canvas canvas, double left, double top, double size, string? fill)
        {
            var ellipse = Place(canvas, new Ellipse(), left, top, size, size);
            if (fill != null)
            {
                UseResource(ellipse, Shape.FillProperty, fill);
            }
            return ellipse;
        }

        /// <summary>
        /// Stretch.Fill scales the parsed geometry to the given box, so path coordinates only fix
        /// proportions. Round line caps soften the stroke ends.
        /// </summary>
        private static Path AddStrokePath(Canvas canvas, double left, double top, double width, double height, string data, string stroke, double thickness)
        {
            var path = Place(canvas, new Path
            {
                Stretch = Stretch.Fill,
                Data = Geometry.Parse(data),
                StrokeThickness = thickness,
                StrokeLineCap = PenLineCap.Round
            }, left, top, width, height);
            UseResource(path, Shape.StrokeProperty, stroke);
            return path;
        }

        /// <summary>
        /// Always fills with BizAccentPrimary. A null opacity keeps the default full opacity. The
        /// bottom-centre transform origin makes a vertical scale grow from the bar's base.
        /// </summary>
        private static Rectangle AddBar(Canvas canvas, double left, double top, double width, double height, double radius, double? opacity, params string[] classes)
        {
            var bar = AddRectangle(canvas, left, top, width, height, radius, "BizAccentPrimary");
            bar.Classes.AddRange(classes);
            if (opacity.HasValue)
            {
                bar.Opacity = opacity.Value;
            }
            bar.RenderTransformOrigin = new RelativePoint(0.5, 1, RelativeUnit.Relative);
            return bar;
        }
    }
}
