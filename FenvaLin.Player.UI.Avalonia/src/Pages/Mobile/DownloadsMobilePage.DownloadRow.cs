// ════════════════════════════════════════════════════════════════════
//  FenvaLin.Player.UI.Avalonia/Pages/Mobile/DownloadsMobilePage.axaml.cs
//  다운로드 탭 — 각 항목은 제목 + 상태 칩, 보조 줄 두 개, 구분선.
// ════════════════════════════════════════════════════════════════════
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;

namespace FenvaLin.Player.UI.Avalonia.Pages.Mobile
{
    /// <summary>
    /// 모바일 셸의 "다운로드" 탭.
    /// 행 하나는 제목과 상태 칩(완료 / 일시정지 / 기타 중 하나)을 한 줄에 두고,
    /// 그 아래 보조 줄 두 개와 구분선을 낸다.
    /// </summary>
    public partial class DownloadsMobilePage : global::Avalonia.Controls.UserControl
    {
        /// <summary>
        /// Builds the Downloads tab of the mobile shell: the constructor loads the page markup, and
        /// a static helper assembles in code the visual tree for one download entry. Each row is a
        /// vertical stack of a padded body and a divider. The body holds a two-column header (the
        /// title plus a status chip) followed by two secondary text lines. Every text and
        /// visibility value comes from bindings resolved against the row's data context, so the
        /// helper keeps no state and each call returns a fresh tree.
        /// </summary>
        public DownloadsMobilePage() { InitializeComponent(); }

        /// <summary>다운로드 목록의 한 행을 만든다.</summary>
        private static Control BuildDownloadRow()
        {
            // The divider goes into root rather than body, so it sits outside the body's 9-pixel
            // top and bottom margins and its 3-pixel spacing.
            var root = new StackPanel();

            var body = new StackPanel
            {
                Spacing = 3,
                Margin = new Thickness(0, 9, 0, 9)
            };
            root.Children.Add(body);

            // The star column takes whatever width the Auto chip column leaves, so a long title
            // gives way to the chip instead of pushing it off the row.
            var header = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("*,Auto"),
                ColumnSpacing = 8
            };
            body.Children.Add(header);

            var title = new TextBlock();
            Grid.SetColumn(title, 0);
            title.Classes.Add("captxt");
            title.Bind(TextBlock.TextProperty, new Binding("Title"));
            header.Children.Add(title);

            // A plain Panel stacks its children in one cell, so the three bound flags alone decide
            // which chip shows, and chips overlap if more than one flag is true.
            var chips = new Panel { VerticalAlignment = VerticalAlignment.Center };
            Grid.SetColumn(chips, 1);
            header.Children.Add(chips);

            var doneChip = new TextBlock();
            doneChip.Classes.Add("st");
            doneChip.Classes.Add("ok");
            doneChip.Bind(Visual.IsVisibleProperty, new Binding("IsCompleted"));
            doneChip.Bind(TextBlock.TextProperty, new Binding("StatusText"));
            chips.Children.Add(doneChip);

            var pausedChip = new TextBlock();
            pausedChip.Classes.Add("st");
            pausedChip.Classes.Add("paused");
            pausedChip.Bind(Visual.IsVisibleProperty, new Binding("IsPaused"));
            pausedChip.Bind(TextBlock.TextProperty, new Binding("StatusText"));
            // Only the paused chip is capped at 170 and wraps, so a long paused status breaks onto
            // several lines instead of widening the Auto column and squeezing the title.
            pausedChip.MaxWidth = 170;
            pausedChip.TextWrapping = TextWrapping.Wrap;
            chips.Children.Add(pausedChip);

            var otherChip = new TextBlock();
            otherChip.Classes.Add("st");
            otherChip.Bind(Visual.IsVisibleProperty, new Binding("IsInProgress"));
            otherChip.Bind(TextBlock.TextProperty, new Binding("StatusText"));
            chips.Children.Add(otherChip);

            // Both secondary lines share one style class and are added to body, so the 3-pixel
            // spacing separates them from the header and from each other.
            var detailLine = new TextBlock();
            detailLine.Classes.Add("hlthstat");
            detailLine.Bind(TextBlock.TextProperty, new Binding("DetailText"));
            body.Children.Add(detailLine);

            var sourceLine = new TextBlock();
            sourceLine.Classes.Add("hlthstat");
            sourceLine.Bind(TextBlock.TextProperty, new Binding("SourceText"));
            body.Children.Add(sourceLine);

            var divider = new Border();
            divider.Classes.Add("hairline");
            root.Children.Add(divider);

            return root;
        }
    }
}
