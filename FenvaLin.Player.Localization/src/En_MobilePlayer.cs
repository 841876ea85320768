/*
 * Supplies English text for a player's user interface by overriding each string and sub-scope
 * property of MobilePlayerScope with a fixed literal. The root class has one read-only property
 * per screen or feature area. Each property is set once, when the object is built, to an instance
 * of a nested class that holds that area's strings. The Update area goes one level deeper in the
 * same way. Most properties are plain labels, and those whose names end in Format carry numbered
 * placeholders for a caller to fill. Nothing is computed or shared beyond these objects, so
 * neither construction order nor call order matters.
 */
namespace FenvaLin.Player.Localization;

/// <summary>
/// English translations for MobilePlayerScope.
/// </summary>
public class En_MobilePlayer : MobilePlayerScope
{
    /// <summary>
    /// Get-only auto-property with an initializer. The value is fixed when the object is
    /// constructed, and each read returns the same string. With no setter, showing different text
    /// at run time means supplying another MobilePlayerScope subclass.
    /// </summary>
    public override string Title { get; } = "FenvaLin Player";

    public override string Tagline { get; } = "Your venue's music engine.";

    /// <summary>
    /// This literal repeats the product name instead of building on Title, so a change to Title
    /// does not carry over to this page title.
    /// </summary>
    public override string PageTitlePairing { get; } = "FenvaLin Player - Pairing";

    public override string PairCta { get; } = "Pair Device";

    /// <summary>
    /// Each sub-scope property creates its nested instance when an En_MobilePlayer is constructed.
    /// One root object therefore owns one instance per area, and every read of Common returns that
    /// same object. Two root objects each build their own sub-scopes.
    /// </summary>
    public override MobilePlayer_CommonScope Common { get; } = new En_MobilePlayer_Common();

    /// <summary>
    /// Weekday holds three-letter abbreviations. The single-letter forms live separately in
    /// WeekdayLetter, so the two sets can be translated independently.
    /// </summary>
    public override MobilePlayer_WeekdayScope Weekday { get; } = new En_MobilePlayer_Weekday();

    /// <summary>
    /// The letters in this scope repeat, so a day must be identified by the property read, not by
    /// the returned text.
    /// </summary>
    public override MobilePlayer_WeekdayLetterScope WeekdayLetter { get; } = new En_MobilePlayer_WeekdayLetter();

    public override MobilePlayer_MonthsScope Months { get; } = new En_MobilePlayer_Months();

    public override MobilePlayer_ToastsScope Toasts { get; } = new En_MobilePlayer_Toasts();

    public override MobilePlayer_ConnectionScope Connection { get; } = new En_MobilePlayer_Connection();

    /// <summary>
    /// Status turns player states into sentences for the user. The property names describe the
    /// state, while the text is what gets shown; the two do not always match word for word.
    /// </summary>
    public override MobilePlayer_StatusScope Status { get; } = new En_MobilePlayer_Status();

    public override MobilePlayer_IntroScope Intro { get; } = new En_MobilePlayer_Intro();

    public override MobilePlayer_PairingScope Pairing { get; } = new En_MobilePlayer_Pairing();

    public override MobilePlayer_PairedScope Paired { get; } = new En_MobilePlayer_Paired();

    public override MobilePlayer_SettingsScope Settings { get; } = new En_MobilePlayer_Settings();

    public override MobilePlayer_ShellScope Shell { get; } = new En_MobilePlayer_Shell();

    public override MobilePlayer_TabsScope Tabs { get; } = new En_MobilePlayer_Tabs();

    public override MobilePlayer_HeroScope Hero { get; } = new En_MobilePlayer_Hero();

    public override MobilePlayer_StatsScope Stats { get; } = new En_MobilePlayer_Stats();

    public override MobilePlayer_NowPlayingScope NowPlaying { get; } = new En_MobilePlayer_NowPlaying();

    public override MobilePlayer_FloatingScope Floating { get; } = new En_MobilePlayer_Floating();

    public override MobilePlayer_ScheduleScope Schedule { get; } = new En_MobilePlayer_Schedule();

    public override MobilePlayer_AnnouncementScope Announcement { get; } = new En_MobilePlayer_Announcement();

    /// <summary>
    /// Prayer holds the labels and timing formats, while PrayerNames below holds the name of each
    /// prayer. A display line can combine strings from both scopes.
    /// </summary>
    public override MobilePlayer_PrayerScope Prayer { get; } = new En_MobilePlayer_Prayer();

    public override MobilePlayer_PrayerNamesScope PrayerNames { get; } = new En_MobilePlayer_PrayerNames();

    public override MobilePlayer_SubscriptionScope Subscription { get; } = new En_MobilePlayer_Subscription();

    public override MobilePlayer_LocationQuotaScope LocationQuota { get; } = new En_MobilePlayer_LocationQuota();

    public override MobilePlayer_WorkingHoursScope WorkingHours { get; } = new En_MobilePlayer_WorkingHours();

    public override MobilePlayer_DownloadsScope Downloads { get; } = new En_MobilePlayer_Downloads();

    /// <summary>
    /// Because this member is named System, the simple name System inside En_MobilePlayer and its
    /// nested types binds to this property under C# name lookup, not to the System namespace. Code
    /// added here that needs namespace types must qualify them, for example with global::System.
    /// </summary>
    public override MobilePlayer_SystemScope System { get; } = new En_MobilePlayer_System();

    public override MobilePlayer_HomeScope Home { get; } = new En_MobilePlayer_Home();

    public override MobilePlayer_ActivityScope Activity { get; } = new En_MobilePlayer_Activity();

    public override MobilePlayer_TimeAgoScope TimeAgo { get; } = new En_MobilePlayer_TimeAgo();

    public override MobilePlayer_TrayMenuScope TrayMenu { get; } = new En_MobilePlayer_TrayMenu();

    public override MobilePlayer_MenuBarScope MenuBar { get; } = new En_MobilePlayer_MenuBar();

    /// <summary>
    /// Update is the only root area whose scope holds further sub-scopes of its own, built the same
    /// way inside En_MobilePlayer_Update.
    /// </summary>
    public override MobilePlayer_UpdateScope Update { get; } = new En_MobilePlayer_Update();

    // ---- Sub-scope impls ---------------------------------------------------

