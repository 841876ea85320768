/*
 * Supplies Turkish display text for each member that the PlayerScope hierarchy exposes, as a tree
 * of nested scope objects whose leaves are fixed strings. Constructing Tr_Player runs its property
 * initializers, and each of those constructs a nested scope object whose own initializers run in
 * turn, so the whole tree exists once the outer constructor returns and nothing is built on first
 * use. Callers walk the tree through the base scope types, for example Playback, then Home, then
 * VolumeTagFormat. Every property here is get-only with an initializer, so a given instance always
 * hands back the same object or string. Strings that contain numbered markers such as {0} must be
 * filled by the caller before they are shown; the rest are shown as they stand.
 */
namespace FenvaLin.Player.Localization;
   
/// <summary>
/// Root of the tree. Each of its ten properties overrides a scope member of PlayerScope with the
/// matching nested class defined below. The declared property types stay the base scope types, so
/// code that holds only a PlayerScope reads this text without naming any Tr_ class.
/// </summary>
public class Tr_Player : PlayerScope
{
   /// <summary>
   /// The initializer runs once per Tr_Player instance, before any constructor body, and later gets
   /// return that same object. Two Tr_Player instances therefore hold separate scope objects whose
   /// strings are equal.
   /// </summary>
   public override PlayerScope.Player_AnnouncementScope Announcement { get; } = new Tr_Player_Announcement();
   public override PlayerScope.Player_DeviceHealthScope DeviceHealth { get; } = new Tr_Player_DeviceHealth();
   public override PlayerScope.Player_LanguageScope Language { get; } = new Tr_Player_Language();
   public override PlayerScope.Player_OnSiteControlScope OnSiteControl { get; } = new Tr_Player_OnSiteControl();
   public override PlayerScope.Player_PairingScope Pairing { get; } = new Tr_Player_Pairing();
   public override PlayerScope.Player_PlaybackScope Playback { get; } = new Tr_Player_Playback();
   public override PlayerScope.Player_ScheduleScope Schedule { get; } = new Tr_Player_Schedule();
   public override PlayerScope.Player_ShellScope Shell { get; } = new Tr_Player_Shell();
   public override PlayerScope.Player_SyncScope Sync { get; } = new Tr_Player_Sync();
   public override PlayerScope.Player_UpdateScope Update { get; } = new Tr_Player_Update();

   /// <summary>
   /// Holds a single nested scope that is itself called Announcement, so callers reach these
   /// strings through Announcement.Announcement rather than directly.
   /// </summary>
   public class Tr_Player_Announcement : PlayerScope.Player_AnnouncementScope
   {
      public override PlayerScope.Player_AnnouncementScope.Player_Announcement_AnnouncementScope Announcement { get; } = new Tr_Player_Announcement_Announcement();

      /// <summary>
      /// Announcement list and schedule wording. Several entries are templates with markers, and a
      /// few come in pairs where the caller picks one form by count.
      /// </summary>
      public class Tr_Player_Announcement_Announcement : PlayerScope.Player_AnnouncementScope.Player_Announcement_AnnouncementScope
      {
         public override string Empty { get; } = "Anons yok";
         public override string ScheduleHeader { get; } = "Anons Programı";
         public override string Active { get; } = "Aktif";
         public override string Inactive { get; } = "Pasif";
         public override string TimeWindow { get; } = "Zaman Aralığı";
         public override string Interval { get; } = "Aralık";
         /// <summary>
         /// One marker placed before the minute unit. With 15 the result is "Her 15 dk".
         /// </summary>
         public override string EveryMinFormat { get; } = "Her {0} dk";
         public override string Next { get; } = "Sıradaki";
         public override string Tracks { get; } = "Parçalar";
         /// <summary>
         /// This entry and FilesCountOneFormat hold identical text, so the caller's choice between
         /// them never changes the output: 1 gives "1 dosya" and 3 gives "3 dosya".
         /// </summary>
         public override string FilesCountFormat { get; } = "{0} dosya";
         public override string FilesCountOneFormat { get; } = "{0} dosya";
         /// <summary>
         /// Used with a number or label in {0} where no track name is available. With 2 the result
         /// is "Ses 2".
         /// </summary>
         public override string TrackFallbackFormat { get; } = "Ses {0}";
         public override string DateRange { get; } = "Tarih Aralığı";
         public override string NoExpiry { get; } = "Süresiz";
         public override string PlayingNow { get; } = "Şimdi çalıyor";
         /// <summary>
         /// Fixed text with the count written in. InMinFormat filled with 1 yields the same words,
         /// so for a single minute either entry gives "1 dk sonra".
         /// </summary>
         public override string InOneMin { get; } = "1 dk sonra";
         public override string InMinFormat { get; } = "{0} dk sonra";
         /// <summary>
         /// Two markers. The first stands before the parentheses and the second sits inside them
         /// ahead of the minute unit. With "14:30" and 7 the result is "14:30 (7 dk)".
         /// </summary>
         public override string AtTimeFormat { get; } = "{0} ({1} dk)";
         public override string AllZones { get; } = "Tüm bölgeler";
         public override string AnnouncementFallback { get; } = "Anons";
         public override string TodayNoneScheduled { get; } = "Bugün anons planlanmamış";
         /// <summary>
         /// One count marker. Its zero case has its own entry, TodayNoneScheduled, which carries no
         /// marker, so a count of 0 has to be routed there by the caller to avoid "Bugün 0 anons
         /// planlı".
         /// </summary>
         public override string TodayCountFormat { get; } = "Bugün {0} anons planlı";
         /// <summary>
         /// Unlike Next, which is plain text, this form takes one marker after the word. With
         /// "10:15" it reads "Sıradaki 10:15".
         /// </summary>
         public override string NextPillFormat { get; } = "Sıradaki {0}";
         public override string NoInterval { get; } = "Aralık yok, çalmaz";
         public override string NoTicksLeft { get; } = "Bitişe kadar çalmaz";
         public override string NoOccurrence { get; } = "Gün ya da saat yok, çalmaz";
         public override string EmptyHint { get; } = "Anons eklemek için yönetim panelini kullanın.";
      }
   }

   /// <summary>
   /// Groups five nested scopes. Each property is set once at construction and typed as the base
   /// scope member it overrides.
   /// </summary>
   public class Tr_Player_DeviceHealth : PlayerScope.Player_DeviceHealthScope
   {
      public override PlayerScope.Player_DeviceHealthScope.Player_DeviceHealth_SystemScope System { get; } = new Tr_Player_DeviceHealth_System();
      public override PlayerScope.Player_DeviceHealthScope.Player_DeviceHealth_ActivityScope Activity { get; } = new Tr_Player_DeviceHealth_Activity();
      public override PlayerScope.Player_DeviceHealthScope.Player_DeviceHealth_SubscriptionScope Subscription { get; } = new Tr_Player_DeviceHealth_Subscription();
      public override PlayerScope.Player_DeviceHealthScope.Player_DeviceHealth_LocationQuotaScope LocationQuota { get; } = new Tr_Player_DeviceHealth_LocationQuota();
      public override PlayerScope.Player_DeviceHealthScope.Player_DeviceHealth_HeroScope Hero { get; } = new Tr_Player_DeviceHealth_Hero();

      /// <summary>
      /// The largest scope in the tree. Its status texts come in Title and Desc pairs, and its
      /// count templates come in One and general pairs that hold the same text.
      /// </summary>
      public class Tr_Player_DeviceHealth_System : PlayerScope.Player_DeviceHealthScope.Player_DeviceHealth_SystemScope
      {
         public override string Title { get; } = "Sistem";
         public override string LastSync { get; } = "Son senkron";
         public override string PlayerId { get; } = "Player ID";
         /// <summary>
         /// Plain text with no marker. It stands next to ZonesLabel and ZoneLabel, which are
         /// singular and plural headings that the caller chooses between.
         /// </summary>
         public override string ZoneConfigNote { get; } = "Bölge yapılandırması yönetim panelinden gelir";
         public override string Tenant { get; } = "İşletme";
         public override string Location { get; } = "Lokasyon";
         public override string DeviceName { get; } = "Cihaz adı";
         public override string BoundZone { get; } = "Bağlı bölge";
         public override string PairDate { get; } = "Bu cihazda eşleşme";
         public override string Uptime { get; } = "Çalışma süresi";
         public override string ServerMqtt { get; } = "Sunucu (MQTT)";
         public override string StreamGateway { get; } = "Yayın (Gateway)";
         public override string BrokerHost { get; } = "Broker sunucusu";
         public override string AutoUpdates { get; } = "Güncellemeler otomatik gelir";
         public override string Unknown { get; } = "Bilinmiyor";
         /// <summary>
         /// Each unit below has a One and a general entry with identical text. Two days and one day
         /// give "2 gün" and "1 gün" whichever entry is chosen, so picking by count changes nothing
         /// in this language.
         /// </summary>
         public override string UptimeDaysOneFormat { get; } = "{0} gün";
         public override string UptimeDaysFormat { get; } = "{0} gün";
         public override string UptimeHoursOneFormat { get; } = "{0} saat";
         public override string UptimeHoursFormat { get; } = "{0} saat";
         public override string UptimeMinutesOneFormat { get; } = "{0} dakika";
         public override string UptimeMinutesFormat { get; } = "{0} dakika";
         public override string UptimeSecondsOneFormat { get; } = "{0} saniye";
         public override string UptimeSecondsFormat { get; } = "{0} saniye";
         /// <summary>
         /// DefaultDevice holds the word that AudioNote quotes further down. The two are separate
         /// literals, so editing one leaves the other unchanged.
         /// </summary>
         public override string DefaultDevice { get; } = "Varsayılan";
         public override string DefaultChannel { get; } = "Stereo";
         public override string ThemeNoteDevice { get; } = "Varsayılan olarak cihazınızın temasını kullanır; buradan sabitleyebilirsiniz.";
         /// <summary>
         /// The product name here is fixed text. The MenuBar entries take a name through {0}
         /// instead, so changing this value does not alter those menu strings.
         /// </summary>
         public override string ProductName { get; } = "FenvaLin Player Desktop";
         /// <summary>
         /// The status entries from here on pair a Title with a Desc. Both parts of a pair hold
         /// plain sentences, except for the Format entries, which need their markers filled.
         /// </summary>
         public override string StatusCheckingTitle { get; } = "Kontrol ediliyor";
         public override string StatusCheckingDesc { get; } = "Bağlantı ve yayın durumu okunuyor.";
         public override string StatusReconnectingTitle { get; } = "Yeniden bağlanıyor";
         public override string StatusReconnectingDesc { get; } = "Sunucu bağlantısı koptu. Cihaz kendiliğinden yeniden bağlanır.";
         public override string StatusNoZonesTitle { get; } = "Çalacak bölge yok";
         public override string StatusNoZonesDesc { get; } = "Bu cihaza atanmış aktif bölge yok. Bölgeler yönetim panelinden atanır.";
         public override string StatusHealthyTitle { get; } = "Cihaz sağlıklı";
         /// <summary>
         /// Unlike the count pairs, this entry and StatusHealthyZoneDesc differ: one uses the
         /// plural noun and the other the singular. The caller's choice between them is therefore
         /// visible in the output.
         /// </summary>
         public override string StatusHealthyZonesDesc { get; } = "Sunucuya bağlı, ses cihazları hazır";
         public override string StatusHealthyZoneDesc { get; } = "Sunucuya bağlı, ses cihazı hazır";
         /// <summary>
         /// One marker at the very start, followed by fixed text. Whatever string is passed in {0}
         /// opens the sentence, and a comma and the ending are added after it.
         /// </summary>
         public override string StatusHealthyDoneFormat { get; } = "{0}, tüm dosyalar inmiş.";
         /// <summary>
         /// Two markers. {0} opens the sentence and {1} is placed before the noun, so with "X" and
         /// 3 the result is "X, 3 dosya iniyor." The One variant that follows holds the same text.
         /// </summary>
         public override string StatusHealthyPendingFormat { get; } = "{0}, {1} dosya iniyor.";
         public override string StatusHealthyPendingOneFormat { get; } = "{0}, {1} dosya iniyor.";
         public override string StatusBlockedTitle { get; } = "Yayın durduruldu";
         public override string StatusBlockedSubscriptionDesc { get; } = "Abonelik sona erdi. Yenilendiğinde yayın kendiliğinden başlar.";
         public override string StatusBlockedLocationDesc { get; } = "Lokasyon kapalı. Açıldığında yayın kendiliğinden başlar.";
         public override string StatusConnectionTitle { get; } = "Sunucuyla bağlantı yok";
         public override string StatusConnectionDesc { get; } = "Panelden yapılan değişiklikler bağlantı dönünce gelir. Cihazın internet bağlantısını kontrol edin.";
         /// <summary>
         /// One marker ahead of a locative ending. The zone-count form two lines below places its
         /// marker ahead of a different ending, so the two templates cannot be swapped.
         /// </summary>
         public override string StatusZoneSilentFormat { get; } = "{0} bölgesinde ses çıkmıyor";
         /// <summary>
         /// The marker opens the sentence and is followed by a fixed instruction. An empty value
         /// would leave the sentence starting with a space.
         /// </summary>
         public override string StatusDeviceMissingFormat { get; } = "{0} bulunamadı. Hoparlörün bağlı ve açık olduğunu kontrol edin.";
         public override string StatusZonesSilentFormat { get; } = "{0} bölgede ses çıkmıyor";
         /// <summary>
         /// The tab name written into this sentence is a separate copy of Tabs.Downloads in the
         /// Shell scope. Renaming that tab does not update this text.
         /// </summary>
         public override string StatusFilesFailedDesc { get; } = "Bu dosyalar çalmaz, kalan içerik çalmaya devam eder. Ayrıntılar İndirmeler sekmesinde.";
         public override string StatusSyncFailedTitle { get; } = "Son senkron sunucuya ulaşamadı";
         public override string StatusSyncFailedDesc { get; } = "Cihaz eldeki programla çalmaya devam eder, bir sonraki senkronda yeniden dener.";
         public override string CheckServer { get; } = "Sunucu";
         public override string CheckAudio { get; } = "Ses";
         public override string CheckContent { get; } = "İçerik";
         public override string CheckReading { get; } = "Okunuyor";
         public override string CheckReconnecting { get; } = "Yeniden bağlanıyor";
         /// <summary>
         /// One marker before the unit. With 12 the result is "12 dakikadır bağlı değil".
         /// </summary>
         public override string CheckDisconnectedFormat { get; } = "{0} dakikadır bağlı değil";
         public override string CheckNoZones { get; } = "Bölge yok";
         /// <summary>
         /// Identical to CheckZonesMissingOneFormat; the same holds for the files-pending pair
         /// below. Count-based selection has no visible effect here.
         /// </summary>
         public override string CheckZonesMissingFormat { get; } = "{0} bölgede cihaz yok";
         public override string CheckZonesMissingOneFormat { get; } = "{0} bölgede cihaz yok";
         public override string CheckZonesReadyFormat { get; } = "{0} bölge hazır";
         public override string CheckFilesPendingFormat { get; } = "{0} dosya iniyor";
         public override string CheckFilesPendingOneFormat { get; } = "{0} dosya iniyor";
         public override string CheckFilesReady { get; } = "Tüm dosyalar hazır";
         public override string CheckNoSync { get; } = "Henüz yok";
         public override string StateReady { get; } = "Hazır";
         public override string StateNotPlaying { get; } = "Çalmıyor";
         public override string StateMissing { get; } = "Cihaz yok";
         public override string ChannelLeft { get; } = "Sol kanal";
         public override string ChannelRight { get; } = "Sağ kanal";
         public override string ZonesLabel { get; } = "Bölgeler";
         public override string ZoneLabel { get; } = "Bölge";
         public override string OperatingSystem { get; } = "İşletim sistemi";
         public override string LocationTime { get; } = "Lokasyon saati";
         public override string ThisDevice { get; } = "Bu cihaz";
         public override string ZonesAndAudio { get; } = "Bölgeler ve ses";
         /// <summary>
         /// The escaped quotes keep the quoted word inside the C# literal. That word repeats
         /// DefaultDevice by hand rather than by reference.
         /// </summary>
         public override string AudioNote { get; } = "\"Varsayılan\" seçili bölgede ses, cihazın sistem ayarındaki çıkıştan gelir. Başka bir cihaz yönetim panelinden seçilir.";
         public override string Copy { get; } = "Kopyala";
         public override string Copied { get; } = "Kopyalandı";
         public override string CopySupport { get; } = "Bilgileri kopyala";
         public override string SupportTitle { get; } = "Destek bilgileri";
         public override string SupportHint { get; } = "Destek ekibi sorarsa buradan paylaşın.";
         public override string Subtitle { get; } = "Cihaz · bağlantı · ayarlar";
         public override string Mqtt { get; } = "MQTT";
         public override string TotalSize { get; } = "Toplam Boyut";
      }

