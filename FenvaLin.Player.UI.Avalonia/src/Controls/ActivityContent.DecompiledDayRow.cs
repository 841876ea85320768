/*
 * Builds one day row of the activity view: a Border whose automation name is bound, holding a
 * five-column grid with a zone label, a layered strip and a stack of two figures. Each element is
 * created, given BeginInit, attached to its parent, pushed onto the shared context's parent stack,
 * styled and bound, then popped and given EndInit, so the stack always mirrors the nesting being
 * built. Bindings come from compiled paths resolved against the context, with the target property
 * set only for the duration of each ProvideValue call. Item panels and item templates are handed
 * function pointers to Build_6 through Build_11, so their content is built later, once per use,
 * rather than here.
 */
using System;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using System.ComponentModel;
using CompiledAvaloniaXaml;
using FenvaLin.Player.UI.Avalonia.Controls.Schedule;
using FenvaLin.Player.UI.Avalonia.ViewModels;

namespace FenvaLin.Player.UI.Avalonia.Controls;

public partial class ActivityContent : UserControl
{
    private partial class XamlClosure_1
    {
        /// <summary>
        /// Marked unsafe because the templates below take raw function pointers to the sibling
        /// Build methods. Returns the finished root Border, already through EndInit.
        /// </summary>
        public static unsafe object Build_5(IServiceProvider serviceProvider)
        {
            // One context serves the whole build; every element below shares it, so its parent
            // stack and target property must be left balanced and cleared at each step.
            XamlIlContext.Context<ActivityContent> context = CreateContext(serviceProvider);
            // The root is stored on the context before any child exists, so it is reachable while
            // the rest of the tree is being built.
            context.IntermediateRoot = new Border();
            object root = context.IntermediateRoot;
            ((ISupportInitialize)root).BeginInit();
            Border row = (Border)root;
            context.PushParent(row);
            row.Classes.Add("day-row");
            // The automation name comes from the data context through the cjc path, so the row is
            // announced by whatever that property holds.
            CompiledBindingExtension rowNameExtension = new CompiledBindingExtension(new CompiledBindingPathBuilder().Property(XamlIlHelpers.cjc(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
            // The extension reads the target property from the context while providing its value;
            // resetting it to null right after keeps a later ProvideValue from seeing this stale
            // target.
            context.ProvideTargetProperty = AutomationProperties.NameProperty;
            CompiledBinding rowNameBinding = rowNameExtension.ProvideValue(context);
            context.ProvideTargetProperty = null;
            row.Bind(AutomationProperties.NameProperty, rowNameBinding);

            Grid grid = new Grid();
            ((ISupportInitialize)grid).BeginInit();
            row.Child = grid;
            context.PushParent(grid);
            ColumnDefinitions columns = new ColumnDefinitions();
            columns.Capacity = 5;
            // Columns are 84 px, a 16 px gap, a star column, another 16 px gap and an auto column.
            // For example, a 400 px wide grid whose auto column measures 60 px leaves 400 − 84 −
            // 16 − 16 − 60 = 224 px for the star column.
            columns.Add(new ColumnDefinition(new GridLength(84.0, GridUnitType.Pixel)));
            columns.Add(new ColumnDefinition(new GridLength(16.0, GridUnitType.Pixel)));
            columns.Add(new ColumnDefinition(new GridLength(1.0, GridUnitType.Star)));
            columns.Add(new ColumnDefinition(new GridLength(16.0, GridUnitType.Pixel)));
            columns.Add(new ColumnDefinition(new GridLength(0.0, GridUnitType.Auto)));
            grid.ColumnDefinitions = columns;
            RowDefinitions rows = new RowDefinitions();
            rows.Capacity = 2;
            // Both rows are Auto, so each takes the height of its tallest content rather than
            // sharing space.
            rows.Add(new RowDefinition(new GridLength(0.0, GridUnitType.Auto)));
            rows.Add(new RowDefinition(new GridLength(0.0, GridUnitType.Auto)));
            grid.RowDefinitions = rows;

            TextBlock zone = new TextBlock();
            ((ISupportInitialize)zone).BeginInit();
            grid.Children.Add(zone);
            context.PushParent(zone);
            zone.Classes.Add("day-zone");
            // Text and tooltip are bound to the same cjf path, so a zone label cut short by the 84
            // px column can still be read in full from the tip.
            CompiledBindingExtension zoneTextExtension = new CompiledBindingExtension(new CompiledBindingPathBuilder().Property(XamlIlHelpers.cjf(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
            context.ProvideTargetProperty = TextBlock.TextProperty;
            CompiledBinding zoneTextBinding = zoneTextExtension.ProvideValue(context);
            context.ProvideTargetProperty = null;
            zone.Bind(TextBlock.TextProperty, zoneTextBinding);
            CompiledBindingExtension zoneTipExtension = new CompiledBindingExtension(new CompiledBindingPathBuilder().Property(XamlIlHelpers.cjf(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
            context.ProvideTargetProperty = ToolTip.TipProperty;
            CompiledBinding zoneTipBinding = zoneTipExtension.ProvideValue(context);
            context.ProvideTargetProperty = null;
            zone.Bind(ToolTip.TipProperty, zoneTipBinding);
            context.PopParent();
            ((ISupportInitialize)zone).EndInit();

            Border strip = new Border();
            ((ISupportInitialize)strip).BeginInit();
            grid.Children.Add(strip);
            context.PushParent(strip);
            strip.Classes.Add("strip");
            // A plain Panel places every child in the same area, and later children draw above
            // earlier ones, so the order of additions below sets the layering: spans, second
            // spans, marks, then the now marker on top.
            Panel layers = new Panel();
            ((ISupportInitialize)layers).BeginInit();
            strip.Child = layers;
            context.PushParent(layers);

            ItemsControl spans = new ItemsControl();
            ((ISupportInitialize)spans).BeginInit();
            layers.Children.Add(spans);
            context.PushParent(spans);
            CompiledBindingExtension spansExtension = new CompiledBindingExtension(new CompiledBindingPathBuilder().Property(XamlIlHelpers.cji(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
            context.ProvideTargetProperty = ItemsControl.ItemsSourceProperty;
            CompiledBinding spansBinding = spansExtension.ProvideValue(context);
            context.ProvideTargetProperty = null;
            spans.Bind(ItemsControl.ItemsSourceProperty, spansBinding);
            // The items panel is built later by Build_6, which returns an empty PercentagePanel,
            // so spans are laid out by that panel rather than by a default stack.
            spans.ItemsPanel = new ItemsPanelTemplate
            {
                Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>((nint)(delegate*<IServiceProvider, object>)(&Build_6), context)
            };
            // With DataType set to ScheduleSpan this template applies only to items of that type;
            // its visual tree comes later from Build_7.
            DataTemplate spanTemplate = new DataTemplate();
            context.PushParent(spanTemplate);
            spanTemplate.DataType = typeof(ScheduleSpan);
            spanTemplate.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>((nint)(delegate*<IServiceProvider, object>)(&Build_7), context);
            context.PopParent();
            spans.ItemTemplate = spanTemplate;
            context.PopParent();
            ((ISupportInitialize)spans).EndInit();

            // A second list of ScheduleSpan items bound to the cjr path, drawn above the first,
            // with its own panel and template from Build_8 and Build_9.
            ItemsControl secondSpans = new ItemsControl();
            ((ISupportInitialize)secondSpans).BeginInit();
            layers.Children.Add(secondSpans);
            context.PushParent(secondSpans);
            CompiledBindingExtension secondSpansExtension = new CompiledBindingExtension(new CompiledBindingPathBuilder().Property(XamlIlHelpers.cjr(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
            context.ProvideTargetProperty = ItemsControl.ItemsSourceProperty;
            CompiledBinding secondSpansBinding = secondSpansExtension.ProvideValue(context);
            context.ProvideTargetProperty = null;
            secondSpans.Bind(ItemsControl.ItemsSourceProperty, secondSpansBinding);
            secondSpans.ItemsPanel = new ItemsPanelTemplate
            {
                Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>((nint)(delegate*<IServiceProvider, object>)(&Build_8), context)
            };
            DataTemplate secondSpanTemplate = new DataTemplate();
            context.PushParent(secondSpanTemplate);
            secondSpanTemplate.DataType = typeof(ScheduleSpan);
            secondSpanTemplate.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>((nint)(delegate*<IServiceProvider, object>)(&Build_9), context);
            context.PopParent();
            secondSpans.ItemTemplate = secondSpanTemplate;
            context.PopParent();
            ((ISupportInitialize)secondSpans).EndInit();

            // Marks are ActivityMark items drawn above both span lists, using Build_10 for the
            // panel and Build_11 for each item.
            ItemsControl marks = new ItemsControl();
            ((ISupportInitialize)marks).BeginInit();
            layers.Children.Add(marks);
            context.PushParent(marks);
            CompiledBindingExtension marksExtension = new CompiledBindingExtension(new CompiledBindingPathBuilder().Property(XamlIlHelpers.cju(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
            context.ProvideTargetProperty = ItemsControl.ItemsSourceProperty;
            CompiledBinding marksBinding = marksExtension.ProvideValue(context);
            context.ProvideTargetProperty = null;
            marks.Bind(ItemsControl.ItemsSourceProperty, marksBinding);
            marks.ItemsPanel = new ItemsPanelTemplate
            {
                Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>((nint)(delegate*<IServiceProvider, object>)(&Build_10), context)
            };
            DataTemplate markTemplate = new DataTemplate();
            context.PushParent(markTemplate);
            markTemplate.DataType = typeof(ActivityMark);
            markTemplate.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>((nint)(delegate*<IServiceProvider, object>)(&Build_11), context);
            context.PopParent();
            marks.ItemTemplate = markTemplate;
            context.PopParent();
            ((ISupportInitialize)marks).EndInit();

            // The now marker gets its own PercentagePanel as the top layer, so it sits over spans
            // and marks.
            PercentagePanel nowPanel = new PercentagePanel();
            ((ISupportInitialize)nowPanel).BeginInit();
            layers.Children.Add(nowPanel);
            context.PushParent(nowPanel);
            Border now = new Border();
            ((ISupportInitialize)now).BeginInit();
            nowPanel.Children.Add(now);
            context.PushParent(now);
            now.Classes.Add("now");
            // Only the left offset is bound, through the cka path; changing that value moves the
            // marker along the strip.
            CompiledBindingExtension nowLeftExtension = new CompiledBindingExtension(new CompiledBindingPathBuilder().Property(XamlIlHelpers.cka(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
            context.ProvideTargetProperty = PercentagePanel.LeftPercentProperty;
            CompiledBinding nowLeftBinding = nowLeftExtension.ProvideValue(context);
            context.ProvideTargetProperty = null;
            now.Bind(PercentagePanel.LeftPercentProperty, nowLeftBinding);
            // The width percent is fixed at zero instead of being bound, so the marker's position
            // depends only on its left percent.
            PercentagePanel.SetWidthPercent(now, 0.0);
            context.PopParent();
            ((ISupportInitialize)now).EndInit();
            context.PopParent();
            ((ISupportInitialize)nowPanel).EndInit();
            context.PopParent();
            ((ISupportInitialize)layers).EndInit();
            context.PopParent();
            ((ISupportInitialize)strip).EndInit();

            // Both figure lines stack vertically inside one panel, with their look set by the
            // day-fig, fig-main and fig-sub classes.
            StackPanel figures = new StackPanel();
            ((ISupportInitialize)figures).BeginInit();
            grid.Children.Add(figures);
            context.PushParent(figures);
            figures.Classes.Add("day-fig");

            TextBlock mainFigure = new TextBlock();
            ((ISupportInitialize)mainFigure).BeginInit();
            figures.Children.Add(mainFigure);
            context.PushParent(mainFigure);
            mainFigure.Classes.Add("fig-main");
            CompiledBindingExtension mainFigureExtension = new CompiledBindingExtension(new CompiledBindingPathBuilder().Property(XamlIlHelpers.ckd(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
            context.ProvideTargetProperty = TextBlock.TextProperty;
            CompiledBinding mainFigureBinding = mainFigureExtension.ProvideValue(context);
            context.ProvideTargetProperty = null;
            mainFigure.Bind(TextBlock.TextProperty, mainFigureBinding);
            context.PopParent();
            ((ISupportInitialize)mainFigure).EndInit();

            TextBlock subFigure = new TextBlock();
            ((ISupportInitialize)subFigure).BeginInit();
            figures.Children.Add(subFigure);
            context.PushParent(subFigure);
            subFigure.Classes.Add("fig-sub");
            CompiledBindingExtension subFigureExtension = new CompiledBindingExtension(new CompiledBindingPathBuilder().Property(XamlIlHelpers.ckg(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
            context.ProvideTargetProperty = TextBlock.TextProperty;
            CompiledBinding subFigureBinding = subFigureExtension.ProvideValue(context);
            context.ProvideTargetProperty = null;
            subFigure.Bind(TextBlock.TextProperty, subFigureBinding);
            context.PopParent();
            ((ISupportInitialize)subFigure).EndInit();

            // Pops and EndInit calls unwind in reverse order of creation, finishing with the root,
            // so each parent completes initialisation only after all of its children.
            context.PopParent();
            ((ISupportInitialize)figures).EndInit();
            context.PopParent();
            ((ISupportInitialize)grid).EndInit();
            context.PopParent();
            ((ISupportInitialize)root).EndInit();
            return root;
        }

        /// <summary>
        /// Runs each time the first span list needs its items panel, and returns a new, empty
        /// PercentagePanel on every call.
        /// </summary>
        public static object Build_6(IServiceProvider serviceProvider)
        {
            XamlIlContext.Context<ActivityContent> obj = CreateContext(serviceProvider);
            // The panel is created as the root of its own context, separate from the row's build.
            obj.IntermediateRoot = new PercentagePanel();
            object result = obj.IntermediateRoot;
            ((global::System.ComponentModel.ISupportInitialize)result).BeginInit();
            ((global::System.ComponentModel.ISupportInitialize)result).EndInit();
            return result;
        }
    }
}