    public class En_MobilePlayer_Common : MobilePlayer_CommonScope
    {
        /// <summary>
        /// Loading ends with the single ellipsis character, not three separate dots. The other "in
        /// progress" strings such as Registering and Reconnecting use the same character.
        /// </summary>
        public override string Loading { get; } = "Loading…";
        public override string Unknown { get; } = "Unknown";
        public override string Zone { get; } = "Zone";
        public override string Close { get; } = "Close";
        public override string Tomorrow { get; } = "Tomorrow";
        /// <summary>
        /// The arrows are part of the translated text, not added by layout. A language can
        /// therefore choose the arrow direction along with the word.
        /// </summary>
        public override string Prev { get; } = "← Prev";
        public override string Next { get; } = "Next →";
        /// <summary>
        /// Holds only the word, with no trailing colon or space around it.
        /// </summary>
        public override string ErrorPrefix { get; } = "Error";
    }

    /// <summary>
    /// Seven properties, one per day, each returning a fixed English abbreviation. Days are reached
    /// by property name, not by index.
    /// </summary>
    public class En_MobilePlayer_Weekday : MobilePlayer_WeekdayScope
    {
        public override string Mon { get; } = "Mon";
        public override string Tue { get; } = "Tue";
        public override string Wed { get; } = "Wed";
        public override string Thu { get; } = "Thu";
        public override string Fri { get; } = "Fri";
        public override string Sat { get; } = "Sat";
        public override string Sun { get; } = "Sun";
    }

    /// <summary>
    /// In this scope Tue and Thu both give "T", and Sat and Sun both give "S". Comparing these
    /// strings therefore cannot tell such days apart.
    /// </summary>
    public class En_MobilePlayer_WeekdayLetter : MobilePlayer_WeekdayLetterScope
    {
        public override string Mon { get; } = "M";
        public override string Tue { get; } = "T";
        public override string Wed { get; } = "W";
        public override string Thu { get; } = "T";
        public override string Fri { get; } = "F";
        public override string Sat { get; } = "S";
        public override string Sun { get; } = "S";
    }

    /// <summary>
    /// Twelve fixed three-letter month abbreviations, reached by property name and not by a numeric
    /// month index.
    /// </summary>
    public class En_MobilePlayer_Months : MobilePlayer_MonthsScope
    {
        public override string Jan { get; } = "Jan";
        public override string Feb { get; } = "Feb";
        public override string Mar { get; } = "Mar";
        public override string Apr { get; } = "Apr";
        public override string May { get; } = "May";
        public override string Jun { get; } = "Jun";
        public override string Jul { get; } = "Jul";
        public override string Aug { get; } = "Aug";
        public override string Sep { get; } = "Sep";
        public override string Oct { get; } = "Oct";
        public override string Nov { get; } = "Nov";
        public override string Dec { get; } = "Dec";
    }

    /// <summary>
    /// The only toast text in this scope, shown in plain form with its exclamation mark.
    /// </summary>
    public class En_MobilePlayer_Toasts : MobilePlayer_ToastsScope
    {
        public override string CodeCopied { get; } = "Code copied!";
    }

    public class En_MobilePlayer_Connection : MobilePlayer_ConnectionScope
    {
        public override string Connected { get; } = "Connected";
        public override string Disconnected { get; } = "Disconnected";
    }

    public class En_MobilePlayer_Status : MobilePlayer_StatusScope
    {
        /// <summary>
        /// Idle reads "Standby" and Unpaired reads "Waiting to pair". The text here is written for
        /// the user, and the state names do not appear in it.
        /// </summary>
        public override string Idle { get; } = "Standby";
        public override string Unpaired { get; } = "Waiting to pair";
        public override string Authenticating { get; } = "Authenticating with server";
        public override string AuthFailed { get; } = "Authentication failed";
        public override string ConnectingMqtt { get; } = "Connecting to MQTT";
        public override string Online { get; } = "Online";
        /// <summary>
        /// MqttDown tells the user the player is retrying, so the wording promises a retry rather
        /// than only reporting the failure.
        /// </summary>
        public override string MqttDown { get; } = "Connection lost, retrying";
        public override string Error { get; } = "An error occurred";
    }
    /// <summary>
    /// Three intro slides, each a title and body pair, plus three navigation labels: Skip, Next and
    /// GoToPairing, which labels the final button.
    /// </summary>
    public class En_MobilePlayer_Intro : MobilePlayer_IntroScope
    {
        public override string Skip { get; } = "Skip";
        public override string Next { get; } = "Next";
        public override string GoToPairing { get; } = "Continue to pairing";

        public override string Slide1Title { get; } = "Your music plays from this device";
        /// <summary>
        /// The longer bodies use a braced property layout over several lines. The result is the
        /// same get-only auto-property with an initializer as the one-line form.
        /// </summary>
        public override string Slide1Body
        {
            get;
        } = "This app is the music player wired to your venue's speakers. Playback continues for as long as the device stays on.";

        public override string Slide2Title { get; } = "Settings live in the dashboard";
        public override string Slide2Body
        {
            get;
        } = "Schedules, playlists and announcements are configured at fenvalin.example. This app shows what is playing; open the dashboard to change it.";

        public override string Slide3Title { get; } = "It keeps playing offline";
        public override string Slide3Body
        {
            get;
        } = "Music is downloaded to the device in advance. Playback does not stop when the connection drops, and the list updates quietly once it returns.";
    }
    /// <summary>
    /// Pairing holds two sets of instruction text. The split Step pieces are meant to be joined
    /// around inserted labels, while the Panel steps are whole sentences.
    /// </summary>
    public class En_MobilePlayer_Pairing : MobilePlayer_PairingScope
    {
        public override string Title { get; } = "Pair Your Device";
        public override string Registering { get; } = "Registering device…";
        public override string ProvideCode { get; } = "Give the code below to your manager.";

