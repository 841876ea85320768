/*
 * Builds, in code, the visual pieces the mobile schedule page uses for closed-time blocks, the
 * legend and its day and slot lists. Each factory creates new controls on every call, so one can
 * be made per data item. The bindings name no source, so they read properties from whatever data
 * context the control inherits.
 */
using Avalonia;
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Media;
using Avalonia.Layout;
using Avalonia.Animation;
using Avalonia.Data.Converters;
using Avalonia.Animation.Easings;
using Avalonia.Media.Transformation;
using Avalonia.Markup.Xaml.MarkupExtensions;
using FenvaLin.Player.UI.Avalonia.Controls.Schedule;

    namespace FenvaLin.Player.UI.Avalonia.Pages.Mobile {
        
        public partial class ScheduleMobilePage : global::Avalonia.Controls.UserControl {
            
            private static class ScheduleTemplates {
                
                public static Control BuildClosedBlock() {
                    var block = new Border();
                    // The brush comes from a resource lookup starting at this border. It resolves
                    // once the border joins a tree where the resource is defined, and it follows
                    // later changes to that resource.
                    block.Bind(Border.BackgroundProperty, block.GetResourceObservable("BizClosedHatch"));
                    // Position and width are bound to the item's percentage values through
                    // PercentagePanel's attached properties.
                    block.Bind(PercentagePanel.LeftPercentProperty, new Binding("LeftPercent"));
                    block.Bind(PercentagePanel.WidthPercentProperty, new Binding("WidthPercent"));
                    return block;
                }
                
                public static Panel BuildLegendPanel() {
                    var panel = new WrapPanel();
                    // Template priority ranks below a local value, so a value set directly on the
                    // panel replaces this spacing.
                    panel.SetValue(WrapPanel.ItemSpacingProperty, 14d, BindingPriority.Template);
                    panel.SetValue(WrapPanel.LineSpacingProperty, 8d, BindingPriority.Template);
                    return panel;
                }
                
                public static Control BuildLegendItem() {
                    var item = new StackPanel {
                        Orientation = Orientation.Horizontal,
                        Spacing = 6d
                    };
                    
                    // This is a small 14 by 10 rounded swatch whose fill and outline come from the
                    // item's Fill and Stroke.
                    var swatch = new Border {
                        Width = 14d,
                        Height = 10d,
                        CornerRadius = new CornerRadius(3d, 3d, 3d, 3d),
                        BorderThickness = new Thickness(1d, 1d, 1d, 1d),
                        VerticalAlignment = VerticalAlignment.Center
                    };
                    item.Children.Add(swatch);
                    swatch.Bind(Border.BackgroundProperty, new Binding("Fill"));
                    swatch.Bind(Border.BorderBrushProperty, new Binding("Stroke"));
                    
                    var caption = new TextBlock();
                    item.Children.Add(caption);
                    // The "legend" class lets styles target caption text apart from other text
                    // blocks.
                    caption.Classes.Add("legend");
                    caption.Bind(TextBlock.TextProperty, new Binding("Label"));
                    
                    return item;
                }
                
                public static Panel BuildDayListPanel() {
                    var panel = new StackPanel();
                    panel.SetValue(StackPanel.SpacingProperty, 9d, BindingPriority.Template);
                    return panel;
                }
                
                /// <summary>
                /// It has the same 9-unit spacing as the day list but is a separate factory, so
                /// each list can be changed alone.
                /// </summary>
                public static Panel BuildSlotListPanel() {
                    var panel = new StackPanel();
                    panel.SetValue(StackPanel.SpacingProperty, 9d, BindingPriority.Template);
                    return panel;
                }
            }
        }
    }
