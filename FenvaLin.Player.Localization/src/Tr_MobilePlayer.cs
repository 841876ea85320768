/*
 * Supplies the Turkish texts for the player's interface by overriding the string properties
 * declared by MobilePlayerScope and its nested scope types. The root class holds a few top-level
 * strings and one instance of each nested class, so a caller reaches a text through a path such as
 * Pairing.Title or Update.Banner.Retry. Every member is a get-only auto-property with an
 * initializer, so the whole tree of scope objects is built eagerly when a Tr_MobilePlayer is
 * constructed and never changes afterwards. Texts with indexed placeholders such as {0} and {1}
 * are templates the caller fills in; all the others are shown as they are.
 */
namespace FenvaLin.Player.Localization;

/// <summary>
/// Holds no logic of its own: each property returns a fixed string or a scope object. The scope
/// objects are created by property initializers, which run before any constructor body, so none of
/// these properties is null once the object exists.
/// </summary>
public class Tr_MobilePlayer: MobilePlayerScope
{
	/// <summary>
	/// Product name shown on its own. TrayMenu.Tooltip holds the same text as a separate literal,
	/// so editing one leaves the other unchanged.
	/// </summary>
	public override string Title { get; } = "FenvaLin Player";
	public override string Tagline { get; } = "Mağazanızın müzik motoru.";
	/// <summary>
	/// A separate literal, not built from Title, so a renamed product has to be edited here and in
	/// Title.
	/// </summary>
	public override string PageTitlePairing { get; } = "FenvaLin Player - Eşleştirme";
	public override string PairCta { get; } = "Cihazı Eşleştir";
	/// <summary>
	/// Each scope property keeps the instance created when this object was built: repeated reads
	/// return that same object, and two Tr_MobilePlayer instances share no scope objects.
	/// </summary>
	public override MobilePlayerScope.MobilePlayer_CommonScope Common { get; } = new Tr_MobilePlayer_Common();
	public override MobilePlayerScope.MobilePlayer_WeekdayScope Weekday { get; } = new Tr_MobilePlayer_Weekday();
	public override MobilePlayerScope.MobilePlayer_WeekdayLetterScope WeekdayLetter { get; } = new Tr_MobilePlayer_WeekdayLetter();
	public override MobilePlayerScope.MobilePlayer_MonthsScope Months { get; } = new Tr_MobilePlayer_Months();
	public override MobilePlayerScope.MobilePlayer_ToastsScope Toasts { get; } = new Tr_MobilePlayer_Toasts();
	public override MobilePlayerScope.MobilePlayer_ConnectionScope Connection { get; } = new Tr_MobilePlayer_Connection();
	public override MobilePlayerScope.MobilePlayer_StatusScope Status { get; } = new Tr_MobilePlayer_Status();
	public override MobilePlayerScope.MobilePlayer_IntroScope Intro { get; } = new Tr_MobilePlayer_Intro();
	public override MobilePlayerScope.MobilePlayer_PairingScope Pairing { get; } = new Tr_MobilePlayer_Pairing();
	public override MobilePlayerScope.MobilePlayer_PairedScope Paired { get; } = new Tr_MobilePlayer_Paired();
	public override MobilePlayerScope.MobilePlayer_SettingsScope Settings { get; } = new Tr_MobilePlayer_Settings();
	public override MobilePlayerScope.MobilePlayer_ShellScope Shell { get; } = new Tr_MobilePlayer_Shell();
	public override MobilePlayerScope.MobilePlayer_TabsScope Tabs { get; } = new Tr_MobilePlayer_Tabs();
	public override MobilePlayerScope.MobilePlayer_HeroScope Hero { get; } = new Tr_MobilePlayer_Hero();
	public override MobilePlayerScope.MobilePlayer_StatsScope Stats { get; } = new Tr_MobilePlayer_Stats();
	public override MobilePlayerScope.MobilePlayer_NowPlayingScope NowPlaying { get; } = new Tr_MobilePlayer_NowPlaying();
	public override MobilePlayerScope.MobilePlayer_FloatingScope Floating { get; } = new Tr_MobilePlayer_Floating();
	public override MobilePlayerScope.MobilePlayer_ScheduleScope Schedule { get; } = new Tr_MobilePlayer_Schedule();
	public override MobilePlayerScope.MobilePlayer_AnnouncementScope Announcement { get; } = new Tr_MobilePlayer_Announcement();
	public override MobilePlayerScope.MobilePlayer_PrayerScope Prayer { get; } = new Tr_MobilePlayer_Prayer();
	public override MobilePlayerScope.MobilePlayer_PrayerNamesScope PrayerNames { get; } = new Tr_MobilePlayer_PrayerNames();
	public override MobilePlayerScope.MobilePlayer_SubscriptionScope Subscription { get; } = new Tr_MobilePlayer_Subscription();
	public override MobilePlayerScope.MobilePlayer_LocationQuotaScope LocationQuota { get; } = new Tr_MobilePlayer_LocationQuota();
	public override MobilePlayerScope.MobilePlayer_WorkingHoursScope WorkingHours { get; } = new Tr_MobilePlayer_WorkingHours();
	public override MobilePlayerScope.MobilePlayer_DownloadsScope Downloads { get; } = new Tr_MobilePlayer_Downloads();
	public override MobilePlayerScope.MobilePlayer_SystemScope System { get; } = new Tr_MobilePlayer_System();
	public override MobilePlayerScope.MobilePlayer_HomeScope Home { get; } = new Tr_MobilePlayer_Home();
	public override MobilePlayerScope.MobilePlayer_ActivityScope Activity { get; } = new Tr_MobilePlayer_Activity();
	public override MobilePlayerScope.MobilePlayer_TimeAgoScope TimeAgo { get; } = new Tr_MobilePlayer_TimeAgo();
	public override MobilePlayerScope.MobilePlayer_TrayMenuScope TrayMenu { get; } = new Tr_MobilePlayer_TrayMenu();
	public override MobilePlayerScope.MobilePlayer_MenuBarScope MenuBar { get; } = new Tr_MobilePlayer_MenuBar();
	public override MobilePlayerScope.MobilePlayer_UpdateScope Update { get; } = new Tr_MobilePlayer_Update();
	
	/// <summary>
	/// Short words reused across screens.
	/// </summary>
	public class
		Tr_MobilePlayer_Common : MobilePlayerScope.MobilePlayer_CommonScope
	{
		public override string Loading { get; } = "Yükleniyor…";
		public override string Unknown { get; } = "Bilinmeyen";
		public override string Zone { get; } = "Bölge";
		public override string Close { get; } = "Kapat";
		public override string Tomorrow { get; } = "Yarın";
		/// <summary>
		/// Prev and Next carry their arrows inside the text, so a caller that draws its own arrow
		/// icon next to them would show two.
		/// </summary>
		public override string Prev { get; } = "← Önceki";
		public override string Next { get; } = "Sonraki →";
		/// <summary>
		/// Holds only the word, with no colon or trailing space; any separator between it and the
		/// message text has to come from the caller.
		/// </summary>
		public override string ErrorPrefix { get; } = "Hata";
	}

