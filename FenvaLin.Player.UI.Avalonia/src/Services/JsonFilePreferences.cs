using System.Text.Json;

namespace FenvaLin.Player.UI.Avalonia.Services;

/// <summary>
/// UI preferences (language, theme, intro seen, update snooze) as a small JSON key/value file, so
/// they survive a restart; each head names its file.
/// </summary>
public class JsonFilePreferences : IUiPreferences
{
    private readonly string _path;
    private readonly object _gate = new();
    private Dictionary<string, string>? _values;

    public JsonFilePreferences(string path) => _path = path;

    public string? Get(string key)
    {
        lock (_gate) return Values().GetValueOrDefault(key);
    }

    public void Set(string key, string value)
    {
        lock (_gate)
        {
            Values()[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(_path)!);
            var temp = _path + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(_values));
            File.Move(temp, _path, overwrite: true);
        }
    }

    private Dictionary<string, string> Values()
    {
        if (_values is not null) return _values;
        try
        {
            _values = File.Exists(_path)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(_path)) ?? []
                : [];
        }
        catch (Exception ex) when (ex is IOException or JsonException or UnauthorizedAccessException)
        {
            // An unreadable file starts over with defaults rather than stopping the app.
            _values = [];
        }
        return _values;
    }
}
