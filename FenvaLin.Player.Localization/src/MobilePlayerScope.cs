/*
 * Defines an abstract contract for named text values, grouped into nested abstract scope classes
 * that a concrete subclass for each language must fill in. Localization exposes one instance
 * through its MobilePlayer property. Callers go from that instance through one or two scope
 * properties to a string, as in MobilePlayer.Pairing.Retry or MobilePlayer.Update.Banner.Cancel.
 * Every member is an abstract getter with no setter, so a reader always gets whatever the concrete
 * subclass returns, and no value can be replaced through these types. The scopes share no state,
 * and no call order is required between them.
 */
namespace FenvaLin.Player.Localization;

/// <summary>
/// A concrete language class must derive from this class and override all four string properties
/// and all thirty-two scope properties. If any abstract member is left without an override,
/// compilation fails unless the subclass is itself declared abstract. Adding a member here forces
/// an override in every existing language.
/// </summary>
public abstract class MobilePlayerScope
{
    /// <summary>
    /// These four strings sit outside every nested scope, so they are read directly from the
    /// MobilePlayer instance and not through a group.
    /// </summary>
    public abstract string Title { get; }
    public abstract string Tagline { get; }
    public abstract string PageTitlePairing { get; }
    public abstract string PairCta { get; }
    /// <summary>
    /// Each property from here down returns its own nested abstract type. An implementation
    /// therefore also needs a concrete subclass of each of those types and must return an instance
    /// of it. This contract does not say whether the same instance is returned on every read.
    /// </summary>
    public abstract MobilePlayer_CommonScope Common { get; }
    /// <summary>
    /// Weekday and WeekdayLetter declare the same seven member names but are unrelated types. One
    /// cannot be passed where the other is expected, and a language can give different text for
    /// each.
    /// </summary>
    public abstract MobilePlayer_WeekdayScope Weekday { get; }
    public abstract MobilePlayer_WeekdayLetterScope WeekdayLetter { get; }
    public abstract MobilePlayer_MonthsScope Months { get; }
    public abstract MobilePlayer_ToastsScope Toasts { get; }
    public abstract MobilePlayer_ConnectionScope Connection { get; }
    public abstract MobilePlayer_StatusScope Status { get; }
    public abstract MobilePlayer_IntroScope Intro { get; }
    public abstract MobilePlayer_PairingScope Pairing { get; }
    public abstract MobilePlayer_PairedScope Paired { get; }
    public abstract MobilePlayer_SettingsScope Settings { get; }
    public abstract MobilePlayer_ShellScope Shell { get; }
    public abstract MobilePlayer_TabsScope Tabs { get; }
    public abstract MobilePlayer_HeroScope Hero { get; }
    public abstract MobilePlayer_StatsScope Stats { get; }
    public abstract MobilePlayer_NowPlayingScope NowPlaying { get; }
    public abstract MobilePlayer_FloatingScope Floating { get; }
    public abstract MobilePlayer_ScheduleScope Schedule { get; }
    public abstract MobilePlayer_AnnouncementScope Announcement { get; }
    public abstract MobilePlayer_PrayerScope Prayer { get; }
    public abstract MobilePlayer_PrayerNamesScope PrayerNames { get; }
    public abstract MobilePlayer_SubscriptionScope Subscription { get; }
    public abstract MobilePlayer_LocationQuotaScope LocationQuota { get; }
    public abstract MobilePlayer_WorkingHoursScope WorkingHours { get; }
    public abstract MobilePlayer_DownloadsScope Downloads { get; }
    /// <summary>
    /// Inside this class and its nested classes, an expression that begins with the bare name
    /// System binds to this property and not to the System namespace. Code added here must write
    /// global::System in expressions to reach framework members.
    /// </summary>
    public abstract MobilePlayer_SystemScope System { get; }
    public abstract MobilePlayer_HomeScope Home { get; }
    public abstract MobilePlayer_ActivityScope Activity { get; }
    public abstract MobilePlayer_TimeAgoScope TimeAgo { get; }
    public abstract MobilePlayer_TrayMenuScope TrayMenu { get; }
    public abstract MobilePlayer_MenuBarScope MenuBar { get; }
    /// <summary>
    /// Update is the only scope here that nests further scopes, so its strings lie two levels down,
    /// as in MobilePlayer.Update.Confirm.Proceed.
    /// </summary>
    public abstract MobilePlayer_UpdateScope Update { get; }