	/// <summary>
	/// Three-letter weekday abbreviations, one per property; the order a calendar shows them in is
	/// decided wherever these properties are read, not here.
	/// </summary>
	public class
		Tr_MobilePlayer_Weekday : MobilePlayerScope.MobilePlayer_WeekdayScope
	{
		public override string Mon { get; } = "Pzt";
		public override string Tue { get; } = "Sal";
		public override string Wed { get; } = "Çar";
		public override string Thu { get; } = "Per";
		public override string Fri { get; } = "Cum";
		public override string Sat { get; } = "Cmt";
		public override string Sun { get; } = "Paz";
	}

	/// <summary>
	/// One-letter weekday labels. They are not unique: Mon, Thu and Sun all give "P", and Fri and
	/// Sat both give "C". A letter therefore cannot be mapped back to a day or used as a key; the
	/// day has to be identified by which property was read.
	/// </summary>
	public class
		Tr_MobilePlayer_WeekdayLetter : MobilePlayerScope.MobilePlayer_WeekdayLetterScope
	{
		public override string Mon { get; } = "P";
		public override string Tue { get; } = "S";
		public override string Wed { get; } = "Ç";
		public override string Thu { get; } = "P";
		public override string Fri { get; } = "C";
		public override string Sat { get; } = "C";
		public override string Sun { get; } = "P";
	}

	/// <summary>
	/// Three-letter month abbreviations. Mar and May match their English property names, which is
	/// ordinary Turkish spelling for those months.
	/// </summary>
	public class
		Tr_MobilePlayer_Months : MobilePlayerScope.MobilePlayer_MonthsScope
	{
		public override string Jan { get; } = "Oca";
		public override string Feb { get; } = "Şub";
		public override string Mar { get; } = "Mar";
		public override string Apr { get; } = "Nis";
		public override string May { get; } = "May";
		public override string Jun { get; } = "Haz";
		public override string Jul { get; } = "Tem";
		public override string Aug { get; } = "Ağu";
		public override string Sep { get; } = "Eyl";
		public override string Oct { get; } = "Eki";
		public override string Nov { get; } = "Kas";
		public override string Dec { get; } = "Ara";
	}

	/// <summary>
	/// Single toast text for a copied code; it carries its own exclamation mark.
	/// </summary>
	public class
		Tr_MobilePlayer_Toasts : MobilePlayerScope.MobilePlayer_ToastsScope
	{
		public override string CodeCopied { get; } = "Kod kopyalandı!";
	}

	/// <summary>
	/// Two-state connection labels; the finer stages of getting online are in Status.
	/// </summary>
	public class
		Tr_MobilePlayer_Connection : MobilePlayerScope.MobilePlayer_ConnectionScope
	{
		public override string Connected { get; } = "Bağlı";
		public override string Disconnected { get; } = "Bağlı Değil";
	}

	/// <summary>
	/// One label per connection stage: idle, waiting to pair, authenticating, connecting to MQTT
	/// and online, plus the failure states AuthFailed, MqttDown and Error.
	/// </summary>
	public class
		Tr_MobilePlayer_Status : MobilePlayerScope.MobilePlayer_StatusScope
	{
		public override string Idle { get; } = "Beklemede";
		public override string Unpaired { get; } = "Eşleşme bekleniyor";
		public override string Authenticating { get; } = "Sunucuya kimlik doğrulanıyor";
		public override string AuthFailed { get; } = "Kimlik doğrulama başarısız";
		public override string ConnectingMqtt { get; } = "MQTT'ye bağlanılıyor";
		public override string Online { get; } = "Çevrimiçi";
		/// <summary>
		/// The text tells the user a retry is under way, so it only fits a state in which a
		/// reconnect attempt is actually running.
		/// </summary>
		public override string MqttDown { get; } = "Bağlantı koptu, yeniden deneniyor";
		public override string Error { get; } = "Bir hata oluştu";
	}

	/// <summary>
	/// Texts for a three-slide introduction, each slide a title and body pair named by its number.
	/// Adding a slide means adding properties to the base scope as well, because only overrides can
	/// be declared here.
	/// </summary>
	public class
		Tr_MobilePlayer_Intro : MobilePlayerScope.MobilePlayer_IntroScope
	{
		public override string Skip { get; } = "Atla";
		public override string Next { get; } = "İleri";
		public override string GoToPairing { get; } = "Eşleştirmeye geç";
		public override string Slide1Title { get; } = "Müziğiniz bu cihazdan çalar";
		public override string Slide1Body { get; } = "Bu uygulama, mağazanızın hoparlörlerine bağlı müzik çalardır. Cihaz açık kaldığı sürece yayın devam eder.";
		public override string Slide2Title { get; } = "Ayarlar panelden yapılır";
		/// <summary>
		/// The body names the web panel's address as literal text. Nothing fills it from a setting,
		/// so a changed address has to be edited here and in Pairing.PanelStep1.
		/// </summary>
		public override string Slide2Body { get; } = "Program, çalma listesi ve anonslar fenvalin.example panelinden ayarlanır. Bu uygulama ne çaldığını gösterir; değiştirmek için panele girin.";
		public override string Slide3Title { get; } = "İnternet kesilse de çalar";
		public override string Slide3Body { get; } = "Müzik önceden cihaza indirilir. Bağlantı koptuğunda yayın durmaz, bağlantı gelince liste sessizce güncellenir.";
	}