      /// <summary>
      /// Activity feed and status wording. Several entries repeat the System scope's status texts
      /// as independent literals, so a wording change has to be made in both scopes.
      /// </summary>
      public class Tr_Player_DeviceHealth_Activity : PlayerScope.Player_DeviceHealthScope.Player_DeviceHealth_ActivityScope
      {
         public override string AnnouncementPlayedTitle { get; } = "Anons çaldı";
         public override string AppStartedTitle { get; } = "Uygulama başladı";
         public override string ZonePausedTitle { get; } = "Bölge duraklatıldı";
         public override string ZoneResumedTitle { get; } = "Bölge devam etti";
         public override string ConnectionLostTitle { get; } = "Sunucuyla bağlantı koptu";
         public override string AudioDeviceLostTitle { get; } = "Ses cihazı bulunamadı";
         public override string SyncFailedTitle { get; } = "Senkron başarısız";
         public override string DownloadsFailedFormat { get; } = "{0} dosya indirilemedi";
         public override string DownloadsFailedOneFormat { get; } = "{0} dosya indirilemedi";
         public override string PlaybackBlockedTitle { get; } = "Yayın durduruldu";
         public override string BlockSubscriptionExpired { get; } = "Abonelik sona erdi";
         public override string BlockLocationClosed { get; } = "Lokasyon kapalı";
         /// <summary>
         /// PrayerStartedTitleFormat takes the prayer name in {0}. The meta line that follows takes
         /// a number of minutes, so with 10 it reads "Müzik 10 dakika kısıldı".
         /// </summary>
         public override string PrayerStartedTitleFormat { get; } = "{0} vakti";
         public override string PrayerStartedMetaFormat { get; } = "Müzik {0} dakika kısıldı";
         public override string PrayerEndedTitle { get; } = "Ezan bitti";
         public override string PrayerEndedMeta { get; } = "Yayın eski sesine döndü";
         public override string PageTitle { get; } = "Aktivite";
         public override string FilterAll { get; } = "Tümü";
         public override string FilterPlayback { get; } = "Yayın";
         public override string FeedTitle { get; } = "Olay akışı";
         public override string Today { get; } = "Bugün";
         public override string Yesterday { get; } = "Dün";
         /// <summary>
         /// The four short unit templates attach the unit directly to the number with no space. 3
         /// gives "3sa" and 45 gives "45dk", unlike the spaced "{0} dk" forms used elsewhere in the
         /// tree.
         /// </summary>
         public override string HoursShortFormat { get; } = "{0}sa";
         public override string MinutesShortFormat { get; } = "{0}dk";
         public override string DaysShortFormat { get; } = "{0}g";
         public override string SecondsShortFormat { get; } = "{0}sn";
         public override string StatusNoRecordTitle { get; } = "Bugün sorun kaydı yok";
         public override string StatusNoRecordDesc { get; } = "Şu an bağlantı, ses cihazları, senkron ve indirmeler sorunsuz.";
         public override string StatusNoProblemNowTitle { get; } = "Şu an sorun yok";
         /// <summary>
         /// This pair differs, unlike most One pairs here. The general form adds a word for "all"
         /// before "çözüldü", so a count of 1 sent to the general form reads differently from the
         /// One form.
         /// </summary>
         public override string StatusResolvedDescFormat { get; } = "Bugün {0} sorun oldu, hepsi çözüldü.";
         public override string StatusResolvedDescOneFormat { get; } = "Bugün {0} sorun oldu, çözüldü.";
         /// <summary>
         /// The missed-announcement pair, like the open-problem pair below, holds identical text in
         /// both entries.
         /// </summary>
         public override string StatusMissedDescFormat { get; } = "Bugün {0} anons çalınamadı.";
         public override string StatusMissedDescOneFormat { get; } = "Bugün {0} anons çalınamadı.";
         /// <summary>
         /// The feed name quoted here repeats FeedTitle by hand, with a suffix attached after an
         /// apostrophe.
         /// </summary>
         public override string StatusSeeFeed { get; } = "Ayrıntılar Olay akışı'nda.";
         public override string StatusOpenTitleFormat { get; } = "{0} açık sorun";
         public override string StatusOpenTitleOneFormat { get; } = "{0} açık sorun";
         public override string StatusOpenZoneDescFormat { get; } = "{0} bölgesinde ses çıkmıyor. Hoparlörün bağlı ve açık olduğunu kontrol edin.";
         /// <summary>
         /// Same text as the System scope's StatusConnectionTitle. The Desc that follows holds only
         /// the first of the two sentences in the System scope's StatusConnectionDesc.
         /// </summary>
         public override string StatusConnectionTitle { get; } = "Sunucuyla bağlantı yok";
         public override string StatusConnectionDesc { get; } = "Panelden yapılan değişiklikler bağlantı dönünce gelir.";
         public override string StatusBlockedSubscriptionDesc { get; } = "Abonelik sona erdi. Yenilendiğinde yayın kendiliğinden başlar.";
         public override string StatusBlockedLocationDesc { get; } = "Lokasyon kapalı. Açıldığında yayın kendiliğinden başlar.";
         public override string StatusCheckingTitle { get; } = "Kontrol ediliyor";
         public override string StatusCheckingDesc { get; } = "Bağlantı ve yayın durumu okunuyor.";
         public override string StatusReconnectingTitle { get; } = "Yeniden bağlanıyor";
         public override string StatusReconnectingDesc { get; } = "Sunucu bağlantısı koptu. Cihaz kendiliğinden yeniden bağlanır.";
         public override string StatusClosedDeviceTitle { get; } = "Ses cihazını kontrol edin";
         /// <summary>
         /// The tab name inside this sentence is a separate copy of Tabs.System.
         /// </summary>
         public override string StatusClosedDeviceDesc { get; } = "Şu an çalma saati değil: lokasyon çalışma saatleri dışında. Ayrıntı Sistem sekmesinde.";
         /// <summary>
         /// One marker before a locative ending, then fixed text explaining why that zone is not
         /// counted.
         /// </summary>
         public override string StatusClosedOtherFormat { get; } = "{0} bölgesinde de cihaz yok ama sayılmıyor: lokasyon çalışma saatleri dışında.";
         public override string StatusNoZonesTitle { get; } = "Çalacak bölge yok";
         public override string StatusNoZonesDesc { get; } = "Bu cihaza atanmış aktif bölge yok. Bölgeler yönetim panelinden atanır.";
         public override string StatusNewTitle { get; } = "Henüz kayıt yok";
         public override string StatusNewDesc { get; } = "İlk parçalar ve olaylar burada görünecek.";
         /// <summary>
         /// The suffix follows an apostrophe directly after the marker, so with "09:00" the result
         /// is "09:00'den beri". No space is added between the value and the suffix.
         /// </summary>
         public override string SinceFormat { get; } = "{0}'den beri";
         public override string BroadcastTitle { get; } = "Bugünkü yayın";
         /// <summary>
         /// Two markers separated by a middle dot, with a fixed word before {1}. With "A" and "B"
         /// the result is "A · saat B".
         /// </summary>
         public override string BroadcastMetaFormat { get; } = "{0} · saat {1}";
         public override string BroadcastEmpty { get; } = "Henüz yayın kaydı yok. İlk parça bitince burada görünür.";
         /// <summary>
         /// Two markers, where {1} is placed before the word for broadcast. With "Z" and 40 the
         /// result is "Z: bugün 40 yayın".
         /// </summary>
         public override string BroadcastAccessibleFormat { get; } = "{0}: bugün {1} yayın";
         public override string LegendPlayed { get; } = "Çaldı";
         public override string LegendClosed { get; } = "Kapalı saat";
         public override string LegendProblem { get; } = "Sorun";
         public override string TracksFormat { get; } = "{0} parça";
         public override string TracksOneFormat { get; } = "{0} parça";
         /// <summary>
         /// Hour and minute template. With 2 and 5 it gives "2 sa 5 dk"; any zero-padding of the
         /// minutes must already be in the value passed.
         /// </summary>
         public override string DurationHoursFormat { get; } = "{0} sa {1} dk";
         public override string DurationMinutesFormat { get; } = "{0} dk";
         public override string FilterProblems { get; } = "Sorunlar";
         public override string FilterDevice { get; } = "Cihaz";
         public override string AllZones { get; } = "Tüm bölgeler";
         public override string TracksPlayedFormat { get; } = "{0} parça çalındı";
         public override string AnnouncementMissedTitle { get; } = "Anons duyulmadı";
         public override string AnnouncementsMissedFormat { get; } = "{0} anons duyulmadı";
         public override string MissNoFile { get; } = "Dosya yok";
         public override string MissFailed { get; } = "Oynatılamadı";
         public override string MissZoneMuted { get; } = "Bölgede anonslar kapalı";
         public override string MissZonePaused { get; } = "Bölge duraklatılmış";
         public override string MissLate { get; } = "Saati kaçırdı";
         public override string StateOngoing { get; } = "Sürüyor";
         public override string StateResolved { get; } = "Çözüldü";
         /// <summary>
         /// LastingMinutesFormat and LastingHoursFormat each take one number and bake the tense
         /// into the ending. 20 gives "20 dakikadır" and 3 gives "3 saattir".
         /// </summary>
         public override string LastingMinutesFormat { get; } = "{0} dakikadır";
         public override string LastingHoursFormat { get; } = "{0} saattir";
         /// <summary>
         /// The event count written in this sentence is literal text. Nothing in this tree ties it
         /// to a retention setting, so a change there leaves this sentence as it is.
         /// </summary>
         public override string FeedFoot { get; } = "Cihazda son 500 olay tutulur. Parça satırları, parça bitince yazılır.";
         public override string EmptyProblemsTitle { get; } = "Kayıtlı sorun yok";
         public override string EmptyProblemsDesc { get; } = "Bağlantı, ses cihazı, senkron, indirme ve çalınamayan anons sorunları burada listelenir.";
         public override string EmptyPlaybackTitle { get; } = "Henüz çalınan parça yok";
         public override string EmptyPlaybackDesc { get; } = "Parça bitince buraya yazılır.";
         public override string EmptyAllTitle { get; } = "Henüz olay yok";
         public override string EmptyAllDesc { get; } = "Yayın, senkron ve sorun kayıtları burada listelenir.";
      }

