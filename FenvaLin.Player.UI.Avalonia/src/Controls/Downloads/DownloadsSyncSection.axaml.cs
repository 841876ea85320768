/*
 * Backs a user control whose code-behind only loads its paired XAML when constructed.
 */
using System.CodeDom.Compiler;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Animation;
using Avalonia.Animation.Easings;
using Avalonia.Controls.Primitives;
using Avalonia.Styling;
using FenvaLin.Player.UI.Avalonia.ViewModels;

namespace FenvaLin.Player.UI.Avalonia.Controls.Downloads
{
    public partial class DownloadsSyncSection : global::Avalonia.Controls.UserControl
    {
        public DownloadsSyncSection()
        {
            // Loads the paired XAML into this instance, so the content defined in markup exists
            // before the control is shown or used.
            InitializeComponent();
        }
    }
}