	/// <summary>
	/// Texts for the pairing flow: registering the device, showing a code, counting down until it
	/// expires, waiting for the panel to confirm it, and handling expiry and network failures.
	/// </summary>
	public class
		Tr_MobilePlayer_Pairing : MobilePlayerScope.MobilePlayer_PairingScope
	{
		public override string Title { get; } = "Cihazı Eşleştirin";
		public override string Registering { get; } = "Cihaz kaydediliyor…";
		public override string ProvideCode { get; } = "Aşağıdaki kodu yöneticiye verin.";
		public override string Step1Prefix { get; } = "";
		/// <summary>
		/// This piece starts with a space, so whatever text is placed before it stays separated
		/// from its first word; trimming it would run the words together.
		/// </summary>
		public override string Step1Suffix { get; } = " üzerinden giriş yapın";
		public override string Step2Prefix { get; } = "";
		/// <summary>
		/// The step 2 pieces make a grammatical sentence only in the order prefix,
		/// Step2DevicesLabel, Step2Middle, Step2Action, Step2Suffix ("on the Devices page, click
		/// the + Pair button"). The label and action texts carry no spaces, so the spaces at both
		/// ends of this piece and at the start of Step2Suffix supply them.
		/// </summary>
		public override string Step2Middle { get; } = " sayfasında ";
		public override string Step2Suffix { get; } = " butonuna tıklayın";
		public override string Step2DevicesLabel { get; } = "Cihazlar";
		public override string Step2Action { get; } = "+ Eşleştir";
		public override string Step3 { get; } = "Yukarıdaki kodu girin";
		public override string WaitingForPair { get; } = "Eşleşme bekleniyor";
		/// <summary>
		/// Abbreviation for seconds, meant to sit after a number.
		/// </summary>
		public override string SecondsShort { get; } = "sn";
		/// <summary>
		/// ExpiresInPrefix and ExpiresInSuffix frame a number with no placeholder: with 42 between
		/// them the sentence reads "Kod 42 saniye sonra yenilenir". The trailing space here and the
		/// leading space of the suffix are both needed.
		/// </summary>
		public override string ExpiresInPrefix { get; } = "Kod ";
		public override string ExpiresInSuffix { get; } = " saniye sonra yenilenir";
		public override string Retry { get; } = "Tekrar Dene";
		public override string Success { get; } = "Eşleşme başarılı! Yönlendiriliyor…";
		public override string DevLog { get; } = "Geliştirici Günlüğü";
		public override string Setup { get; } = "Player Kurulumu";
		public override string EnterCodePrompt { get; } = "Bu kodu FenvaLin panele girin";
		/// <summary>
		/// Unlike PanelStep2, this hint names the panel's menu items with English words inside the
		/// Turkish sentence; the two hints are separate literals.
		/// </summary>
		public override string GoToPlayersHint { get; } = "Players → Add Player'a gidin ve aşağıdaki kodu girin";
		public override string ClickToCopy { get; } = "Kopyalamak için tıklayın";
		public override string WaitingForCodeHint { get; } = "Kod bekleniyor…";
		public override string CodeExpiredRequesting { get; } = "Kod süresi doldu. Yeni kod isteniyor…";
		/// <summary>
		/// Two placeholders around a colon: arguments "9" and "05" give "9:05 sonra sona erer".
		/// Zero padding of either value, if wanted, has to be done by the caller.
		/// </summary>
		public override string ExpiresInClock { get; } = "{0}:{1} sonra sona erer";
		public override string NetworkError { get; } = "Sunucuya ulaşılamadı. İnternet bağlantınızı kontrol edip tekrar deneyin.";
		/// <summary>
		/// Differs from NetworkError: this text says a retry is already running, while NetworkError
		/// asks the user to check the connection and try again.
		/// </summary>
		public override string CodeUnavailableRetrying { get; } = "Kod alınamadı. Yeniden deneniyor…";
		public override string PairingCodeLabel { get; } = "Eşleştirme Kodu";
		public override string Expired { get; } = "Kodun süresi doldu";
		public override string RequestNewCode { get; } = "Yeni kod al";
		/// <summary>
		/// The ten-minute refresh period is written into the text itself; if the code lifetime used
		/// by the pairing logic changes, this sentence has to be changed with it.
		/// </summary>
		public override string ExpiredNote { get; } = "Kodlar güvenlik için 10 dakikada bir yenilenir. Yeni kodu alıp panele tekrar girin.";
		/// <summary>
		/// Verifying, VerifyingCard and VerifyingNote describe the pause after the panel has
		/// received the code and before the pairing is confirmed.
		/// </summary>
		public override string Verifying { get; } = "Doğrulanıyor";
		public override string VerifyingCard { get; } = "Kod alındı, onay bekleniyor";
		public override string VerifyingNote { get; } = "Panelden girdiğiniz kod kontrol ediliyor. Bu birkaç saniye sürebilir.";
		/// <summary>
		/// Contains the panel's address as literal text, like Intro.Slide2Body, so the two have to
		/// be kept in step.
		/// </summary>
		public override string PanelStep1 { get; } = "fenvalin.example adresinden panele girin";
		public override string PanelStep2 { get; } = "Playerlar > Yeni player eşleştir";
		public override string PanelStep3 { get; } = "Yukarıdaki kodu girin";
	}

	/// <summary>
	/// Confirmation after pairing. Body refers to a zone shown "below" but has no placeholder, so
	/// the zone name has to be displayed by the caller next to this text.
	/// </summary>
	public class
		Tr_MobilePlayer_Paired : MobilePlayerScope.MobilePlayer_PairedScope
	{
		public override string Title { get; } = "Cihaz eşleşti";
		public override string Body { get; } = "Bu cihaz artık aşağıdaki bölgede yayın yapacak.";
		public override string Start { get; } = "Başla";
	}

	/// <summary>
	/// Texts for the settings screen: language, theme and autostart, each with a label and a hint
	/// or note.
	/// </summary>
	public class
		Tr_MobilePlayer_Settings : MobilePlayerScope.MobilePlayer_SettingsScope
	{
		public override string Title { get; } = "Ayarlar";
		public override string Language { get; } = "Dil";
		public override string LanguageHint { get; } = "Uygulamada görüntülenen dili seçin";
		public override string LanguageSheetTitle { get; } = "Uygulama dili";
		/// <summary>
		/// The note describes the device-language default and the English fallback as fixed text,
		/// which stays correct only as long as the language selection works that way.
		/// </summary>
		public override string LanguageSheetNote { get; } = "Varsayılan olarak cihazınızın dili seçilir. Cihaz dili desteklenmiyorsa İngilizce kullanılır.";
		public override string Theme { get; } = "Görünüm";
		public override string ThemeDark { get; } = "Koyu";
		public override string ThemeLight { get; } = "Açık";
		/// <summary>
		/// The three theme names are plain labels; which stored setting each one stands for is
		/// decided where they are read.
		/// </summary>
		public override string ThemeSystem { get; } = "Sistem";
		public override string Autostart { get; } = "Bilgisayar açıldığında başlat";
		public override string AutostartHint { get; } = "Player arka planda açılır ve yayın kendiliğinden başlar.";
	}

	/// <summary>
	/// Texts for the frame around the main screens: paired badge, connection warning and sync
	/// controls.
	/// </summary>
	public class
		Tr_MobilePlayer_Shell : MobilePlayerScope.MobilePlayer_ShellScope
	{
		public override string PairedBadge { get; } = "Eşleşti";
		public override string ConnectionLost { get; } = "Bağlantı koptu. Yeniden bağlanılıyor…";
		/// <summary>
		/// Ends in a colon with no trailing space. Downloads.LastSyncLabel and System.LastSync hold
		/// the same words without a colon, so the three are not interchangeable.
		/// </summary>
		public override string LastSyncLabel { get; } = "Son senkron:";
		public override string SyncTooltip { get; } = "Manuel senkronizasyon";
	}

	/// <summary>
	/// Tab captions. Schedule, Downloads and System repeat the Title text of the matching scopes,
	/// but they are separate literals and must be edited separately.
	/// </summary>
	public class
		Tr_MobilePlayer_Tabs : MobilePlayerScope.MobilePlayer_TabsScope
	{
		public override string NowPlaying { get; } = "Şimdi Çalan";
		public override string Schedule { get; } = "Program";
		public override string Downloads { get; } = "İndirmeler";
		public override string Activity { get; } = "Aktivite";
		public override string System { get; } = "Sistem";
	}

