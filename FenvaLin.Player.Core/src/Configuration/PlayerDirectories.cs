namespace FenvaLin.Player.Core.Configuration;

/// <summary>
/// The player's per-user local folder, outside the install folder, so it survives an install or
/// upgrade. It holds the instance lock and the device-id backup.
/// </summary>
public static class PlayerDirectories
{
    public static string Local() => Local(Environment.GetFolderPath);

    internal static string Local(SpecialFolderLookup lookup) =>
        Path.Combine(
            lookup(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify),
            "FenvaLin", "Player");
}