    /// <summary>
    /// Some of these eight names also appear elsewhere: Next in Intro and Announcement, Close in
    /// Update.Notes, and Unknown in System. Those are separate members that each language overrides
    /// on its own, so changing one value leaves the others as they are.
    /// </summary>
    public abstract class MobilePlayer_CommonScope
    {
        public abstract string Loading { get; }
        public abstract string Unknown { get; }
        public abstract string Zone { get; }
        public abstract string Close { get; }
        public abstract string Tomorrow { get; }
        public abstract string Prev { get; }
        public abstract string Next { get; }
        /// <summary>
        /// Only the text itself is defined here. Whether anything is placed after ErrorPrefix is
        /// decided by the code that reads it.
        /// </summary>
        public abstract string ErrorPrefix { get; }
    }

    /// <summary>
    /// There are seven members, Mon through Sun. Their declaration order has no effect at run time,
    /// because each value is read by name.
    /// </summary>
    public abstract class MobilePlayer_WeekdayScope
    {
        public abstract string Mon { get; }
        public abstract string Tue { get; }
        public abstract string Wed { get; }
        public abstract string Thu { get; }
        public abstract string Fri { get; }
        public abstract string Sat { get; }
        public abstract string Sun { get; }
    }

    /// <summary>
    /// This scope repeats the seven names of the weekday scope as a separate type, so each language
    /// can give a different value here than in Weekday.
    /// </summary>
    public abstract class MobilePlayer_WeekdayLetterScope
    {
        public abstract string Mon { get; }
        public abstract string Tue { get; }
        public abstract string Wed { get; }
        public abstract string Thu { get; }
        public abstract string Fri { get; }
        public abstract string Sat { get; }
        public abstract string Sun { get; }
    }

    /// <summary>
    /// There are twelve independent members, Jan through Dec, with no index or array linking them.
    /// Code that turns a month number into text has to map that number to a member one by one.
    /// </summary>
    public abstract class MobilePlayer_MonthsScope
    {
        public abstract string Jan { get; }
        public abstract string Feb { get; }
        public abstract string Mar { get; }
        public abstract string Apr { get; }
        public abstract string May { get; }
        public abstract string Jun { get; }
        public abstract string Jul { get; }
        public abstract string Aug { get; }
        public abstract string Sep { get; }
        public abstract string Oct { get; }
        public abstract string Nov { get; }
        public abstract string Dec { get; }
    }

    /// <summary>
    /// Toasts and Connection are the smallest scopes, with one and two strings. Adding a member to
    /// any scope forces every concrete subclass of that scope to add an override.
    /// </summary>
    public abstract class MobilePlayer_ToastsScope
    {
        public abstract string CodeCopied { get; }
    }

    public abstract class MobilePlayer_ConnectionScope
    {
        public abstract string Connected { get; }
        public abstract string Disconnected { get; }
    }

    /// <summary>
    /// This scope declares a fixed set of eight strings, one per member. A new status gets text
    /// only if a new abstract member is added here and overridden in every language.
    /// </summary>
    public abstract class MobilePlayer_StatusScope
    {
        public abstract string Idle { get; }
        public abstract string Unpaired { get; }
        public abstract string Authenticating { get; }
        public abstract string AuthFailed { get; }
        public abstract string ConnectingMqtt { get; }
        public abstract string Online { get; }
        public abstract string MqttDown { get; }
        public abstract string Error { get; }
    }

    /// <summary>
    /// Slide1 to Slide3 each get a Title and Body pair. Nothing here iterates over slides, so a
    /// fourth slide needs two new abstract members and an override for each in every language.
    /// </summary>
    public abstract class MobilePlayer_IntroScope
    {
        public abstract string Skip { get; }
        public abstract string Next { get; }
        public abstract string GoToPairing { get; }
        public abstract string Slide1Title { get; }
        public abstract string Slide1Body { get; }
        public abstract string Slide2Title { get; }
        public abstract string Slide2Body { get; }
        public abstract string Slide3Title { get; }
        public abstract string Slide3Body { get; }
    }

