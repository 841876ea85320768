using System.Collections;

namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>
/// Read-only list that view records carry. Two lists with equal items in the same order are equal,
/// so a re-read that yields the same data compares equal and <see cref="ObservableObject"/> raises no
/// change for it.
/// </summary>
public sealed class ViewList<T> : IReadOnlyList<T>, IEquatable<ViewList<T>>
{
    private readonly T[] _items;

    public ViewList() => _items = [];

    public ViewList(IEnumerable<T> items) => _items = items.ToArray();

    public int Count => _items.Length;

    public T this[int index] => _items[index];

    public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)_items).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();

    public bool Equals(ViewList<T>? other) =>
        other is not null && (ReferenceEquals(this, other) || _items.AsSpan().SequenceEqual(other._items, EqualityComparer<T>.Default));

    public override bool Equals(object? obj) => Equals(obj as ViewList<T>);

    public override int GetHashCode()
    {
        var hash = new HashCode();
        foreach (var item in _items) hash.Add(item);
        return hash.ToHashCode();
    }
}
