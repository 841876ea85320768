using FenvaLin.Player.Localization;
using Microsoft.Extensions.DependencyInjection;

namespace FenvaLin.Player.Tests;

public class LocalizationTests
{
    private static ILocalizationService Resolve()
    {
        var provider = new ServiceCollection().AddFenvaLinLocalization().BuildServiceProvider();
        return provider.CreateScope().ServiceProvider.GetRequiredService<ILocalizationService>();
    }

    [Fact]
    public void Switching_the_language_changes_the_typed_and_keyed_texts()
    {
        var loc = Resolve();
        var changes = new List<string>();
        loc.LanguageChanged += (_, e) => changes.Add(e.NewLanguage);

        Assert.Equal("Schedule", loc.Current.Player.Shell.Tabs.Schedule);
        Assert.Equal("Every 5 min", loc.Get("Player.Announcement.Announcement.EveryMinFormat", 5));

        loc.SetLanguage("tr");
        Assert.Equal("Program", loc.Current.Player.Shell.Tabs.Schedule);
        Assert.Equal("Her 5 dk", loc.Get("Player.Announcement.Announcement.EveryMinFormat", 5));
        Assert.Equal("3g", loc.Get("MobilePlayer.Activity.DaysShortFormat", 3));

        loc.SetLanguage("el");
        Assert.Equal("Πρόγραμμα", loc.Current.Player.Shell.Tabs.Schedule);
        Assert.Equal("el", loc.CurrentLanguage);
        Assert.Equal(["tr", "el"], changes);
    }

    [Fact]
    public void An_unknown_language_falls_back_to_english_and_a_missing_key_to_itself()
    {
        var loc = Resolve();
        loc.SetLanguage("tr");

        loc.SetLanguage("de");
        Assert.False(loc.IsLanguageAvailable("de"));
        Assert.Equal("Schedule", loc.Current.Player.Shell.Tabs.Schedule);
        Assert.Equal("Every 2 min", loc.Get("Player.Announcement.Announcement.EveryMinFormat", 2));
        Assert.Equal("0d", loc.Get("MobilePlayer.Activity.DaysShortFormat", 0));
        Assert.Equal("No.Such.Key", loc.GetValue("No.Such.Key"));
    }
}
