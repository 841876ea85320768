/*
 * Draws a rounded horizontal bar that splits its width among four counts, each filled with its own
 * brush, in the order Local, Downloading, Waiting, Failed. Changing any count or brush re-renders
 * the control. Render clips to a pill shape, fills the track, and then lays the non-zero segments
 * left to right with a fixed gap between them.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using System;
using System.Linq;

namespace FenvaLin.Player.UI.Avalonia.Controls;

/// <summary>顯示離線池完成 / 下載中 / 等待中 / 失敗比例的分段橫條。</summary>
public sealed class DownloadSegmentBar : Control {
  public static readonly StyledProperty<int> LocalProperty =
    AvaloniaProperty.Register<DownloadSegmentBar, int>(nameof(Local));
  public static readonly StyledProperty<int> DownloadingProperty =
    AvaloniaProperty.Register<DownloadSegmentBar, int>(nameof(Downloading));
  public static readonly StyledProperty<int> WaitingProperty =
    AvaloniaProperty.Register<DownloadSegmentBar, int>(nameof(Waiting));
  public static readonly StyledProperty<int> FailedProperty =
    AvaloniaProperty.Register<DownloadSegmentBar, int>(nameof(Failed));

  public static readonly StyledProperty<IBrush?> TrackBrushProperty =
    AvaloniaProperty.Register<DownloadSegmentBar, IBrush?>(nameof(TrackBrush));
  public static readonly StyledProperty<IBrush?> LocalBrushProperty =
    AvaloniaProperty.Register<DownloadSegmentBar, IBrush?>(nameof(LocalBrush));
  public static readonly StyledProperty<IBrush?> DownloadingBrushProperty =
    AvaloniaProperty.Register<DownloadSegmentBar, IBrush?>(nameof(DownloadingBrush));
  public static readonly StyledProperty<IBrush?> WaitingBrushProperty =
    AvaloniaProperty.Register<DownloadSegmentBar, IBrush?>(nameof(WaitingBrush));
  public static readonly StyledProperty<IBrush?> FailedBrushProperty =
    AvaloniaProperty.Register<DownloadSegmentBar, IBrush?>(nameof(FailedBrush));

  /// <summary>
  /// Space left between two adjacent visible segments. It is taken from the width once per gap, so
  /// the segments plus the gaps fill the bar exactly.
  /// </summary>
  const double Gap = 2.0;

  static DownloadSegmentBar() {
    // Without this registration, setting a count or brush would store the value but would not
    // redraw the bar.
    AffectsRender<DownloadSegmentBar>(
      LocalProperty, DownloadingProperty, WaitingProperty, FailedProperty,
      TrackBrushProperty, LocalBrushProperty, DownloadingBrushProperty, WaitingBrushProperty, FailedBrushProperty);
  }

  public int Local {
    get => GetValue(LocalProperty);
    set => SetValue(LocalProperty, value);
  }

  public int Downloading {
    get => GetValue(DownloadingProperty);
    set => SetValue(DownloadingProperty, value);
  }

  public int Waiting {
    get => GetValue(WaitingProperty);
    set => SetValue(WaitingProperty, value);
  }

  public int Failed {
    get => GetValue(FailedProperty);
    set => SetValue(FailedProperty, value);
  }

  public IBrush? TrackBrush {
    get => GetValue(TrackBrushProperty);
    set => SetValue(TrackBrushProperty, value);
  }

  public IBrush? LocalBrush {
    get => GetValue(LocalBrushProperty);
    set => SetValue(LocalBrushProperty, value);
  }

  public IBrush? DownloadingBrush {
    get => GetValue(DownloadingBrushProperty);
    set => SetValue(DownloadingBrushProperty, value);
  }

  public IBrush? WaitingBrush {
    get => GetValue(WaitingBrushProperty);
    set => SetValue(WaitingBrushProperty, value);
  }

  public IBrush? FailedBrush {
    get => GetValue(FailedBrushProperty);
    set => SetValue(FailedBrushProperty, value);
  }

  public override void Render(DrawingContext context) {
    var bounds = new Rect(Bounds.Size);
    var radius = bounds.Height / 2.0;
    // A radius of half the height rounds both ends. Segments are drawn as plain rectangles, and
    // this clip rounds the outer ends of the first and last. Disposing it at the end of Render
    // pops the clip.
    using var clip = context.PushClip(new RoundedRect(bounds, radius));

    context.DrawRectangle(TrackBrush, null, bounds);

    var segments = new (int count, IBrush? brush)[] {
      (Local, LocalBrush),
      (Downloading, DownloadingBrush),
      (Waiting, WaitingBrush),
      (Failed, FailedBrush),
    };
    var total = segments.Sum(p => p.count);
    // With nothing to show, only the track stays visible, and the division below never sees a zero
    // total.
    if (total == 0) return;

    var visibleCount = segments.Count(p => p.count > 0);
    // Gaps are only counted between visible segments. Example: width 100 with counts 2,1,1,0
    // leaves 96 to share, giving widths 48, 24 and 24 starting at x 0, 50 and 76. Math.Max keeps a
    // very narrow bar from getting a negative width.
    var drawable = Math.Max(0, bounds.Width - Gap * (visibleCount - 1));
    var x = 0.0;
    foreach (var (count, brush) in segments) {
      // A zero-count segment is skipped, so it takes no width and adds no gap.
      if (count == 0) continue;
      var width = drawable * count / total;
      context.DrawRectangle(brush, null, new Rect(x, 0, width, bounds.Height));
      x += width + Gap;
    }
  }
}
