namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>The length of a local day, for positions along a day strip.</summary>
public static class DayClock
{
    public const double MinutesInDay = 1440d;
}