    public abstract class MobilePlayer_PairingScope
    {
        public abstract string Title { get; }
        public abstract string Registering { get; }
        public abstract string ProvideCode { get; }
        /// <summary>
        /// Step 1 is split into a prefix and a suffix. Step 2 is split into a prefix, a middle and
        /// a suffix, with separate DevicesLabel and Action strings. Step3 is a single string.
        /// Because each piece is overridden on its own, a translation has to keep its wording
        /// within the same pieces.
        /// </summary>
        public abstract string Step1Prefix { get; }
        public abstract string Step1Suffix { get; }
        public abstract string Step2Prefix { get; }
        public abstract string Step2Middle { get; }
        public abstract string Step2Suffix { get; }
        public abstract string Step2DevicesLabel { get; }
        public abstract string Step2Action { get; }
        public abstract string Step3 { get; }
        public abstract string WaitingForPair { get; }
        /// <summary>
        /// SecondsShort, ExpiresInPrefix and ExpiresInSuffix are separate pieces, while
        /// ExpiresInClock is one member. Every language must override all of them, even if it only
        /// needs one form.
        /// </summary>
        public abstract string SecondsShort { get; }
        public abstract string ExpiresInPrefix { get; }
        public abstract string ExpiresInSuffix { get; }
        public abstract string Retry { get; }
        public abstract string Success { get; }
        public abstract string DevLog { get; }
        public abstract string Setup { get; }
        public abstract string EnterCodePrompt { get; }
        public abstract string GoToPlayersHint { get; }
        public abstract string ClickToCopy { get; }
        public abstract string WaitingForCodeHint { get; }
        public abstract string CodeExpiredRequesting { get; }
        public abstract string ExpiresInClock { get; }
        public abstract string NetworkError { get; }
        public abstract string CodeUnavailableRetrying { get; }
        public abstract string PairingCodeLabel { get; }
        /// <summary>
        /// Expired here is a separate member from Schedule.Expired, so the two can carry different
        /// text.
        /// </summary>
        public abstract string Expired { get; }
        public abstract string RequestNewCode { get; }
        public abstract string ExpiredNote { get; }
        public abstract string Verifying { get; }
        public abstract string VerifyingCard { get; }
        public abstract string VerifyingNote { get; }
        /// <summary>
        /// PanelStep1 to PanelStep3 are a second set of step texts. They are independent of the
        /// Step1Prefix to Step3 members above and must be translated separately.
        /// </summary>
        public abstract string PanelStep1 { get; }
        public abstract string PanelStep2 { get; }
        public abstract string PanelStep3 { get; }
    }

    /// <summary>
    /// This scope holds three strings: Title, Body and Start.
    /// </summary>
    public abstract class MobilePlayer_PairedScope
    {
        public abstract string Title { get; }
        public abstract string Body { get; }
        public abstract string Start { get; }
    }

    /// <summary>
    /// ThemeDark, ThemeLight and ThemeSystem are three distinct members. Another theme value would
    /// need a new abstract member here and an override in every language.
    /// </summary>
    public abstract class MobilePlayer_SettingsScope
    {
        public abstract string Title { get; }
        public abstract string Language { get; }
        public abstract string LanguageHint { get; }
        public abstract string LanguageSheetTitle { get; }
        public abstract string LanguageSheetNote { get; }
        public abstract string Theme { get; }
        public abstract string ThemeDark { get; }
        public abstract string ThemeLight { get; }
        public abstract string ThemeSystem { get; }
        public abstract string Autostart { get; }
        public abstract string AutostartHint { get; }
    }

    /// <summary>
    /// Shell has its own LastSyncLabel, separate from the one in Downloads, so the two can hold
    /// different text.
    /// </summary>
    public abstract class MobilePlayer_ShellScope
    {
        public abstract string PairedBadge { get; }
        public abstract string ConnectionLost { get; }
        public abstract string LastSyncLabel { get; }
        public abstract string SyncTooltip { get; }
    }

    /// <summary>
    /// These are plain strings whose names match scope properties of the outer class: NowPlaying,
    /// Schedule, Downloads, Activity and System. Reading Tabs.Schedule yields a string, not a
    /// MobilePlayer_ScheduleScope.
    /// </summary>
    public abstract class MobilePlayer_TabsScope
    {
        public abstract string NowPlaying { get; }
        public abstract string Schedule { get; }
        public abstract string Downloads { get; }
        public abstract string Activity { get; }
        public abstract string System { get; }
    }

