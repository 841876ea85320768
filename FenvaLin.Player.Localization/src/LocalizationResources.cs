/*
 * Resolves text by finding the language's table in Resources (then MobileResources), then the key within that table.
 */
namespace FenvaLin.Player.Localization
{
    internal static partial class LocalizationResources
    {
        internal static string? GetValue(string key, string language)
        {
            if (Resources.TryGetValue(language, out var langResource)
                && langResource.TryGetValue(key, out var value))
            {
                return value;
            }
            if (MobileResources.TryGetValue(language, out var mobileResource)
                && mobileResource.TryGetValue(key, out var mobileValue))
            {
                return mobileValue;
            }
            // A miss at either level yields null rather than an exception.
            return null;
        }
    }
}
