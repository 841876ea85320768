/*
 * Builds a settings card entirely in code and binds every text, visibility and enabled state by
 * path against the DataContext, which is expected to be an OnSiteControlViewModel. The constructor
 * runs InitializeComponent once. It first registers local styles, then assembles the header, the
 * locked notice and a grid holding the PIN card and the maintenance card. Visibility is layered:
 * the card follows IsAvailable, the grid follows CanControl, and each inner element follows its
 * own flag. The control keeps no state of its own, and each click handler only forwards to a view
 * model method, doing nothing when the DataContext is another type or null.
 */
using System;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input.TextInput;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;

namespace FenvaLin.Player.UI.Avalonia.Controls
{
    /// <summary>
    /// On-site control section. It shows a header with the lock toggle and a
    /// locked notice with an unlock request. Below them are two shortcut cards:
    /// one manages the on-site PIN (set, change, remove) and one runs the
    /// maintenance actions (lower mode, refresh, full reset, unpair). The
    /// shortcut cards are hidden while they cannot be used.
    /// </summary>
    public partial class OnSiteControlSection : global::Avalonia.Controls.UserControl
    {
        public OnSiteControlSection()
        {
            // Defined below in this class; it builds the full tree in code and sets it as Content,
            // so the section has no content until the constructor has run.
            InitializeComponent();
        }

        /// <summary>
        /// The cast runs on every access, so the handlers always use the current DataContext; it
        /// yields null for any other type, and the ?. calls below then skip silently.
        /// </summary>
        private ViewModels.OnSiteControlViewModel? Vm => DataContext as ViewModels.OnSiteControlViewModel;

        /// <summary>
        /// The handlers ignore sender and event args; whatever each action does, including its
        /// checks, happens in the view model method it calls.
        /// </summary>
        private void OnToggleLock(object? sender, RoutedEventArgs e) => Vm?.ToggleLock();

        private void OnRequestUnlock(object? sender, RoutedEventArgs e) => Vm?.RequestUnlock();

        private void OnSetPin(object? sender, RoutedEventArgs e) => Vm?.BeginSetPin();

        private void OnChangePin(object? sender, RoutedEventArgs e) => Vm?.BeginChangePin();

        private void OnRemovePin(object? sender, RoutedEventArgs e) => Vm?.BeginRemovePin();

        private void OnCancelPinForm(object? sender, RoutedEventArgs e) => Vm?.CancelPinForm();

        private void OnSavePinForm(object? sender, RoutedEventArgs e) => Vm?.SavePinForm();

        private void OnLowerMode(object? sender, RoutedEventArgs e) => Vm?.BeginLowerMode();

        private void OnRefresh(object? sender, RoutedEventArgs e) => Vm?.BeginRefresh();

        private void OnFullReset(object? sender, RoutedEventArgs e) => Vm?.BeginFullReset();

        private void OnUnpair(object? sender, RoutedEventArgs e) => Vm?.BeginUnpair();

        /// <summary>
        /// Builds the tree in code. The whole card shows only while IsAvailable is true, and the
        /// shortcut grid only while CanControl is true. All binding paths resolve against the
        /// DataContext.
        /// </summary>
        private void InitializeComponent()
        {
            AddStyles();

            var card = new Border { Margin = new Thickness(0, 18, 0, 0) };
            card.Classes.Add("np-card");
            card.Bind(IsVisibleProperty, new Binding("IsAvailable"));
            card.Bind(AutomationProperties.NameProperty, new Binding("L.OnSiteTitle"));
            Content = card;

            var body = new StackPanel { Spacing = 16 };
            card.Child = body;

            body.Children.Add(BuildHeader());
            body.Children.Add(BuildLockedCell());

            var shortcuts = new ZoneCardGrid { MinItemWidth = 280, MaxColumns = 2, Spacing = 18 };
            shortcuts.Bind(IsVisibleProperty, new Binding("CanControl"));
            shortcuts.Children.Add(BuildPinCard());
            shortcuts.Children.Add(BuildActionsCard());
            body.Children.Add(shortcuts);
        }

