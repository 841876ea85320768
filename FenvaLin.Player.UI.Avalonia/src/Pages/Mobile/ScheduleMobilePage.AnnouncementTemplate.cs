/*
 * Builds one announcement list item in code, with each displayed value bound by property name to
 * the item's inherited data context. A bordered vertical stack holds a two-column header, then a
 * title line, then a horizontal row of tags. The header puts a wrapping caption on the left and a
 * top-aligned marker on the right, where a next-label and a badge each show only when their Has
 * flag is true. Style classes turn on and off with IsOff and IsToday.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;

namespace FenvaLin.Player.UI.Avalonia.Pages.Mobile
{
    public partial class ScheduleMobilePage : UserControl
    {
        /// <summary>
        /// Reads no instance state and returns a new tree on each call.
        /// </summary>
        private static Control BuildAnnouncementItem()
        {
            var root = new Border();
            root.Classes.Add("ann");
            // The "off" class is present only while IsOff is true, so styles can restyle the whole
            // item from the root.
            root.BindClass("off", new Binding("IsOff"), null);

            var stack = new StackPanel { Spacing = 7 };
            root.Child = stack;

            var header = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("*,Auto"),
                ColumnSpacing = 10
            };
            stack.Children.Add(header);

            var caption = new TextBlock { TextWrapping = TextWrapping.Wrap };
            caption.Classes.Add("captxt");
            Grid.SetColumn(caption, 0);
            caption.Bind(TextBlock.TextProperty, new Binding("Caption"));
            header.Children.Add(caption);

            // A Panel stacks its children in the same cell, so if the next-label and the badge are
            // both visible they overlap.
            var marker = new Panel { VerticalAlignment = VerticalAlignment.Top };
            Grid.SetColumn(marker, 1);
            header.Children.Add(marker);

            var next = new Border();
            next.Classes.Add("ann-next");
            next.BindClass("today", new Binding("IsToday"), null);
            next.Bind(Visual.IsVisibleProperty, new Binding("HasNextLabel"));
            marker.Children.Add(next);

            var nextText = new TextBlock();
            nextText.Bind(TextBlock.TextProperty, new Binding("NextLabel"));
            next.Child = nextText;

            var badge = new ContentControl();
            badge.Bind(ContentControl.ContentProperty, new Binding("Badge"));
            badge.Bind(Visual.IsVisibleProperty, new Binding("HasBadge"));
            marker.Children.Add(badge);

            var title = new TextBlock { Margin = new Thickness(0) };
            title.Classes.Add("strowh");
            title.Bind(TextBlock.TextProperty, new Binding("Title"));
            stack.Children.Add(title);

            var tags = new ItemsControl();
            tags.Bind(ItemsControl.ItemsSourceProperty, new Binding("Tags"));
            // Margin -3 lets the tag row reach 3 units past the stack on every side, and Spacing
            // -3 makes neighbouring tags overlap by 3 units.
            tags.Margin = new Thickness(-3);
            tags.ItemsPanel = new FuncTemplate<Panel?>(() => new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = -3
            });
            stack.Children.Add(tags);

            return root;
        }
    }
}
