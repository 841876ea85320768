/*
 * Builds the whole mobile schedule page in code rather than markup. BuildLayout registers item
 * templates and styles on the page, then stacks a header, zone tabs and three cards in a vertical
 * panel that becomes the page content. Bindings start from the page's DataContext. Each card then
 * rebinds an inner panel's DataContext to a sub-object (Week, SelectedDay or Announcements).
 * Elements inside those panels reach page-level values through FromPage bindings whose paths begin
 * with "DataContext.". Each card shows skeleton bars while IsLoading is true. Its real content
 * appears only when the sub-object is non-null and ShowContent is true.
 */
using System;
using System.Runtime.Versioning;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Styling;
using FenvaLin.Player.UI.Avalonia.Controls;
using FenvaLin.Player.UI.Avalonia.Controls.Schedule;
using FenvaLin.Player.UI.Avalonia.ViewModels;

namespace FenvaLin.Player.UI.Avalonia.Pages.Mobile;

public partial class ScheduleMobilePage : UserControl
{
    private void BuildLayout()
    {
        // Registering the templates on the page lets any ItemsControl below it that has no
        // ItemTemplate resolve these item types by walking up the tree. The blocks list relies on
        // this for its items. The lambdas ignore both arguments because each created view takes
        // its item from its DataContext.
        DataTemplates.Add(new FuncDataTemplate<ScheduleDayChip>((_, _) => CreateDayChipView()));
        DataTemplates.Add(new FuncDataTemplate<ScheduleTag>((_, _) => CreateTagView()));
        DataTemplates.Add(new FuncDataTemplate<ScheduleBlockCard>((_, _) => CreateBlockCardView()));
        // Styles added later take precedence over earlier ones of equal specificity, so page
        // styles can override shared styles.
        Styles.Add(CreateSharedStyles());
        Styles.Add(CreatePageStyles());

        // The order of the Add calls below is the top-to-bottom order of the sections on screen.
        var page = new StackPanel();
        page.Classes.Add("pg");
        page.Children.Add(BuildHeader());
        page.Children.Add(BuildZoneTabs());
        page.Children.Add(BuildWeekCard());
        page.Children.Add(BuildBlocksCard());
        page.Children.Add(BuildAnnouncementsCard());
        Content = page;
    }

    /// <summary>
    /// Resolves against the DataContext inherited by the element it is applied to, so the same path
    /// means different things inside a card whose DataContext was rebound.
    /// </summary>
    private static Binding Path(string path) => new Binding(path);