	/// <summary>
	/// Texts for the main status card, from start-up through missing zones and quiet hours to
	/// normal playback and a paused subscription.
	/// </summary>
	public class
		Tr_MobilePlayer_Hero : MobilePlayerScope.MobilePlayer_HeroScope
	{
		public override string StartingUp { get; } = "Başlatılıyor…";
		public override string InitializingServices { get; } = "Player servisleri başlatılıyor";
		public override string NoZones { get; } = "Bölge tanımlanmamış";
		public override string WaitingForZones { get; } = "Yönetim panelinden bölge ataması bekleniyor";
		/// <summary>
		/// One placeholder inside the sentence: "09:00" gives "Müzik 09:00 sıralarında başlayacak",
		/// meaning music will start around that time.
		/// </summary>
		public override string MusicStartsAt { get; } = "Müzik {0} sıralarında başlayacak";
		/// <summary>
		/// Wraps an already formatted duration: "2 saat" gives "2 saat sonra".
		/// </summary>
		public override string InTimeRemaining { get; } = "{0} sonra";
		public override string QuietHours { get; } = "Sessiz saatler";
		public override string NoMoreToday { get; } = "Bugün başka program yok";
		public override string PlayingSmoothly { get; } = "Her şey sorunsuz çalıyor.";
		/// <summary>
		/// Two counts joined by a slash: arguments 2 and 3 give "2/3 bölge aktif".
		/// </summary>
		public override string ZonesActive { get; } = "{0}/{1} bölge aktif";
		public override string NextBroadcastTitle { get; } = "Sonraki yayın";
		/// <summary>
		/// Needs three arguments: the first two are joined by a space and the third follows a
		/// middle dot. The next format takes only the first two of those parts.
		/// </summary>
		public override string NextBroadcastFormat { get; } = "{0} {1} · {2}";
		public override string NextBroadcastTimeFormat { get; } = "{0} {1}";
		public override string SubscriptionExpired { get; } = "Yayın duraklatıldı.";
	}

	/// <summary>
	/// Labels for the summary counters; the numbers are drawn next to them, since none of these
	/// texts has a placeholder.
	/// </summary>
	public class
		Tr_MobilePlayer_Stats : MobilePlayerScope.MobilePlayer_StatsScope
	{
		public override string Zones { get; } = "Bölgeler";
		public override string Schedules { get; } = "Programlar";
		public override string Announcements { get; } = "Anonslar";
		public override string CachedTracks { get; } = "Önbellekli Parçalar";
	}

	/// <summary>
	/// Fallback texts for when nothing is playing, no schedule applies, or no audio output is
	/// connected.
	/// </summary>
	public class
		Tr_MobilePlayer_NowPlaying : MobilePlayerScope.MobilePlayer_NowPlayingScope
	{
		public override string NoActivePlayback { get; } = "Aktif yayın yok";
		public override string NoActiveSchedule { get; } = "Aktif program yok";
		public override string DeviceDisconnectedFallback { get; } = "Ses cihazı bağlı değil";
	}

	/// <summary>
	/// Short notices about audio devices and pausing for prayer, each with one or two placeholders.
	/// </summary>
	public class
		Tr_MobilePlayer_Floating : MobilePlayerScope.MobilePlayer_FloatingScope
	{
		public override string DeviceLostFormat { get; } = "Ses cihazı bağlantısı kesildi: {0}";
		public override string DeviceRestoredFormat { get; } = "Ses cihazı yeniden bağlandı: {0}";
		public override string DeviceFallbackFormat { get; } = "Cihaz {0}";
		/// <summary>
		/// TrackOne and TrackMany are the same word, because a Turkish noun stays singular after a
		/// number; choosing between them by count gives the same output.
		/// </summary>
		public override string TrackOne { get; } = "parça";
		public override string TrackMany { get; } = "parça";
		/// <summary>
		/// Name first, then minutes: "Öğle" and 10 give "Öğle - müzik 10 dk duraklatıldı".
		/// </summary>
		public override string PrayerDuckingFormat { get; } = "{0} - müzik {1} dk duraklatıldı";
	}

	/// <summary>
	/// Texts for the schedule page: the timeline, the program blocks, and the working-hours card
	/// with its sync-pending, unreadable and no-limit states.
	/// </summary>
	public class
		Tr_MobilePlayer_Schedule : MobilePlayerScope.MobilePlayer_ScheduleScope
	{
		public override string Title { get; } = "Program";
		public override string Subtitle { get; } = "İçerik yayını, anonslar ve çalışma saatleri.";
		public override string LiveTimeline { get; } = "Canlı Zaman Çizelgesi";
		/// <summary>
		/// Two placeholders: arguments 3 and 5 give "3 bölge gösteriliyor · Bugün 5 aktif blok".
		/// </summary>
		public override string TimelineMetaFormat { get; } = "{0} bölge gösteriliyor · Bugün {1} aktif blok";
		public override string ScheduleBlocks { get; } = "Program Blokları";
		/// <summary>
		/// Upper-case, with a colon and no trailing space, so the caller supplies any space before
		/// the zone name; ZoneDividerFormat is the title-case variant with a placeholder.
		/// </summary>
		public override string ZonePrefix { get; } = "BÖLGE:";
		/// <summary>
		/// TimeRange is upper case and TimeRangeLabel title case; they are separate properties for
		/// different places and are not interchangeable.
		/// </summary>
		public override string TimeRange { get; } = "ZAMAN ARALIĞI";
		public override string Tracks { get; } = "parça";
		public override string WorkingHours { get; } = "Çalışma Saatleri";
		public override string EmptyBlocks { get; } = "Program bloğu yok";
		public override string NoWorkingHours { get; } = "Çalışma saati tanımlanmamış";
		public override string ZoneDividerFormat { get; } = "Bölge: {0}";
		public override string BlockFallback { get; } = "Blok";
		public override string PlaylistFallback { get; } = "Çalma Listesi";
		public override string Expired { get; } = "Süresi Doldu";
		public override string Scheduled { get; } = "Planlandı";
		public override string Priority { get; } = "Öncelikli";
		/// <summary>
		/// Shuffle is a verb ("shuffle") and ModeShuffle an adjective ("mixed"); the two are not
		/// the same text.
		/// </summary>
		public override string Shuffle { get; } = "Karıştır";
		public override string Inactive { get; } = "Pasif";
		public override string Indefinite { get; } = "Süresiz";
		public override string TracksCountFormat { get; } = "{0} parça";
		public override string TimeRangeLabel { get; } = "Zaman Aralığı";
		public override string AllDay { get; } = "Tüm gün";
		public override string ZoneBlockCountFormat { get; } = "{0} blok";
		public override string NoWorkingHoursBadge { get; } = "Sınır yok";
		public override string NoWorkingHoursTitle { get; } = "Çalışma saati sınırı yok";
		public override string NoWorkingHoursHint { get; } = "Yayın, program bloklarına göre çalışıyor. Kapanışta otomatik susma için yönetim panelinden çalışma saatlerini ekleyin.";
		/// <summary>
		/// Opening and closing times around a dash: "09:00" and "21:00" give "Bugün 09:00 - 21:00".
		/// </summary>
		public override string TodayHoursFormat { get; } = "Bugün {0} - {1}";
		public override string TodayClosedTitle { get; } = "Bugün kapalı";
		/// <summary>
		/// Four status labels: open, closed, not open yet and closed for the day; which one applies
		/// is decided by the caller.
		/// </summary>
		public override string StatusOpen { get; } = "Açık";
		public override string StatusClosed { get; } = "Kapalı";
		public override string StatusBeforeOpen { get; } = "Henüz kapalı";
		public override string StatusAfterClose { get; } = "Kapandı";
		/// <summary>
		/// One placeholder for a duration. Filled with the output of DurationHourMinuteFormat it
		/// reads "Kapanışa 1 saat 30 dakika kaldı. Kapanışta yayın otomatik durur."
		/// </summary>
		public override string ClosingInFormat { get; } = "Kapanışa {0} kaldı. Kapanışta yayın otomatik durur.";
		public override string OpeningInFormat { get; } = "Açılışa {0} kaldı.";
		public override string ClosedForTodayHint { get; } = "Bugünkü yayın penceresi kapandı.";
		public override string ClosedTodayHint { get; } = "Bugün için çalışma saati tanımlı değil.";
		/// <summary>
		/// Three duration shapes chosen by the caller: 1 and 30 give "1 saat 30 dakika", 2 gives "2
		/// saat", 45 gives "45 dakika".
		/// </summary>
		public override string DurationHourMinuteFormat { get; } = "{0} saat {1} dakika";
		public override string DurationHourFormat { get; } = "{0} saat";
		public override string DurationMinuteFormat { get; } = "{0} dakika";
		/// <summary>
		/// Badge, title and hint for the state before the first sync with the server has finished.
		/// </summary>
		public override string SyncPendingBadge { get; } = "Bekleniyor";
		public override string SyncPendingHoursTitle { get; } = "Çalışma saatleri yükleniyor";
		public override string SyncPendingHint { get; } = "Sunucuyla ilk eşitleme henüz tamamlanmadı.";
		public override string EmptyBlocksTitle { get; } = "Henüz program bloğu yok";
		public override string EmptyBlocksHint { get; } = "Program oluşturmak için yönetim panelini kullanın.";
		public override string ModeShuffle { get; } = "Karışık";
		public override string ModeSequential { get; } = "Sırayla";
		/// <summary>
		/// Badge, title and hint for working-hours data that arrived in a shape that could not be
		/// read.
		/// </summary>
		public override string HoursUnreadableBadge { get; } = "Okunamadı";
		public override string HoursUnreadableTitle { get; } = "Çalışma saatleri okunamadı";
		public override string HoursUnreadableHint { get; } = "Sunucudan gelen çalışma saati verisi beklenen biçimde değil. Yönetim panelinden kontrol edin.";
		public override string PageSummaryPrefix { get; } = "Tüm program blokları";
		public override string NowTimeFormat { get; } = "Şu an {0}";
		/// <summary>
		/// Lead, text and two button captions for a note that this page only displays data and that
		/// changes are made in the management panel.
		/// </summary>
		public override string GroundLead { get; } = "Sadece görüntüleme";
		public override string GroundText { get; } = "Program veya anons eklemek için yönetim paneli.";
		public override string GroundCta { get; } = "Yönetim panelini aç";
		public override string GroundCtaShort { get; } = "Aç";
	}

