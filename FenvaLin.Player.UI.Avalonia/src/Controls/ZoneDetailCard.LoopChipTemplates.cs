/*
 * Builds in code the controls a zone detail card uses to show chips. A wrapping panel holds the
 * chips, and each chip binds its number badge, name and speaker icon to an item's Number, Name and
 * IsActive. A vertical panel holds the details. Each builder returns a new control tree and keeps
 * no shared state, so every call gives independent controls.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;

namespace FenvaLin.Player.UI.Avalonia.Controls
{
    public partial class ZoneDetailCard : UserControl
    {
        private static class ZoneTemplates
        {
            public static Control BuildChipsPanel()
            {
                var panel = new WrapPanel();
                // Spacing is set at template priority, so a local value set later on the panel
                // still takes precedence.
                panel.SetValue(WrapPanel.ItemSpacingProperty, 6d, BindingPriority.Template);
                panel.SetValue(WrapPanel.LineSpacingProperty, 6d, BindingPriority.Template);
                return panel;
            }

            public static Control BuildChip()
            {
                var chip = new Border();
                chip.Classes.Add("np-lchip");
                // The "on" class tracks the item's IsActive, so styles for np-lchip.on can mark
                // the active chip.
                chip.BindClass("on", new Binding("IsActive"), null);

                var row = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Spacing = 6d
                };
                chip.Child = row;

                var badge = new Border();
                row.Children.Add(badge);
                badge.Classes.Add("np-lchip-n");
                badge.Width = 18d;
                badge.Height = 18d;
                // A 999 radius on an 18 by 18 box draws the badge as a circle.
                badge.CornerRadius = new CornerRadius(999d, 999d, 999d, 999d);

                var number = new TextBlock();
                badge.Child = number;
                number.Bind(TextBlock.TextProperty, new Binding("Number"));
                number.FontSize = 10.5;
                number.FontWeight = FontWeight.Bold;
                number.HorizontalAlignment = HorizontalAlignment.Center;
                number.VerticalAlignment = VerticalAlignment.Center;

                var name = new TextBlock();
                row.Children.Add(name);
                name.Bind(TextBlock.TextProperty, new Binding("Name"));
                name.FontSize = 12d;
                name.VerticalAlignment = VerticalAlignment.Center;
                name.TextTrimming = TextTrimming.CharacterEllipsis;
                // Names wider than 180 are cut and end with an ellipsis, which keeps each chip
                // compact in the wrap panel.
                name.MaxWidth = 180d;

                var icon = new BizIcon();
                row.Children.Add(icon);
                icon.IconName = "volume-2";
                icon.Size = 12d;
                icon.VerticalAlignment = VerticalAlignment.Center;
                // A resource observable updates the icon colour whenever the BizAccentPrimary
                // resource changes.
                icon.Bind(BizIcon.ForegroundProperty, icon.GetResourceObservable("BizAccentPrimary"));
                // The icon shows only while IsActive is true, which is the same condition that
                // adds the "on" class.
                icon.Bind(Visual.IsVisibleProperty, new Binding("IsActive"));

                return chip;
            }

            public static Control BuildDetailsPanel()
            {
                var panel = new StackPanel();
                // Detail rows are spaced 4 apart, set at the same template priority as the chip
                // panel's spacing.
                panel.SetValue(StackPanel.SpacingProperty, 4d, BindingPriority.Template);
                return panel;
            }
        }
    }
}