      /// <summary>
      /// Two banner lines for the expired case. Neither holds a marker.
      /// </summary>
      public class Tr_Player_DeviceHealth_Subscription : PlayerScope.Player_DeviceHealthScope.Player_DeviceHealth_SubscriptionScope
      {
         public override string ExpiredBanner { get; } = "Abonelik süresi doldu. Yayın durduruldu.";
         public override string ExpiredBannerHint { get; } = "Devam etmek için yönetim panelinden planınızı yenileyin.";
      }

      /// <summary>
      /// Same banner-and-hint shape as the Subscription scope, but for the closed-location case.
      /// </summary>
      public class Tr_Player_DeviceHealth_LocationQuota : PlayerScope.Player_DeviceHealthScope.Player_DeviceHealth_LocationQuotaScope
      {
         public override string ClosedBanner { get; } = "Bu lokasyon, lokasyon hakkınız azaldığı için kapatıldı. Yayın durduruldu.";
         public override string ClosedBannerHint { get; } = "Paketinizde yer varsa yönetim panelinden yeniden açabilirsiniz.";
      }

      /// <summary>
      /// A single plain string. Its wording is separate from the blocked texts in the System and
      /// Activity scopes.
      /// </summary>
      public class Tr_Player_DeviceHealth_Hero : PlayerScope.Player_DeviceHealthScope.Player_DeviceHealth_HeroScope
      {
         public override string SubscriptionExpired { get; } = "Yayın duraklatıldı.";
      }
   }

   /// <summary>
   /// Holds one nested Settings scope with four plain strings and no markers.
   /// </summary>
   public class Tr_Player_Language : PlayerScope.Player_LanguageScope
   {
      public override PlayerScope.Player_LanguageScope.Player_Language_SettingsScope Settings { get; } = new Tr_Player_Language_Settings();

      public class Tr_Player_Language_Settings : PlayerScope.Player_LanguageScope.Player_Language_SettingsScope
      {
         public override string Language { get; } = "Dil";
         public override string LanguageHint { get; } = "Uygulamada görüntülenen dili seçin";
         public override string LanguageSheetTitle { get; } = "Uygulama dili";
         public override string LanguageSheetNote { get; } = "Varsayılan olarak cihazınızın dili seçilir. Cihaz dili desteklenmiyorsa İngilizce kullanılır.";
      }
   }