	/// <summary>
	/// Texts for the announcement list, the next-announcement countdown and the daily summary
	/// pills.
	/// </summary>
	public class
		Tr_MobilePlayer_Announcement : MobilePlayerScope.MobilePlayer_AnnouncementScope
	{
		public override string Empty { get; } = "Anons yok";
		public override string ScheduleHeader { get; } = "Anons Programı";
		public override string Active { get; } = "Aktif";
		public override string Inactive { get; } = "Pasif";
		public override string TimeWindow { get; } = "Zaman Aralığı";
		public override string Interval { get; } = "Aralık";
		/// <summary>
		/// One placeholder for minutes: 15 gives "Her 15 dk".
		/// </summary>
		public override string EveryMinFormat { get; } = "Her {0} dk";
		public override string Next { get; } = "Sıradaki";
		public override string Tracks { get; } = "Parçalar";
		public override string FilesCountFormat { get; } = "{0} dosya";
		public override string DateRange { get; } = "Tarih Aralığı";
		public override string NoExpiry { get; } = "Süresiz";
		public override string PlayingNow { get; } = "Şimdi çalıyor";
		/// <summary>
		/// Fixed text for one minute; InMinFormat with 1 produces the same string, so either path
		/// shows the same result.
		/// </summary>
		public override string InOneMin { get; } = "1 dk sonra";
		public override string InMinFormat { get; } = "{0} dk sonra";
		/// <summary>
		/// Time, then minutes in brackets: "14:30" and 5 give "14:30 (5 dk)".
		/// </summary>
		public override string AtTimeFormat { get; } = "{0} ({1} dk)";
		public override string AllZones { get; } = "Tüm bölgeler";
		public override string AnnouncementFallback { get; } = "Anons";
		public override string TodayNoneScheduled { get; } = "Bugün anons planlanmamış";
		public override string TodayCountFormat { get; } = "Bugün {0} anons planlı";
		/// <summary>
		/// CountPillFormat and CountPillSingularFormat are identical, since the Turkish noun does
		/// not change after a number.
		/// </summary>
		public override string CountPillFormat { get; } = "{0} anons";
		public override string NextPillFormat { get; } = "Sıradaki {0}";
		public override string NoneUpcomingDesc { get; } = "Bu hafta için planlanmış anons bulunmuyor.";
		public override string SyncPendingTitle { get; } = "Anonslar yükleniyor";
		public override string CountPillSingularFormat { get; } = "{0} anons";
	}

	/// <summary>
	/// Texts for the prayer-time section: title, header, row label and the stop and resume lines.
	/// </summary>
	public class
		Tr_MobilePlayer_Prayer : MobilePlayerScope.MobilePlayer_PrayerScope
	{
		public override string Title { get; } = "Namaz Vakitleri";
		public override string Header { get; } = "EZAN PROGRAMI";
		public override string RowLabel { get; } = "Ezan";
		/// <summary>
		/// Minutes first, then a time: 5 and "12:55" give "Müziği durdur: 5 dk önce (12:55)".
		/// ResumeFormat takes the same two arguments with "sonra" in place of "önce".
		/// </summary>
		public override string StopFormat { get; } = "Müziği durdur: {0} dk önce ({1})";
		public override string ResumeFormat { get; } = "Müziği başlat: {0} dk sonra ({1})";
	}

	/// <summary>
	/// Turkish names of the five daily prayers; Fajr maps to "İmsak", the usual Turkish name for
	/// that time.
	/// </summary>
	public class
		Tr_MobilePlayer_PrayerNames : MobilePlayerScope.MobilePlayer_PrayerNamesScope
	{
		public override string Fajr { get; } = "İmsak";
		public override string Dhuhr { get; } = "Öğle";
		public override string Asr { get; } = "İkindi";
		public override string Maghrib { get; } = "Akşam";
		public override string Isha { get; } = "Yatsı";
	}

	/// <summary>
	/// Banner and hint shown when the subscription has run out and playback has stopped.
	/// </summary>
	public class
		Tr_MobilePlayer_Subscription : MobilePlayerScope.MobilePlayer_SubscriptionScope
	{
		public override string ExpiredBanner { get; } = "Abonelik süresi doldu. Yayın durduruldu.";
		public override string ExpiredBannerHint { get; } = "Devam etmek için yönetim panelinden planınızı yenileyin.";
	}