        /// <summary>
        /// Each instruction is split into a prefix, an optional middle and a suffix around an
        /// inserted label, so languages with a different word order can move the label. The spaces
        /// sit inside these literals, and trimming them would run words together.
        /// </summary>
        public override string Step1Prefix { get; } = "Sign in to ";
        public override string Step1Suffix { get; } = "";
        public override string Step2Prefix { get; } = "On the ";
        public override string Step2Middle { get; } = " page, click ";
        public override string Step2Suffix { get; } = "";
        /// <summary>
        /// Step2DevicesLabel and Step2Action are the pieces inserted between the Step2 parts.
        /// Joined as prefix, label, middle, action, suffix, the English pieces read "On the Devices
        /// page, click + Pair".
        /// </summary>
        public override string Step2DevicesLabel { get; } = "Devices";
        public override string Step2Action { get; } = "+ Pair";
        public override string Step3 { get; } = "Enter the code shown above";

        public override string WaitingForPair { get; } = "Waiting for pairing";
        /// <summary>
        /// A one-letter unit for a seconds count, kept apart from the longer " seconds" suffix used
        /// by ExpiresInSuffix.
        /// </summary>
        public override string SecondsShort { get; } = "s";

        /// <summary>
        /// The prefix and suffix wrap a number. With 45 placed between them, the text reads "Code
        /// refreshes in 45 seconds".
        /// </summary>
        public override string ExpiresInPrefix { get; } = "Code refreshes in ";
        public override string ExpiresInSuffix { get; } = " seconds";
        public override string Retry { get; } = "Try Again";
        public override string Success { get; } = "Pairing successful! Redirecting…";

        public override string DevLog { get; } = "Developer Log";

        public override string Setup { get; } = "Player Setup";
        public override string EnterCodePrompt { get; } = "Enter this code in the FenvaLin dashboard";
        public override string GoToPlayersHint { get; } = "Go to Players → Add Player and enter the code below";
        public override string ClickToCopy { get; } = "Click to copy";
        public override string WaitingForCodeHint { get; } = "Waiting for code…";
        public override string CodeExpiredRequesting { get; } = "Code expired. Requesting new…";
        /// <summary>
        /// Two placeholders separated by a colon. Filled with 9 and "05", it gives "Expires in
        /// 9:05". The literal does no padding, so passing the integer 5 for {1} yields "9:5".
        /// </summary>
        public override string ExpiresInClock { get; } = "Expires in {0}:{1}";
        public override string NetworkError
        {
            get;
        } = "Could not reach the server. Check your connection and try again.";

        /// <summary>
        /// Shown while a code request is retried, as opposed to NetworkError above, which asks the
        /// user to act.
        /// </summary>
        public override string CodeUnavailableRetrying { get; } = "Could not get a code. Retrying…";

        public override string PairingCodeLabel { get; } = "Pairing Code";
        public override string Expired { get; } = "Code expired";
        public override string RequestNewCode { get; } = "Get a new code";
        public override string ExpiredNote
        {
            // The ten-minute figure is fixed text and is not derived from any value. If the real
            // refresh period changes, this sentence must be edited by hand.
            get;
        } = "Codes are refreshed every 10 minutes for security. Get the new code and enter it in the dashboard again.";

        public override string Verifying { get; } = "Verifying";
        /// <summary>
        /// VerifyingCard and VerifyingNote together describe the state between the code being
        /// received and approval.
        /// </summary>
        public override string VerifyingCard { get; } = "Code received, waiting for approval";
        public override string VerifyingNote
        {
            get;
        } = "The code you entered in the dashboard is being checked. This can take a few seconds.";

        /// <summary>
        /// Whole-sentence versions of the pairing steps. Unlike the split Step pieces, these take
        /// nothing inserted between parts.
        /// </summary>
        public override string PanelStep1 { get; } = "Sign in to the dashboard at fenvalin.example";
        public override string PanelStep2 { get; } = "Players > Pair a new player";
        public override string PanelStep3 { get; } = "Enter the code above";
    }

    /// <summary>
    /// Three strings for the screen shown once pairing succeeds, ending with the Start button
    /// label.
    /// </summary>
    public class En_MobilePlayer_Paired : MobilePlayer_PairedScope
    {
        public override string Title { get; } = "Device paired";
        public override string Body { get; } = "This device will now broadcast in the zone below.";
        public override string Start { get; } = "Start";
    }

    /// <summary>
    /// Settings holds the language picker text, three theme choices and the autostart toggle text
    /// with its hint.
    /// </summary>
    public class En_MobilePlayer_Settings : MobilePlayer_SettingsScope
    {
        public override string Title { get; } = "Settings";
        public override string Language { get; } = "Language";
        public override string LanguageHint { get; } = "Choose the language shown in the app";
        public override string LanguageSheetTitle { get; } = "App language";
        /// <summary>
        /// This note only describes how the default language is chosen. The choice itself is not
        /// made by any code in this file.
        /// </summary>
        public override string LanguageSheetNote
        {
            get;
        } = "Your device language is selected by default. If your device language is not supported, English is used.";
        /// <summary>
        /// The section label reads "Appearance" although the property is named Theme. ThemeDark,
        /// ThemeLight and ThemeSystem are its three options.
        /// </summary>
        public override string Theme { get; } = "Appearance";
        public override string ThemeDark { get; } = "Dark";
        public override string ThemeLight { get; } = "Light";
        public override string ThemeSystem { get; } = "System";
        public override string Autostart { get; } = "Start when the computer starts";
        public override string AutostartHint { get; } = "Player opens in the background and playback resumes on its own.";
    }

    /// <summary>
    /// LastSyncLabel here includes a trailing colon, whereas Downloads.LastSyncLabel has none. The
    /// two are separate properties and may differ per screen.
    /// </summary>
    public class En_MobilePlayer_Shell : MobilePlayer_ShellScope
    {
        public override string PairedBadge { get; } = "Paired";
        public override string ConnectionLost { get; } = "Connection lost. Reconnecting…";
        public override string LastSyncLabel { get; } = "Last sync:";
        public override string SyncTooltip { get; } = "Manual sync";
    }

    /// <summary>
    /// Five tab labels. Schedule, Downloads, Activity and System also appear as titles in their own
    /// scopes, but those are separate properties with their own values.
    /// </summary>
    public class En_MobilePlayer_Tabs : MobilePlayer_TabsScope
    {
        public override string NowPlaying { get; } = "Now Playing";
        public override string Schedule { get; } = "Schedule";
        public override string Downloads { get; } = "Downloads";
        public override string Activity { get; } = "Activity";
        public override string System { get; } = "System";
    }

