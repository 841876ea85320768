namespace FenvaLin.Player.UI.Avalonia.Services;

/// <summary>The head's "start at login" switch.</summary>
public interface IAutostartService
{
    /// <summary>False where the platform offers no way to start at login.</summary>
    bool IsSupported { get; }

    bool IsEnabled { get; }

    /// <summary>Applies the setting and returns the state that is now in force.</summary>
    bool SetEnabled(bool enabled);

    /// <summary>Brings the OS entry in line with the saved setting at start-up.</summary>
    void Initialize();
}