   /// <summary>
   /// A flat scope: unlike its siblings it has no nested scopes, so PIN, zone-control,
   /// device-action, badge and schedule-row texts all sit directly on it.
   /// </summary>
   public class Tr_Player_OnSiteControl : PlayerScope.Player_OnSiteControlScope
   {
      public override string Cancel { get; } = "Vazgeç";
      public override string Working { get; } = "İşleniyor…";
      public override string PinGateTitle { get; } = "PIN girin";
      public override string PinPlaceholder { get; } = "PIN";
      public override string Unlock { get; } = "Kilidi aç";
      /// <summary>
      /// The marker sits mid-sentence and receives a count of remaining tries. With 2 the result is
      /// "… önce 2 deneme hakkı kaldı."
      /// </summary>
      public override string PinWrongFormat { get; } = "PIN yanlış. Giriş kilitlenmeden önce {0} deneme hakkı kaldı.";
      /// <summary>
      /// The marker takes a ready-made duration text placed before "sonra". The template adds no
      /// unit of its own.
      /// </summary>
      public override string PinLockedFormat { get; } = "Çok fazla yanlış giriş. {0} sonra tekrar deneyin.";
      public override string ZonesTitle { get; } = "Bölgeler";
      public override string ZonesNote { get; } = "Değişiklikler bu cihazda hemen uygulanır, bağlantı olduğunda panele ulaşır.";
      public override string Paused { get; } = "Duraklatıldı";
      public override string Play { get; } = "Çal";
      public override string Pause { get; } = "Duraklat";
      public override string Volume { get; } = "Ses seviyesi";
      public override string MuteMusic { get; } = "Müziği sustur";
      public override string MuteAnnouncements { get; } = "Anonsları sustur";
      public override string PinTitle { get; } = "PIN";
      public override string SetPin { get; } = "PIN koy";
      public override string ChangePin { get; } = "PIN'i değiştir";
      public override string RemovePin { get; } = "PIN'i kaldır";
      public override string CurrentPin { get; } = "Mevcut PIN";
      public override string NewPin { get; } = "Yeni PIN";
      public override string RepeatPin { get; } = "Yeni PIN (tekrar)";
      /// <summary>
      /// The 4-8 digit range appears as literal text here and again in PinInvalid. Neither string
      /// checks input, and a new range has to be written into both.
      /// </summary>
      public override string PinRule { get; } = "4-8 rakam.";
      public override string Save { get; } = "Kaydet";
      public override string RemovePinConfirm { get; } = "Kaldır";
      public override string PinMismatch { get; } = "Yeni PIN girişleri aynı değil.";
      public override string PinInvalid { get; } = "PIN 4-8 rakamdan oluşmalı.";
      public override string CurrentPinWrong { get; } = "Mevcut PIN yanlış.";
      public override string PinSaved { get; } = "PIN kaydedildi.";
      public override string PinRemoved { get; } = "PIN kaldırıldı.";
      public override string DeviceTitle { get; } = "Cihaz";
      public override string ConfirmPin { get; } = "Onaylamak için PIN girin";
      public override string ModeTitle { get; } = "Merkezi yönetime geç";
      public override string ModeBody { get; } = "Kontrol ekranı bu cihazdan kalkar, player yalnız panelden yönetilir. Yerinde kontrolü yalnız panel geri açabilir.";
      public override string ModeConfirm { get; } = "Geç";
      public override string UnpairTitle { get; } = "Bu cihazın eşleşmesini kaldır";
      public override string UnpairBody { get; } = "Cihaz lokasyonundan ayrılır ve oradaki yerini boşaltır. Yeniden eşleşmek için yeni bir eşleştirme kodu gerekir.";
      public override string UnpairConfirm { get; } = "Eşleşmeyi kaldır";
      /// <summary>
      /// UnpairOffline and ResetOffline share their closing sentence word for word, but each holds
      /// its own copy.
      /// </summary>
      public override string UnpairOffline { get; } = "Eşleşmeyi kaldırmak sunucu bağlantısı ister ve cihaz çevrimdışı. Hiçbir şey değişmedi; cihaz bağlanınca tekrar deneyin.";
      public override string UnpairRefused { get; } = "Sunucu eşleşme kaldırmayı kabul etmedi: bu cihaz artık orada kayıtlı değil ya da panel yönetim modunu değiştirdi. Cihazı kaldırması için panel yöneticisine başvurun.";
      public override string RefreshTitle { get; } = "Verileri yenile";
      public override string RefreshBody { get; } = "Program ve ayarlar sunucudan yeniden alınır. İndirilmiş şarkılar cihazda kalır.";
      public override string RefreshConfirm { get; } = "Yenile";
      public override string FullResetTitle { get; } = "Tam sıfırla";
      public override string FullResetBody { get; } = "Program ve ayarlar yeniden alınır; tüm şarkı ve anonslar silinip yeniden indirilir. Eşleşme korunur.";
      public override string FullResetWarning { get; } = "Çalma kısa bir süre durur; tüm şarkıların yeniden indirilmesi zaman ve bant genişliği ister.";
      public override string FullResetConfirm { get; } = "Sıfırla";
      public override string ResetOffline { get; } = "Sıfırlama sunucu bağlantısı ister ve cihaz çevrimdışı. Hiçbir şey değişmedi; cihaz bağlanınca tekrar deneyin.";
      public override string RefreshDone { get; } = "Veriler sunucudan yenilendi.";
      public override string FullResetDone { get; } = "Sıfırlama tamamlandı. Şarkılar yeniden indiriliyor.";
      public override string RefreshFailed { get; } = "Veriler sunucudan yenilenemedi. Çalma cihazdaki mevcut verilerle sürüyor.";
      public override string FullResetFailed { get; } = "Sıfırlama tamamlanamadı. Çalma cihazda kalanlarla sürüyor, eksik şarkılar yeniden indiriliyor.";
      public override string Lock { get; } = "Kilitle";
      /// <summary>
      /// The 5-minute figure is written by hand into this text and the three strings that follow.
      /// They do not read any timer value, so changing the timeout means editing four literals.
      /// </summary>
      public override string LockTipLocked { get; } = "PIN ile kontrolleri aç · 5 dk işlem yapılmazsa, sekmeden çıkınca ya da pencere gizlenince yeniden kilitlenir";
      public override string LockTipOpen { get; } = "Kontroller açık · 5 dk işlem yapılmazsa, sekmeden çıkınca ya da pencere gizlenince yeniden kilitlenir";
      public override string LockOpenName { get; } = "Kontroller açık. Kilitle";
      public override string LockGateBody { get; } = "Bu cihazın kontrolleri PIN ile korunuyor. Kilidi açınca kontroller açılır; 5 dakika işlem yapılmazsa, sekmeden çıkınca ya da pencere gizlenince yeniden kilitlenir.";
      public override string LockPinNone { get; } = "PIN tanımlı değil: kontroller PIN sormadan açılır.";
      public override string LockPinActive { get; } = "PIN tanımlı: kontroller PIN sorar ve 5 dakika işlem yapılmazsa yeniden kilitlenir.";
      public override string CentralNote { get; } = "Merkezi yönetim · kontroller panelde";
      public override string ViewGroup { get; } = "Görünüm";
      public override string ViewCards { get; } = "Kart görünümü";
      public override string ViewList { get; } = "Liste görünümü";
      /// <summary>
      /// Each Name template from here to VolumeNameFormat takes one value. The action word comes
      /// first and the value follows a comma, except in ControlsNameFormat and VolumeNameFormat,
      /// where the value comes first: with "Z" these give "Çal, Z" and "Z ses seviyesi".
      /// </summary>
      public override string ControlsNameFormat { get; } = "{0} kontrolleri";
      public override string PlayNameFormat { get; } = "Çal, {0}";
      public override string PauseNameFormat { get; } = "Duraklat, {0}";
      public override string MuteMusicNameFormat { get; } = "Müziği sustur, {0}";
      public override string MuteAnnouncementsNameFormat { get; } = "Anonsları sustur, {0}";
      public override string VolumeNameFormat { get; } = "{0} ses seviyesi";
      /// <summary>
      /// The explanation of what opens when broadcasting starts is repeated, with small wording
      /// changes, in StartsInFormat and RowNoBroadcastTail. All three are separate literals.
      /// </summary>
      public override string NoBroadcastHint { get; } = "Şu an yayın yok: Çal/Duraklat, Önceki ve Sonraki yayın başlayınca açılır. Ses ve susturma kaydedilir, yayın başlayınca uygulanır.";
      public override string PlaybackGroupFormat { get; } = "{0} çalma";
      public override string SoundGroupFormat { get; } = "{0} ses";
      public override string Previous { get; } = "Önceki parça";
      public override string Next { get; } = "Sonraki parça";
      public override string Restart { get; } = "Parçayı baştan başlat";
      public override string PreviousNameFormat { get; } = "Önceki parça, {0}";
      public override string NextNameFormat { get; } = "Sonraki parça, {0}";
      public override string RestartNameFormat { get; } = "Parçayı baştan başlat, {0}";
      /// <summary>
      /// Same leading words as PreviousNameFormat, but the value follows a middle dot instead of a
      /// comma. The two are not interchangeable.
      /// </summary>
      public override string PreviousTipFormat { get; } = "Önceki parça · {0}";
      /// <summary>
      /// These two suffixes start in lower case and have no marker or final period, unlike the full
      /// sentences around them.
      /// </summary>
      public override string PausedSkipSuffix { get; } = "duraklatılmış kalır";
      public override string WrapsSuffix { get; } = "liste başa döner";
      public override string NextReshuffles { get; } = "Liste yeni karışık sırayla baştan başlar";
      public override string AnnouncementPlaying { get; } = "Anons çalıyor";
      public override string AnnouncementSkipHint { get; } = "Anons çalıyor. Müzik kısık; Önceki ve Sonraki anons bitince açılır.";
      public override string StoppedSkipHint { get; } = "Önceki ve Sonraki çalma başlayınca açılır.";
      public override string SkippingPrevious { get; } = "Önceki parçaya geçiliyor";
      public override string SkippingNext { get; } = "Sonraki parçaya geçiliyor";
      public override string SkipFailedPrevious { get; } = "Önceki parçaya geçilemedi";
      public override string SkipFailedNext { get; } = "Sonraki parçaya geçilemedi";
      public override string SkipFailedRestart { get; } = "Parça baştan başlatılamadı";
      public override string SkipFailedSub { get; } = "Çalan parça sürüyor. Tekrar deneyin.";
      public override string SkippingRestart { get; } = "Parça baştan başlatılıyor";
      /// <summary>
      /// Three markers. {0} is followed by a colon and {1} and {2} by a comma, so with "A", "B",
      /// "C" the result is "A: B, C çalıyor". The two templates after it share the same marker
      /// layout.
      /// </summary>
      public override string StepPlayingFormat { get; } = "{0}: {1}, {2} çalıyor";
      public override string StepPausedReadyFormat { get; } = "{0}: {1}, {2} hazır, duraklatılmış";
      public override string StepRestartedFormat { get; } = "{0}: {1}, {2} baştan başladı";
      public override string AnnouncementSlotSub { get; } = "Müzik kısık. Önceki ve Sonraki anons bitince açılır.";
      public override string PlaylistSwitchTitle { get; } = "Yeni playlist indiriliyor";
      public override string PlaylistSwitchNamedFormat { get; } = "{0}, hazır olunca geçilecek";
      public override string PlaylistSwitchWhenReady { get; } = "Hazır olunca geçilecek";
      public override string RowPlanDue { get; } = "Plana göre çalmalı";
      /// <summary>
      /// Two counts around a slash, then the noun. With 3 and 12 the result is "3 / 12 parça".
      /// </summary>
      public override string TrackCountNameFormat { get; } = "{0} / {1} parça";
      /// <summary>
      /// The badges are stored already in capitals. PASİF keeps the dotted capital İ, which an
      /// invariant-culture ToUpper of "pasif" would turn into a plain I.
      /// </summary>
      public override string BadgePlaying { get; } = "ÇALIYOR";
      public override string BadgePaused { get; } = "DURAKLATILDI";
      public override string BadgeStopped { get; } = "DURDU";
      public override string BadgeIdle { get; } = "BOŞTA";
      public override string BadgeMuted { get; } = "SUSTURULDU";
      public override string BadgePassive { get; } = "PASİF";
      public override string StripPassive { get; } = "Pasif";
      public override string PassiveReason { get; } = "Bu bölge panelden pasife alındı, çalmaz.";
      /// <summary>
      /// Each Reason state has a Title and a Sub. The Title names the state and the Sub gives the
      /// next step; both are plain text.
      /// </summary>
      public override string ReasonPausedTitle { get; } = "Duraklatıldı, ama plana göre çalmalı.";
      public override string ReasonPausedSub { get; } = "Plana dönmek için Çal'a basın. Önceki ve Sonraki parçayı değiştirir, çalmayı başlatmaz.";
      public override string ReasonStoppedTitle { get; } = "Durdu, ama plana göre çalmalı.";
      public override string ReasonStoppedSub { get; } = "Plan aktif ama çalma durdu. Ses çıkışını ve cihazı kontrol edin. Önceki ve Sonraki çalma başlayınca açılır.";
      public override string ReasonIdleTitle { get; } = "Boşta, ama plana göre çalmalı.";
      public override string ReasonIdleSub { get; } = "Plan aktif ama çalacak parça yok. İndirmeleri ve programı kontrol edin. Önceki ve Sonraki çalma başlayınca açılır.";
      /// <summary>
      /// One marker for a time before "sıralarında". RowStartsAtFormat repeats the same clause
      /// after a fixed lead-in.
      /// </summary>
      public override string StartsAtFormat { get; } = "Müzik {0} sıralarında başlar";
      public override string StartsInFormat { get; } = "{0} sonra · Şu an yayın yok. Çal/Duraklat, Önceki ve Sonraki yayın başlayınca açılır; ses ve susturma kaydedilir.";
      public override string NoProgramTitle { get; } = "Bugün program yok";
      public override string NoProgramSub { get; } = "Bu bölge için bugün planlanmış yayın yok.";
      public override string OutsideHoursTitle { get; } = "Çalışma saatleri dışında";
      public override string OutsideHoursSub { get; } = "Lokasyon açılınca yayın plana göre sürer.";
      /// <summary>
      /// One marker for an opening time before "saatinde".
      /// </summary>
      public override string OutsideHoursOpensFormat { get; } = "Lokasyon {0} saatinde açılır.";
      public override string StripOutsideHours { get; } = "Kapalı";
      public override string RowStartsAtFormat { get; } = "Şu an yayın yok · Müzik {0} sıralarında başlar.";
      public override string RowNoBroadcastTail { get; } = "Çal/Duraklat, Önceki ve Sonraki yayın başlayınca açılır; ses ve susturma kaydedilir.";
      public override string StripPlaying { get; } = "Çalıyor";
      public override string StripMuted { get; } = "Susturuldu";
      public override string StripStopped { get; } = "Durdu";
      public override string StripIdle { get; } = "Boşta";
      /// <summary>
      /// One marker before the verb. With "14:00" the result is "14:00 başlar".
      /// </summary>
      public override string StripStartsFormat { get; } = "{0} başlar";
      public override string StripNoProgram { get; } = "Program yok";
      /// <summary>
      /// One count marker. With 2 the result is "2 bölge plana göre çalmıyor".
      /// </summary>
      public override string NotPlayingFormat { get; } = "{0} bölge plana göre çalmıyor";
      public override string ListHint { get; } = "Ayrıntı için bir bölgeye basın";
      public override string SelectedZone { get; } = "Seçili bölge";
      public override string NowPlayingCell { get; } = "Şimdi çalan";
      public override string PlaylistCell { get; } = "Playlist";
      public override string TodayCell { get; } = "Bugünkü program";
      public override string NoPlaylistNow { get; } = "Şu an çalan bir playlist yok.";
      public override string PlaylistShouldPlay { get; } = "Plana göre şu an bu liste çalmalı";
      public override string NoBlocksToday { get; } = "Bugün bu bölge için yayın yok.";
      public override string BlockDone { get; } = "Bitti";
      public override string BlockNow { get; } = "Şimdi";
      public override string BlockNext { get; } = "Sırada";
      public override string BlockPlaying { get; } = "Çalıyor";
      public override string BlockInTurn { get; } = "Sırayla";
      /// <summary>
      /// Same wording as LegendInTurn in the Schedule scope except for the final period. The two
      /// are edited separately.
      /// </summary>
      public override string BlocksInTurnNote { get; } = "Aynı saatteki bloklar sırayla, birer şarkı çalar.";
      public override string LoopCaption { get; } = "Sırayla, her listeden bir şarkı çalar";
      public override string LoopListsName { get; } = "Sırayla çalan listeler";
      public override string LoopOrderNote { get; } = "Bu listenin kendi sırası. Aralarda diğer listelerden şarkılar çalar.";
      /// <summary>
      /// The markers appear in the order {0}, {2}, {1}, and filling goes by index, not by position.
      /// The caller passes name, position, total, so "A", 2, 3 gives "A çalıyor, sırayla çalan 3
      /// listeden 2. liste".
      /// </summary>
      public override string PlayingListNameFormat { get; } = "{0} çalıyor, sırayla çalan {2} listeden {1}. liste";
      /// <summary>
      /// NextFromFormat and NextSongFromFormat each take one list name before the same ablative
      /// phrase. The second adds a noun phrase after it.
      /// </summary>
      public override string NextFromFormat { get; } = "{0} listesinden";
      public override string NextSongFromFormat { get; } = "{0} listesinden bir şarkı";
      public override string LegendPlayingNow { get; } = "Şimdi çalıyor";
      public override string LanePlayingNameFormat { get; } = "{0}, şimdi çalıyor";
      public override string LaneInTurnNameFormat { get; } = "{0}, sırayla çalıyor";
      public override string OnSiteTitle { get; } = "Yerinde kontrol";
      /// <summary>
      /// The tab name inside this sentence copies Tabs.NowPlaying by hand, with a suffix after an
      /// apostrophe.
      /// </summary>
      public override string OnSiteSub { get; } = "PIN ve cihaz bakımı. Bölge kontrolleri Şimdi Çalan'da.";
      public override string OnSiteLockedTitle { get; } = "Bu bölüm PIN ile korunuyor";
      public override string OnSiteLockedBody { get; } = "PIN ayarı ve cihaz işlemleri kilit açılınca görünür.";
      public override string ModeSub { get; } = "Kontroller bu cihazdan kalkar";
      public override string RefreshSub { get; } = "Program ve ayarlar yeniden alınır";
      public override string FullResetSub { get; } = "Şarkılar silinip yeniden indirilir";
      public override string UnpairSub { get; } = "Cihaz lokasyonundan ayrılır";
   }

   /// <summary>
   /// Groups four nested scopes for the pairing flow.
   /// </summary>
   public class Tr_Player_Pairing : PlayerScope.Player_PairingScope
   {
      public override PlayerScope.Player_PairingScope.Player_Pairing_PairingScope Pairing { get; } = new Tr_Player_Pairing_Pairing();
      public override PlayerScope.Player_PairingScope.Player_Pairing_PairedScope Paired { get; } = new Tr_Player_Pairing_Paired();
      public override PlayerScope.Player_PairingScope.Player_Pairing_IntroScope Intro { get; } = new Tr_Player_Pairing_Intro();
      public override PlayerScope.Player_PairingScope.Player_Pairing_SystemScope System { get; } = new Tr_Player_Pairing_System();

      /// <summary>
      /// Pairing-screen text, including a countdown template and three numbered step lines.
      /// </summary>
      public class Tr_Player_Pairing_Pairing : PlayerScope.Player_PairingScope.Player_Pairing_PairingScope
      {
         public override string Retry { get; } = "Tekrar Dene";
         public override string Success { get; } = "Eşleşme başarılı! Yönlendiriliyor…";
         public override string Setup { get; } = "Player Kurulumu";
         public override string EnterCodePrompt { get; } = "Bu kodu FenvaLin panele girin";
         public override string GoToPlayersHint { get; } = "Players → Add Player'a gidin ve aşağıdaki kodu girin";
         public override string ClickToCopy { get; } = "Kopyalamak için tıklayın";
         public override string WaitingForCodeHint { get; } = "Kod bekleniyor…";
         public override string CodeExpiredRequesting { get; } = "Kod süresi doldu. Yeni kod isteniyor…";
         /// <summary>
         /// The name carries no Format suffix, but the text holds two markers joined by a colon.
         /// With 9 and "05" the result is "9:05 sonra sona erer"; the template adds no
         /// zero-padding.
         /// </summary>
         public override string ExpiresInClock { get; } = "{0}:{1} sonra sona erer";
         public override string NetworkError { get; } = "Sunucuya ulaşılamadı. İnternet bağlantınızı kontrol edip tekrar deneyin.";
         public override string CodeUnavailableRetrying { get; } = "Kod alınamadı. Yeniden deneniyor…";
         public override string PairingCodeLabel { get; } = "Eşleştirme Kodu";
         public override string Expired { get; } = "Kodun süresi doldu";
         public override string RequestNewCode { get; } = "Yeni kod al";
         /// <summary>
         /// The ten-minute period is literal text and is not read from any value in this tree.
         /// </summary>
         public override string ExpiredNote { get; } = "Kodlar güvenlik için 10 dakikada bir yenilenir. Yeni kodu alıp panele tekrar girin.";
         public override string Verifying { get; } = "Doğrulanıyor";
         public override string VerifyingCard { get; } = "Kod alındı, onay bekleniyor";
         public override string VerifyingNote { get; } = "Panelden girdiğiniz kod kontrol ediliyor. Bu birkaç saniye sürebilir.";
         /// <summary>
         /// PanelStep1 holds one marker; PanelStep2 and PanelStep3 hold none. All three are plain
         /// steps that the caller numbers or lists.
         /// </summary>
         public override string PanelStep1 { get; } = "{0} adresinden panele girin";
         public override string PanelStep2 { get; } = "Playerlar > Yeni player eşleştir";
         public override string PanelStep3 { get; } = "Yukarıdaki kodu girin";
         /// <summary>
         /// Two markers joined by a hyphen after a fixed label. With "A" and "B" the result is
         /// "Sunucu: A - B".
         /// </summary>
         public override string GatewayLineFormat { get; } = "Sunucu: {0} - {1}";
      }