    /// <summary>
    /// Hero holds the main status text, from startup and zone waiting through quiet hours to the
    /// next broadcast.
    /// </summary>
    public class En_MobilePlayer_Hero : MobilePlayer_HeroScope
    {
        public override string StartingUp { get; } = "Starting up…";
        public override string InitializingServices { get; } = "Initializing player services";
        public override string NoZones { get; } = "No zones configured";
        public override string WaitingForZones { get; } = "Waiting for zone assignment from the dashboard";
        /// <summary>
        /// {0} takes a preformatted time. The literal applies no time format of its own.
        /// </summary>
        public override string MusicStartsAt { get; } = "Music starts at {0}";
        public override string InTimeRemaining { get; } = "in {0}";
        public override string QuietHours { get; } = "Quiet hours";
        public override string NoMoreToday { get; } = "No more schedules today";
        public override string PlayingSmoothly { get; } = "Everything is playing smoothly.";
        /// <summary>
        /// {0} is the active count and {1} the total. Filled with 2 and 3, it reads "2 of 3 zones
        /// active".
        /// </summary>
        public override string ZonesActive { get; } = "{0} of {1} zones active";
        public override string NextBroadcastTitle { get; } = "Next broadcast";
        /// <summary>
        /// Three placeholders joined by " at " and a middle dot. With values A, B and C it reads "A
        /// at B · C". NextBroadcastTimeFormat below is the same text without the third part.
        /// </summary>
        public override string NextBroadcastFormat { get; } = "{0} at {1} · {2}";
        public override string NextBroadcastTimeFormat { get; } = "{0} at {1}";
        /// <summary>
        /// Only a short paused notice. The longer explanation and hint live in the Subscription
        /// scope.
        /// </summary>
        public override string SubscriptionExpired { get; } = "Playback is paused.";
    }

    public class En_MobilePlayer_Stats : MobilePlayer_StatsScope
    {
        public override string Zones { get; } = "Zones";
        public override string Schedules { get; } = "Schedules";
        public override string Announcements { get; } = "Announcements";
        public override string CachedTracks { get; } = "Cached Tracks";
    }

    /// <summary>
    /// Empty-state and fallback text for the now-playing area when nothing is playing, no schedule
    /// is active or the audio device is gone.
    /// </summary>
    public class En_MobilePlayer_NowPlaying : MobilePlayer_NowPlayingScope
    {
        public override string NoActivePlayback { get; } = "No active playback";
        public override string NoActiveSchedule { get; } = "No active schedule";
        public override string DeviceDisconnectedFallback { get; } = "Audio device disconnected";
    }

    /// <summary>
    /// Floating holds one-line notices. The device formats take a name in {0}, and TrackOne and
    /// TrackMany are kept as separate singular and plural words.
    /// </summary>
    public class En_MobilePlayer_Floating : MobilePlayer_FloatingScope
    {
        public override string DeviceLostFormat { get; } = "Audio device disconnected: {0}";
        public override string DeviceRestoredFormat { get; } = "Audio device restored: {0}";
        public override string DeviceFallbackFormat { get; } = "Device {0}";
        public override string TrackOne { get; } = "track";
        public override string TrackMany { get; } = "tracks";

        /// <summary>
        /// {0} and {1} fill the prayer label and the minutes. With "Dhuhr" and 10, it reads "Dhuhr
        /// - music paused for 10 min".
        /// </summary>
        public override string PrayerDuckingFormat { get; } = "{0} - music paused for {1} min";
    }

    /// <summary>
    /// Schedule holds the labels, empty states, working-hours statuses and duration formats for the
    /// schedule page.
    /// </summary>
    public class En_MobilePlayer_Schedule : MobilePlayer_ScheduleScope
    {
        public override string Title { get; } = "Schedule";
        public override string Subtitle { get; } = "Content playback, announcements, and working hours.";
        public override string LiveTimeline { get; } = "Live Timeline";
        /// <summary>
        /// Filled with 3 and 5, it reads "3 zones shown · 5 active blocks today".
        /// </summary>
        public override string TimelineMetaFormat { get; } = "{0} zones shown · {1} active blocks today";
        public override string ScheduleBlocks { get; } = "Schedule Blocks";
        public override string ZonePrefix { get; } = "ZONE:";
        public override string TimeRange { get; } = "TIME RANGE";
        /// <summary>
        /// A bare unit word. TracksCountFormat below is the full form with the number already
        /// placed.
        /// </summary>
        public override string Tracks { get; } = "tracks";
        public override string WorkingHours { get; } = "Working Hours";
        public override string EmptyBlocks { get; } = "No schedule blocks";
        public override string NoWorkingHours { get; } = "No working hours configured";
        public override string ZoneDividerFormat { get; } = "Zone: {0}";
        public override string BlockFallback { get; } = "Block";
        public override string PlaylistFallback { get; } = "Playlist";
        public override string Expired { get; } = "Expired";
        public override string Scheduled { get; } = "Scheduled";
        public override string Priority { get; } = "Priority";
        /// <summary>
        /// Shuffle and ModeShuffle carry the same English text but are separate properties, so
        /// other languages can word them differently.
        /// </summary>
        public override string Shuffle { get; } = "Shuffle";
        public override string Inactive { get; } = "Inactive";
        public override string Indefinite { get; } = "Indefinite";
        public override string TracksCountFormat { get; } = "{0} tracks";
        public override string TimeRangeLabel { get; } = "Time Range";
        public override string AllDay { get; } = "All day";
        public override string ZoneBlockCountFormat { get; } = "{0} blocks";
        public override string NoWorkingHoursBadge { get; } = "No limit";
        public override string NoWorkingHoursTitle { get; } = "No working-hours limit";
        public override string NoWorkingHoursHint
        {
            get;
        } = "Playback follows the schedule blocks. Add working hours in the management panel to stop automatically at closing time.";