    /// <summary>
    /// This scope has fourteen strings. NextBroadcastTitle, NextBroadcastFormat and
    /// NextBroadcastTimeFormat are three separate members, so the title and the two formats are
    /// translated independently.
    /// </summary>
    public abstract class MobilePlayer_HeroScope
    {
        public abstract string StartingUp { get; }
        public abstract string InitializingServices { get; }
        public abstract string NoZones { get; }
        public abstract string WaitingForZones { get; }
        public abstract string MusicStartsAt { get; }
        public abstract string InTimeRemaining { get; }
        public abstract string QuietHours { get; }
        public abstract string NoMoreToday { get; }
        public abstract string PlayingSmoothly { get; }
        public abstract string ZonesActive { get; }
        public abstract string NextBroadcastTitle { get; }
        /// <summary>
        /// This contract does not fix which placeholders a member ending in Format may contain, so
        /// each language's value must agree with the code that fills it in. For example, if such a
        /// value is used with string.Format and contains {1} when only one argument is supplied,
        /// string.Format throws FormatException.
        /// </summary>
        public abstract string NextBroadcastFormat { get; }
        public abstract string NextBroadcastTimeFormat { get; }
        public abstract string SubscriptionExpired { get; }
    }

    /// <summary>
    /// Announcements here is a member separate from the Announcement scope and from
    /// Downloads.Announcements.
    /// </summary>
    public abstract class MobilePlayer_StatsScope
    {
        public abstract string Zones { get; }
        public abstract string Schedules { get; }
        public abstract string Announcements { get; }
        public abstract string CachedTracks { get; }
    }

    /// <summary>
    /// This scope holds three strings, each read by name, with no fallback from one to another
    /// declared here.
    /// </summary>
    public abstract class MobilePlayer_NowPlayingScope
    {
        public abstract string NoActivePlayback { get; }
        public abstract string NoActiveSchedule { get; }
        public abstract string DeviceDisconnectedFallback { get; }
    }

    /// <summary>
    /// TrackOne and TrackMany are separate members. This type holds no count and does not choose
    /// between them, so whichever code reads them decides which one applies.
    /// </summary>
    public abstract class MobilePlayer_FloatingScope
    {
        public abstract string DeviceLostFormat { get; }
        public abstract string DeviceRestoredFormat { get; }
        public abstract string DeviceFallbackFormat { get; }
        public abstract string TrackOne { get; }
        public abstract string TrackMany { get; }
        public abstract string PrayerDuckingFormat { get; }
    }

    /// <summary>
    /// Schedule is the largest scope, with fifty-six strings. Several come as badge, title and hint
    /// triples: NoWorkingHours, SyncPending and HoursUnreadable. Each member of a triple is
    /// overridden separately, so a language that leaves one unchanged can end up with mismatched
    /// wording.
    /// </summary>
    public abstract class MobilePlayer_ScheduleScope
    {
        public abstract string Title { get; }
        public abstract string Subtitle { get; }
        public abstract string LiveTimeline { get; }
        public abstract string TimelineMetaFormat { get; }
        public abstract string ScheduleBlocks { get; }
        public abstract string ZonePrefix { get; }
        public abstract string TimeRange { get; }
        public abstract string Tracks { get; }
        public abstract string WorkingHours { get; }
        public abstract string EmptyBlocks { get; }
        public abstract string NoWorkingHours { get; }
        public abstract string ZoneDividerFormat { get; }
        public abstract string BlockFallback { get; }
        public abstract string PlaylistFallback { get; }
        /// <summary>
        /// Expired here is not the same member as Pairing.Expired. A language overrides both.
        /// </summary>
        public abstract string Expired { get; }
        public abstract string Scheduled { get; }
        public abstract string Priority { get; }
        /// <summary>
        /// Shuffle, ModeShuffle and ModeSequential are three independent members. Translating one
        /// does not affect the others.
        /// </summary>
        public abstract string Shuffle { get; }
        public abstract string Inactive { get; }
        public abstract string Indefinite { get; }
        public abstract string TracksCountFormat { get; }
        public abstract string TimeRangeLabel { get; }
        public abstract string AllDay { get; }
        public abstract string ZoneBlockCountFormat { get; }
        public abstract string NoWorkingHoursBadge { get; }
        public abstract string NoWorkingHoursTitle { get; }
        public abstract string NoWorkingHoursHint { get; }
        public abstract string TodayHoursFormat { get; }
        public abstract string TodayClosedTitle { get; }
        public abstract string StatusOpen { get; }
        public abstract string StatusClosed { get; }
        public abstract string StatusBeforeOpen { get; }
        public abstract string StatusAfterClose { get; }
        public abstract string ClosingInFormat { get; }
        public abstract string OpeningInFormat { get; }
        public abstract string ClosedForTodayHint { get; }
        public abstract string ClosedTodayHint { get; }
        /// <summary>
        /// DurationHourMinuteFormat, DurationHourFormat and DurationMinuteFormat are separate
        /// members. This type does not choose which one fits a given duration, and every language
        /// must supply all three.
        /// </summary>
        public abstract string DurationHourMinuteFormat { get; }
        public abstract string DurationHourFormat { get; }
        public abstract string DurationMinuteFormat { get; }
        public abstract string SyncPendingBadge { get; }
        public abstract string SyncPendingHoursTitle { get; }
        public abstract string SyncPendingHint { get; }
        public abstract string EmptyBlocksTitle { get; }
        public abstract string EmptyBlocksHint { get; }
        public abstract string ModeShuffle { get; }
        public abstract string ModeSequential { get; }
        public abstract string HoursUnreadableBadge { get; }
        public abstract string HoursUnreadableTitle { get; }
        public abstract string HoursUnreadableHint { get; }
        /// <summary>
        /// PageSummaryPrefix and NowTimeFormat are plain members like the rest. Any text joined
        /// after the prefix comes from whichever code reads it.
        /// </summary>
        public abstract string PageSummaryPrefix { get; }
        public abstract string NowTimeFormat { get; }
        public abstract string GroundLead { get; }
        public abstract string GroundText { get; }
        public abstract string GroundCta { get; }
        public abstract string GroundCtaShort { get; }
    }