        /// <summary>
        /// These styles go into this control's own Styles, so the "pin", "ok", "error" and
        /// "section" classes are scoped to this section's subtree and do not restyle controls
        /// outside it.
        /// </summary>
        private void AddStyles()
        {
            var pin = new Style(x => x.OfType<TextBox>().Class("pin"));
            pin.Setters.Add(new Setter(TextBox.PasswordCharProperty, '•'));
            // MaxLength limits what the box accepts to eight characters, whatever the view model
            // allows.
            pin.Setters.Add(new Setter(TextBox.MaxLengthProperty, 8));
            pin.Setters.Add(new Setter(TextBox.FontSizeProperty, 15d));
            pin.Setters.Add(new Setter(TextBox.MinHeightProperty, 42d));
            pin.Setters.Add(new Setter(TextBox.CornerRadiusProperty, new CornerRadius(10)));
            // The Digits content type is a hint to the input method and on-screen keyboards; it
            // does not filter input, so characters typed on a hardware keyboard can still reach
            // the bound entry property.
            pin.Setters.Add(new Setter(TextInputOptions.ContentTypeProperty, TextInputContentType.Digits));
            Styles.Add(pin);

            // The ok and error styles share one shape and differ only in the brush resource key.
            Styles.Add(CreateStatusStyle("ok", "BizSuccess"));
            Styles.Add(CreateStatusStyle("error", "BizError"));

            var section = new Style(x => x.OfType<TextBlock>().Class("section"));
            // A DynamicResourceExtension in a setter resolves the key from the resource tree when
            // the style applies and follows later resource changes, such as a theme switch.
            section.Setters.Add(new Setter(TextBlock.FontFamilyProperty, new DynamicResourceExtension("BizDisplayFont")));
            section.Setters.Add(new Setter(TextBlock.FontSizeProperty, 14d));
            section.Setters.Add(new Setter(TextBlock.FontWeightProperty, FontWeight.Bold));
            section.Setters.Add(new Setter(TextBlock.ForegroundProperty, new DynamicResourceExtension("BizTextPrimary")));
            Styles.Add(section);
        }