        /// <summary>
        /// {0} and {1} are the opening and closing times, already formatted. With "09:00" and
        /// "22:00" it reads "Today 09:00 - 22:00".
        /// </summary>
        public override string TodayHoursFormat { get; } = "Today {0} - {1}";
        public override string TodayClosedTitle { get; } = "Closed today";
        public override string StatusOpen { get; } = "Open";
        public override string StatusClosed { get; } = "Closed";
        public override string StatusBeforeOpen { get; } = "Not open yet";
        public override string StatusAfterClose { get; } = "Closed for today";
        /// <summary>
        /// {0} takes a duration text. For example, DurationHourMinuteFormat with 1 and 30 gives "1
        /// h 30 min", which makes this "Closes in 1 h 30 min. Playback stops automatically at
        /// closing time."
        /// </summary>
        public override string ClosingInFormat { get; } = "Closes in {0}. Playback stops automatically at closing time.";
        public override string OpeningInFormat { get; } = "Opens in {0}.";
        public override string ClosedForTodayHint { get; } = "Today's playback window has ended.";
        public override string ClosedTodayHint { get; } = "No working hours are defined for today.";
        /// <summary>
        /// Three duration forms exist so that whole hours or bare minutes can be shown without a
        /// zero part. With them, 2 hours can read "2 h" rather than "2 h 0 min".
        /// </summary>
        public override string DurationHourMinuteFormat { get; } = "{0} h {1} min";
        public override string DurationHourFormat { get; } = "{0} h";
        public override string DurationMinuteFormat { get; } = "{0} min";
        /// <summary>
        /// The SyncPending strings cover the time before the first server sync, unlike
        /// NoWorkingHours, which means no hours are set.
        /// </summary>
        public override string SyncPendingBadge { get; } = "Pending";
        public override string SyncPendingHoursTitle { get; } = "Loading working hours";
        public override string SyncPendingHint { get; } = "The first sync with the server has not completed yet.";
        public override string EmptyBlocksTitle { get; } = "No schedule blocks yet";
        public override string EmptyBlocksHint { get; } = "Use the management panel to create a schedule.";
        public override string ModeShuffle { get; } = "Shuffle";
        public override string ModeSequential { get; } = "Sequential";
        /// <summary>
        /// The HoursUnreadable strings describe working-hours data that arrived but could not be
        /// read, a third state besides pending and none.
        /// </summary>
        public override string HoursUnreadableBadge { get; } = "Unreadable";
        public override string HoursUnreadableTitle { get; } = "Working hours could not be read";
        public override string HoursUnreadableHint
        {
            get;
        } = "The working-hours data from the server is not in the expected format. Check it in the management panel.";

        /// <summary>
        /// The Ground strings form a view-only footer. GroundCtaShort is a shorter label for the
        /// same action as GroundCta.
        /// </summary>
        public override string PageSummaryPrefix { get; } = "All schedule blocks";
        public override string NowTimeFormat { get; } = "Now {0}";
        public override string GroundLead { get; } = "View only";
        public override string GroundText { get; } = "Use the management panel to add schedules or announcements.";
        public override string GroundCta { get; } = "Open management panel";
        public override string GroundCtaShort { get; } = "Open";
    }

    /// <summary>
    /// Announcement holds list labels, relative times and count pills. The singular and plural
    /// forms are separate properties.
    /// </summary>
    public class En_MobilePlayer_Announcement : MobilePlayer_AnnouncementScope
    {
        public override string Empty { get; } = "No announcements";
        public override string ScheduleHeader { get; } = "Announcement Schedule";
        public override string Active { get; } = "Active";
        public override string Inactive { get; } = "Inactive";
        public override string TimeWindow { get; } = "Time Window";
        public override string Interval { get; } = "Interval";
        public override string EveryMinFormat { get; } = "Every {0} min";
        public override string Next { get; } = "Next";
        public override string Tracks { get; } = "Tracks";
        public override string FilesCountFormat { get; } = "{0} files";
        public override string DateRange { get; } = "Date Range";
        public override string NoExpiry { get; } = "No expiry";
        public override string PlayingNow { get; } = "Playing now";
        /// <summary>
        /// A fixed one-minute form kept beside InMinFormat, so the single case can use its own
        /// wording instead of "in 1 min" built from the format.
        /// </summary>
        public override string InOneMin { get; } = "in 1 min";
        public override string InMinFormat { get; } = "in {0} min";
        /// <summary>
        /// {0} is a clock time and {1} a number of minutes. With "14:30" and 12, it reads "at 14:30
        /// (12 min)".
        /// </summary>
        public override string AtTimeFormat { get; } = "at {0} ({1} min)";
        public override string AllZones { get; } = "All zones";
        public override string AnnouncementFallback { get; } = "Announcement";
        public override string TodayNoneScheduled { get; } = "No announcements scheduled today";

        public override string TodayCountFormat { get; } = "{0} announcements scheduled today";

        /// <summary>
        /// CountPillFormat and CountPillSingularFormat hold the plural and singular wording. With
        /// 3, the plural reads "3 announcements", and with 1 the singular reads "1 announcement".
        /// </summary>
        public override string CountPillFormat { get; } = "{0} announcements";
        public override string NextPillFormat { get; } = "Next {0}";
        public override string NoneUpcomingDesc { get; } = "No announcements are scheduled for this week.";
        public override string SyncPendingTitle { get; } = "Loading announcements";
        public override string CountPillSingularFormat { get; } = "{0} announcement";
    }
    /// <summary>
    /// The prayer panel's title, header and row label, plus the stop and resume lines.
    /// </summary>
    public class En_MobilePlayer_Prayer : MobilePlayer_PrayerScope
    {
        public override string Title { get; } = "Prayer Times";
        public override string Header { get; } = "PRAYER SCHEDULE";
        public override string RowLabel { get; } = "Adhan";

        /// <summary>
        /// {0} is minutes and {1} a clock time. With 5 and "12:55", it reads "Stop music: 5 min
        /// before (12:55)". ResumeFormat follows the same order.
        /// </summary>
        public override string StopFormat { get; } = "Stop music: {0} min before ({1})";
        public override string ResumeFormat { get; } = "Resume music: {0} min after ({1})";
    }

    /// <summary>
    /// Five prayer names, one property each, returned unchanged in this English scope.
    /// </summary>
    public class En_MobilePlayer_PrayerNames : MobilePlayer_PrayerNamesScope
    {
        public override string Fajr { get; } = "Fajr";
        public override string Dhuhr { get; } = "Dhuhr";
        public override string Asr { get; } = "Asr";
        public override string Maghrib { get; } = "Maghrib";
        public override string Isha { get; } = "Isha";
    }

