/*
 * Builds, in code, the control tree for a single download entry on the mobile downloads page. The
 * row's text, progress and visibility all come from bindings to named properties on the inherited
 * DataContext: Title, Subtitle, Detail, SizeText, Progress, ProgressText, StatusText, and boolean
 * flags such as IsDownloading or IsFailed. BuildDownloadRow lays out icon, texts and state in a
 * grid. Two helpers build the repeated pieces: icon badges and status lines, each shown only while
 * its flag is true.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using FenvaLin.Player.Core.Download;
using FenvaLin.Player.Core.Playback;
using FenvaLin.Player.UI.Avalonia.Controls;
using FenvaLin.Player.UI.Avalonia.ViewModels;

namespace FenvaLin.Player.UI.Avalonia.Pages.Mobile
{
    public partial class DownloadsMobilePage : UserControl
    {
        public DownloadsMobilePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each call returns a new, unshared tree. The binding paths are relative, so the values
        /// resolve against whatever DataContext the row ends up with.
        /// </summary>
        private static Control BuildDownloadRow()
        {
            var row = new StackPanel();

            // The Auto columns size to the icon and the state block, and the star column gives the
            // texts the remaining width. Long titles are therefore trimmed with an ellipsis
            // instead of squeezing the state column.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
                ColumnSpacing = 11,
                Margin = new Thickness(0, 9, 0, 9)
            };
            row.Children.Add(grid);

            // Kind icon
            var iconHost = new Panel { VerticalAlignment = VerticalAlignment.Center };
            // All three icons share this one Panel cell and overlap. Their visibility bindings
            // pick which one appears; if IsFailed and IsMusic are both true, both render on top of
            // each other.
            Grid.SetColumn(iconHost, 0);
            iconHost.Children.Add(CreateCapIcon("accent", "music", "IsMusic"));
            iconHost.Children.Add(CreateCapIcon("warn", "megaphone", "IsAnnouncement"));
            iconHost.Children.Add(CreateCapIcon("failicon", "alert-triangle", "IsFailed"));
            grid.Children.Add(iconHost);

            // Title and details
            var texts = new StackPanel
            {
                Spacing = 2,
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(texts, 1);

            var title = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis };
            title.Classes.Add("captxt");
            title.Bind(TextBlock.TextProperty, new Binding("Title"));
            texts.Children.Add(title);

            var subtitle = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis };
            subtitle.Classes.Add("hlthstat");
            subtitle.Bind(TextBlock.TextProperty, new Binding("Subtitle"));
            texts.Children.Add(subtitle);

            // Detail wraps onto at most two lines, and any further text is cut with an ellipsis.
            var detail = new TextBlock
            {
                TextWrapping = TextWrapping.Wrap,
                MaxLines = 2,
                TextTrimming = TextTrimming.CharacterEllipsis
            };
            detail.Classes.Add("hlthstat");
            detail.Bind(TextBlock.TextProperty, new Binding("Detail"));
            texts.Children.Add(detail);

            grid.Children.Add(texts);

            // Size, progress and state
            var state = new StackPanel
            {
                Spacing = 2,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right
            };
            Grid.SetColumn(state, 2);

            var size = new TextBlock { TextAlignment = TextAlignment.Right };
            size.Classes.Add("rowvalue");
            size.Bind(TextBlock.TextProperty, new Binding("SizeText"));
            state.Children.Add(size);

            var progressPanel = new StackPanel { Spacing = 3 };
            // The bar and its percentage text are shown only while IsDownloading is true.
            progressPanel.Bind(Visual.IsVisibleProperty, new Binding("IsDownloading"));

            // With a range of 0 to 100, Progress is read as a percentage; a value of 42 fills 42%
            // of the fixed 64-pixel bar. Setting MinWidth to 0 stops a styled minimum width from
            // overriding that width.
            var progress = new ProgressBar
            {
                Width = 64,
                MinWidth = 0,
                Minimum = 0,
                Maximum = 100
            };
            progress.Classes.Add("dlbar");
            progress.Bind(ProgressBar.ValueProperty, new Binding("Progress"));
            progressPanel.Children.Add(progress);

            var progressText = new TextBlock();
            progressText.Classes.Add("st");
            progressText.Classes.Add("active");
            progressText.Bind(TextBlock.TextProperty, new Binding("ProgressText"));
            progressPanel.Children.Add(progressText);

            state.Children.Add(progressPanel);

            // All four status lines bind the same StatusText. Only the line whose flag is true is
            // visible, and its style class sets the look; the queued line has no extra class.
            state.Children.Add(CreateStatusText(null, "IsQueued"));
            state.Children.Add(CreateStatusText("paused", "IsPaused"));
            state.Children.Add(CreateStatusText("ok", "IsCompleted"));

            var failed = CreateStatusText("bad", "IsFailed");
            // Failure messages can be long, so this line wraps within 130 pixels instead of
            // widening the state column.
            failed.MaxWidth = 130;
            failed.TextWrapping = TextWrapping.Wrap;
            state.Children.Add(failed);

            grid.Children.Add(state);

            // The hairline under the grid separates one row from the next.
            var hairline = new Border();
            hairline.Classes.Add("hairline");
            row.Children.Add(hairline);

            return row;
        }

        /// <summary>
        /// Stacks the shared "capicon" class with the given style class, so each badge keeps a
        /// common shape but its own colour styling.
        /// </summary>
        private static Border CreateCapIcon(string styleClass, string iconName, string visibleProperty)
        {
            var border = new Border();
            border.Classes.Add("capicon");
            border.Classes.Add(styleClass);
            border.Bind(Visual.IsVisibleProperty, new Binding(visibleProperty));
            border.Child = new BizIcon
            {
                IconName = iconName,
                Size = 14,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            return border;
        }

        private static TextBlock CreateStatusText(string? styleClass, string visibleProperty)
        {
            var text = new TextBlock();
            text.Classes.Add("st");
            // A null class leaves only the base "st" look.
            if (styleClass != null)
            {
                text.Classes.Add(styleClass);
            }
            text.Bind(Visual.IsVisibleProperty, new Binding(visibleProperty));
            text.Bind(TextBlock.TextProperty, new Binding("StatusText"));
            return text;
        }
    }
}