        /// <summary>
        /// For example, ("error", "BizError") yields a style for TextBlocks with class "error":
        /// size 12.5, wrapping on, and foreground taken from the BizError resource.
        /// </summary>
        private static Style CreateStatusStyle(string className, string brushKey)
        {
            var style = new Style(x => x.OfType<TextBlock>().Class(className));
            style.Setters.Add(new Setter(TextBlock.FontSizeProperty, 12.5));
            style.Setters.Add(new Setter(TextBlock.ForegroundProperty, new DynamicResourceExtension(brushKey)));
            style.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));
            return style;
        }

        private Control BuildHeader()
        {
            // Three columns: the icon tile at its natural width, the titles taking all the
            // remaining width, and the lock toggle at its natural width on the right.
            var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"), ColumnSpacing = 12 };

            // A 36 by 36 tile with corner radius 10 holding a 17-pixel icon, aligned to the top so
            // it stays level with the title when the subtitle wraps.
            grid.Children.Add(CreateIconTile(36, 10, VerticalAlignment.Top, "sliders", 17));

            var titles = new StackPanel { Spacing = 2, VerticalAlignment = VerticalAlignment.Center };
            Grid.SetColumn(titles, 1);
            var title = new TextBlock { FontWeight = FontWeight.Bold, FontSize = 16 };
            title.Bind(TextBlock.TextProperty, new Binding("L.OnSiteTitle"));
            BindResource(title, TextBlock.FontFamilyProperty, "BizDisplayFont");
            BindResource(title, TextBlock.ForegroundProperty, "BizTextPrimary");
            titles.Children.Add(title);
            titles.Children.Add(CreateText("L.OnSiteSub", "np-note"));
            grid.Children.Add(titles);

            var toggle = new Button { VerticalAlignment = VerticalAlignment.Top };
            Grid.SetColumn(toggle, 2);
            toggle.Classes.Add("biz-ghost");
            toggle.Classes.Add("sm");
            toggle.Click += OnToggleLock;
            toggle.Bind(ToolTip.TipProperty, new Binding("LockButtonTip"));
            toggle.Bind(AutomationProperties.NameProperty, new Binding("LockButtonName"));
            // The And converter shows the toggle only while HasPin and IsUnlocked are both true;
            // with no PIN set it stays hidden even when IsUnlocked is true.
            var toggleVisible = new MultiBinding { Converter = BoolConverters.And };
            toggleVisible.Bindings.Add(new Binding("HasPin"));
            toggleVisible.Bindings.Add(new Binding("IsUnlocked"));
            toggle.Bind(IsVisibleProperty, toggleVisible);

            var toggleIcon = new BizIcon { Size = 15, VerticalAlignment = VerticalAlignment.Center };
            // Icon, label, tooltip and automation name all come from view model properties, so
            // this one button can change its look with state without being rebuilt.
            toggleIcon.Bind(BizIcon.IconNameProperty, new Binding("LockButtonIcon"));
            var toggleText = CreateText("LockButtonLabel");
            toggleText.VerticalAlignment = VerticalAlignment.Center;
            toggle.Content = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 6,
                Children = { toggleIcon, toggleText }
            };
            grid.Children.Add(toggle);

            return grid;
        }

        private Control BuildLockedCell()
        {
            var cell = new Border();
            cell.Classes.Add("np-cell");
            // The notice follows IsLocked alone, separately from the two flags that control the
            // header toggle.
            cell.Bind(IsVisibleProperty, new Binding("IsLocked"));

            var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"), ColumnSpacing = 14 };
            cell.Child = grid;

            grid.Children.Add(CreateIconTile(40, 12, VerticalAlignment.Center, "lock", 18));

            var texts = new StackPanel { Spacing = 2, VerticalAlignment = VerticalAlignment.Center };
            Grid.SetColumn(texts, 1);
            texts.Children.Add(CreateText("L.OnSiteLockedTitle", "np-reason-title"));
            texts.Children.Add(CreateText("L.OnSiteLockedBody", "np-reason-sub"));
            grid.Children.Add(texts);

            var request = new Button { VerticalAlignment = VerticalAlignment.Center };
            Grid.SetColumn(request, 2);
            request.Classes.Add("biz-btn");
            request.Click += OnRequestUnlock;
            // The automation name and the visible text both bind L.Unlock, so screen readers
            // announce the same wording that is shown.
            request.Bind(AutomationProperties.NameProperty, new Binding("L.Unlock"));
            var requestText = CreateText("L.Unlock");
            requestText.VerticalAlignment = VerticalAlignment.Center;
            request.Content = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 6,
                Children =
                {
                    new BizIcon { IconName = "unlock", Size = 15, VerticalAlignment = VerticalAlignment.Center },
                    requestText
                }
            };
            grid.Children.Add(request);

            return cell;
        }

        private Control BuildPinCard()
        {
            var column = new StackPanel { Spacing = 10 };
            // The "section" class picks up the bold display-font style registered in AddStyles.
            column.Children.Add(CreateText("L.PinTitle", "section"));

            var cell = new Border();
            cell.Classes.Add("np-cell");
            column.Children.Add(cell);

            var content = new StackPanel { Spacing = 12 };
            cell.Child = content;

            var status = CreateText("PinStatusText", "np-note");
            // A local value outranks style setters, so this status line keeps size 13 whatever the
            // np-note class sets.
            status.FontSize = 13;
            content.Children.Add(status);

            var success = CreateText("PinMessage", "ok");
            // The success line shows PinMessage only while HasPinMessage is true, so an empty
            // message leaves no blank gap.
            success.Bind(IsVisibleProperty, new Binding("HasPinMessage"));
            content.Children.Add(success);

            var pinActions = new WrapPanel { ItemSpacing = 8, LineSpacing = 8 };
            pinActions.Bind(IsVisibleProperty, new Binding("IsPinActionsVisible"));
            // The leading "!" negates the bound value: Set PIN shows only while no PIN exists,
            // while Change and Remove show only while one exists, so the two groups never show
            // together.
            pinActions.Children.Add(CreateTextButton("L.SetPin", OnSetPin, "!HasPin", "biz-ghost", "sm"));
            pinActions.Children.Add(CreateTextButton("L.ChangePin", OnChangePin, "HasPin", "biz-ghost", "sm"));
            pinActions.Children.Add(CreateTextButton("L.RemovePin", OnRemovePin, "HasPin", "biz-ghost", "sm"));
            content.Children.Add(pinActions);

            var form = new StackPanel { Spacing = 10 };
            form.Bind(IsVisibleProperty, new Binding("IsPinFormOpen"));
            form.Children.Add(CreateText("PinFormTitle", "np-reason-title"));
            // Each box hides on its own flag; the new and repeat boxes share IsNewPinVisible, so
            // they appear and disappear as a pair, together with the rule note below.
            form.Children.Add(CreatePinBox("CurrentPinEntry", "L.CurrentPin", "IsCurrentPinVisible"));
            form.Children.Add(CreatePinBox("NewPinEntry", "L.NewPin", "IsNewPinVisible"));
            form.Children.Add(CreatePinBox("RepeatPinEntry", "L.RepeatPin", "IsNewPinVisible"));

            var note = CreateText("L.PinRule", "np-note");
            note.Bind(IsVisibleProperty, new Binding("IsNewPinVisible"));
            form.Children.Add(note);

            var error = CreateText("PinFormError", "error");
            error.Bind(IsVisibleProperty, new Binding("HasPinFormError"));
            form.Children.Add(error);

            var formButtons = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 8,
                HorizontalAlignment = HorizontalAlignment.Right
            };
            // A null visiblePath adds no visibility binding, so Cancel and Save show whenever the
            // form itself is open.
            formButtons.Children.Add(CreateTextButton("L.Cancel", OnCancelPinForm, null, "biz-ghost", "sm"));
            // The save label comes from PinFormSubmit rather than a fixed string, so its wording
            // can follow the current form.
            formButtons.Children.Add(CreateTextButton("PinFormSubmit", OnSavePinForm, null, "biz-btn", "sm"));
            form.Children.Add(formButtons);

            content.Children.Add(form);

            return column;
        }

        private Control BuildActionsCard()
        {
            var column = new StackPanel { Spacing = 10 };
            column.Children.Add(CreateText("L.DeviceTitle", "section"));

            var cell = new Border { Padding = new Thickness(6) };
            cell.Classes.Add("np-cell");
            column.Children.Add(cell);

            var actions = new StackPanel { Spacing = 2 };
            cell.Child = actions;
            // The last argument adds the "danger" class only to Full reset and Unpair; Lower mode
            // and Refresh get the plain np-action look.
            actions.Children.Add(CreateActionButton("monitor", "L.ModeTitle", "L.ModeSub", OnLowerMode, false));
            actions.Children.Add(CreateActionButton("refresh-cw", "L.RefreshTitle", "L.RefreshSub", OnRefresh, false));
            actions.Children.Add(CreateActionButton("rotate-ccw", "L.FullResetTitle", "L.FullResetSub", OnFullReset, true));
            actions.Children.Add(CreateActionButton("unlink", "L.UnpairTitle", "L.UnpairSub", OnUnpair, true));

            // Exactly one of the two texts below shows, chosen by IsDeviceMessageError and its
            // negation. This panel hides both while HasDeviceMessage is false. Both bind the same
            // DeviceMessage, so they differ only in their "error" or "ok" colour.
            var status = new Panel();
            status.Bind(IsVisibleProperty, new Binding("HasDeviceMessage"));
            var statusError = CreateText("DeviceMessage", "error");
            statusError.Bind(IsVisibleProperty, new Binding("IsDeviceMessageError"));
            status.Children.Add(statusError);
            var statusOk = CreateText("DeviceMessage", "ok");
            statusOk.Bind(IsVisibleProperty, new Binding("!IsDeviceMessageError"));
            status.Children.Add(statusOk);
            column.Children.Add(status);

            return column;
        }

        /// <summary>
        /// Lays out an icon column, a column with title and subtitle, and a trailing chevron inside
        /// one button, so the whole row is a single click target.
        /// </summary>
        private Button CreateActionButton(string iconName, string labelPath, string subPath, EventHandler<RoutedEventArgs> onClick, bool danger)
        {
            var button = new Button();
            button.Classes.Add("np-action");
            if (danger)
                button.Classes.Add("danger");
            button.Click += onClick;
            // All four action buttons share IsIdle, so they enable or disable together.
            button.Bind(IsEnabledProperty, new Binding("IsIdle"));
            button.Bind(AutomationProperties.NameProperty, new Binding(labelPath));

            var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"), ColumnSpacing = 12 };
            grid.Children.Add(new BizIcon { IconName = iconName, Size = 16, VerticalAlignment = VerticalAlignment.Center });

            var texts = new StackPanel { Spacing = 1 };
            Grid.SetColumn(texts, 1);
            var label = new TextBlock { FontSize = 13.5, FontWeight = FontWeight.SemiBold, TextWrapping = TextWrapping.Wrap };
            label.Bind(TextBlock.TextProperty, new Binding(labelPath));
            // The title's foreground binds to the enclosing Button's Foreground, so it follows
            // whatever colour the button's classes and states give it, while the subtitle keeps
            // the np-note look.
            label.Bind(TextBlock.ForegroundProperty, new Binding("Foreground")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(Button) }
            });
            texts.Children.Add(label);
            texts.Children.Add(CreateText(subPath, "np-note"));
            grid.Children.Add(texts);

            var chevron = new BizIcon { IconName = "chevron-right", Size = 16, VerticalAlignment = VerticalAlignment.Center };
            Grid.SetColumn(chevron, 2);
            grid.Children.Add(chevron);

            button.Content = grid;
            return button;
        }

        /// <summary>
        /// Classes are added in the order given. The content is a bound TextBlock, so the label
        /// text updates with the view model; for example, PinFormSubmit can change wording while
        /// the form stays open.
        /// </summary>
        private static Button CreateTextButton(string textPath, EventHandler<RoutedEventArgs> onClick, string? visiblePath, params string[] classes)
        {
            var button = new Button();
            foreach (var className in classes)
                button.Classes.Add(className);
            button.Click += onClick;
            if (visiblePath != null)
                button.Bind(Visual.IsVisibleProperty, new Binding(visiblePath));
            button.Content = CreateText(textPath);
            return button;
        }

        private static TextBox CreatePinBox(string textPath, string hintPath, string visiblePath)
        {
            var box = new TextBox();
            box.Classes.Add("pin");
            // TextBox.Text binds two-way by default, so typed digits flow back into the *PinEntry
            // properties.
            box.Bind(TextBox.TextProperty, new Binding(textPath));
            // The hint path feeds both the placeholder and the automation name, so the box keeps
            // an accessible name even after typing hides the placeholder.
            box.Bind(TextBox.PlaceholderTextProperty, new Binding(hintPath));
            box.Bind(AutomationProperties.NameProperty, new Binding(hintPath));
            box.Bind(Visual.IsVisibleProperty, new Binding(visiblePath));
            return box;
        }

        /// <summary>
        /// For example, (40, 12, Center, "lock", 18) gives a 40 by 40 tile with corner radius 12
        /// and an 18-pixel lock icon centred inside it.
        /// </summary>
        private static Border CreateIconTile(double size, double radius, VerticalAlignment alignment, string iconName, double iconSize)
        {
            var tile = new Border
            {
                Width = size,
                Height = size,
                CornerRadius = new CornerRadius(radius),
                VerticalAlignment = alignment
            };
            // Both the background and the icon colour come from resources via BindResource rather
            // than fixed brushes, so the tile follows theme changes.
            BindResource(tile, Border.BackgroundProperty, "BizAccentLight");

            var icon = new BizIcon
            {
                IconName = iconName,
                Size = iconSize,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            BindResource(icon, BizIcon.ForegroundProperty, "BizAccentPrimary");
            tile.Child = icon;
            return tile;
        }

        /// <summary>
        /// With a null className no class is added. The path resolves against the DataContext like
        /// every other binding here, so "L.Unlock" reads Unlock from the object in the L property.
        /// </summary>
        private static TextBlock CreateText(string textPath, string? className = null)
        {
            var text = new TextBlock();
            if (className != null)
                text.Classes.Add(className);
            text.Bind(TextBlock.TextProperty, new Binding(textPath));
            return text;
        }

        private static void BindResource(Control target, AvaloniaProperty property, string key)
        {
            // GetResourceObservable looks the key up from this control's place in the tree and
            // pushes a new value whenever that resource changes, which keeps code-built controls
            // in step with theme resources.
            target.Bind(property, target.GetResourceObservable(key));
        }
    }
}