    /// <summary>
    /// This scope has twenty-five strings. CountPillFormat and CountPillSingularFormat are
    /// separate, as are InOneMin and InMinFormat. Choosing between the members of each pair is left
    /// to whichever code reads them.
    /// </summary>
    public abstract class MobilePlayer_AnnouncementScope
    {
        public abstract string Empty { get; }
        public abstract string ScheduleHeader { get; }
        public abstract string Active { get; }
        public abstract string Inactive { get; }
        public abstract string TimeWindow { get; }
        public abstract string Interval { get; }
        public abstract string EveryMinFormat { get; }
        public abstract string Next { get; }
        public abstract string Tracks { get; }
        public abstract string FilesCountFormat { get; }
        public abstract string DateRange { get; }
        public abstract string NoExpiry { get; }
        public abstract string PlayingNow { get; }
        public abstract string InOneMin { get; }
        public abstract string InMinFormat { get; }
        public abstract string AtTimeFormat { get; }
        public abstract string AllZones { get; }
        public abstract string AnnouncementFallback { get; }
        public abstract string TodayNoneScheduled { get; }
        public abstract string TodayCountFormat { get; }
        public abstract string CountPillFormat { get; }
        public abstract string NextPillFormat { get; }
        public abstract string NoneUpcomingDesc { get; }
        public abstract string SyncPendingTitle { get; }
        public abstract string CountPillSingularFormat { get; }
    }

    /// <summary>
    /// The five strings here stand alone. StopFormat and ResumeFormat follow the same placeholder
    /// rule as the other Format members.
    /// </summary>
    public abstract class MobilePlayer_PrayerScope
    {
        public abstract string Title { get; }
        public abstract string Header { get; }
        public abstract string RowLabel { get; }
        public abstract string StopFormat { get; }
        public abstract string ResumeFormat { get; }
    }

    /// <summary>
    /// There are five members, Fajr through Isha, each read by name. Another entry would need a new
    /// abstract member and an override in every language.
    /// </summary>
    public abstract class MobilePlayer_PrayerNamesScope
    {
        public abstract string Fajr { get; }
        public abstract string Dhuhr { get; }
        public abstract string Asr { get; }
        public abstract string Maghrib { get; }
        public abstract string Isha { get; }
    }

    /// <summary>
    /// Subscription and LocationQuota each hold one banner string and one hint string.
    /// </summary>
    public abstract class MobilePlayer_SubscriptionScope
    {
        public abstract string ExpiredBanner { get; }
        public abstract string ExpiredBannerHint { get; }
    }