      /// <summary>
      /// Three plain strings shown after pairing succeeds.
      /// </summary>
      public class Tr_Player_Pairing_Paired : PlayerScope.Player_PairingScope.Player_Pairing_PairedScope
      {
         public override string Title { get; } = "Cihaz eşleşti";
         public override string Body { get; } = "Bu cihaz artık aşağıdaki bölgede yayın yapacak.";
         public override string Start { get; } = "Başla";
      }

      /// <summary>
      /// Onboarding slide text. Only Slide2Body takes a value.
      /// </summary>
      public class Tr_Player_Pairing_Intro : PlayerScope.Player_PairingScope.Player_Pairing_IntroScope
      {
         public override string Skip { get; } = "Atla";
         public override string Next { get; } = "İleri";
         public override string GoToPairing { get; } = "Eşleştirmeye geç";
         public override string Slide1Title { get; } = "Müziğiniz bu cihazdan çalar";
         public override string Slide1Body { get; } = "Bu uygulama, mağazanızın hoparlörlerine bağlı müzik çalardır. Cihaz açık kaldığı sürece yayın devam eder.";
         public override string Slide2Title { get; } = "Ayarlar panelden yapılır";
         /// <summary>
         /// One marker mid-sentence, before the word for panel. The other slide bodies are plain
         /// text.
         /// </summary>
         public override string Slide2Body { get; } = "Program, çalma listesi ve anonslar {0} panelinden ayarlanır. Bu uygulama ne çaldığını gösterir; değiştirmek için panele girin.";
         public override string Slide3Title { get; } = "İnternet kesilse de çalar";
         public override string Slide3Body { get; } = "Müzik önceden cihaza indirilir. Bağlantı koptuğunda yayın durmaz, bağlantı gelince liste sessizce güncellenir.";
      }

      /// <summary>
      /// Three short status words with no markers.
      /// </summary>
      public class Tr_Player_Pairing_System : PlayerScope.Player_PairingScope.Player_Pairing_SystemScope
      {
         public override string GatewayBound { get; } = "Bağlı";
         public override string GatewayTarget { get; } = "Hedef";
         public override string GatewayCorrupt { get; } = "Kayıt bozuk";
      }
   }

   /// <summary>
   /// Groups five nested scopes for playback views.
   /// </summary>
   public class Tr_Player_Playback : PlayerScope.Player_PlaybackScope
   {
      public override PlayerScope.Player_PlaybackScope.Player_Playback_HeroScope Hero { get; } = new Tr_Player_Playback_Hero();
      public override PlayerScope.Player_PlaybackScope.Player_Playback_NowPlayingScope NowPlaying { get; } = new Tr_Player_Playback_NowPlaying();
      public override PlayerScope.Player_PlaybackScope.Player_Playback_FloatingScope Floating { get; } = new Tr_Player_Playback_Floating();
      public override PlayerScope.Player_PlaybackScope.Player_Playback_HomeScope Home { get; } = new Tr_Player_Playback_Home();
      public override PlayerScope.Player_PlaybackScope.Player_Playback_StatsScope Stats { get; } = new Tr_Player_Playback_Stats();

      public class Tr_Player_Playback_Hero : PlayerScope.Player_PlaybackScope.Player_Playback_HeroScope
      {
         public override string NoZones { get; } = "Bölge tanımlanmamış";
         public override string WaitingForZones { get; } = "Yönetim panelinden bölge ataması bekleniyor";
         public override string PlayingSmoothly { get; } = "Her şey sorunsuz çalıyor.";
         /// <summary>
         /// The name has no Format suffix, but the text holds two markers around a slash. With 2
         /// and 3 the result is "2/3 bölge aktif".
         /// </summary>
         public override string ZonesActive { get; } = "{0}/{1} bölge aktif";
      }

      public class Tr_Player_Playback_NowPlaying : PlayerScope.Player_PlaybackScope.Player_Playback_NowPlayingScope
      {
         public override string NoActivePlayback { get; } = "Aktif yayın yok";
         public override string DeviceDisconnectedFallback { get; } = "Ses cihazı bağlı değil";
         /// <summary>
         /// One marker before the unit. With 120 the result is "120 BPM".
         /// </summary>
         public override string BpmFormat { get; } = "{0} BPM";
      }

      public class Tr_Player_Playback_Floating : PlayerScope.Player_PlaybackScope.Player_Playback_FloatingScope
      {
         /// <summary>
         /// Lost and restored each take one device label. DeviceFallbackFormat builds a label from
         /// a value when no name is present, so with 1 it gives "Cihaz 1".
         /// </summary>
         public override string DeviceLostFormat { get; } = "Ses cihazı bağlantısı kesildi: {0}";
         public override string DeviceRestoredFormat { get; } = "Ses cihazı yeniden bağlandı: {0}";
         public override string DeviceFallbackFormat { get; } = "Cihaz {0}";
         /// <summary>
         /// TrackOne and TrackMany hold the same word, so choosing by count leaves the text
         /// unchanged.
         /// </summary>
         public override string TrackOne { get; } = "parça";
         public override string TrackMany { get; } = "parça";
         /// <summary>
         /// Two markers. {0} opens the line and {1} is a count of minutes, so with "A" and 10 the
         /// result is "A - müzik 10 dk duraklatıldı".
         /// </summary>
         public override string PrayerDuckingFormat { get; } = "{0} - müzik {1} dk duraklatıldı";
      }

      public class Tr_Player_Playback_Home : PlayerScope.Player_PlaybackScope.Player_Playback_HomeScope
      {
         public override string OtherZonesTitle { get; } = "Diğer Bölgeler";
         public override string SingleZoneNote { get; } = "Bu lokasyon tek bölge üzerinde çalışıyor.";
         public override string NowPlayingBadge { get; } = "ŞU AN ÇALIYOR";
         public override string UpNextCaption { get; } = "SIRADAKİ";
         /// <summary>
         /// The percent sign comes before the number in this text. With 80 the result is "%80 ses";
         /// PercentFormat and the download banner follow the same order.
         /// </summary>
         public override string VolumeTagFormat { get; } = "%{0} ses";
      }

      public class Tr_Player_Playback_Stats : PlayerScope.Player_PlaybackScope.Player_Playback_StatsScope
      {
         public override string Zones { get; } = "Bölgeler";
      }
   }

   /// <summary>
   /// Groups ten nested scopes covering schedule text, weekday and month names, and prayer labels.
   /// </summary>
   public class Tr_Player_Schedule : PlayerScope.Player_ScheduleScope
   {
      public override PlayerScope.Player_ScheduleScope.Player_Schedule_ScheduleScope Schedule { get; } = new Tr_Player_Schedule_Schedule();
      public override PlayerScope.Player_ScheduleScope.Player_Schedule_WorkingHoursScope WorkingHours { get; } = new Tr_Player_Schedule_WorkingHours();
      public override PlayerScope.Player_ScheduleScope.Player_Schedule_WeekdayScope Weekday { get; } = new Tr_Player_Schedule_Weekday();
      public override PlayerScope.Player_ScheduleScope.Player_Schedule_WeekdayNameScope WeekdayName { get; } = new Tr_Player_Schedule_WeekdayName();
      public override PlayerScope.Player_ScheduleScope.Player_Schedule_WeekdayLetterScope WeekdayLetter { get; } = new Tr_Player_Schedule_WeekdayLetter();
      public override PlayerScope.Player_ScheduleScope.Player_Schedule_MonthsScope Months { get; } = new Tr_Player_Schedule_Months();
      public override PlayerScope.Player_ScheduleScope.Player_Schedule_PrayerScope Prayer { get; } = new Tr_Player_Schedule_Prayer();
      public override PlayerScope.Player_ScheduleScope.Player_Schedule_PrayerNamesScope PrayerNames { get; } = new Tr_Player_Schedule_PrayerNames();
      public override PlayerScope.Player_ScheduleScope.Player_Schedule_HomeScope Home { get; } = new Tr_Player_Schedule_Home();
      public override PlayerScope.Player_ScheduleScope.Player_Schedule_HeroScope Hero { get; } = new Tr_Player_Schedule_Hero();