	/// <summary>
	/// Banner and hint shown when this location has been closed because the plan allows fewer
	/// locations.
	/// </summary>
	public class
		Tr_MobilePlayer_LocationQuota : MobilePlayerScope.MobilePlayer_LocationQuotaScope
	{
		public override string ClosedBanner { get; } = "Bu lokasyon, lokasyon hakkınız azaldığı için kapatıldı. Yayın durduruldu.";
		public override string ClosedBannerHint { get; } = "Paketinizde yer varsa yönetim panelinden yeniden açabilirsiniz.";
	}

	/// <summary>
	/// Short state labels for the working-hours view; Standby has the same text as Status.Idle but
	/// is a separate literal.
	/// </summary>
	public class
		Tr_MobilePlayer_WorkingHours : MobilePlayerScope.MobilePlayer_WorkingHoursScope
	{
		public override string Today { get; } = "Bugün";
		public override string NowPlaying { get; } = "Şimdi Çalıyor";
		public override string Active { get; } = "Aktif";
		public override string Closed { get; } = "Kapalı";
		public override string Standby { get; } = "Beklemede";
	}

	/// <summary>
	/// Texts for the downloads page: music and announcement progress, cache health, sync times and
	/// sync history.
	/// </summary>
	public class
		Tr_MobilePlayer_Downloads : MobilePlayerScope.MobilePlayer_DownloadsScope
	{
		public override string Title { get; } = "İndirmeler";
		public override string Subtitle { get; } = "Müzik ve anons içerik durumu.";
		public override string Music { get; } = "Müzik";
		public override string Announcements { get; } = "Anonslar";
		public override string Idle { get; } = "Boşta";
		public override string Pending { get; } = "Bekleyen";
		public override string DiskLow { get; } = "Disk alanı çok düşük - indirmeler duraklatıldı";
		public override string NoActive { get; } = "Aktif indirme yok";
		public override string Complete { get; } = "Tamamlandı";
		/// <summary>
		/// Two counts around a spaced slash: 3 and 10 give "3 / 10 dosya".
		/// </summary>
		public override string FilesProgressFormat { get; } = "{0} / {1} dosya";
		public override string AllDownloaded { get; } = "Tüm dosyalar indirildi";
		public override string CurrentFile { get; } = "Mevcut dosya";
		public override string Total { get; } = "Toplam";
		public override string Speed { get; } = "Hız";
		public override string LocalSize { get; } = "Lokal boyut";
		public override string MissingTracks { get; } = "Eksik parça";
		public override string LastSyncLabel { get; } = "Son senkron";
		public override string NextSyncLabel { get; } = "Sonraki senkron";
		public override string Automatic { get; } = "Otomatik";
		public override string ActiveAnnouncementsLabel { get; } = "Aktif anons";
		public override string LastUpdateLabel { get; } = "Son güncelleme";
		public override string FromAdminPanel { get; } = "Yönetim panelinden";
		public override string SyncHistoryTitle { get; } = "Senkronizasyon Geçmişi";
		public override string LastSyncsFormat { get; } = "Son {0} senkron";
		public override string NoSyncRecords { get; } = "Henüz senkron kaydı yok";
		public override string CacheHealthyTitle { get; } = "Cache güncel";
		public override string CachePreparingTitle { get; } = "Cache hazırlanıyor";
		public override string CacheHealthyDesc { get; } = "Tüm parçalar lokal olarak hazır. İnternet kesilirse yayın etkilenmez.";
		public override string CachePreparingDesc { get; } = "Cache henüz hazır değil. Senkron devam ediyor.";
		/// <summary>
		/// The Pair format prints both counts, while TracksLocalOfFormat starts with the slash and
		/// prints only the total, so it has to follow a count rendered separately;
		/// AnnouncementsOfFormat follows the same pattern.
		/// </summary>
		public override string TracksLocalPairFormat { get; } = "{0} / {1} parça lokal";
		public override string TracksLocalOfFormat { get; } = "/ {0} parça lokal";
		public override string UsedFormat { get; } = "{0} kullanılan";
		public override string LastSyncAgoFormat { get; } = "Son senkron {0}";
		public override string AnnouncementsOfFormat { get; } = "/ {0} anons";
		public override string ActiveCountFormat { get; } = "{0} aktif";
		/// <summary>
		/// None ("Yok", meaning nothing present) and Never ("Hiç", meaning never happened) are
		/// separate properties for different gaps.
		/// </summary>
		public override string None { get; } = "Yok";
		public override string Never { get; } = "Hiç";
		public override string GenericSyncFormat { get; } = "Senkron: {0}";
		public override string NoSyncRecordsDesc { get; } = "İlk eşitleme tamamlandığında kayıtlar burada listelenecek.";
	}

	/// <summary>
	/// Texts for the system page: identity, connection, storage, audio output, theme, logging and
	/// updates.
	/// </summary>
	public class
		Tr_MobilePlayer_System : MobilePlayerScope.MobilePlayer_SystemScope
	{
		public override string Title { get; } = "Sistem";
		public override string Subtitle { get; } = "Cihaz · bağlantı · ayarlar";
		public override string PlayerIdentity { get; } = "Player Kimliği";
		public override string Connection { get; } = "Bağlantı";
		public override string Storage { get; } = "Depolama";
		public override string Mqtt { get; } = "MQTT";
		public override string LastSync { get; } = "Son senkron";
		public override string TotalSize { get; } = "Toplam Boyut";
		public override string DeviceId { get; } = "Cihaz ID";
		public override string PlayerId { get; } = "Player ID";
		public override string ZoneConfigNote { get; } = "Bölge yapılandırması yönetim panelinden gelir";
		public override string Tenant { get; } = "İşletme";
		public override string DeviceName { get; } = "Cihaz adı";
		public override string BoundZone { get; } = "Bağlı bölge";
		public override string PairDate { get; } = "Eşleştirme tarihi";
		public override string Uptime { get; } = "Çalışma süresi";
		public override string Healthy { get; } = "Sağlıklı";
		public override string ServerMqtt { get; } = "Sunucu (MQTT)";
		public override string StreamGateway { get; } = "Yayın (Gateway)";
		public override string GatewayBound { get; } = "Bağlı";
		public override string GatewayTarget { get; } = "Hedef";
		public override string GatewayCorrupt { get; } = "Kayıt bozuk";
		public override string BrokerHost { get; } = "Broker sunucusu";
		public override string AudioOutputTitle { get; } = "Ses Çıkışı";
		public override string PerZone { get; } = "Bölge başına";
		/// <summary>
		/// MacAudioNote and DeviceAudioNote say the same thing for different platforms; the caller
		/// chooses which one to show.
		/// </summary>
		public override string MacAudioNote { get; } = "Ses çıkışı yönetimi macOS sistem ayarlarından yapılır.";
		public override string ThemeNote { get; } = "Tema sistem ayarına bağlanabilir veya manuel seçilebilir.";
		public override string ActivityLogSize { get; } = "Aktivite log boyutu";
		public override string ActivityLogDesc { get; } = "Lokal olarak kaç olay saklansın.";
		public override string LastEventsFormat { get; } = "Son {0} olay";
		public override string AutoUpdates { get; } = "Güncellemeler otomatik gelir";
		public override string Unknown { get; } = "Bilinmiyor";
		public override string PairDateAfterSync { get; } = "Eşleştirme tarihi senkron sonrası";
		/// <summary>
		/// Four uptime shapes chosen by the caller: 2 and 5 give "2 gün 5 saat", 3 and 20 give "3
		/// saat 20 dakika", and the last two each take one value.
		/// </summary>
		public override string UptimeDaysFormat { get; } = "{0} gün {1} saat";
		public override string UptimeHoursFormat { get; } = "{0} saat {1} dakika";
		public override string UptimeMinutesFormat { get; } = "{0} dakika";
		public override string UptimeSecondsFormat { get; } = "{0} saniye";
		public override string DeviceAudioNote { get; } = "Ses çıkışı yönetimi cihazın sistem ayarlarından yapılır.";
		/// <summary>
		/// Fallback labels for an output device and channel layout that have no other name.
		/// </summary>
		public override string DefaultDevice { get; } = "Varsayılan";
		public override string DefaultChannel { get; } = "Stereo";
		public override string ThemeNoteDevice { get; } = "Varsayılan olarak cihazınızın temasını kullanır; buradan sabitleyebilirsiniz.";
		public override string AutoUpdateTitle { get; } = "Otomatik güncelleme";
		public override string AutoUpdateOn { get; } = "Açık";
		public override string ProductName { get; } = "FenvaLin Player Desktop";
	}