    public abstract class MobilePlayer_LocationQuotaScope
    {
        public abstract string ClosedBanner { get; }
        public abstract string ClosedBannerHint { get; }
    }

    /// <summary>
    /// Today also exists in Activity, and NowPlaying exists as a Tabs string and as a scope. These
    /// are all distinct members.
    /// </summary>
    public abstract class MobilePlayer_WorkingHoursScope
    {
        public abstract string Today { get; }
        public abstract string NowPlaying { get; }
        public abstract string Active { get; }
        public abstract string Closed { get; }
        public abstract string Standby { get; }
    }

    /// <summary>
    /// This scope has thirty-nine strings. None and Never are distinct members, and LastSyncLabel,
    /// Announcements and Title repeat names from other scopes without sharing their values.
    /// </summary>
    public abstract class MobilePlayer_DownloadsScope
    {
        public abstract string Title { get; }
        public abstract string Subtitle { get; }
        public abstract string Music { get; }
        public abstract string Announcements { get; }
        public abstract string Idle { get; }
        public abstract string Pending { get; }
        public abstract string DiskLow { get; }
        public abstract string NoActive { get; }
        public abstract string Complete { get; }
        /// <summary>
        /// FilesProgressFormat and the other Format members in this scope carry no declared
        /// placeholder count. Each language's value must match what the code that fills it in
        /// supplies.
        /// </summary>
        public abstract string FilesProgressFormat { get; }
        public abstract string AllDownloaded { get; }
        public abstract string CurrentFile { get; }
        public abstract string Total { get; }
        public abstract string Speed { get; }
        public abstract string LocalSize { get; }
        public abstract string MissingTracks { get; }
        public abstract string LastSyncLabel { get; }
        public abstract string NextSyncLabel { get; }
        public abstract string Automatic { get; }
        public abstract string ActiveAnnouncementsLabel { get; }
        public abstract string LastUpdateLabel { get; }
        public abstract string FromAdminPanel { get; }
        public abstract string SyncHistoryTitle { get; }
        public abstract string LastSyncsFormat { get; }
        public abstract string NoSyncRecords { get; }
        public abstract string CacheHealthyTitle { get; }
        public abstract string CachePreparingTitle { get; }
        public abstract string CacheHealthyDesc { get; }
        public abstract string CachePreparingDesc { get; }
        public abstract string TracksLocalPairFormat { get; }
        public abstract string TracksLocalOfFormat { get; }
        public abstract string UsedFormat { get; }
        public abstract string LastSyncAgoFormat { get; }
        public abstract string AnnouncementsOfFormat { get; }
        public abstract string ActiveCountFormat { get; }
        public abstract string None { get; }
        public abstract string Never { get; }
        public abstract string GenericSyncFormat { get; }
        public abstract string NoSyncRecordsDesc { get; }
    }

    /// <summary>
    /// This scope has forty-four strings. UptimeDaysFormat, UptimeHoursFormat, UptimeMinutesFormat
    /// and UptimeSecondsFormat are four separate members, and this type does not pick the unit.
    /// </summary>
    public abstract class MobilePlayer_SystemScope
    {
        public abstract string Title { get; }
        public abstract string Subtitle { get; }
        public abstract string PlayerIdentity { get; }
        public abstract string Connection { get; }
        public abstract string Storage { get; }
        public abstract string Mqtt { get; }
        public abstract string LastSync { get; }
        public abstract string TotalSize { get; }
        public abstract string DeviceId { get; }
        public abstract string PlayerId { get; }
        public abstract string ZoneConfigNote { get; }
        public abstract string Tenant { get; }
        public abstract string DeviceName { get; }
        public abstract string BoundZone { get; }
        public abstract string PairDate { get; }
        public abstract string Uptime { get; }
        public abstract string Healthy { get; }
        public abstract string ServerMqtt { get; }
        public abstract string StreamGateway { get; }
        public abstract string GatewayBound { get; }
        public abstract string GatewayTarget { get; }
        public abstract string GatewayCorrupt { get; }
        public abstract string BrokerHost { get; }
        public abstract string AudioOutputTitle { get; }
        public abstract string PerZone { get; }
        public abstract string MacAudioNote { get; }
        public abstract string ThemeNote { get; }
        public abstract string ActivityLogSize { get; }
        public abstract string ActivityLogDesc { get; }
        public abstract string LastEventsFormat { get; }
        public abstract string AutoUpdates { get; }
        /// <summary>
        /// This Unknown is separate from Common.Unknown, so the two can differ in each language.
        /// </summary>
        public abstract string Unknown { get; }
        public abstract string PairDateAfterSync { get; }
        public abstract string UptimeDaysFormat { get; }
        public abstract string UptimeHoursFormat { get; }
        public abstract string UptimeMinutesFormat { get; }
        public abstract string UptimeSecondsFormat { get; }
        public abstract string DeviceAudioNote { get; }
        public abstract string DefaultDevice { get; }
        public abstract string DefaultChannel { get; }
        public abstract string ThemeNoteDevice { get; }
        public abstract string AutoUpdateTitle { get; }
        public abstract string AutoUpdateOn { get; }
        public abstract string ProductName { get; }
    }

