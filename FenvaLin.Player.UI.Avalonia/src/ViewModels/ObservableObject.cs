/*
 * Gives view models a property-change event and a setter helper that stores a new value and
 * notifies listeners only when it differs under the type's default equality.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>Minimal INotifyPropertyChanged base (no MVVM framework dependency).</summary>
public abstract class ObservableObject : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    protected void RaisePropertyChanged([CallerMemberName] string? propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        // An equal value returns false without raising the event, so bound views are not refreshed
        // for a no-op assignment.
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        RaisePropertyChanged(propertyName);
        return true;
    }
}