	/// <summary>
	/// Texts for the home screen: today's schedule, recent activity, other zones and the
	/// now-playing card.
	/// </summary>
	public class
		Tr_MobilePlayer_Home : MobilePlayerScope.MobilePlayer_HomeScope
	{
		public override string TodayScheduleTitle { get; } = "Bugünkü Program";
		public override string TodayScheduleEmptyTitle { get; } = "Bugün program bloğu yok";
		public override string TodayScheduleEmptyBody { get; } = "Program eklendiğinde bloklar burada görünecek.";
		public override string RecentActivityTitle { get; } = "Son Aktivite";
		public override string RecentActivityAllClearTitle { get; } = "Her şey yolunda";
		public override string RecentActivityAllClearBody { get; } = "Kayda değer olay yok. Uyarılar ve anonslar burada görünecek.";
		public override string OtherZonesTitle { get; } = "Diğer Bölgeler";
		public override string SingleZoneNote { get; } = "Bu lokasyon tek bölge üzerinde çalışıyor.";
		public override string NowPlayingBadge { get; } = "ŞU AN ÇALIYOR";
		public override string UpNextCaption { get; } = "SIRADAKİ";
		public override string ZonesUnit { get; } = "bölge";
		public override string NoScheduleToday { get; } = "Bugün program yok";
		/// <summary>
		/// In Turkish the percent sign comes before the number: 80 gives "%80 ses". A "%" has no
		/// special meaning in a {0}-style template, so it needs no escaping.
		/// </summary>
		public override string VolumeTagFormat { get; } = "%{0} ses";
	}

	/// <summary>
	/// Texts for the activity feed: a title and meta line for each event type, plus page headers,
	/// filters, counters and short time units.
	/// </summary>
	public class
		Tr_MobilePlayer_Activity : MobilePlayerScope.MobilePlayer_ActivityScope
	{
		public override string AnnouncementStartedTitle { get; } = "Anons başladı";
		public override string AnnouncementStartedMetaFallback { get; } = "Anons çalıyor";
		public override string AnnouncementEndedTitle { get; } = "Anons bitti";
		public override string AnnouncementEndedMeta { get; } = "Müzik geri yüklendi";
		/// <summary>
		/// The prayer name fills the placeholder: "Akşam" gives "Akşam vakti".
		/// PrayerStartedMetaFormat takes a minute count in the same way.
		/// </summary>
		public override string PrayerStartedTitleFormat { get; } = "{0} vakti";
		public override string PrayerStartedMetaFormat { get; } = "Müzik {0} dakika kısıldı";
		public override string PrayerEndedTitle { get; } = "Ezan bitti";
		public override string PrayerEndedMeta { get; } = "Yayın eski sesine döndü";
		public override string ScheduleSyncTitle { get; } = "Program güncellendi";
		public override string ScheduleSyncMeta { get; } = "Yeni planlama indirildi";
		public override string AnnouncementsSyncTitle { get; } = "Anons listesi güncellendi";
		public override string AnnouncementsSyncMeta { get; } = "Yönetim panelinden değişiklik";
		public override string HoursSyncTitle { get; } = "Çalışma saatleri güncellendi";
		public override string HoursSyncMeta { get; } = "Mağaza saatleri yenilendi";
		public override string PrayerSyncTitle { get; } = "Ezan vakitleri güncellendi";
		public override string PrayerSyncMeta { get; } = "Diyanet verisi yenilendi";
		public override string TracksSyncTitle { get; } = "Cache senkronu tamamlandı";
		public override string TracksSyncMeta { get; } = "Parça önbelleği güncel";
		public override string PageTitle { get; } = "Aktivite";
		public override string PageSubtitle { get; } = "Son olaylar ve değişiklikler";
		public override string StatTotalToday { get; } = "TOPLAM (BUGÜN)";
		public override string StatActivePlayback { get; } = "AKTİF ÇALMA";
		public override string StatWarnings { get; } = "UYARI";
		public override string StatCacheOps { get; } = "CACHE İŞLEMİ";
		public override string FilterAll { get; } = "Tümü";
		public override string FilterPlayback { get; } = "Yayın";
		public override string FilterSync { get; } = "Senkron";
		public override string FilterWarning { get; } = "Uyarı";
		public override string FeedTitle { get; } = "Olay akışı";
		public override string FeedMetaFormat { get; } = "Bugün · son {0} olay";
		public override string EmptyTitle { get; } = "Henüz aktivite kaydı yok";
		public override string EmptyDesc { get; } = "Yayın olayları, senkron sonuçları ve uyarılar burada listelenecek.";
		public override string SinceAppStart { get; } = "Uygulama başlatılalı";
		public override string NoIssues { get; } = "Sorun yok";
		public override string AutoSync { get; } = "Otomatik senkron";
		public override string NoSyncYet { get; } = "Henüz senkron yok";
		public override string WarningsTodayFormat { get; } = "{0} uyarı bugün";
		/// <summary>
		/// Three counts in fixed order: 4, 2 and 1 give "4 yayın · 2 senkron · 1 uyarı".
		/// </summary>
		public override string BreakdownFormat { get; } = "{0} yayın · {1} senkron · {2} uyarı";
		public override string Today { get; } = "Bugün";
		public override string Yesterday { get; } = "Dün";
		/// <summary>
		/// The short unit forms have no space between number and unit: 3 gives "3sa", 45 gives
		/// "45sn".
		/// </summary>
		public override string HoursShortFormat { get; } = "{0}sa";
		public override string MinutesShortFormat { get; } = "{0}dk";
		public override string DaysShortFormat { get; } = "{0}g";
		public override string SecondsShortFormat { get; } = "{0}sn";
		public override string ZonesSyncTitle { get; } = "Bölge listesi güncellendi";
	}

