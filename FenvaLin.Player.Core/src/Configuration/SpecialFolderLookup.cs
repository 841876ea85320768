namespace FenvaLin.Player.Core.Configuration;

/// <summary>Looks up a special folder's path.</summary>
internal delegate string SpecialFolderLookup(Environment.SpecialFolder folder, Environment.SpecialFolderOption option);
