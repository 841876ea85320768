/*
 * Reflows the activity screen to its current width. Each SizeChanged passes the new width to
 * ApplyLayout, which checks it against two thresholds. Grid definitions and child cells are
 * rebuilt only when a threshold is crossed. Both flags start null, so the first size event applies
 * both layouts.
 */
using Avalonia.Controls;

namespace FenvaLin.Player.UI.Avalonia.Controls
{
    /// <summary>The dark activity screen content. Its layout adapts to the available width
    /// at two independent breakpoints.</summary>
    public partial class ActivityContent : UserControl
    {
        public const double NarrowWidth = 1036d;
        public const double CompactWidth = 796d;   // < -> single-column stack
        private bool? _narrow;
        private bool? _compact;

        public ActivityContent()
        {
            InitializeComponent();
            SizeChanged += (_, e) => ApplyLayout(e.NewSize.Width);
        }

        /// <summary>Independently evaluated breakpoints (the status|broadcast rule + the head/stack collapse).</summary>
        private void ApplyLayout(double width)
        {
            // A width of exactly 1036 counts as wide, and 1000 counts as narrow.
            var narrow = width < NarrowWidth;
            if (narrow != _narrow)
            {
                _narrow = narrow;
                // When wide, the cards split 5:7 around an 18-pixel gap column. When narrow,
                // BroadcastCard moves below them, past an 18-pixel spacer row.
                Cards.ColumnDefinitions = narrow ? new ColumnDefinitions("*") : new ColumnDefinitions("5*,18,7*");
                Cards.RowDefinitions = narrow ? new RowDefinitions("Auto,18,Auto") : new RowDefinitions("Auto");
                Grid.SetColumn(BroadcastCard, narrow ? 0 : 2);
                Grid.SetRow(BroadcastCard, narrow ? 2 : 0);
            }

            // This check is independent of the first one, so a width of 900 is narrow but not
            // compact.
            var compact = width < CompactWidth;
            if (compact != _compact)
            {
                _compact = compact;
                // Toggles the "compact" style class so that styles can react to the same
                // breakpoint.
                Root.Classes.Set("compact", compact);
                FeedHead.ColumnDefinitions = compact ? new ColumnDefinitions("*") : new ColumnDefinitions("*,Auto");
                FeedHead.RowDefinitions = compact ? new RowDefinitions("Auto,12,Auto") : new RowDefinitions("Auto");
                Grid.SetColumn(FeedFilters, compact ? 0 : 1);
                Grid.SetRow(FeedFilters, compact ? 2 : 0);
                // In compact mode, both outer columns shrink to zero width and the middle column
                // takes the full width.
                AxisRow.ColumnDefinitions = compact ? new ColumnDefinitions("0,*,0") : new ColumnDefinitions("100,*,186");
                FilterRow.ColumnDefinitions = compact ? new ColumnDefinitions("*,*,*,*") : new ColumnDefinitions("Auto,Auto,Auto,Auto");
                PageHead.ColumnDefinitions = compact ? new ColumnDefinitions("*") : new ColumnDefinitions("*,Auto");
                PageHead.RowDefinitions = compact ? new RowDefinitions("Auto,12,Auto") : new RowDefinitions("Auto");
                Grid.SetColumn(ZoneSelector, compact ? 0 : 1);
                Grid.SetRow(ZoneSelector, compact ? 2 : 0);
            }
        }
    }
}