	/// <summary>
	/// Relative times. Unlike the short forms in Activity, these put a space before the unit: 3
	/// gives "3 dk önce".
	/// </summary>
	public class
		Tr_MobilePlayer_TimeAgo : MobilePlayerScope.MobilePlayer_TimeAgoScope
	{
		public override string JustNow { get; } = "Az önce";
		public override string MinFormat { get; } = "{0} dk önce";
		public override string HourFormat { get; } = "{0} sa önce";
		public override string DayFormat { get; } = "{0} gün önce";
	}

	/// <summary>
	/// Tray icon tooltip and the two tray menu items.
	/// </summary>
	public class
		Tr_MobilePlayer_TrayMenu : MobilePlayerScope.MobilePlayer_TrayMenuScope
	{
		public override string Tooltip { get; } = "FenvaLin Player";
		public override string Open { get; } = "Göster";
		public override string Quit { get; } = "Çıkış";
	}

	/// <summary>
	/// Application-menu items; About, Hide and Quit take the application name as {0}.
	/// </summary>
	public class
		Tr_MobilePlayer_MenuBar : MobilePlayerScope.MobilePlayer_MenuBarScope
	{
		public override string About { get; } = "{0} Hakkında";
		/// <summary>
		/// The suffixes after the apostrophe, "'ı" here and "'tan" in Quit, are fixed text. Turkish
		/// suffixes change with the sound at the end of the word they attach to, so they read
		/// correctly only for names that take these exact forms.
		/// </summary>
		public override string Hide { get; } = "{0}'ı Gizle";
		public override string HideOthers { get; } = "Diğerlerini Gizle";
		public override string ShowAll { get; } = "Tümünü Göster";
		public override string Quit { get; } = "{0}'tan Çık";
	}

	/// <summary>
	/// Holds one plain string and six nested scope objects for the update flow, built eagerly in
	/// the same way as the root's scopes.
	/// </summary>
	public class
		Tr_MobilePlayer_Update : MobilePlayerScope.MobilePlayer_UpdateScope
	{
		public override MobilePlayerScope.MobilePlayer_UpdateScope.MobilePlayer_Update_BannerScope Banner { get; } = new Tr_MobilePlayer_Update_Banner();
		public override string Download { get; } = "İndir";
		public override MobilePlayerScope.MobilePlayer_UpdateScope.MobilePlayer_Update_ConfirmScope Confirm { get; } = new Tr_MobilePlayer_Update_Confirm();
		public override MobilePlayerScope.MobilePlayer_UpdateScope.MobilePlayer_Update_NotesScope Notes { get; } = new Tr_MobilePlayer_Update_Notes();
		public override MobilePlayerScope.MobilePlayer_UpdateScope.MobilePlayer_Update_SystemScope System { get; } = new Tr_MobilePlayer_Update_System();
		public override MobilePlayerScope.MobilePlayer_UpdateScope.MobilePlayer_Update_MacScope Mac { get; } = new Tr_MobilePlayer_Update_Mac();
		public override MobilePlayerScope.MobilePlayer_UpdateScope.MobilePlayer_Update_TrayScope Tray { get; } = new Tr_MobilePlayer_Update_Tray();

		/// <summary>
		/// Texts for the update banner across its states: offered, downloading, restarting and
		/// failed.
		/// </summary>
		public class
			Tr_MobilePlayer_Update_Banner : MobilePlayerScope.MobilePlayer_UpdateScope.MobilePlayer_Update_BannerScope
		{
			public override string TitleFormat { get; } = "Yeni sürüm {0} hazır";
			public override string Desc { get; } = "Küçük iyileştirmeler ve düzeltmeler içeriyor.";
			public override string ViewNotes { get; } = "Notları gör";
			public override string Update { get; } = "Güncelle";
			public override string Later { get; } = "Daha sonra";
			/// <summary>
			/// The 24-hour wait is written into the text, so it has to match whatever delay is
			/// actually applied before the banner shows again.
			/// </summary>
			public override string LaterHint { get; } = "24 saat boyunca tekrar sorulmaz.";
			/// <summary>
			/// Version first, then percentage with the sign in front: a version text and 40 give a
			/// sentence ending in "· %40".
			/// </summary>
			public override string DownloadingFormat { get; } = "Sürüm {0} indiriliyor · %{1}";
			public override string SizeFormat { get; } = "yaklaşık {0}";
			public override string Cancel { get; } = "İptal";
			public override string Restarting { get; } = "Güncelleme hazır, yeniden başlatılıyor...";
			/// <summary>
			/// One placeholder for the version the player will restart with.
			/// </summary>
			public override string RestartingDescFormat { get; } = "Player birkaç saniye içinde {0} ile açılacak.";
			public override string Error { get; } = "Güncelleme indirilemedi";
			public override string ErrorDesc { get; } = "Bağlantı kesildi ya da sunucuya ulaşılamadı.";
			public override string Retry { get; } = "Tekrar dene";
		}

		/// <summary>
		/// Confirmation dialog shown before an update that may interrupt playback.
		/// </summary>
		public class
			Tr_MobilePlayer_Update_Confirm : MobilePlayerScope.MobilePlayer_UpdateScope.MobilePlayer_Update_ConfirmScope
		{
			public override string Title { get; } = "Güncelleme yayını kesintiye uğratabilir";
			/// <summary>
			/// The interruption of about thirty seconds is stated as fixed text and is not computed
			/// from anything.
			/// </summary>
			public override string Body { get; } = "Güncelleme yayını yaklaşık 30 saniye keser. Şimdi devam edilsin mi?";
			public override string Cancel { get; } = "Vazgeç";
			public override string Proceed { get; } = "Güncelle";
		}

		/// <summary>
		/// Title template, empty-state text and close button for the release-notes view.
		/// </summary>
		public class
			Tr_MobilePlayer_Update_Notes : MobilePlayerScope.MobilePlayer_UpdateScope.MobilePlayer_Update_NotesScope
		{
			public override string TitleFormat { get; } = "Sürüm {0} notları";
			public override string Empty { get; } = "Bu sürüm için not eklenmemiş.";
			public override string Close { get; } = "Kapat";
		}

		/// <summary>
		/// Badge and last-checked templates for the system page, each taking one argument.
		/// </summary>
		public class
			Tr_MobilePlayer_Update_System : MobilePlayerScope.MobilePlayer_UpdateScope.MobilePlayer_Update_SystemScope
		{
			public override string BadgeFormat { get; } = "Yeni: {0}";
			public override string LastCheckedFormat { get; } = "Son kontrol {0}";
			public override string StoreManaged { get; } = "Güncellemeler Mac App Store'dan gelir";
		}

		public class
			Tr_MobilePlayer_Update_Mac : MobilePlayerScope.MobilePlayer_UpdateScope.MobilePlayer_Update_MacScope
		{
			public override string Hint { get; } = "İndirip kurduktan sonra player kendini yeniden açar.";
		}

		public class
			Tr_MobilePlayer_Update_Tray : MobilePlayerScope.MobilePlayer_UpdateScope.MobilePlayer_Update_TrayScope
		{
			/// <summary>
			/// The three trailing periods are part of the template, so the caller does not need to
			/// add an ellipsis.
			/// </summary>
			public override string ItemFormat { get; } = "Güncelleme var: {0}...";
		}
	}
}