    /// <summary>
    /// Walks up to the nearest enclosing UserControl and binds from there. Paths therefore begin
    /// with "DataContext." to reach the page view model from inside a rebound section.
    /// </summary>
    private static Binding FromPage(string path) => new Binding(path)
    {
        RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(UserControl) }
    };

    /// <summary>
    /// Binding to the resource observable rather than setting the value once keeps the property
    /// following resource changes such as a theme switch. The lookup starts from the element's
    /// position in the tree.
    /// </summary>
    private static void BindResource(StyledElement element, AvaloniaProperty property, string key)
    {
        element.Bind(property, element.GetResourceObservable(key));
    }

    private Grid BuildHeader()
    {
        // Row 0 holds the title and row 1 the subtitle line.
        var header = new Grid { RowDefinitions = new RowDefinitions("Auto,Auto"), RowSpacing = 2 };
        header.Classes.Add("pghead");

        var title = new TextBlock();
        Grid.SetRow(title, 0);
        title.Classes.Add("pgtitle");
        title.Bind(TextBlock.TextProperty, Path("Strings.PageTitle"));
        header.Children.Add(title);

        var subtitle = new TextBlock { TextAlignment = TextAlignment.Left };
        Grid.SetRow(subtitle, 1);
        subtitle.Classes.Add("pgsub");
        var inlines = subtitle.Inlines!;

        // The subtitle is composed of inlines in this order: the localized subtitle, a space, the
        // dot separator, a space, then the bold zone name in the accent brush.
        var subtitleRun = new Run();
        subtitleRun.Bind(Run.TextProperty, Path("Strings.PageSubtitle"));
        inlines.Add(subtitleRun);
        inlines.Add(" ");
        inlines.Add(new Run { Text = " · " });
        inlines.Add(" ");

        var zoneRun = new Run { FontWeight = FontWeight.Bold };
        zoneRun.Bind(Run.TextProperty, Path("SelectedZoneName"));
        BindResource(zoneRun, TextElement.ForegroundProperty, "BizAccentPrimary");
        inlines.Add(zoneRun);

        header.Children.Add(subtitle);
        return header;
    }

    private Border BuildZoneTabs()
    {
        var tabs = new Border();
        tabs.Classes.Add("seg-tabs");
        // The tab strip is hidden entirely when HasMultipleZones is false.
        tabs.Bind(IsVisibleProperty, Path("HasMultipleZones"));

        var items = new ItemsControl
        {
            ItemsPanel = new FuncTemplate<Panel?>(() => CreateZoneTabsPanel()),
            ItemTemplate = new FuncDataTemplate<ScheduleZoneTab>((_, _) => CreateZoneTabView())
        };
        items.Bind(ItemsControl.ItemsSourceProperty, Path("ZoneTabs"));

        // Horizontal scrolling lets a row of tabs wider than the screen scroll sideways. Disabling
        // vertical scrolling keeps the strip at its content height.
        tabs.Child = new ScrollViewer
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
            VerticalScrollBarVisibility = ScrollBarVisibility.Disabled,
            Content = items
        };
        return tabs;
    }

    /// <summary>
    /// The first two entries of columns are always used: icon in column 0 and text in column 1.
    /// BuildBlocksCard passes "Auto,*,Auto" so it can add a count badge in column 2. The text path
    /// resolves against the caller's DataContext, which is the page view model at every call site
    /// here.
    /// </summary>
    private static Grid CreateCaption(string columns, string iconName, bool accent, string textPath)
    {
        var caption = new Grid { ColumnDefinitions = new ColumnDefinitions(columns) };
        caption.Classes.Add("cardcap");

        var iconBox = new Border();
        Grid.SetColumn(iconBox, 0);
        iconBox.Classes.Add("capicon");
        if (accent)
        {
            iconBox.Classes.Add("accent");
        }
        iconBox.Child = new BizIcon
        {
            IconName = iconName,
            Size = 15,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center
        };
        caption.Children.Add(iconBox);

        var text = new TextBlock();
        Grid.SetColumn(text, 1);
        text.Classes.Add("captxt");
        text.Bind(TextBlock.TextProperty, Path(textPath));
        caption.Children.Add(text);
        return caption;
    }

    /// <summary>
    /// Produces count placeholder bars, visible only while IsLoading. For example, the week card's
    /// call (8, 7, 38) gives 7 bars of 38 plus 6 gaps of 8, which is 314 units of height.
    /// </summary>
    private static StackPanel CreateSkeleton(double spacing, int count, double height)
    {
        var skeleton = new StackPanel { Spacing = spacing };
        skeleton.Bind(IsVisibleProperty, Path("IsLoading"));
        for (var i = 0; i < count; i++)
        {
            var bar = new Border { Height = height };
            bar.Classes.Add("sk");
            skeleton.Children.Add(bar);
        }
        return skeleton;
    }

    /// <summary>
    /// Each tick occupies a slot 10 percent wide starting at leftPercent. The slots at 20, 45 and
    /// 70 have midpoints at 25, 50 and 75 percent, which matches 6, 12 and 18 of 24 hours. "24" at
    /// 90 spans 90 to 100 and so ends at the right edge.
    /// </summary>
    private static TextBlock CreateTick(string text, double leftPercent, params string[] classes)
    {
        var tick = new TextBlock { Text = text };
        foreach (var name in classes)
        {
            tick.Classes.Add(name);
        }
        PercentagePanel.SetLeftPercent(tick, leftPercent);
        PercentagePanel.SetWidthPercent(tick, 10);
        return tick;
    }

    /// <summary>
    /// Uses FromPage because legend items sit inside the panel whose DataContext is Week, while the
    /// strings live on the page view model.
    /// </summary>
    private static TextBlock CreateLegendText(string path)
    {
        var text = new TextBlock();
        text.Classes.Add("legend");
        text.Bind(TextBlock.TextProperty, FromPage(path));
        return text;
    }

    private static StackPanel CreateLegendItem(Control swatch, string textPath)
    {
        var item = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 };
        item.Children.Add(swatch);
        item.Children.Add(CreateLegendText(textPath));
        return item;
    }

    /// <summary>
    /// The dash array 3,2 is scaled by the stroke thickness of 1, giving 3-unit dashes separated by
    /// 2-unit gaps. The stroke brush comes from the given resource key.
    /// </summary>
    private static Rectangle CreateDashedSwatch(string strokeKey)
    {
        var swatch = new Rectangle
        {
            RadiusX = 3,
            RadiusY = 3,
            StrokeThickness = 1,
            StrokeDashArray = new AvaloniaList<double> { 3, 2 }
        };
        BindResource(swatch, Shape.StrokeProperty, strokeKey);
        return swatch;
    }

    /// <summary>
    /// Takes an already built TextBlock so callers can pass either a single bound text or a
    /// multi-run one. Wrapping is forced on here for every note. Visibility comes from visiblePath
    /// on the current DataContext.
    /// </summary>
    private static Border CreateNote(string visiblePath, string iconName, TextBlock text)
    {
        var note = new Border();
        note.Classes.Add("wk-note");
        note.Bind(IsVisibleProperty, Path(visiblePath));

        var layout = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*"), ColumnSpacing = 8 };

        // The 2-unit top margin with top alignment keeps the icon beside the first line when the
        // text wraps onto several lines.
        var icon = new BizIcon
        {
            IconName = iconName,
            Size = 14,
            Margin = new Thickness(0, 2, 0, 0),
            VerticalAlignment = VerticalAlignment.Top
        };
        Grid.SetColumn(icon, 0);
        BindResource(icon, BizIcon.ForegroundProperty, "BizTextTertiary");
        layout.Children.Add(icon);

        Grid.SetColumn(text, 1);
        text.TextWrapping = TextWrapping.Wrap;
        layout.Children.Add(text);

        note.Child = layout;
        return note;
    }

    private static TextBlock CreateBoundText(string path)
    {
        var text = new TextBlock();
        text.Bind(TextBlock.TextProperty, Path(path));
        return text;
    }

    /// <summary>
    /// Visibility reads visiblePath from the current (rebound) DataContext. The title and
    /// description go through FromPage, so their paths must start with "DataContext.".
    /// </summary>
    private static Border CreateEmptyState(string visiblePath, string iconName, string titlePath, string descriptionPath)
    {
        var empty = new Border();
        empty.Classes.Add("empt");
        empty.Bind(IsVisibleProperty, Path(visiblePath));

        var body = new StackPanel { Spacing = 7 };

        var iconBox = new Border();
        iconBox.Classes.Add("emptic");
        iconBox.Child = new BizIcon
        {
            IconName = iconName,
            Size = 19,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center
        };
        body.Children.Add(iconBox);

        var title = new TextBlock();
        title.Classes.Add("emptt");
        title.Bind(TextBlock.TextProperty, FromPage(titlePath));
        body.Children.Add(title);

        var description = new TextBlock();
        description.Classes.Add("emptd");
        description.Bind(TextBlock.TextProperty, FromPage(descriptionPath));
        body.Children.Add(description);

        empty.Child = body;
        return empty;
    }

    private Border BuildWeekCard()
    {
        var card = new Border();
        card.Classes.Add("card");
        var body = new StackPanel();

        // Caption and status text bind against the page view model, before the DataContext is
        // rebound to Week further down.
        body.Children.Add(CreateCaption("Auto,*", "calendar-days", true, "Strings.WeekCaption"));

        var status = new WrapPanel { ItemSpacing = 9, LineSpacing = 4, Margin = new Thickness(0, 0, 0, 12) };

        var pill = new Border();
        pill.Classes.Add("ipill");
        // Toggles the "open" and "bad" classes on the pill from the two OpenStatus flags, so
        // styles can restyle it. Both classes can be present at once if both flags are true.
        pill.BindClass("open", Path("OpenStatus.IsOpen"), null!);
        pill.BindClass("bad", Path("OpenStatus.IsWarning"), null!);
        var pillContent = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 };
        pillContent.Children.Add(new Ellipse());
        pillContent.Children.Add(CreateBoundText("OpenStatus.Label"));
        pill.Child = pillContent;
        status.Children.Add(pill);

        var statusDetail = new TextBlock { Margin = new Thickness(0), VerticalAlignment = VerticalAlignment.Center };
        statusDetail.Classes.Add("strowh");
        statusDetail.Bind(TextBlock.TextProperty, Path("OpenStatus.Detail"));
        status.Children.Add(statusDetail);
        body.Children.Add(status);

        // The first 72-unit column is left empty, so the hour axis starts to the right of it and
        // spans only the star column.
        var axisRow = new Grid { ColumnDefinitions = new ColumnDefinitions("72,*"), Margin = new Thickness(0, 0, 0, 6) };
        var axis = new PercentagePanel { Height = 14 };
        Grid.SetColumn(axis, 1);
        axis.Children.Add(CreateTick("00", 0, "tick"));
        axis.Children.Add(CreateTick("06", 20, "tick", "center"));
        axis.Children.Add(CreateTick("12", 45, "tick", "center"));
        axis.Children.Add(CreateTick("18", 70, "tick", "center"));
        axis.Children.Add(CreateTick("24", 90, "tick", "end"));
        axisRow.Children.Add(axis);
        body.Children.Add(axisRow);

        body.Children.Add(CreateSkeleton(8, 7, 38));

        // Content is gated twice. The host is hidden while Week is null. The inner panel is hidden
        // unless the page's ShowContent is true.
        var weekHost = new Panel();
        weekHost.Bind(IsVisibleProperty, new Binding("Week") { Converter = ObjectConverters.IsNotNull });

        var week = new StackPanel();
        // From here on, every Path binding inside this panel resolves against Week rather than the
        // page view model.
        week.Bind(StyledElement.DataContextProperty, Path("Week"));
        // Because this panel's DataContext is Week, ShowContent has to be read from the page
        // through FromPage.
        week.Bind(IsVisibleProperty, FromPage("DataContext.ShowContent"));

        var days = new ItemsControl
        {
            ItemTemplate = new FuncDataTemplate<ScheduleDayRow>((_, _) => CreateDayRowView())
        };
        days.Bind(ItemsControl.ItemsSourceProperty, Path("Days"));
        week.Children.Add(days);

        var legendChips = new ItemsControl
        {
            Margin = new Thickness(0, 12, 0, 0),
            ItemsPanel = new FuncTemplate<Panel?>(() => CreateLegendChipsPanel()),
            ItemTemplate = new FuncDataTemplate<ScheduleLegendChip>((_, _) => CreateLegendChipView())
        };
        legendChips.Bind(ItemsControl.ItemsSourceProperty, Path("LegendChips"));
        week.Children.Add(legendChips);

        // Holds the closed and no-content legend entries, shown together when ShowClosedLegend is
        // true.
        var closedLegend = new WrapPanel { ItemSpacing = 14, LineSpacing = 8, Margin = new Thickness(0, 8, 0, 0) };
        closedLegend.Bind(IsVisibleProperty, Path("ShowClosedLegend"));

        var closedSwatch = new Border
        {
            Width = 14,
            Height = 10,
            CornerRadius = new CornerRadius(3),
            BorderThickness = new Thickness(1),
            VerticalAlignment = VerticalAlignment.Center
        };
        BindResource(closedSwatch, Border.BackgroundProperty, "BizClosedHatch");
        BindResource(closedSwatch, Border.BorderBrushProperty, "BizBorderStrong");
        closedLegend.Children.Add(CreateLegendItem(closedSwatch, "DataContext.Strings.LegendClosed"));

        var noContentSwatch = CreateDashedSwatch("BizTextTertiary");
        noContentSwatch.Width = 14;
        noContentSwatch.Height = 10;
        noContentSwatch.VerticalAlignment = VerticalAlignment.Center;
        closedLegend.Children.Add(CreateLegendItem(noContentSwatch, "DataContext.Strings.LegendNoContent"));
        week.Children.Add(closedLegend);

        // The whole row shows when Legend.HasAny is true. Each entry below is then shown or hidden
        // by its own flag.
        var extraLegend = new WrapPanel { ItemSpacing = 14, LineSpacing = 8, Margin = new Thickness(0, 8, 0, 0) };
        extraLegend.Bind(IsVisibleProperty, Path("Legend.HasAny"));

        var layersIcon = new BizIcon { IconName = "layers", Size = 13, VerticalAlignment = VerticalAlignment.Center };
        BindResource(layersIcon, BizIcon.ForegroundProperty, "BizTextSecondary");
        var layersItem = CreateLegendItem(layersIcon, "DataContext.Strings.LegendOverlay");
        layersItem.Bind(IsVisibleProperty, Path("Legend.HasLayers"));
        extraLegend.Children.Add(layersItem);

        // A Panel layers its children on top of each other, so this swatch draws the hatch fill
        // with the dashed outline over it.
        var closedGapSwatch = new Panel { Width = 14, Height = 10, VerticalAlignment = VerticalAlignment.Center };
        var closedGapFill = new Border { CornerRadius = new CornerRadius(3) };
        BindResource(closedGapFill, Border.BackgroundProperty, "BizClosedHatch");
        closedGapSwatch.Children.Add(closedGapFill);
        closedGapSwatch.Children.Add(CreateDashedSwatch("BizBorderStrong"));
        var closedGapItem = CreateLegendItem(closedGapSwatch, "DataContext.Strings.LegendClosedGap");
        closedGapItem.Bind(IsVisibleProperty, Path("Legend.HasClosedGaps"));
        extraLegend.Children.Add(closedGapItem);

        var gapSwatch = CreateDashedSwatch("BizBorderStrong");
        gapSwatch.Width = 14;
        gapSwatch.Height = 10;
        gapSwatch.VerticalAlignment = VerticalAlignment.Center;
        var gapItem = CreateLegendItem(gapSwatch, "DataContext.Strings.LegendGap");
        gapItem.Bind(IsVisibleProperty, Path("Legend.HasGaps"));
        extraLegend.Children.Add(gapItem);
        week.Children.Add(extraLegend);

        week.Children.Add(CreateNote("ShowScheduleNote", "info", CreateBoundText("ScheduleNote")));

        // The bold label comes from page strings through FromPage, while MutedNote is read from
        // Week itself.
        var mutedText = new TextBlock();
        var mutedLabel = new Run { FontWeight = FontWeight.SemiBold };
        BindResource(mutedLabel, TextElement.ForegroundProperty, "BizTextPrimary");
        mutedLabel.Bind(Run.TextProperty, FromPage("DataContext.Strings.MutedLabel"));
        mutedText.Inlines!.Add(mutedLabel);
        mutedText.Inlines.Add(" ");
        var mutedNote = new Run();
        mutedNote.Bind(Run.TextProperty, Path("MutedNote"));
        mutedText.Inlines.Add(mutedNote);
        week.Children.Add(CreateNote("ShowMutedNote", "volume-x", mutedText));

        week.Children.Add(CreateNote("ShowTimezoneNote", "info", CreateBoundText("TimezoneNote")));

        weekHost.Children.Add(week);
        body.Children.Add(weekHost);

        card.Child = body;
        return card;
    }

    private Border BuildBlocksCard()
    {
        var card = new Border();
        card.Classes.Add("card");
        var body = new StackPanel();

        var caption = CreateCaption("Auto,*,Auto", "list-tree", true, "Strings.BlocksCaption");
        var count = new Border();
        Grid.SetColumn(count, 2);
        count.Classes.Add("rcount");
        // SelectedDay is read at page level here, outside any rebound panel. When it is null the
        // path cannot resolve, so the fallbacks hide the badge and give empty text.
        count.Bind(IsVisibleProperty, new Binding("SelectedDay.HasBlocks") { FallbackValue = false });
        var countText = new TextBlock();
        countText.Bind(TextBlock.TextProperty, new Binding("SelectedDay.BlockCountText") { FallbackValue = "" });
        count.Child = countText;
        caption.Children.Add(count);
        body.Children.Add(caption);

        // Two placeholder bars of 104 with spacing 9 stand in for block cards while loading.
        body.Children.Add(CreateSkeleton(9, 2, 104));

        var dayHost = new Panel();
        dayHost.Bind(IsVisibleProperty, new Binding("SelectedDay") { Converter = ObjectConverters.IsNotNull });

        var day = new StackPanel();
        // Rebinds to SelectedDay, so HasBlocks, Blocks, GroupedBlocks and IsEmpty below are all
        // read from the selected day.
        day.Bind(StyledElement.DataContextProperty, Path("SelectedDay"));
        day.Bind(IsVisibleProperty, FromPage("DataContext.ShowContent"));

        var blocks = new StackPanel { Spacing = 9 };
        blocks.Bind(IsVisibleProperty, Path("HasBlocks"));

        // No ItemTemplate is set, so each item is rendered by a DataTemplate found in the tree,
        // such as the ScheduleBlockCard template registered in BuildLayout.
        var blockItems = new ItemsControl
        {
            ItemsPanel = new FuncTemplate<Panel?>(() => CreateBlocksPanel())
        };
        blockItems.Bind(ItemsControl.ItemsSourceProperty, Path("Blocks"));
        blocks.Children.Add(blockItems);

        var groupHeader = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*"),
            ColumnSpacing = 9,
            Margin = new Thickness(0, 7, 0, 0)
        };
        // The group header and the grouped list share HasGroupedBlocks, so they appear and
        // disappear together.
        groupHeader.Bind(IsVisibleProperty, Path("HasGroupedBlocks"));
        var groupCount = new TextBlock();
        Grid.SetColumn(groupCount, 0);
        groupCount.Classes.Add("zgrpcnt");
        groupCount.Bind(TextBlock.TextProperty, Path("GroupCountText"));
        groupHeader.Children.Add(groupCount);
        // The hairline fills the star column, with a minimum width of 8 so it stays visible beside
        // a long count text.
        var hairline = new Border { VerticalAlignment = VerticalAlignment.Center, MinWidth = 8 };
        Grid.SetColumn(hairline, 1);
        hairline.Classes.Add("hairline");
        groupHeader.Children.Add(hairline);
        blocks.Children.Add(groupHeader);

        // No ItemTemplate is set here either, so its items also rely on templates found in the
        // tree.
        var groupedItems = new ItemsControl
        {
            ItemsPanel = new FuncTemplate<Panel?>(() => CreateGroupedBlocksPanel())
        };
        groupedItems.Bind(ItemsControl.ItemsSourceProperty, Path("GroupedBlocks"));
        groupedItems.Bind(IsVisibleProperty, Path("HasGroupedBlocks"));
        blocks.Children.Add(groupedItems);
        day.Children.Add(blocks);

        // Shown when the selected day's IsEmpty is true. The no-blocks texts come from the page
        // strings.
        day.Children.Add(CreateEmptyState("IsEmpty", "calendar", "DataContext.Strings.NoBlocksTitle", "DataContext.Strings.NoBlocksDescription"));

        dayHost.Children.Add(day);
        body.Children.Add(dayHost);

        card.Child = body;
        return card;
    }

    private Border BuildAnnouncementsCard()
    {
        var card = new Border();
        card.Classes.Add("card");
        var body = new StackPanel();

        // Unlike the other captions, this path is read directly from the page view model rather
        // than from Strings.
        body.Children.Add(CreateCaption("Auto,*", "megaphone", false, "AnnouncementsCaption"));

        var summary = new TextBlock { Margin = new Thickness(0, 0, 0, 10) };
        summary.Classes.Add("strowh");
        // The summary sits outside the rebound panel, so it reads through Announcements. An empty
        // string is the fallback while Announcements is null.
        summary.Bind(TextBlock.TextProperty, new Binding("Announcements.Summary") { FallbackValue = "" });
        body.Children.Add(summary);

        body.Children.Add(CreateSkeleton(9, 3, 56));

        var announcementsHost = new Panel();
        announcementsHost.Bind(IsVisibleProperty, new Binding("Announcements") { Converter = ObjectConverters.IsNotNull });

        var announcements = new StackPanel();
        // Rebinds to Announcements, so Items, HasItems and IsEmpty below are read from it.
        announcements.Bind(StyledElement.DataContextProperty, Path("Announcements"));
        announcements.Bind(IsVisibleProperty, FromPage("DataContext.ShowContent"));

        var items = new ItemsControl
        {
            ItemTemplate = new FuncDataTemplate<ScheduleAnnouncementRow>((_, _) => CreateAnnouncementRowView())
        };
        items.Bind(ItemsControl.ItemsSourceProperty, Path("Items"));
        items.Bind(IsVisibleProperty, Path("HasItems"));
        // NthLastChild(0, 1) matches only the last item presenter. The style therefore zeroes the
        // border thickness of the "ann" Border in the final row only. With three rows, only the
        // third loses its border. The style is added to this list's own Styles, so it affects only
        // these rows.
        var lastRowStyle = new Style(x => x.OfType<ContentPresenter>().NthLastChild(0, 1).Descendant().OfType<Border>().Class("ann"));
        lastRowStyle.Setters.Add(new Setter(Border.BorderThicknessProperty, new Thickness(0)));
        items.Styles.Add(lastRowStyle);
        announcements.Children.Add(items);

        // The empty-state texts here come from the page's EmptyTexts rather than from Strings.
        announcements.Children.Add(CreateEmptyState("IsEmpty", "megaphone", "DataContext.EmptyTexts.AnnouncementsTitle", "DataContext.EmptyTexts.AnnouncementsDescription"));

        announcementsHost.Children.Add(announcements);
        body.Children.Add(announcementsHost);

        card.Child = body;
        return card;
    }
}