    /// <summary>
    /// A banner line and a hint line. The Hero scope's SubscriptionExpired holds the short form of
    /// the same state.
    /// </summary>
    public class En_MobilePlayer_Subscription : MobilePlayer_SubscriptionScope
    {
        public override string ExpiredBanner { get; } = "Subscription expired. Playback has been stopped.";
        public override string ExpiredBannerHint { get; } = "Renew your plan from the management panel to continue.";
    }

    /// <summary>
    /// Banner and hint for a location closed after its allowance was cut, built as the same pair as
    /// the Subscription scope.
    /// </summary>
    public class En_MobilePlayer_LocationQuota : MobilePlayer_LocationQuotaScope
    {
        public override string ClosedBanner
        {
            get;
        } = "This location is closed because your location allowance was reduced. Playback has been stopped.";

        public override string ClosedBannerHint { get; } = "If your plan has room, you can reopen it from the management panel.";
    }

    /// <summary>
    /// Short status words that overlap in meaning with the Schedule scope's Status strings but are
    /// held separately.
    /// </summary>
    public class En_MobilePlayer_WorkingHours : MobilePlayer_WorkingHoursScope
    {
        public override string Today { get; } = "Today";
        public override string NowPlaying { get; } = "Now Playing";
        public override string Active { get; } = "Active";
        public override string Closed { get; } = "Closed";
        public override string Standby { get; } = "Standby";
    }

    /// <summary>
    /// Downloads holds progress, cache health, disk warning and sync history text. Its formats take
    /// counts, sizes and preformatted times.
    /// </summary>
    public class En_MobilePlayer_Downloads : MobilePlayer_DownloadsScope
    {
        public override string Title { get; } = "Downloads";
        public override string Subtitle { get; } = "Track download progress and disk usage.";
        public override string Music { get; } = "Music";
        public override string Announcements { get; } = "Announcements";
        public override string Idle { get; } = "Idle";
        public override string Pending { get; } = "Pending";
        public override string DiskLow { get; } = "Disk space critically low - downloads paused";
        public override string NoActive { get; } = "No active downloads";
        public override string Complete { get; } = "Complete";
        /// <summary>
        /// Filled with 3 and 10, it reads "3 / 10 files".
        /// </summary>
        public override string FilesProgressFormat { get; } = "{0} / {1} files";
        public override string AllDownloaded { get; } = "All files downloaded";
        public override string CurrentFile { get; } = "Current file";
        public override string Total { get; } = "Total";
        public override string Speed { get; } = "Speed";
        public override string LocalSize { get; } = "Local size";
        public override string MissingTracks { get; } = "Missing tracks";
        public override string LastSyncLabel { get; } = "Last sync";
        public override string NextSyncLabel { get; } = "Next sync";
        public override string Automatic { get; } = "Automatic";
        public override string ActiveAnnouncementsLabel { get; } = "Active announcements";
        public override string LastUpdateLabel { get; } = "Last update";
        public override string FromAdminPanel { get; } = "From the admin panel";
        public override string SyncHistoryTitle { get; } = "Sync History";
        public override string LastSyncsFormat { get; } = "Last {0} syncs";
        public override string NoSyncRecords { get; } = "No sync records yet";
        public override string CacheHealthyTitle { get; } = "Cache up to date";
        public override string CachePreparingTitle { get; } = "Preparing cache";
        public override string CacheHealthyDesc { get; } = "All tracks are stored locally. Playback keeps running if the internet drops.";
        public override string CachePreparingDesc { get; } = "Cache is not ready yet. Sync is in progress.";
        /// <summary>
        /// The Pair form carries both numbers. The Of form starts with a slash and holds only the
        /// total, so it can follow a count shown separately.
        /// </summary>
        public override string TracksLocalPairFormat { get; } = "{0} / {1} tracks local";
        public override string TracksLocalOfFormat { get; } = "/ {0} tracks local";
        public override string UsedFormat { get; } = "{0} used";
        /// <summary>
        /// {0} takes a relative time. Filled with TimeAgo.MinFormat output for 5, it reads "Last
        /// sync 5 min ago".
        /// </summary>
        public override string LastSyncAgoFormat { get; } = "Last sync {0}";
        public override string AnnouncementsOfFormat { get; } = "/ {0} announcements";
        public override string ActiveCountFormat { get; } = "{0} active";
        public override string None { get; } = "None";
        public override string Never { get; } = "Never";
        public override string GenericSyncFormat { get; } = "Sync: {0}";
        public override string NoSyncRecordsDesc { get; } = "Records will be listed here once the first sync completes.";
    }