    /// <summary>
    /// This scope has thirteen strings. TodayScheduleEmptyTitle and TodayScheduleEmptyBody form a
    /// title and body pair, and each is overridden separately.
    /// </summary>
    public abstract class MobilePlayer_HomeScope
    {
        public abstract string TodayScheduleTitle { get; }
        public abstract string TodayScheduleEmptyTitle { get; }
        public abstract string TodayScheduleEmptyBody { get; }
        public abstract string RecentActivityTitle { get; }
        public abstract string RecentActivityAllClearTitle { get; }
        public abstract string RecentActivityAllClearBody { get; }
        public abstract string OtherZonesTitle { get; }
        public abstract string SingleZoneNote { get; }
        public abstract string NowPlayingBadge { get; }
        public abstract string UpNextCaption { get; }
        public abstract string ZonesUnit { get; }
        public abstract string NoScheduleToday { get; }
        public abstract string VolumeTagFormat { get; }
    }

    /// <summary>
    /// This scope has forty-five strings. Many come as Title and Meta pairs, one pair per event or
    /// sync kind, such as ScheduleSyncTitle with ScheduleSyncMeta. Adding a new kind needs both
    /// members and an override of each in every language.
    /// </summary>
    public abstract class MobilePlayer_ActivityScope
    {
        public abstract string AnnouncementStartedTitle { get; }
        public abstract string AnnouncementStartedMetaFallback { get; }
        public abstract string AnnouncementEndedTitle { get; }
        public abstract string AnnouncementEndedMeta { get; }
        public abstract string PrayerStartedTitleFormat { get; }
        public abstract string PrayerStartedMetaFormat { get; }
        public abstract string PrayerEndedTitle { get; }
        public abstract string PrayerEndedMeta { get; }
        public abstract string ScheduleSyncTitle { get; }
        public abstract string ScheduleSyncMeta { get; }
        public abstract string AnnouncementsSyncTitle { get; }
        public abstract string AnnouncementsSyncMeta { get; }
        public abstract string HoursSyncTitle { get; }
        public abstract string HoursSyncMeta { get; }
        public abstract string PrayerSyncTitle { get; }
        public abstract string PrayerSyncMeta { get; }
        public abstract string TracksSyncTitle { get; }
        public abstract string TracksSyncMeta { get; }
        public abstract string PageTitle { get; }
        public abstract string PageSubtitle { get; }
        public abstract string StatTotalToday { get; }
        public abstract string StatActivePlayback { get; }
        public abstract string StatWarnings { get; }
        public abstract string StatCacheOps { get; }
        public abstract string FilterAll { get; }
        public abstract string FilterPlayback { get; }
        public abstract string FilterSync { get; }
        public abstract string FilterWarning { get; }
        public abstract string FeedTitle { get; }
        public abstract string FeedMetaFormat { get; }
        public abstract string EmptyTitle { get; }
        public abstract string EmptyDesc { get; }
        public abstract string SinceAppStart { get; }
        public abstract string NoIssues { get; }
        public abstract string AutoSync { get; }
        public abstract string NoSyncYet { get; }
        public abstract string WarningsTodayFormat { get; }
        public abstract string BreakdownFormat { get; }
        public abstract string Today { get; }
        public abstract string Yesterday { get; }
        /// <summary>
        /// HoursShortFormat, MinutesShortFormat, DaysShortFormat and SecondsShortFormat are
        /// separate from TimeAgo's MinFormat, HourFormat and DayFormat. Changing one set leaves the
        /// other untouched.
        /// </summary>
        public abstract string HoursShortFormat { get; }
        public abstract string MinutesShortFormat { get; }
        public abstract string DaysShortFormat { get; }
        public abstract string SecondsShortFormat { get; }
        public abstract string ZonesSyncTitle { get; }
    }

