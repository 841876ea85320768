using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Logging;
using Avalonia.Threading;
using Avalonia.VisualTree;

namespace FenvaLin.Player.Tests.Support;

/// <summary>
/// For the tab tests: a page shown in a window of the desktop's size, the texts it
/// shows, and the binding errors Avalonia logged while it was up.
/// </summary>
internal sealed class ShownPage : IDisposable
{
    private readonly Window _window;
    private readonly BindingErrorSink _sink = new();
    private readonly ILogSink? _previous = Logger.Sink;

    public Control Page { get; }

    public ShownPage(Control page) : this(() => page) { }

    /// <param name="open">Builds the page once the binding errors are watched.</param>
    public ShownPage(Func<Control> open)
    {
        Logger.Sink = _sink;
        Page = open();
        _window = new Window { Width = 1400, Height = 900, Content = Page };
        _window.Show();
        Dispatcher.UIThread.RunJobs();
    }

    /// <summary>Every text the page's visual tree shows now.</summary>
    public List<string> Texts() => TextsOf(Page);

    /// <summary>Every text the visual tree under <paramref name="root"/> shows now.</summary>
    public static List<string> TextsOf(Control root)
    {
        Dispatcher.UIThread.RunJobs();
        root.UpdateLayout();
        return root.GetVisualDescendants().OfType<TextBlock>().Where(t => t.IsEffectivelyVisible)
            .Select(t => t.Text ?? string.Concat(t.Inlines?.OfType<Run>().Select(r => r.Text) ?? []))
            .Where(t => !string.IsNullOrWhiteSpace(t)).ToList();
    }

    public bool Shows(string text) => Texts().Any(t => t.Contains(text, StringComparison.Ordinal));

    public IReadOnlyList<string> BindingErrors => _sink.Errors;

    public void Dispose()
    {
        _window.Close();
        Dispatcher.UIThread.RunJobs();
        Logger.Sink = _previous;
    }

    private sealed class BindingErrorSink : ILogSink
    {
        public List<string> Errors { get; } = [];

        public bool IsEnabled(LogEventLevel level, string area) => level >= LogEventLevel.Warning && area == LogArea.Binding;

        public void Log(LogEventLevel level, string area, object? source, string messageTemplate) =>
            Log(level, area, source, messageTemplate, []);

        public void Log(LogEventLevel level, string area, object? source, string messageTemplate, params object?[] propertyValues)
        {
            // A null step of a path (a detail before any pick) shows the binding's fallback, as meant.
            if (!IsEnabled(level, area) || propertyValues.Any(v => v is string s && s.EndsWith("Value is null."))) return;
            var i = 0;
            var text = System.Text.RegularExpressions.Regex.Replace(messageTemplate, @"\{\w+\}",
                m => i < propertyValues.Length ? propertyValues[i++]?.ToString() ?? "null" : m.Value);
            lock (Errors) Errors.Add($"{text} (on {source})");
        }
    }
}

/// <summary>A clock standing at one moment, in UTC, for the presenters' rules.</summary>
internal sealed class FixedClock(DateTimeOffset now) : TimeProvider
{
    public override DateTimeOffset GetUtcNow() => now;

    public override TimeZoneInfo LocalTimeZone => TimeZoneInfo.Utc;
}