    /// <summary>
    /// System holds identity, connection, storage, audio, theme and update labels. The uptime
    /// formats come in four sizes, from days down to seconds.
    /// </summary>
    public class En_MobilePlayer_System : MobilePlayer_SystemScope
    {
        public override string Title { get; } = "System";
        public override string Subtitle { get; } = "Device · connection · settings";
        public override string PlayerIdentity { get; } = "Player Identity";
        public override string Connection { get; } = "Connection";
        public override string Storage { get; } = "Storage";
        public override string Mqtt { get; } = "MQTT";
        public override string LastSync { get; } = "Last Sync";
        public override string TotalSize { get; } = "Total Size";
        public override string DeviceId { get; } = "Device ID";
        public override string PlayerId { get; } = "Player ID";
        public override string ZoneConfigNote { get; } = "Zone configuration comes from the management panel";
        public override string Tenant { get; } = "Tenant";
        public override string DeviceName { get; } = "Device name";
        public override string BoundZone { get; } = "Linked zone";
        public override string PairDate { get; } = "Pair date";
        public override string Uptime { get; } = "Uptime";
        public override string Healthy { get; } = "Healthy";
        public override string ServerMqtt { get; } = "Server (MQTT)";
        public override string StreamGateway { get; } = "Stream (Gateway)";
        public override string GatewayBound { get; } = "Bound";
        public override string GatewayTarget { get; } = "Target";
        public override string GatewayCorrupt { get; } = "Record corrupt";
        public override string BrokerHost { get; } = "Broker host";
        public override string AudioOutputTitle { get; } = "Audio Output";
        public override string PerZone { get; } = "Per-zone";
        /// <summary>
        /// MacAudioNote and DeviceAudioNote are two separate wordings of the same note, one naming
        /// the operating system and one generic.
        /// </summary>
        public override string MacAudioNote { get; } = "Audio output is managed from macOS System Settings.";
        public override string ThemeNote { get; } = "Theme can follow the system setting or be chosen manually.";
        public override string ActivityLogSize { get; } = "Activity log size";
        public override string ActivityLogDesc { get; } = "How many events to keep locally.";
        public override string LastEventsFormat { get; } = "Last {0} events";
        public override string AutoUpdates { get; } = "Updates arrive automatically";
        public override string Unknown { get; } = "Unknown";
        public override string PairDateAfterSync { get; } = "Pair date available after sync";
        /// <summary>
        /// {0} and {1} are the larger and smaller units. With 2 and 3, it reads "2 days 3 hours".
        /// </summary>
        public override string UptimeDaysFormat { get; } = "{0} days {1} hours";
        public override string UptimeHoursFormat { get; } = "{0} hours {1} minutes";
        public override string UptimeMinutesFormat { get; } = "{0} minutes";
        public override string UptimeSecondsFormat { get; } = "{0} seconds";
        public override string DeviceAudioNote { get; } = "Audio output is managed from the device's system settings.";
        public override string DefaultDevice { get; } = "Default";
        public override string DefaultChannel { get; } = "Stereo";
        public override string ThemeNoteDevice { get; } = "Follows your device theme by default; you can pin it here.";
        public override string AutoUpdateTitle { get; } = "Automatic updates";
        public override string AutoUpdateOn { get; } = "On";
        /// <summary>
        /// This product name differs from the root Title, so each is edited on its own.
        /// </summary>
        public override string ProductName { get; } = "FenvaLin Player Desktop";
    }
    /// <summary>
    /// Home holds section titles, empty states and badges for the home screen.
    /// </summary>
    public class En_MobilePlayer_Home : MobilePlayer_HomeScope
    {
        public override string TodayScheduleTitle { get; } = "Today's Schedule";
        public override string TodayScheduleEmptyTitle { get; } = "No schedule blocks today";
        public override string TodayScheduleEmptyBody { get; } = "Blocks will appear here once a schedule is added.";
        public override string RecentActivityTitle { get; } = "Recent Activity";
        public override string RecentActivityAllClearTitle { get; } = "All clear";
        public override string RecentActivityAllClearBody { get; } = "Nothing noteworthy. Warnings and announcements will appear here.";
        public override string OtherZonesTitle { get; } = "Other Zones";
        public override string SingleZoneNote { get; } = "This location runs on a single zone.";
        public override string NowPlayingBadge { get; } = "PLAYING NOW";
        public override string UpNextCaption { get; } = "UP NEXT";
        public override string ZonesUnit { get; } = "zones";
        public override string NoScheduleToday { get; } = "No schedule today";
        /// <summary>
        /// The percent sign is literal text outside the placeholder. With 80, it reads "80%
        /// volume".
        /// </summary>
        public override string VolumeTagFormat { get; } = "{0}% volume";
    }

    /// <summary>
    /// Activity holds event titles and meta lines for each kind of event, plus page stats, filter
    /// labels and short time units.
    /// </summary>
    public class En_MobilePlayer_Activity : MobilePlayer_ActivityScope
    {
        public override string AnnouncementStartedTitle { get; } = "Announcement started";
        public override string AnnouncementStartedMetaFallback { get; } = "Announcement playing";
        public override string AnnouncementEndedTitle { get; } = "Announcement ended";
        public override string AnnouncementEndedMeta { get; } = "Music restored";
        /// <summary>
        /// {0} takes a prayer name. With "Asr", it reads "Asr prayer time".
        /// </summary>
        public override string PrayerStartedTitleFormat { get; } = "{0} prayer time";
        public override string PrayerStartedMetaFormat { get; } = "Music lowered for {0} minutes";
        public override string PrayerEndedTitle { get; } = "Adhan ended";
        public override string PrayerEndedMeta { get; } = "Playback volume restored";
        public override string ScheduleSyncTitle { get; } = "Schedule updated";
        public override string ScheduleSyncMeta { get; } = "New schedule downloaded";
        public override string AnnouncementsSyncTitle { get; } = "Announcements updated";
        public override string AnnouncementsSyncMeta { get; } = "Changed from the management panel";
        public override string HoursSyncTitle { get; } = "Working hours updated";
        public override string HoursSyncMeta { get; } = "Store hours refreshed";
        public override string PrayerSyncTitle { get; } = "Prayer times updated";
        public override string PrayerSyncMeta { get; } = "Prayer time data refreshed";
        public override string TracksSyncTitle { get; } = "Cache sync completed";
        public override string TracksSyncMeta { get; } = "Track cache up to date";
        public override string PageTitle { get; } = "Activity";
        public override string PageSubtitle { get; } = "Recent events and changes";
        public override string StatTotalToday { get; } = "TOTAL (TODAY)";
        public override string StatActivePlayback { get; } = "ACTIVE PLAYBACK";
        public override string StatWarnings { get; } = "WARNINGS";
        public override string StatCacheOps { get; } = "CACHE OPS";
        public override string FilterAll { get; } = "All";
        public override string FilterPlayback { get; } = "Playback";
        public override string FilterSync { get; } = "Sync";
        public override string FilterWarning { get; } = "Warnings";
        public override string FeedTitle { get; } = "Event feed";
        public override string FeedMetaFormat { get; } = "Today · last {0} events";
        public override string EmptyTitle { get; } = "No activity yet";
        public override string EmptyDesc { get; } = "Playback events, sync results and warnings will appear here.";
        public override string SinceAppStart { get; } = "Since app start";
        public override string NoIssues { get; } = "No issues";
        public override string AutoSync { get; } = "Automatic sync";
        public override string NoSyncYet { get; } = "No sync yet";
        public override string WarningsTodayFormat { get; } = "{0} warnings today";
        /// <summary>
        /// Three counts in playback, sync and warnings order. With 4, 2 and 1, it reads "4 playback
        /// · 2 sync · 1 warnings".
        /// </summary>
        public override string BreakdownFormat { get; } = "{0} playback · {1} sync · {2} warnings";
        public override string Today { get; } = "Today";
        public override string Yesterday { get; } = "Yesterday";
        /// <summary>
        /// Compact unit forms with no space. With 3, HoursShortFormat gives "3h", and the minute,
        /// day and second forms work the same way.
        /// </summary>
        public override string HoursShortFormat { get; } = "{0}h";
        public override string MinutesShortFormat { get; } = "{0}m";
        public override string DaysShortFormat { get; } = "{0}d";
        public override string SecondsShortFormat { get; } = "{0}s";
        public override string ZonesSyncTitle { get; } = "Zone list updated";
    }