      /// <summary>
      /// Schedule-page text: block and hours labels, duration templates, play-mode names with tips,
      /// and in-turn phrasing pieces that are joined at runtime.
      /// </summary>
      public class Tr_Player_Schedule_Schedule : PlayerScope.Player_ScheduleScope.Player_Schedule_ScheduleScope
      {
         public override string Title { get; } = "Program";
         public override string Subtitle { get; } = "İçerik yayını, anonslar ve çalışma saatleri.";
         public override string LiveTimeline { get; } = "Canlı Zaman Çizelgesi";
         /// <summary>
         /// Two count markers, {0} before the zone noun and {1} before the active-block phrase.
         /// With 2 and 5 the result is "2 bölge gösteriliyor · Bugün 5 aktif blok".
         /// </summary>
         public override string TimelineMetaFormat { get; } = "{0} bölge gösteriliyor · Bugün {1} aktif blok";
         public override string ScheduleBlocks { get; } = "Program Blokları";
         public override string Tracks { get; } = "parça";
         public override string WorkingHours { get; } = "Çalışma Saatleri";
         public override string EmptyBlocks { get; } = "Program bloğu yok";
         public override string NoWorkingHours { get; } = "Çalışma saati tanımlanmamış";
         public override string ZoneDividerFormat { get; } = "Bölge: {0}";
         public override string BlockFallback { get; } = "Blok";
         public override string PlaylistFallback { get; } = "Çalma Listesi";
         public override string Expired { get; } = "Süresi doldu";
         public override string Scheduled { get; } = "Planlandı";
         public override string Priority { get; } = "Öncelikli";
         public override string Inactive { get; } = "Pasif";
         public override string Indefinite { get; } = "Süresiz";
         /// <summary>
         /// Both track-count pairs and both block-count pairs hold identical text within each pair.
         /// </summary>
         public override string TracksCountFormat { get; } = "{0} parça";
         public override string TracksCountOneFormat { get; } = "{0} parça";
         public override string AllDay { get; } = "Tüm gün";
         public override string ZoneBlockCountFormat { get; } = "{0} blok";
         public override string ZoneBlockCountOneFormat { get; } = "{0} blok";
         public override string NoWorkingHoursBadge { get; } = "Sınır yok";
         public override string NoWorkingHoursTitle { get; } = "Çalışma saati sınırı yok";
         public override string NoWorkingHoursHint { get; } = "Yayın, program bloklarına göre çalışıyor. Kapanışta otomatik susma için yönetim panelinden çalışma saatlerini ekleyin.";
         /// <summary>
         /// Two time markers around a hyphen. With "09:00" and "22:00" the result is "Bugün 09:00 -
         /// 22:00".
         /// </summary>
         public override string TodayHoursFormat { get; } = "Bugün {0} - {1}";
         public override string TodayClosedTitle { get; } = "Bugün kapalı";
         public override string ClosedAllWeekTitle { get; } = "Hafta boyu kapalı";
         public override string ClosedAllWeekHint { get; } = "Hiçbir gün açık değil, yayın durur. Yayını başlatmak için yönetim panelinden en az bir günü açın.";
         public override string StatusOpen { get; } = "Açık";
         public override string StatusClosed { get; } = "Kapalı";
         public override string StatusBeforeOpen { get; } = "Henüz kapalı";
         public override string StatusAfterClose { get; } = "Kapandı";
         /// <summary>
         /// The caller picks among three duration forms. 1 hour 30 minutes gives "1 saat 30 dakika"
         /// from the first, 2 hours gives "2 saat" from the second, and 45 minutes gives "45
         /// dakika" from the third. The short forms further down follow the same split with
         /// abbreviated units.
         /// </summary>
         public override string DurationHourMinuteFormat { get; } = "{0} saat {1} dakika";
         public override string DurationHourFormat { get; } = "{0} saat";
         public override string DurationMinuteFormat { get; } = "{0} dakika";
         public override string SyncPendingBadge { get; } = "Bekleniyor";
         public override string SyncPendingHint { get; } = "Sunucuyla ilk eşitleme henüz tamamlanmadı.";
         public override string EmptyBlocksTitle { get; } = "Henüz program bloğu yok";
         public override string EmptyBlocksHint { get; } = "Program oluşturmak için yönetim panelini kullanın.";
         /// <summary>
         /// Four mode names, each with a matching Tip sentence below. ModeTipFormat takes one mode
         /// name in {0}, so with ModeSequential it gives "Çalma modu: Sırayla".
         /// </summary>
         public override string ModeSequential { get; } = "Sırayla";
         public override string ModeShuffleKeep { get; } = "Karışık · tekrarda aynı";
         public override string ModeSequentialThenShuffle { get; } = "Sırayla · tekrarda karışık";
         public override string ModeShuffleNew { get; } = "Karışık · tekrarda yeni";
         public override string ModeTipFormat { get; } = "Çalma modu: {0}";
         public override string ModeSequentialTip { get; } = "Paneldeki sırayla çalar. Liste bitince aynı sırayla baştan başlar.";
         public override string ModeShuffleKeepTip { get; } = "Liste cihaza geldiğinde ya da içeriği değiştiğinde karıştırılır. Liste bitince aynı karışık sırayla baştan başlar.";
         public override string ModeSequentialThenShuffleTip { get; } = "İlk turda paneldeki sırayla çalar. Liste her bittiğinde yeni bir karışık sırayla devam eder.";
         public override string ModeShuffleNewTip { get; } = "Liste cihaza geldiğinde ya da içeriği değiştiğinde karıştırılır. Liste her bittiğinde yeni bir karışık sırayla devam eder.";
         public override string HoursUnreadableBadge { get; } = "Okunamadı";
         public override string HoursUnreadableTitle { get; } = "Çalışma saatleri okunamadı";
         public override string HoursUnreadableHint { get; } = "Sunucudan gelen çalışma saati verisi beklenen biçimde değil. Yayın, program bloklarına göre sürüyor; yönetim panelinden kontrol edin.";
         public override string NowTimeFormat { get; } = "Şu an {0}";
         public override string WeekSummary { get; } = "Bu haftanın yayın programı";
         public override string WeekTitle { get; } = "Bu hafta";
         public override string AlwaysOpen { get; } = "Sürekli açık";
         public override string Open24h { get; } = "24 sa açık";
         public override string Open24HoursToday { get; } = "Bugün 24 saat açık";
         /// <summary>
         /// Three markers: a day label, then two times joined by a hyphen. With "Pzt", "09:00",
         /// "18:00" the result is "Pzt 09:00 - 18:00".
         /// </summary>
         public override string DayHoursFormat { get; } = "{0} {1} - {2}";
         /// <summary>
         /// ClosesInFormat and OpensInFormat each take a ready-made duration text in {0} and add no
         /// unit.
         /// </summary>
         public override string ClosesInFormat { get; } = "Kapanışa {0} kaldı";
         public override string OpensInFormat { get; } = "Açılışa {0} kaldı";
         public override string WindowClosed { get; } = "Bugünkü yayın penceresi kapandı";
         public override string OutOfHours { get; } = "Saat dışında, çalmaz";
         public override string SilentGapLead { get; } = "Açık ama yayın yok:";
         public override string NoBroadcast { get; } = "yayın yok";
         public override string CurrentBlock { get; } = "Şu anki blok";
         public override string StartsOnFormat { get; } = "Başlangıç {0}";
         public override string EndsOnFormat { get; } = "Bitiş {0}";
         public override string EmptyWindow { get; } = "Başlangıç ve bitiş aynı, çalmaz";
         public override string DisabledGroupFormat { get; } = "Devre dışı · {0}";
         public override string NextDay { get; } = "ertesi gün";
         public override string NotHeard { get; } = "Duyulmaz";
         /// <summary>
         /// Both Ranges templates take one already-joined list of time ranges at the front.
         /// </summary>
         public override string NotHeardRangesFormat { get; } = "{0} duyulmaz";
         public override string OutOfHoursRangesFormat { get; } = "{0} saat dışında, çalmaz";
         public override string PausedNote { get; } = "Pasif, çalmaz";
         public override string SayInTurnFormat { get; } = "{0} sırayla";
         /// <summary>
         /// The spaces on both sides are part of the value, so joining "A" and "B" with it yields
         /// "A ve B" with no extra spacing added by the caller.
         /// </summary>
         public override string NamesAnd { get; } = " ve ";
         public override string TipInTurnFormat { get; } = "{0} ile sırayla çalar";
         /// <summary>
         /// {1} sits right after the verb with no space, so the priority suffix must carry its own
         /// leading space, as HearBothPriority and HearAllPriority do. With "A", " (ikisi de
         /// öncelikli)", "X" the result is "A ile sırayla çalar (ikisi de öncelikli): X"; an empty
         /// {1} leaves no stray space.
         /// </summary>
         public override string HearInTurnFormat { get; } = "{0} ile sırayla çalar{1}: {2}";
         public override string HearBothPriority { get; } = " (ikisi de öncelikli)";
         public override string HearAllPriority { get; } = " (hepsi öncelikli)";
         /// <summary>
         /// Two markers. {0} takes the other block's name and {1} the list name, followed by two
         /// fixed sentences.
         /// </summary>
         public override string HearSamePlaylistFormat { get; } = "{0} ile aynı liste: {1}. Sırada bir kez, o bloğun çalma düzeniyle çalar.";
         /// <summary>
         /// This entry and HearNotHeardManyFormat hold identical text, as do HearNeverFormat and
         /// HearNeverManyFormat below, so the singular or plural choice does not show.
         /// </summary>
         public override string HearNotHeardFormat { get; } = "{0} duyulmaz: {1} öncelikli.";
         public override string HearNotHeardManyFormat { get; } = "{0} duyulmaz: {1} öncelikli.";
         public override string HearNeverFormat { get; } = "Hiç duyulmaz. Bu saatlerde {0} öncelikli.";
         public override string HearNeverManyFormat { get; } = "Hiç duyulmaz. Bu saatlerde {0} öncelikli.";
         public override string LegendInTurn { get; } = "Aynı saatteki bloklar sırayla, birer şarkı çalar";
         public override string LegendNotHeard { get; } = "Duyulmaz: öncelikli blok çalar";
         /// <summary>
         /// The escaped quotes wrap a word equal to NotHeard, typed again by hand. The rest of the
         /// sentence repeats LegendInTurn's idea in longer form.
         /// </summary>
         public override string LaneRule { get; } = "Her blok kendi şeridindedir. Aynı saatte açık bloklar sırayla, her birinden birer şarkı çalar; sıra önce başlayan bloktan başlar. Öncelikli blok o saatte önceliksiz blokları susturur: onların şeridi taralıdır ve \"Duyulmaz\" yazar. Aynı saatteki öncelikli bloklar da sırayla çalar.";
         public override string Weekdays { get; } = "Hafta içi";
         public override string EveryDay { get; } = "Her gün";
         /// <summary>
         /// One marker for the excluded day or days, placed before "hariç". With "Paz" the result
         /// is "Paz hariç her gün".
         /// </summary>
         public override string EveryDayButFormat { get; } = "{0} hariç her gün";
         public override string Weekend { get; } = "Hafta sonu";
         public override string InTurn { get; } = "sırayla";
         public override string TracksAllLocal { get; } = "Tümü cihazda";
         public override string TracksNotYet { get; } = "Henüz inmedi";
         /// <summary>
         /// Two counts around a slash. With 3 and 10 the result is "3/10 indi".
         /// </summary>
         public override string TracksProgressFormat { get; } = "{0}/{1} indi";
         public override string TracksFailedFormat { get; } = "{0} parça sorunlu";
         public override string DurationShortHourMinuteFormat { get; } = "{0} sa {1} dk";
         public override string DurationShortHourFormat { get; } = "{0} sa";
         public override string DurationShortMinuteFormat { get; } = "{0} dk";
      }

      /// <summary>
      /// Five short state labels, none with markers.
      /// </summary>
      public class Tr_Player_Schedule_WorkingHours : PlayerScope.Player_ScheduleScope.Player_Schedule_WorkingHoursScope
      {
         public override string Today { get; } = "Bugün";
         public override string NowPlaying { get; } = "Şimdi Çalıyor";
         public override string Active { get; } = "Aktif";
         public override string Closed { get; } = "Kapalı";
         public override string Standby { get; } = "Beklemede";
      }

      /// <summary>
      /// Seven short day names, Monday to Sunday, as three-letter forms.
      /// </summary>
      public class Tr_Player_Schedule_Weekday : PlayerScope.Player_ScheduleScope.Player_Schedule_WeekdayScope
      {
         public override string Mon { get; } = "Pzt";
         public override string Tue { get; } = "Sal";
         public override string Wed { get; } = "Çar";
         public override string Thu { get; } = "Per";
         public override string Fri { get; } = "Cum";
         public override string Sat { get; } = "Cmt";
         public override string Sun { get; } = "Paz";
      }

      public class Tr_Player_Schedule_WeekdayName : PlayerScope.Player_ScheduleScope.Player_Schedule_WeekdayNameScope
      {
         public override string Mon { get; } = "Pazartesi";
         public override string Tue { get; } = "Salı";
         public override string Wed { get; } = "Çarşamba";
         public override string Thu { get; } = "Perşembe";
         public override string Fri { get; } = "Cuma";
         public override string Sat { get; } = "Cumartesi";
         public override string Sun { get; } = "Pazar";
      }

      /// <summary>
      /// Single-letter day marks that repeat: Mon, Thu and Sun share one letter and Fri and Sat
      /// share another. A letter alone therefore cannot identify a day, and lookups must use the
      /// property, not the text.
      /// </summary>
      public class Tr_Player_Schedule_WeekdayLetter : PlayerScope.Player_ScheduleScope.Player_Schedule_WeekdayLetterScope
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
      /// Twelve month abbreviations, January to December.
      /// </summary>
      public class Tr_Player_Schedule_Months : PlayerScope.Player_ScheduleScope.Player_Schedule_MonthsScope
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
      /// StopFormat and ResumeFormat each take a minute count in {0} and a time in {1} inside
      /// parentheses. With 5 and "12:40" the first gives "Müziği durdur: 5 dk önce (12:40)".
      /// </summary>
      public class Tr_Player_Schedule_Prayer : PlayerScope.Player_ScheduleScope.Player_Schedule_PrayerScope
      {
         public override string Title { get; } = "Namaz Vakitleri";
         public override string Header { get; } = "EZAN PROGRAMI";
         public override string RowLabel { get; } = "Ezan";
         public override string StopFormat { get; } = "Müziği durdur: {0} dk önce ({1})";
         public override string ResumeFormat { get; } = "Müziği başlat: {0} dk sonra ({1})";
      }

      /// <summary>
      /// Five prayer names, each a plain string.
      /// </summary>
      public class Tr_Player_Schedule_PrayerNames : PlayerScope.Player_ScheduleScope.Player_Schedule_PrayerNamesScope
      {
         public override string Fajr { get; } = "İmsak";
         public override string Dhuhr { get; } = "Öğle";
         public override string Asr { get; } = "İkindi";
         public override string Maghrib { get; } = "Akşam";
         public override string Isha { get; } = "Yatsı";
      }

      /// <summary>
      /// Home-page schedule text with no markers.
      /// </summary>
      public class Tr_Player_Schedule_Home : PlayerScope.Player_ScheduleScope.Player_Schedule_HomeScope
      {
         public override string TodayScheduleTitle { get; } = "Bugünkü Program";
         public override string TodayScheduleEmptyTitle { get; } = "Bugün program bloğu yok";
         public override string TodayScheduleEmptyBody { get; } = "Program eklendiğinde bloklar burada görünecek.";
         public override string NoScheduleToday { get; } = "Bugün program yok";
      }

      /// <summary>
      /// MusicStartsAt and InTimeRemaining carry markers without the Format suffix.
      /// NextBroadcastFormat takes three values and joins the last with a middle dot, while
      /// NextBroadcastTimeFormat takes two values separated by a space.
      /// </summary>
      public class Tr_Player_Schedule_Hero : PlayerScope.Player_ScheduleScope.Player_Schedule_HeroScope
      {
         public override string MusicStartsAt { get; } = "Müzik {0} sıralarında başlayacak";
         public override string InTimeRemaining { get; } = "{0} sonra";
         public override string QuietHours { get; } = "Sessiz saatler";
         public override string NoMoreToday { get; } = "Bugün başka program yok";
         public override string NextBroadcastTitle { get; } = "Sonraki yayın";
         public override string NextBroadcastFormat { get; } = "{0} {1} · {2}";
         public override string NextBroadcastTimeFormat { get; } = "{0} {1}";
      }
   }