    /// <summary>
    /// This scope holds four strings: JustNow and three Format members for minutes, hours and days.
    /// </summary>
    public abstract class MobilePlayer_TimeAgoScope
    {
        public abstract string JustNow { get; }
        public abstract string MinFormat { get; }
        public abstract string HourFormat { get; }
        public abstract string DayFormat { get; }
    }

    /// <summary>
    /// TrayMenu and MenuBar each declare their own Quit. The two are distinct members that can hold
    /// different text.
    /// </summary>
    public abstract class MobilePlayer_TrayMenuScope
    {
        public abstract string Tooltip { get; }
        public abstract string Open { get; }
        public abstract string Quit { get; }
    }

    public abstract class MobilePlayer_MenuBarScope
    {
        public abstract string About { get; }
        public abstract string Hide { get; }
        public abstract string HideOthers { get; }
        public abstract string ShowAll { get; }
        public abstract string Quit { get; }
    }

    /// <summary>
    /// Six of the seven properties return types nested inside this class, such as
    /// MobilePlayerScope.MobilePlayer_UpdateScope.MobilePlayer_Update_BannerScope. Download is the
    /// only plain string.
    /// </summary>
    public abstract class MobilePlayer_UpdateScope
    {
        public abstract MobilePlayer_Update_BannerScope Banner { get; }
        public abstract MobilePlayer_Update_ConfirmScope Confirm { get; }
        public abstract MobilePlayer_Update_NotesScope Notes { get; }
        /// <summary>
        /// This System property is distinct from the outer one. Inside this class and the classes
        /// nested in it, the bare name System in an expression finds this property first.
        /// </summary>
        public abstract MobilePlayer_Update_SystemScope System { get; }
        public abstract string Download { get; }
        public abstract MobilePlayer_Update_MacScope Mac { get; }
        public abstract MobilePlayer_Update_TrayScope Tray { get; }

        /// <summary>
        /// This scope has fourteen strings. It has its own Cancel and Retry, separate from
        /// Confirm.Cancel and Pairing.Retry.
        /// </summary>
        public abstract class MobilePlayer_Update_BannerScope
        {
            public abstract string TitleFormat { get; }
            public abstract string Desc { get; }
            public abstract string ViewNotes { get; }
            public abstract string Update { get; }
            public abstract string Later { get; }
            public abstract string LaterHint { get; }
            public abstract string DownloadingFormat { get; }
            public abstract string SizeFormat { get; }
            public abstract string Cancel { get; }
            public abstract string Restarting { get; }
            public abstract string RestartingDescFormat { get; }
            public abstract string Error { get; }
            public abstract string ErrorDesc { get; }
            public abstract string Retry { get; }
        }

        /// <summary>
        /// This scope holds four strings. Cancel here is independent of Banner.Cancel.
        /// </summary>
        public abstract class MobilePlayer_Update_ConfirmScope
        {
            public abstract string Title { get; }
            public abstract string Body { get; }
            public abstract string Cancel { get; }
            public abstract string Proceed { get; }
        }

        /// <summary>
        /// Close here is independent of Common.Close, and TitleFormat follows the same placeholder
        /// rule as the other Format members.
        /// </summary>
        public abstract class MobilePlayer_Update_NotesScope
        {
            public abstract string TitleFormat { get; }
            public abstract string Empty { get; }
            public abstract string Close { get; }
        }

        /// <summary>
        /// This scope holds three strings; BadgeFormat and LastCheckedFormat need values whose
        /// placeholders match the code that fills them in.
        /// </summary>
        public abstract class MobilePlayer_Update_SystemScope
        {
            public abstract string BadgeFormat { get; }
            public abstract string LastCheckedFormat { get; }
            public abstract string StoreManaged { get; }
        }

        /// <summary>
        /// Mac and Tray each hold a single string, so every language needs just one override for
        /// each.
        /// </summary>
        public abstract class MobilePlayer_Update_MacScope
        {
            public abstract string Hint { get; }
        }

        public abstract class MobilePlayer_Update_TrayScope
        {
            public abstract string ItemFormat { get; }
        }
    }
}