    /// <summary>
    /// Relative-time texts. With 2, MinFormat gives "2 min ago" and HourFormat gives "2h ago";
    /// JustNow takes no number.
    /// </summary>
    public class En_MobilePlayer_TimeAgo : MobilePlayer_TimeAgoScope
    {
        public override string JustNow { get; } = "Just now";
        public override string MinFormat { get; } = "{0} min ago";
        public override string HourFormat { get; } = "{0}h ago";
        public override string DayFormat { get; } = "{0}d ago";
    }

    /// <summary>
    /// Tray icon text. The tooltip repeats the product name as its own literal.
    /// </summary>
    public class En_MobilePlayer_TrayMenu : MobilePlayer_TrayMenuScope
    {
        public override string Tooltip { get; } = "FenvaLin Player";
        public override string Open { get; } = "Open";
        public override string Quit { get; } = "Quit";
    }

    public class En_MobilePlayer_MenuBar : MobilePlayer_MenuBarScope
    {
        /// <summary>
        /// {0} takes the app name. Filled with the root Title, it reads "About FenvaLin Player".
        /// Hide and Quit work the same way.
        /// </summary>
        public override string About { get; } = "About {0}";
        public override string Hide { get; } = "Hide {0}";
        public override string HideOthers { get; } = "Hide Others";
        public override string ShowAll { get; } = "Show All";
        public override string Quit { get; } = "Quit {0}";
    }
    /// <summary>
    /// Update carries the Download label plus six sub-scopes, each built once with the Update
    /// instance, like the root's properties.
    /// </summary>
    public class En_MobilePlayer_Update : MobilePlayer_UpdateScope
    {
        public override string Download { get; } = "Download";
        public override MobilePlayer_Update_BannerScope Banner { get; } = new En_MobilePlayer_Update_Banner();
        public override MobilePlayer_Update_ConfirmScope Confirm { get; } = new En_MobilePlayer_Update_Confirm();
        public override MobilePlayer_Update_MacScope Mac { get; } = new En_MobilePlayer_Update_Mac();
        public override MobilePlayer_Update_NotesScope Notes { get; } = new En_MobilePlayer_Update_Notes();
        /// <summary>
        /// This member is also named System. Inside En_MobilePlayer_Update and its nested types,
        /// the simple name System binds to this property first.
        /// </summary>
        public override MobilePlayer_Update_SystemScope System { get; } = new En_MobilePlayer_Update_System();
        public override MobilePlayer_Update_TrayScope Tray { get; } = new En_MobilePlayer_Update_Tray();

        /// <summary>
        /// Banner text for each update state: ready, downloading, restarting and failed, with the
        /// actions for each.
        /// </summary>
        public class En_MobilePlayer_Update_Banner : MobilePlayer_Update_BannerScope
        {
            public override string TitleFormat { get; } = "New version {0} is ready";
            public override string Desc { get; } = "Includes small improvements and fixes.";
            public override string ViewNotes { get; } = "View notes";
            public override string Update { get; } = "Update";
            public override string Later { get; } = "Later";
            /// <summary>
            /// The 24-hour figure is fixed text, not derived from any value, so it must match the
            /// real delay by hand.
            /// </summary>
            public override string LaterHint { get; } = "Won't ask again for 24 hours.";
            /// <summary>
            /// {0} is a version label and {1} a percent. With V and 40, it reads "Downloading
            /// version V · 40%".
            /// </summary>
            public override string DownloadingFormat { get; } = "Downloading version {0} · {1}%";
            public override string SizeFormat { get; } = "about {0}";
            public override string Cancel { get; } = "Cancel";
            public override string Restarting { get; } = "Update ready, restarting...";
            public override string RestartingDescFormat { get; } = "Player will reopen on {0} in a few seconds.";
            public override string Error { get; } = "Update could not be downloaded";
            public override string ErrorDesc { get; } = "The connection dropped or the server could not be reached.";
            public override string Retry { get; } = "Retry";
        }

        public class En_MobilePlayer_Update_Confirm : MobilePlayer_Update_ConfirmScope
        {
            public override string Title { get; } = "Update may interrupt playback";
            /// <summary>
            /// The 30-second pause is stated as fixed text only. Cancel and Proceed label the two
            /// choices.
            /// </summary>
            public override string Body { get; } = "The update will pause playback for about 30 seconds. Continue now?";
            public override string Cancel { get; } = "Cancel";
            public override string Proceed { get; } = "Update";
        }

        public class En_MobilePlayer_Update_Notes : MobilePlayer_Update_NotesScope
        {
            /// <summary>
            /// {0} takes a version label. Empty is the text shown when a version has no notes.
            /// </summary>
            public override string TitleFormat { get; } = "Version {0} notes";
            public override string Empty { get; } = "No notes were added for this version.";
            public override string Close { get; } = "Close";
        }

        public class En_MobilePlayer_Update_System : MobilePlayer_Update_SystemScope
        {
            /// <summary>
            /// Both formats take one value: a version label for the badge, and a preformatted time
            /// for the last check.
            /// </summary>
            public override string BadgeFormat { get; } = "New: {0}";
            public override string LastCheckedFormat { get; } = "Last checked {0}";
            public override string StoreManaged { get; } = "Updates come from the Mac App Store";
        }

        public class En_MobilePlayer_Update_Mac : MobilePlayer_Update_MacScope
        {
            /// <summary>
            /// A single hint line. Its property order in the Update class is unrelated to where the
            /// nested class is declared.
            /// </summary>
            public override string Hint { get; } = "After you download and install it, the player reopens itself.";
        }

        public class En_MobilePlayer_Update_Tray : MobilePlayer_Update_TrayScope
        {
            /// <summary>
            /// Three literal dots end this item, unlike the single ellipsis character used
            /// elsewhere in this file.
            /// </summary>
            public override string ItemFormat { get; } = "Update available: {0}...";
        }
    }
}