   /// <summary>
   /// Besides its eight nested scopes, this scope carries its own Title string. TrayMenu.Tooltip
   /// holds the same text as a separate literal.
   /// </summary>
   public class Tr_Player_Shell : PlayerScope.Player_ShellScope
   {
      public override string Title { get; } = "FenvaLin Player";
      public override PlayerScope.Player_ShellScope.Player_Shell_CommonScope Common { get; } = new Tr_Player_Shell_Common();
      public override PlayerScope.Player_ShellScope.Player_Shell_TabsScope Tabs { get; } = new Tr_Player_Shell_Tabs();
      public override PlayerScope.Player_ShellScope.Player_Shell_ShellScope Shell { get; } = new Tr_Player_Shell_Shell();
      public override PlayerScope.Player_ShellScope.Player_Shell_ReconnectScope Reconnect { get; } = new Tr_Player_Shell_Reconnect();
      public override PlayerScope.Player_ShellScope.Player_Shell_ToastsScope Toasts { get; } = new Tr_Player_Shell_Toasts();
      public override PlayerScope.Player_ShellScope.Player_Shell_MenuBarScope MenuBar { get; } = new Tr_Player_Shell_MenuBar();
      public override PlayerScope.Player_ShellScope.Player_Shell_TrayMenuScope TrayMenu { get; } = new Tr_Player_Shell_TrayMenu();
      public override PlayerScope.Player_ShellScope.Player_Shell_SettingsScope Settings { get; } = new Tr_Player_Shell_Settings();

      public class Tr_Player_Shell_Common : PlayerScope.Player_ShellScope.Player_Shell_CommonScope
      {
         public override string Loading { get; } = "Yükleniyor…";
         public override string Unknown { get; } = "Bilinmeyen";
         public override string Zone { get; } = "Bölge";
         public override string Close { get; } = "Kapat";
         public override string Tomorrow { get; } = "Yarın";
         /// <summary>
         /// The arrow characters are part of the text, so a button that draws its own arrow would
         /// show two.
         /// </summary>
         public override string Prev { get; } = "← Önceki";
         public override string Next { get; } = "Sonraki →";
      }

      /// <summary>
      /// Tab names that other scopes quote by hand: Downloads, NowPlaying and System each reappear
      /// inside longer sentences elsewhere in the tree.
      /// </summary>
      public class Tr_Player_Shell_Tabs : PlayerScope.Player_ShellScope.Player_Shell_TabsScope
      {
         public override string NowPlaying { get; } = "Şimdi Çalan";
         public override string Schedule { get; } = "Program";
         public override string Downloads { get; } = "İndirmeler";
         public override string Activity { get; } = "Aktivite";
         public override string System { get; } = "Sistem";
      }

      public class Tr_Player_Shell_Shell : PlayerScope.Player_ShellScope.Player_Shell_ShellScope
      {
         public override string PairedBadge { get; } = "Eşleşti";
         public override string ConnectionLost { get; } = "Bağlantı koptu. Yeniden bağlanılıyor…";
         public override string LastSyncLabel { get; } = "Son senkron:";
         public override string SyncTooltip { get; } = "Manuel senkronizasyon";
      }

      /// <summary>
      /// Reconnect overlay texts in Title and Text pairs for the showing, retrying, failed, paused
      /// and resume-failed states, plus three button labels.
      /// </summary>
      public class Tr_Player_Shell_Reconnect : PlayerScope.Player_ShellScope.Player_Shell_ReconnectScope
      {
         public override string ShowTitle { get; } = "Yeniden bağlanılıyor…";
         public override string ShowText { get; } = "Player ile bağlantı koptu. Şimdi yeniden kurulmaya çalışılıyor.";
         public override string RetryingTitle { get; } = "Hâlâ bağlanılıyor";
         /// <summary>
         /// One marker for a seconds count. With 10 the result is "… Sonraki deneme 10 sn sonra."
         /// </summary>
         public override string RetryingText { get; } = "Player'a ulaşılamadı. Sonraki deneme {0} sn sonra.";
         public override string FailedTitle { get; } = "Yeniden bağlanılamadı";
         public override string FailedText { get; } = "Player yanıt vermiyor. Tekrar deneyin ya da sayfayı yenileyin.";
         public override string AutoReloadHint { get; } = "Player geri geldiğinde sayfa kendiliğinden yenilenir.";
         public override string PausedTitle { get; } = "Oturum duraklatıldı";
         public override string PausedText { get; } = "Player bu oturumu boşta kaldığı için duraklattı. Kaldığınız yerden devam etmek için Devam et'e basın.";
         public override string ResumeFailedTitle { get; } = "Oturuma devam edilemedi";
         public override string ResumeFailedText { get; } = "Oturum artık kullanılamıyor. Devam etmek için sayfayı yenileyin.";
         public override string Retry { get; } = "Tekrar dene";
         public override string Resume { get; } = "Devam et";
         public override string Reload { get; } = "Yenile";
      }

      public class Tr_Player_Shell_Toasts : PlayerScope.Player_ShellScope.Player_Shell_ToastsScope
      {
         public override string CodeCopied { get; } = "Kod kopyalandı!";
      }

      /// <summary>
      /// About, Hide and Quit take a name in {0}; HideOthers and ShowAll take none. In Hide and
      /// Quit the Turkish case suffix is fixed after an apostrophe, so it does not change with the
      /// name passed.
      /// </summary>
      public class Tr_Player_Shell_MenuBar : PlayerScope.Player_ShellScope.Player_Shell_MenuBarScope
      {
         public override string About { get; } = "{0} Hakkında";
         public override string Hide { get; } = "{0}'ı Gizle";
         public override string HideOthers { get; } = "Diğerlerini Gizle";
         public override string ShowAll { get; } = "Tümünü Göster";
         public override string Quit { get; } = "{0}'tan Çık";
      }

      public class Tr_Player_Shell_TrayMenu : PlayerScope.Player_ShellScope.Player_Shell_TrayMenuScope
      {
         public override string Tooltip { get; } = "FenvaLin Player";
         public override string Open { get; } = "Göster";
         public override string Quit { get; } = "Çıkış";
      }

      /// <summary>
      /// Appearance and autostart labels. ThemeSystem repeats Tabs.System as a separate literal.
      /// </summary>
      public class Tr_Player_Shell_Settings : PlayerScope.Player_ShellScope.Player_Shell_SettingsScope
      {
         public override string Title { get; } = "Ayarlar";
         public override string Theme { get; } = "Görünüm";
         public override string ThemeDark { get; } = "Koyu";
         public override string ThemeLight { get; } = "Açık";
         public override string ThemeSystem { get; } = "Sistem";
         public override string Autostart { get; } = "Bilgisayar açıldığında başlat";
         public override string AutostartHint { get; } = "Player arka planda açılır ve yayın kendiliğinden başlar.";
      }
   }

   /// <summary>
   /// Groups four nested scopes for connection state, downloads, relative times and sync activity.
   /// </summary>
   public class Tr_Player_Sync : PlayerScope.Player_SyncScope
   {
      public override PlayerScope.Player_SyncScope.Player_Sync_ConnectionScope Connection { get; } = new Tr_Player_Sync_Connection();
      public override PlayerScope.Player_SyncScope.Player_Sync_DownloadsScope Downloads { get; } = new Tr_Player_Sync_Downloads();
      public override PlayerScope.Player_SyncScope.Player_Sync_TimeAgoScope TimeAgo { get; } = new Tr_Player_Sync_TimeAgo();
      public override PlayerScope.Player_SyncScope.Player_Sync_ActivityScope Activity { get; } = new Tr_Player_Sync_Activity();

      public class Tr_Player_Sync_Connection : PlayerScope.Player_SyncScope.Player_Sync_ConnectionScope
      {
         public override string Connected { get; } = "Bağlı";
         public override string Disconnected { get; } = "Bağlı Değil";
      }

