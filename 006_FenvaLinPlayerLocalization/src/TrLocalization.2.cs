using System;

namespace FenvaLin.Player.Localization
{
    public class TrLocalization : Localization
    {
        public override MobilePlayerScope MobilePlayer { get; } = new Tr_MobilePlayer();
    }

    public static class LocalizationManager
    {
        private static Localization _current = new EnLocalization();

        public static void SetLanguage(string lang)
        {
            switch (lang.ToLowerInvariant())
            {
                case "el":
                    _current = new ElLocalization();
                    break;

                case "en":
                    _current = new EnLocalization();
                    break;

                case "tr":
                    _current = new TrLocalization();
                    break;
            }
        }

        public static Localization Current => _current;
    }
}