      /// <summary>
      /// Downloads page text: hero states, summary lines, progress bars, estimated times, table
      /// columns, retry status, failure reasons and the sync table.
      /// </summary>
      public class Tr_Player_Sync_Downloads : PlayerScope.Player_SyncScope.Player_Sync_DownloadsScope
      {
         public override string Title { get; } = "İndirmeler";
         public override string Subtitle { get; } = "Müzik ve anons içerik durumu.";
         public override string Music { get; } = "Müzik";
         public override string Announcements { get; } = "Anonslar";
         public override string DiskLow { get; } = "Disk alanı çok düşük - indirmeler duraklatıldı";
         public override string NoActive { get; } = "Aktif indirme yok";
         public override string Complete { get; } = "Tamamlandı";
         public override string FilesProgressFormat { get; } = "{0} / {1} dosya";
         public override string AllDownloaded { get; } = "Tüm dosyalar indirildi";
         public override string CurrentFile { get; } = "Mevcut dosya";
         public override string Total { get; } = "Toplam";
         public override string Speed { get; } = "Hız";
         public override string LocalSize { get; } = "Lokal boyut";
         /// <summary>
         /// This entry and FilesLocalOfFormat start with a slash and hold only the total marker, so
         /// the count shown before the slash is not part of either string.
         /// </summary>
         public override string TracksLocalOfFormat { get; } = "/ {0} parça lokal";
         public override string UsedFormat { get; } = "{0} kullanılan";
         public override string LastSyncAgoFormat { get; } = "Son senkron {0}";
         public override string None { get; } = "Yok";
         public override string Never { get; } = "Hiç";
         public override string HeroActiveTitle { get; } = "İndiriliyor";
         public override string HeroActiveDesc { get; } = "Önce şu an çalan programın parçaları iniyor, sonra sıradaki bloklar. Yayın, inmiş parçalarla kesintisiz devam ediyor.";
         public override string HeroOkTitle { get; } = "Tüm dosyalar hazır";
         public override string HeroOkDesc { get; } = "Programdaki bütün parçalar ve anonslar cihazda. İnternet kesilirse yayın etkilenmez.";
         public override string HeroProblemTitleFormat { get; } = "{0} dosya indirilemedi";
         public override string HeroProblemDesc { get; } = "Yayın inmiş dosyalarla devam ediyor. Bu dosyalar için deneme hakkı bitti; içerik güncellenince ya da player yeniden başlatılınca yeniden denenir.";
         public override string HeroDiskTitle { get; } = "İndirme duraklatıldı";
         /// <summary>
         /// Two size markers. {0} is the free space left and {1} the space needed, and both are
         /// placed as given, with no unit added by the template.
         /// </summary>
         public override string HeroDiskDescFormat { get; } = "Diskte {0} boş alan kaldı; indirme için en az {1} gerekiyor. Yer açıldığında kendiliğinden devam eder. Yayın inmiş dosyalarla sürüyor.";
         public override string HeroEmptyTitle { get; } = "Henüz indirilecek içerik yok";
         public override string HeroEmptyDesc { get; } = "Yönetim panelinden program atandığında dosyalar buraya iner.";
         public override string PercentFormat { get; } = "%{0}";
         /// <summary>
         /// The four summary templates share a leading {0} followed by a middle dot. The active and
         /// problem forms add a count in {1}.
         /// </summary>
         public override string SummaryActiveFormat { get; } = "{0} hazır · {1} dosya kaldı";
         public override string SummaryOkFormat { get; } = "{0} hazır · Tüm dosyalar lokal";
         public override string SummaryProblemFormat { get; } = "{0} hazır · {1} dosya indirilemedi";
         public override string SummaryDiskFormat { get; } = "{0} · Disk dolu";
         public override string BarDoneFormat { get; } = "{0} / {1} indi";
         public override string BarLeftFormat { get; } = "Kalan {0}";
         /// <summary>
         /// Extends BarLeftFormat with a middle dot and an estimate in {1}, which can be filled
         /// from one of the Eta templates below.
         /// </summary>
         public override string BarLeftEtaFormat { get; } = "Kalan {0} · tahmini {1}";
         /// <summary>
         /// The tilde is part of each Eta text. With 2 and 15 the hours form gives "~2 sa 15 dk".
         /// </summary>
         public override string EtaSecondsFormat { get; } = "~{0} sn";
         public override string EtaMinutesFormat { get; } = "~{0} dk";
         public override string EtaHoursFormat { get; } = "~{0} sa {1} dk";
         public override string FilesLocalFormat { get; } = "{0} dosya lokal";
         public override string SpeedFormat { get; } = "Hız {0}";
         public override string FreeDiskFormat { get; } = "Boş alan {0}";
         public override string LastDownloadedFormat { get; } = "Son inen {0}";
         public override string NowDownloading { get; } = "Şimdi iniyor";
         public override string NowDownloadingSubFormat { get; } = "{0} · {1}";
         /// <summary>
         /// Three markers. The first two sit around a slash and the third follows a middle dot.
         /// </summary>
         public override string NowDownloadingBytesFormat { get; } = "{0} / {1} · {2}";
         public override string AnnouncementKind { get; } = "Anons";
         public override string FilesLocalOfFormat { get; } = "/ {0} dosya lokal";
         public override string LegendLocalFormat { get; } = "Lokal {0}";
         public override string LegendDownloadingFormat { get; } = "İniyor {0}";
         public override string LegendWaitingFormat { get; } = "Bekliyor {0}";
         public override string LegendFailedFormat { get; } = "Sorunlu {0}";
         public override string LocalOfSizeFormat { get; } = "{0} / {1}";
         public override string Remaining { get; } = "Kalan";
         public override string Failed { get; } = "Sorunlu";
         public override string LastDownloaded { get; } = "Son inen";
         public override string RemainingTracksFormat { get; } = "{0} parça · {1}";
         public override string RemainingFilesFormat { get; } = "{0} dosya · {1}";
         public override string FailedCountFormat { get; } = "{0} dosya";
         public override string AnnouncementsPlannedFormat { get; } = "{0} anons planlı";
         public override string FilesTitle { get; } = "Dosyalar";
         public override string TabQueue { get; } = "Kuyruk";
         public override string TabDone { get; } = "İnenler";
         public override string TabFailed { get; } = "Sorunlu";
         public override string ColFile { get; } = "Dosya";
         public override string ColSize { get; } = "Boyut";
         public override string ColWhy { get; } = "Neden şimdi";
         public override string ColStatus { get; } = "Durum";
         public override string ColSource { get; } = "Kaynak";
         public override string ColDownloaded { get; } = "İndi";
         public override string ColAttempts { get; } = "Deneme";
         public override string ColReason { get; } = "Neden";
         public override string WhyNow { get; } = "Şu an çalan program";
         public override string WhyAnnouncementNow { get; } = "Şu an aktif anons";
         public override string WhyQueued { get; } = "Sırada";
         /// <summary>
         /// Retry status in three forms: with a limit, with a limit and a reason after a middle
         /// dot, and with a reason but no limit. With 2 and 5 the first gives "Yeniden deneniyor
         /// (2/5)".
         /// </summary>
         public override string WhyRetryFormat { get; } = "Yeniden deneniyor ({0}/{1})";
         public override string WhyRetryReasonFormat { get; } = "Yeniden deneniyor ({0}/{1}) · {2}";
         public override string WhyRetryNoLimitFormat { get; } = "Yeniden deneniyor · {0}";
         /// <summary>
         /// Today, yesterday and tomorrow templates each put a time in {0} after a fixed day word.
         /// </summary>
         public override string TodayAtFormat { get; } = "Bugün {0}";
         public override string YesterdayAtFormat { get; } = "Dün {0}";
         public override string TomorrowAtFormat { get; } = "Yarın {0}";
         /// <summary>
         /// The period follows the marker directly. With "10:00" the result is "Sırada · 10:00."
         /// </summary>
         public override string StatusQueuedFormat { get; } = "Sırada · {0}.";
         public override string StatusPaused { get; } = "Duraklatıldı";
         /// <summary>
         /// Two counts around a slash, then the noun. With 1 and 3 the result is "1 / 3 deneme".
         /// </summary>
         public override string AttemptsFormat { get; } = "{0} / {1} deneme";
         /// <summary>
         /// Seven failure reason labels with no markers. FailureOther holds the general wording.
         /// </summary>
         public override string FailureNotFound { get; } = "Sunucuda bulunamadı";
         public override string FailureSizeMismatch { get; } = "Dosya boyutu tutmuyor";
         public override string FailureNoSource { get; } = "Kaynak adresi yok";
         public override string FailureStalled { get; } = "Sunucu yanıt vermiyor";
         public override string FailureConnectionLost { get; } = "Bağlantı koptu";
         public override string FailureServerError { get; } = "Sunucu hata verdi";
         public override string FailureOther { get; } = "İndirilemedi";
         public override string QueueEmpty { get; } = "Kuyruk boş. Yeni içerik geldiğinde burada sırayla görünür.";
         public override string DoneEmpty { get; } = "Henüz inen dosya yok.";
         public override string FailedEmpty { get; } = "Sorunlu dosya yok.";
         public override string QueueFoot { get; } = "Sıra çalma saatine göre: önce şu an çalan program, sonra sıradaki bloklar.";
         public override string DoneFoot { get; } = "En yeni üstte.";
         public override string FailedFoot { get; } = "Deneme hakkı biten dosya, içerik güncellenince ya da player yeniden başlatılınca yeniden kuyruğa girer.";
         public override string NowNext { get; } = "Sıradaki";
         public override string NowStarting { get; } = "Başlıyor…";
         public override string TabAll { get; } = "Tümü";
         public override string ColDetail { get; } = "Ayrıntı";
         public override string AllEmpty { get; } = "Henüz dosya yok.";
         public override string AllFoot { get; } = "Önce inen ve sorunlu dosyalar, sonra sıradakiler, en altta inenler.";
         public override string PagePrevious { get; } = "Önceki sayfa";
         public override string PageNext { get; } = "Sonraki sayfa";
         public override string SyncTitle { get; } = "Senkronizasyon";
         public override string SyncMeta { get; } = "Panelde yapılan değişiklik bu cihaza geldi mi?";
         public override string ColPanelChanged { get; } = "Panelde değişti";
         public override string ColApplied { get; } = "Bu cihaza uygulandı";
         public override string SyncUpToDate { get; } = "Güncel";
         public override string SyncFailed { get; } = "Son değişiklik uygulanamadı";
         public override string SyncNone { get; } = "Değişiklik yok";
         /// <summary>
         /// The three sync templates each take one time or date text after a fixed lead-in.
         /// </summary>
         public override string SyncFailedAtFormat { get; } = "Son deneme {0}";
         public override string SyncPanelChangedFormat { get; } = "Panelde değişti: {0}";
         public override string SyncAppliedFormat { get; } = "Uygulandı: {0}";
         /// <summary>
         /// Five source labels with no markers. SourceSchedule repeats Tabs.Schedule as its own
         /// literal.
         /// </summary>
         public override string SourceSchedule { get; } = "Program";
         public override string SourceHours { get; } = "Çalışma saatleri";
         public override string SourcePrayer { get; } = "Ezan vakitleri";
         public override string SourceTimeZone { get; } = "Saat dilimi";
         public override string SourceZones { get; } = "Bölgeler";
      }

      /// <summary>
      /// JustNow has no marker; the minute, hour and day forms each take one count. With 3 the day
      /// form gives "3 gün önce".
      /// </summary>
      public class Tr_Player_Sync_TimeAgo : PlayerScope.Player_SyncScope.Player_Sync_TimeAgoScope
      {
         public override string JustNow { get; } = "Az önce";
         public override string MinFormat { get; } = "{0} dk önce";
         public override string HourFormat { get; } = "{0} sa önce";
         public override string DayFormat { get; } = "{0} gün önce";
      }

      /// <summary>
      /// Four plain titles for sync events.
      /// </summary>
      public class Tr_Player_Sync_Activity : PlayerScope.Player_SyncScope.Player_Sync_ActivityScope
      {
         public override string ScheduleSyncTitle { get; } = "Program güncellendi";
         public override string AnnouncementsSyncTitle { get; } = "Anons listesi güncellendi";
         public override string HoursSyncTitle { get; } = "Çalışma saatleri güncellendi";
         public override string PrayerSyncTitle { get; } = "Ezan vakitleri güncellendi";
      }
   }

   /// <summary>
   /// Holds one nested scope named Update, so these strings are read through Update.Update.
   /// </summary>
   public class Tr_Player_Update : PlayerScope.Player_UpdateScope
   {
      public override PlayerScope.Player_UpdateScope.Player_Update_UpdateScope Update { get; } = new Tr_Player_Update_Update();

      /// <summary>
      /// Mixes a plain string, Download, in among six nested scope properties. Their order in the
      /// class makes no difference, since each property is read by name.
      /// </summary>
      public class Tr_Player_Update_Update : PlayerScope.Player_UpdateScope.Player_Update_UpdateScope
      {
         public override PlayerScope.Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_BannerScope Banner { get; } = new Tr_Player_Update_Update_Banner();
         public override PlayerScope.Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_ConfirmScope Confirm { get; } = new Tr_Player_Update_Update_Confirm();
         public override PlayerScope.Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_NotesScope Notes { get; } = new Tr_Player_Update_Update_Notes();
         public override PlayerScope.Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_SystemScope System { get; } = new Tr_Player_Update_Update_System();
         public override string Download { get; } = "İndir";
         public override PlayerScope.Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_MacScope Mac { get; } = new Tr_Player_Update_Update_Mac();
         public override PlayerScope.Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_TrayScope Tray { get; } = new Tr_Player_Update_Update_Tray();

         public class Tr_Player_Update_Update_Banner : PlayerScope.Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_BannerScope
         {
            /// <summary>
            /// One marker for a version text. With "2.1" the result is "Yeni sürüm 2.1 hazır".
            /// </summary>
            public override string TitleFormat { get; } = "Yeni sürüm {0} hazır";
            public override string Desc { get; } = "Küçük iyileştirmeler ve düzeltmeler içeriyor.";
            public override string ViewNotes { get; } = "Notları gör";
            public override string Update { get; } = "Güncelle";
            public override string Later { get; } = "Daha sonra";
            /// <summary>
            /// The 24-hour period in this hint is literal text and is not read from any value in
            /// this tree.
            /// </summary>
            public override string LaterHint { get; } = "24 saat boyunca tekrar sorulmaz.";
            /// <summary>
            /// Two markers. {0} takes the version and {1} a number placed after the percent sign,
            /// so with "2.1" and 40 the result is "Sürüm 2.1 indiriliyor · %40".
            /// </summary>
            public override string DownloadingFormat { get; } = "Sürüm {0} indiriliyor · %{1}";
            public override string SizeFormat { get; } = "yaklaşık {0}";
            public override string Cancel { get; } = "İptal";
            public override string Restarting { get; } = "Güncelleme hazır, yeniden başlatılıyor...";
            /// <summary>
            /// One marker for a version text, placed before "ile".
            /// </summary>
            public override string RestartingDescFormat { get; } = "Player birkaç saniye içinde {0} ile açılacak.";
            public override string Error { get; } = "Güncelleme indirilemedi";
            public override string ErrorDesc { get; } = "Bağlantı kesildi ya da sunucuya ulaşılamadı.";
            public override string Retry { get; } = "Tekrar dene";
         }

         public class Tr_Player_Update_Update_Confirm : PlayerScope.Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_ConfirmScope
         {
            public override string Title { get; } = "Güncelleme yayını kesintiye uğratabilir";
            /// <summary>
            /// The 30-second figure is literal text inside the sentence and is not read from any
            /// value.
            /// </summary>
            public override string Body { get; } = "Güncelleme yayını yaklaşık 30 saniye keser. Şimdi devam edilsin mi?";
            public override string Cancel { get; } = "Vazgeç";
            public override string Proceed { get; } = "Güncelle";
         }

         public class Tr_Player_Update_Update_Notes : PlayerScope.Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_NotesScope
         {
            /// <summary>
            /// One marker for a version. Empty and Close are plain text.
            /// </summary>
            public override string TitleFormat { get; } = "Sürüm {0} notları";
            public override string Empty { get; } = "Bu sürüm için not eklenmemiş.";
            public override string Close { get; } = "Kapat";
         }

         public class Tr_Player_Update_Update_System : PlayerScope.Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_SystemScope
         {
            /// <summary>
            /// BadgeFormat and LastCheckedFormat each take one value after a fixed lead word.
            /// StoreManaged has no marker.
            /// </summary>
            public override string BadgeFormat { get; } = "Yeni: {0}";
            public override string LastCheckedFormat { get; } = "Son kontrol {0}";
            public override string StoreManaged { get; } = "Güncellemeler Mac App Store'dan gelir";
         }

         public class Tr_Player_Update_Update_Mac : PlayerScope.Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_MacScope
         {
            public override string Hint { get; } = "İndirip kurduktan sonra player kendini yeniden açar.";
         }

         public class Tr_Player_Update_Update_Tray : PlayerScope.Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_TrayScope
         {
            /// <summary>
            /// One marker followed by three dots. With "2.1" the result is "Güncelleme var:
            /// 2.1...".
            /// </summary>
            public override string ItemFormat { get; } = "Güncelleme var: {0}...";
         }
      }
   }
}
