/*
 * Supplies the English wording of the player's interface as a tree of scope objects. En_Player
 * overrides each top-level area of PlayerScope with a nested English subclass, and each area
 * overrides its sections with further nested subclasses whose get-only string properties hold the
 * final text. Every property is set by an inline initializer, so constructing one En_Player builds
 * the whole tree at once and nothing in it changes afterwards. Strings containing {0}, {1} and so
 * on are composite-format templates that callers fill with their own values. Many counts come as a
 * plural template plus a One variant, and the caller picks between them.
 */
using System;
using System.Collections.Generic;

namespace FenvaLin.Player.Localization
{
    /// <summary>
    /// Root of the English tree. Each override is a get-only auto-property with an initializer, so
    /// its nested scope object is created once, when En_Player is constructed. Every later read
    /// returns that same instance, and the property cannot be reassigned.
    /// </summary>
    public class En_Player : PlayerScope
    {
        /// <summary>
        /// Each area property is typed as the base scope type but initialized with the English
        /// subclass nested below. Adding an area therefore takes two pieces: an override here and a
        /// matching nested class further down.
        /// </summary>
        public override Player_AnnouncementScope Announcement { get; } = new En_Player_Announcement();
        public override Player_DeviceHealthScope DeviceHealth { get; } = new En_Player_DeviceHealth();
        public override Player_LanguageScope Language { get; } = new En_Player_Language();
        public override Player_OnSiteControlScope OnSiteControl { get; } = new En_Player_OnSiteControl();
        public override Player_PairingScope Pairing { get; } = new En_Player_Pairing();
        public override Player_PlaybackScope Playback { get; } = new En_Player_Playback();
        public override Player_ScheduleScope Schedule { get; } = new En_Player_Schedule();
        public override Player_ShellScope Shell { get; } = new En_Player_Shell();
        public override Player_SyncScope Sync { get; } = new En_Player_Sync();
        public override Player_UpdateScope Update { get; } = new En_Player_Update();

        /// <summary>
        /// The Announcement area holds a single section of the same name, so callers reach these
        /// strings through Announcement.Announcement.
        /// </summary>
        public class En_Player_Announcement : Player_AnnouncementScope
        {
            public override Player_Announcement_AnnouncementScope Announcement { get; } = new En_Player_Announcement_Announcement();

            public class En_Player_Announcement_Announcement : Player_Announcement_AnnouncementScope
            {
                /// <summary>
                /// Empty is the short empty-state title. EmptyHint, the last string of this
                /// section, is the longer guidance line shown with it.
                /// </summary>
                public override string Empty { get; } = "No announcements";
                public override string ScheduleHeader { get; } = "Announcement Schedule";
                public override string Active { get; } = "Active";
                public override string Inactive { get; } = "Inactive";
                public override string TimeWindow { get; } = "Time Window";
                public override string Interval { get; } = "Interval";
                /// <summary>
                /// Takes the interval in minutes as {0}, so 15 gives "Every 15 min". NoInterval,
                /// further down, is the fixed text for an announcement that has no interval at all.
                /// </summary>
                public override string EveryMinFormat { get; } = "Every {0} min";
                public override string Next { get; } = "Next";
                public override string Tracks { get; } = "Tracks";
                /// <summary>
                /// FilesCountFormat and FilesCountOneFormat form a plural/singular pair. A count of
                /// 3 formats as "3 files" and a count of 1 as "1 file" through the One variant. The
                /// strings do not choose between themselves; the code that formats the count does.
                /// </summary>
                public override string FilesCountFormat { get; } = "{0} files";
                public override string FilesCountOneFormat { get; } = "{0} file";
                /// <summary>
                /// A fallback label built from one argument. For example, 2 gives "Audio 2"; it is
                /// meant for a track that has no name of its own.
                /// </summary>
                public override string TrackFallbackFormat { get; } = "Audio {0}";
                public override string DateRange { get; } = "Date Range";
                public override string NoExpiry { get; } = "No expiry";
                public override string PlayingNow { get; } = "Playing now";
                /// <summary>
                /// InOneMin has the number written into the text and takes no argument. InMinFormat
                /// takes the count, so 7 gives "in 7 min".
                /// </summary>
                public override string InOneMin { get; } = "in 1 min";
                public override string InMinFormat { get; } = "in {0} min";
                /// <summary>
                /// Takes two arguments in order: a time text and a minute count. "14:30" and 25
                /// give "at 14:30 (25 min)". If this is passed to string.Format with only one
                /// argument, the missing {1} throws a FormatException.
                /// </summary>
                public override string AtTimeFormat { get; } = "at {0} ({1} min)";
                /// <summary>
                /// Label used when an announcement is not limited to particular zones. The Activity
                /// section has its own AllZones with the same text, and changing one does not
                /// change the other.
                /// </summary>
                public override string AllZones { get; } = "All zones";
                public override string AnnouncementFallback { get; } = "Announcement";
                /// <summary>
                /// TodayNoneScheduled is the fixed text for a count of zero. TodayCountFormat, on
                /// the next line, takes the count as {0}.
                /// </summary>
                public override string TodayNoneScheduled { get; } = "No announcements scheduled today";
                public override string TodayCountFormat { get; } = "{0} announcements scheduled today";
                /// <summary>
                /// Short pill text. {0} is whatever follows "Next", for example a time text.
                /// </summary>
                public override string NextPillFormat { get; } = "Next {0}";
                /// <summary>
                /// NoInterval, NoTicksLeft and NoOccurrence are three fixed reasons why an
                /// announcement will not play: no interval, no remaining time before it ends, and
                /// no day or hours. None of them takes arguments.
                /// </summary>
                public override string NoInterval { get; } = "No interval, won't play";
                public override string NoTicksLeft { get; } = "Won't play before it ends";
                public override string NoOccurrence { get; } = "No day or hours, won't play";
                public override string EmptyHint { get; } = "Use the management panel to add announcements.";
            }
        }

        /// <summary>
        /// The DeviceHealth area groups five sections. System and Activity hold most of the status
        /// wording, while Subscription, LocationQuota and Hero hold only a few banner lines.
        /// </summary>
        public class En_Player_DeviceHealth : Player_DeviceHealthScope
        {
            public override Player_DeviceHealth_SystemScope System { get; } = new En_Player_DeviceHealth_System();
            public override Player_DeviceHealth_ActivityScope Activity { get; } = new En_Player_DeviceHealth_Activity();
            public override Player_DeviceHealth_SubscriptionScope Subscription { get; } = new En_Player_DeviceHealth_Subscription();
            public override Player_DeviceHealth_LocationQuotaScope LocationQuota { get; } = new En_Player_DeviceHealth_LocationQuota();
            public override Player_DeviceHealth_HeroScope Hero { get; } = new En_Player_DeviceHealth_Hero();

            /// <summary>
            /// Labels and status text for the device status page. Several of these strings repeat
            /// wording from the Activity section as separate properties.
            /// </summary>
            public class En_Player_DeviceHealth_System : Player_DeviceHealth_SystemScope
            {
                public override string Title { get; } = "System";
                public override string LastSync { get; } = "Last Sync";
                public override string PlayerId { get; } = "Player ID";
                /// <summary>
                /// A fixed note with no placeholder. It names the management panel, which other
                /// strings in this file also point to as the place where settings are changed.
                /// </summary>
                public override string ZoneConfigNote { get; } = "Zone configuration comes from the management panel";
                /// <summary>
                /// The property named Tenant displays "Business", and BoundZone displays "Linked
                /// zone". Because the visible wording differs from the property name, search by
                /// property name, not by the on-screen text, when tracing a label.
                /// </summary>
                public override string Tenant { get; } = "Business";
                public override string Location { get; } = "Location";
                public override string DeviceName { get; } = "Device name";
                public override string BoundZone { get; } = "Linked zone";
                /// <summary>
                /// PairDate is a label only; the date itself is not part of this string.
                /// </summary>
                public override string PairDate { get; } = "Paired on this device";
                public override string Uptime { get; } = "Uptime";
                /// <summary>
                /// ServerMqtt and StreamGateway put the transport name in parentheses after the
                /// label. The Mqtt property further down is the bare protocol name on its own.
                /// </summary>
                public override string ServerMqtt { get; } = "Server (MQTT)";
                public override string StreamGateway { get; } = "Stream (Gateway)";
                public override string BrokerHost { get; } = "Broker host";
                /// <summary>
                /// AutoUpdates is a fixed statement with no placeholder.
                /// </summary>
                public override string AutoUpdates { get; } = "Updates arrive automatically";
                public override string Unknown { get; } = "Unknown";
                /// <summary>
                /// Four singular/plural pairs for days, hours, minutes and seconds, each taking the
                /// number as {0}. An uptime of 2 days and 1 hour would use UptimeDaysFormat and
                /// UptimeHoursOneFormat to give "2 days" and "1 hour". Splitting the span and
                /// joining the parts is left to the caller.
                /// </summary>
                public override string UptimeDaysOneFormat { get; } = "{0} day";
                public override string UptimeDaysFormat { get; } = "{0} days";
                public override string UptimeHoursOneFormat { get; } = "{0} hour";
                public override string UptimeHoursFormat { get; } = "{0} hours";
                public override string UptimeMinutesOneFormat { get; } = "{0} minute";
                public override string UptimeMinutesFormat { get; } = "{0} minutes";
                public override string UptimeSecondsOneFormat { get; } = "{0} second";
                public override string UptimeSecondsFormat { get; } = "{0} seconds";
                /// <summary>
                /// DefaultDevice is the word "Default". AudioNote quotes this same word, so if it
                /// is reworded the quoted word in AudioNote has to change with it.
                /// </summary>
                public override string DefaultDevice { get; } = "Default";
                public override string DefaultChannel { get; } = "Stereo";
                /// <summary>
                /// ThemeNoteDevice describes the device-following theme choice. The Shell Settings
                /// section labels that same choice ThemeSystem, with the text "System".
                /// </summary>
                public override string ThemeNoteDevice { get; } = "Follows your device theme by default; you can pin it here.";
                public override string ProductName { get; } = "FenvaLin Player Desktop";
                /// <summary>
                /// The status strings below come in Title/Desc pairs, one per device state:
                /// checking, reconnecting, no zones, healthy, blocked, connection lost and sync
                /// failed. The Activity section repeats several of these pairs under the same
                /// names.
                /// </summary>
                public override string StatusCheckingTitle { get; } = "Checking";
                public override string StatusCheckingDesc { get; } = "Reading the connection and playback state.";
                public override string StatusReconnectingTitle { get; } = "Reconnecting";
                public override string StatusReconnectingDesc { get; } = "The connection to the server dropped. The device reconnects on its own.";
                public override string StatusNoZonesTitle { get; } = "No zone to play";
                public override string StatusNoZonesDesc { get; } = "No active zone is assigned to this device. Zones are assigned in the management panel.";
                public override string StatusHealthyTitle { get; } = "Device healthy";
                /// <summary>
                /// StatusHealthyZonesDesc and StatusHealthyZoneDesc differ only in
                /// "devices"/"device", a plural and singular form for several zones or one.
                /// </summary>
                public override string StatusHealthyZonesDesc { get; } = "Connected to the server, audio devices ready";
                public override string StatusHealthyZoneDesc { get; } = "Connected to the server, audio device ready";
                /// <summary>
                /// The Done template and the two Pending templates take the healthy description as
                /// {0}. The Pending ones also take the file count as {1}. For example,
                /// StatusHealthyZoneDesc as {0} and 3 as {1} give "Connected to the server, audio
                /// device ready, 3 files downloading."
                /// </summary>
                public override string StatusHealthyDoneFormat { get; } = "{0}, all files downloaded.";
                public override string StatusHealthyPendingFormat { get; } = "{0}, {1} files downloading.";
                public override string StatusHealthyPendingOneFormat { get; } = "{0}, {1} file downloading.";
                /// <summary>
                /// StatusBlockedTitle is shared by two causes, and each cause has its own Desc
                /// line: subscription ended or location closed.
                /// </summary>
                public override string StatusBlockedTitle { get; } = "Playback stopped";
                public override string StatusBlockedSubscriptionDesc { get; } = "The subscription has ended. Playback starts by itself once it is renewed.";
                public override string StatusBlockedLocationDesc { get; } = "The location is closed. Playback starts by itself once it opens.";
                public override string StatusConnectionTitle { get; } = "No connection to the server";
                public override string StatusConnectionDesc { get; } = "Changes made in the panel arrive when the connection returns. Check the device's internet connection.";
                /// <summary>
                /// StatusZoneSilentFormat takes a zone name, while StatusZonesSilentFormat takes a
                /// count. "Bar" gives "No sound in Bar", and 3 gives "No sound in 3 zones".
                /// </summary>
                public override string StatusZoneSilentFormat { get; } = "No sound in {0}";
                /// <summary>
                /// {0} is the missing device's name. The sentence after it is fixed advice.
                /// </summary>
                public override string StatusDeviceMissingFormat { get; } = "{0} not found. Check that the speaker is connected and on.";
                public override string StatusZonesSilentFormat { get; } = "No sound in {0} zones";
                /// <summary>
                /// Refers to the Downloads tab by name, matching the text of Shell.Tabs.Downloads.
                /// If that tab is renamed, this sentence needs the same change.
                /// </summary>
                public override string StatusFilesFailedDesc { get; } = "These files will not play; the rest of the content keeps playing. Details are in the Downloads tab.";
                /// <summary>
                /// StatusSyncFailedTitle and its Desc pair say that playback keeps the current
                /// schedule; neither takes arguments.
                /// </summary>
                public override string StatusSyncFailedTitle { get; } = "The last sync did not reach the server";
                public override string StatusSyncFailedDesc { get; } = "The device keeps playing the schedule it has and tries again at the next sync.";
                /// <summary>
                /// The Check strings are short labels for a checklist. CheckServer, CheckAudio and
                /// CheckContent name the rows, and the strings after them are the values shown in
                /// those rows.
                /// </summary>
                public override string CheckServer { get; } = "Server";
                public override string CheckAudio { get; } = "Audio";
                public override string CheckContent { get; } = "Content";
                public override string CheckReading { get; } = "Reading";
                public override string CheckReconnecting { get; } = "Reconnecting";
                /// <summary>
                /// Takes the minutes since disconnection, so 4 gives "Disconnected for 4 min".
                /// </summary>
                public override string CheckDisconnectedFormat { get; } = "Disconnected for {0} min";
                public override string CheckNoZones { get; } = "No zones";
                /// <summary>
                /// Two singular/plural pairs: zones without a device and files still downloading. 2
                /// gives "No device in 2 zones", and 1 gives "1 file downloading" through the One
                /// variant.
                /// </summary>
                public override string CheckZonesMissingFormat { get; } = "No device in {0} zones";
                public override string CheckZonesMissingOneFormat { get; } = "No device in {0} zone";
                /// <summary>
                /// CheckZonesReadyFormat has no One variant, and CheckFilesReady is the fixed text
                /// for when nothing is pending.
                /// </summary>
                public override string CheckZonesReadyFormat { get; } = "{0} zones ready";
                public override string CheckFilesPendingFormat { get; } = "{0} files downloading";
                public override string CheckFilesPendingOneFormat { get; } = "{0} file downloading";
                public override string CheckFilesReady { get; } = "All files ready";
                public override string CheckNoSync { get; } = "None yet";
                /// <summary>
                /// StateReady, StateNotPlaying and StateMissing are per-zone state words with no
                /// arguments.
                /// </summary>
                public override string StateReady { get; } = "Ready";
                public override string StateNotPlaying { get; } = "Not playing";
                public override string StateMissing { get; } = "No device";
                /// <summary>
                /// Channel labels for the left and right channels. DefaultChannel, above, is the
                /// word used for stereo.
                /// </summary>
                public override string ChannelLeft { get; } = "Left channel";
                public override string ChannelRight { get; } = "Right channel";
                public override string ZonesLabel { get; } = "Zones";
                public override string ZoneLabel { get; } = "Zone";
                public override string OperatingSystem { get; } = "Operating system";
                public override string LocationTime { get; } = "Location time";
                public override string ThisDevice { get; } = "This device";
                public override string ZonesAndAudio { get; } = "Zones and audio";
                /// <summary>
                /// The \" sequences are C# escapes, so the displayed text contains literal double
                /// quotes around Default, the same word as DefaultDevice.
                /// </summary>
                public override string AudioNote { get; } = "In a zone set to \"Default\", sound comes from the output chosen in the device's system settings. Another device is chosen in the management panel.";
                /// <summary>
                /// Copy and Copied are the before/after labels of one copy action. CopySupport
                /// labels the action that copies the support details.
                /// </summary>
                public override string Copy { get; } = "Copy";
                public override string Copied { get; } = "Copied";
                public override string CopySupport { get; } = "Copy details";
                public override string SupportTitle { get; } = "Support details";
                public override string SupportHint { get; } = "Share these if the support team asks.";
                /// <summary>
                /// Uses " · " as a separator. The same middle-dot separator appears in many strings
                /// below, including several templates.
                /// </summary>
                public override string Subtitle { get; } = "Device · connection · settings";
                public override string Mqtt { get; } = "MQTT";
                /// <summary>
                /// TotalSize is a plain label; the size value is supplied separately.
                /// </summary>
                public override string TotalSize { get; } = "Total Size";
            }
            /// <summary>
            /// Text for the Activity page: event titles, filters, the status card and the broadcast
            /// summary. Several status pairs repeat the System section's wording as separate
            /// properties.
            /// </summary>
            public class En_Player_DeviceHealth_Activity : Player_DeviceHealth_ActivityScope
            {
                /// <summary>
                /// The Title strings from here to PlaybackBlockedTitle are event headlines for the
                /// feed. DownloadsFailedFormat and its One variant are the only ones in this group
                /// that take a count.
                /// </summary>
                public override string AnnouncementPlayedTitle { get; } = "Announcement played";
                public override string AppStartedTitle { get; } = "App started";
                public override string ZonePausedTitle { get; } = "Zone paused";
                public override string ZoneResumedTitle { get; } = "Zone resumed";
                public override string ConnectionLostTitle { get; } = "Server connection lost";
                public override string AudioDeviceLostTitle { get; } = "Audio device not found";
                public override string SyncFailedTitle { get; } = "Sync failed";
                public override string DownloadsFailedFormat { get; } = "{0} files could not be downloaded";
                public override string DownloadsFailedOneFormat { get; } = "{0} file could not be downloaded";
                public override string PlaybackBlockedTitle { get; } = "Playback stopped";
                /// <summary>
                /// BlockSubscriptionExpired and BlockLocationClosed are the short reason labels
                /// that go with PlaybackBlockedTitle.
                /// </summary>
                public override string BlockSubscriptionExpired { get; } = "Subscription expired";
                public override string BlockLocationClosed { get; } = "Location closed";
                /// <summary>
                /// Takes a prayer name. Filled with Schedule.PrayerNames.Dhuhr, it reads "Dhuhr
                /// prayer time". PrayerStartedMetaFormat takes a minute count instead: 10 gives
                /// "Music lowered for 10 minutes".
                /// </summary>
                public override string PrayerStartedTitleFormat { get; } = "{0} prayer time";
                public override string PrayerStartedMetaFormat { get; } = "Music lowered for {0} minutes";
                /// <summary>
                /// The ended pair has no placeholders, unlike the started pair above it.
                /// </summary>
                public override string PrayerEndedTitle { get; } = "Adhan ended";
                public override string PrayerEndedMeta { get; } = "Playback volume restored";
                /// <summary>
                /// FilterAll, FilterPlayback, FilterProblems and FilterDevice are the feed filter
                /// labels. The Empty strings at the end of this section cover the All, Playback and
                /// Problems filters.
                /// </summary>
                public override string PageTitle { get; } = "Activity";
                public override string FilterAll { get; } = "All";
                public override string FilterPlayback { get; } = "Playback";
                public override string FeedTitle { get; } = "Event feed";
                /// <summary>
                /// Today and Yesterday are day group headings for the feed.
                /// </summary>
                public override string Today { get; } = "Today";
                public override string Yesterday { get; } = "Yesterday";
                /// <summary>
                /// Compact units with no space between number and letter: 3 gives "3h", 45 gives
                /// "45m", 2 gives "2d" and 30 gives "30s".
                /// </summary>
                public override string HoursShortFormat { get; } = "{0}h";
                public override string MinutesShortFormat { get; } = "{0}m";
                public override string DaysShortFormat { get; } = "{0}d";
                public override string SecondsShortFormat { get; } = "{0}s";
                /// <summary>
                /// The status card has several states, each with a Title and a Desc. This pair
                /// covers a day with nothing recorded.
                /// </summary>
                public override string StatusNoRecordTitle { get; } = "No problems recorded today";
                public override string StatusNoRecordDesc { get; } = "Connection, audio devices, sync and downloads are fine right now.";
                public override string StatusNoProblemNowTitle { get; } = "No problems right now";
                /// <summary>
                /// Resolved-problems pair: 3 gives "3 problems today, all resolved.", and 1 uses
                /// the One variant, "1 problem today, resolved."
                /// </summary>
                public override string StatusResolvedDescFormat { get; } = "{0} problems today, all resolved.";
                public override string StatusResolvedDescOneFormat { get; } = "{0} problem today, resolved.";
                /// <summary>
                /// Missed-announcement pair in the same plural/One shape as the resolved pair
                /// above. StatusSeeFeed then points to the Event feed, matching the FeedTitle text.
                /// </summary>
                public override string StatusMissedDescFormat { get; } = "{0} announcements could not play today.";
                public override string StatusMissedDescOneFormat { get; } = "{0} announcement could not play today.";
                public override string StatusSeeFeed { get; } = "Details are in the Event feed.";
                /// <summary>
                /// Open-problems title pair: 2 gives "2 open problems", and 1 gives "1 open
                /// problem".
                /// </summary>
                public override string StatusOpenTitleFormat { get; } = "{0} open problems";
                public override string StatusOpenTitleOneFormat { get; } = "{0} open problem";
                /// <summary>
                /// Takes a zone name. The sentence after it repeats the advice in System's
                /// StatusDeviceMissingFormat, but that template takes a device name instead.
                /// </summary>
                public override string StatusOpenZoneDescFormat { get; } = "No sound in {0}. Check that the speaker is connected and on.";
                /// <summary>
                /// The title matches System's StatusConnectionTitle. This Desc has only the first
                /// sentence of System's StatusConnectionDesc; the two properties are edited
                /// separately.
                /// </summary>
                public override string StatusConnectionTitle { get; } = "No connection to the server";
                public override string StatusConnectionDesc { get; } = "Changes made in the panel arrive when the connection returns.";
                /// <summary>
                /// Same text as the matching System properties. They are separate strings, so
                /// changing one leaves the other as it is.
                /// </summary>
                public override string StatusBlockedSubscriptionDesc { get; } = "The subscription has ended. Playback starts by itself once it is renewed.";
                public override string StatusBlockedLocationDesc { get; } = "The location is closed. Playback starts by itself once it opens.";
                public override string StatusCheckingTitle { get; } = "Checking";
                public override string StatusCheckingDesc { get; } = "Reading the connection and playback state.";
                public override string StatusReconnectingTitle { get; } = "Reconnecting";
                public override string StatusReconnectingDesc { get; } = "The connection to the server dropped. The device reconnects on its own.";
                /// <summary>
                /// Shown when an audio device is missing while the location is closed.
                /// StatusClosedDeviceDesc names the System tab, which matches Shell.Tabs.System.
                /// </summary>
                public override string StatusClosedDeviceTitle { get; } = "Check the audio device";
                public override string StatusClosedDeviceDesc { get; } = "Nothing is due to play now: the location is outside working hours. Details are in System.";
                /// <summary>
                /// Takes a zone name and explains why that zone's missing device is not counted
                /// outside working hours.
                /// </summary>
                public override string StatusClosedOtherFormat { get; } = "No device in {0} either, but that is not counted: the location is outside working hours.";
                public override string StatusNoZonesTitle { get; } = "No zone to play";
                public override string StatusNoZonesDesc { get; } = "No active zone is assigned to this device. Zones are assigned in the management panel.";
                /// <summary>
                /// The New pair is for a device with nothing recorded yet, which is different from
                /// a day with no problems.
                /// </summary>
                public override string StatusNewTitle { get; } = "Nothing recorded yet";
                public override string StatusNewDesc { get; } = "The first tracks and events will appear here.";
                /// <summary>
                /// {0} is inserted after "Since", so it should already be a time or date text.
                /// </summary>
                public override string SinceFormat { get; } = "Since {0}";
                /// <summary>
                /// The Broadcast strings label the day's playback summary. BroadcastEmpty is its
                /// empty state.
                /// </summary>
                public override string BroadcastTitle { get; } = "Today's broadcast";
                /// <summary>
                /// A generic two-part join. TracksFormat with 12 and DurationHoursFormat with 1 and
                /// 5 give "12 tracks · 1 h 5 min".
                /// </summary>
                public override string BroadcastMetaFormat { get; } = "{0} · {1}";
                public override string BroadcastEmpty { get; } = "Nothing broadcast yet. It appears here when the first track ends.";
                /// <summary>
                /// A spoken or accessible form. "Played" and "3 h 10 min" give "Played: 3 h 10 min
                /// broadcast today".
                /// </summary>
                public override string BroadcastAccessibleFormat { get; } = "{0}: {1} broadcast today";
                /// <summary>
                /// Legend labels for the broadcast summary's three kinds of segment.
                /// </summary>
                public override string LegendPlayed { get; } = "Played";
                public override string LegendClosed { get; } = "Closed hours";
                public override string LegendProblem { get; } = "Problem";
                /// <summary>
                /// TracksFormat and TracksOneFormat are a plural/singular pair, so 1 gives "1
                /// track".
                /// </summary>
                public override string TracksFormat { get; } = "{0} tracks";
                public override string TracksOneFormat { get; } = "{0} track";
                /// <summary>
                /// Takes hours and minutes separately. The caller splits the total, so 65 minutes
                /// becomes 1 and 5, giving "1 h 5 min". DurationMinutesFormat covers spans under an
                /// hour.
                /// </summary>
                public override string DurationHoursFormat { get; } = "{0} h {1} min";
                public override string DurationMinutesFormat { get; } = "{0} min";
                public override string FilterProblems { get; } = "Problems";
                public override string FilterDevice { get; } = "Device";
                public override string AllZones { get; } = "All zones";
                /// <summary>
                /// TracksPlayedFormat has no One variant of its own.
                /// </summary>
                public override string TracksPlayedFormat { get; } = "{0} tracks played";
                /// <summary>
                /// AnnouncementMissedTitle is the single form and AnnouncementsMissedFormat the
                /// counted form. The Miss strings after them are the reason labels for a missed
                /// announcement.
                /// </summary>
                public override string AnnouncementMissedTitle { get; } = "Announcement not heard";
                public override string AnnouncementsMissedFormat { get; } = "{0} announcements not heard";
                public override string MissNoFile { get; } = "No file";
                public override string MissFailed { get; } = "Could not play";
                public override string MissZoneMuted { get; } = "Announcements off in zone";
                public override string MissZonePaused { get; } = "Zone paused";
                public override string MissLate { get; } = "Missed its time";
                /// <summary>
                /// State words for a problem row. The Lasting templates give its duration in
                /// minutes or hours: 20 gives "for 20 min", and 2 gives "for 2 h".
                /// </summary>
                public override string StateOngoing { get; } = "Ongoing";
                public override string StateResolved { get; } = "Resolved";
                public override string LastingMinutesFormat { get; } = "for {0} min";
                public override string LastingHoursFormat { get; } = "for {0} h";
                /// <summary>
                /// The 500 in this sentence is plain text, not a value read from anywhere, so it
                /// has to be kept in line with the feed's real limit by hand.
                /// </summary>
                public override string FeedFoot { get; } = "The device keeps the last 500 events. Track rows are written when the track ends.";
                /// <summary>
                /// Empty-state pairs for the Problems, Playback and All filters, in that order.
                /// </summary>
                public override string EmptyProblemsTitle { get; } = "No problems recorded";
                public override string EmptyProblemsDesc { get; } = "Connection, audio device, sync, download and unplayed announcement problems are listed here.";
                public override string EmptyPlaybackTitle { get; } = "No tracks played yet";
                public override string EmptyPlaybackDesc { get; } = "A track is written here when it ends.";
                public override string EmptyAllTitle { get; } = "No events yet";
                public override string EmptyAllDesc { get; } = "Broadcast, sync and problem records are listed here.";
            }
            /// <summary>
            /// The Subscription section holds a banner line and a hint line with no arguments.
            /// </summary>
            public class En_Player_DeviceHealth_Subscription : Player_DeviceHealth_SubscriptionScope
            {
                public override string ExpiredBanner { get; } = "Subscription expired. Playback has been stopped.";
                public override string ExpiredBannerHint { get; } = "Renew your plan from the management panel to continue.";
            }
            /// <summary>
            /// The LocationQuota section has the same banner-and-hint shape as Subscription, for a
            /// closed location.
            /// </summary>
            public class En_Player_DeviceHealth_LocationQuota : Player_DeviceHealth_LocationQuotaScope
            {
                public override string ClosedBanner { get; } = "This location is closed because your location allowance was reduced. Playback has been stopped.";
                public override string ClosedBannerHint { get; } = "If your plan has room, you can reopen it from the management panel.";
            }
            /// <summary>
            /// The Hero section holds a single line for the expired-subscription case.
            /// </summary>
            public class En_Player_DeviceHealth_Hero : Player_DeviceHealth_HeroScope
            {
                public override string SubscriptionExpired { get; } = "Playback is paused.";
            }
        }
        /// <summary>
        /// The Language area has one Settings section with labels for the language picker.
        /// </summary>
        public class En_Player_Language : Player_LanguageScope
        {
            public override Player_Language_SettingsScope Settings { get; } = new En_Player_Language_Settings();

            public class En_Player_Language_Settings : Player_Language_SettingsScope
            {
                public override string Language { get; } = "Language";
                public override string LanguageHint { get; } = "Choose the language shown in the app";
                public override string LanguageSheetTitle { get; } = "App language";
                /// <summary>
                /// States English as the fallback language. This file only supplies the English
                /// wording; the fallback itself is not decided here.
                /// </summary>
                public override string LanguageSheetNote { get; } = "Your device language is selected by default. If your device language is not supported, English is used.";
            }
        }
        /// <summary>
        /// Unlike the other areas, OnSiteControl has no sub-sections, so all of its strings are
        /// properties directly on this class. They cover the PIN gate, zone controls, skip
        /// feedback, plan reasons and device maintenance.
        /// </summary>
        public class En_Player_OnSiteControl : Player_OnSiteControlScope
        {
            public override string Cancel { get; } = "Cancel";
            /// <summary>
            /// The trailing "…" is a single ellipsis character, the same form used by Loading and
            /// the pairing strings.
            /// </summary>
            public override string Working { get; } = "Working…";
            public override string PinGateTitle { get; } = "Enter PIN";
            public override string PinPlaceholder { get; } = "PIN";
            public override string Unlock { get; } = "Unlock";
            /// <summary>
            /// Takes the number of attempts left. "attempt(s)" reads the same for any count, so
            /// there is no One variant: 3 gives "Wrong PIN. 3 attempt(s) left before entry is
            /// locked."
            /// </summary>
            public override string PinWrongFormat { get; } = "Wrong PIN. {0} attempt(s) left before entry is locked.";
            /// <summary>
            /// {0} follows "Try again in", so it should be a ready-made duration phrase rather than
            /// a bare number.
            /// </summary>
            public override string PinLockedFormat { get; } = "Too many wrong entries. Try again in {0}.";
            public override string ZonesTitle { get; } = "Zones";
            /// <summary>
            /// ZonesNote says that changes apply locally first; it is a fixed sentence.
            /// </summary>
            public override string ZonesNote { get; } = "Changes apply on this device at once and reach the panel when the connection allows.";
            public override string Paused { get; } = "Paused";
            public override string Play { get; } = "Play";
            public override string Pause { get; } = "Pause";
            public override string Volume { get; } = "Volume";
            public override string MuteMusic { get; } = "Mute music";
            public override string MuteAnnouncements { get; } = "Mute announcements";
            /// <summary>
            /// SetPin, ChangePin and RemovePin are the three PIN actions. CurrentPin, NewPin and
            /// RepeatPin are the field labels they use.
            /// </summary>
            public override string PinTitle { get; } = "PIN";
            public override string SetPin { get; } = "Set PIN";
            public override string ChangePin { get; } = "Change PIN";
            public override string RemovePin { get; } = "Remove PIN";
            public override string CurrentPin { get; } = "Current PIN";
            public override string NewPin { get; } = "New PIN";
            public override string RepeatPin { get; } = "Repeat new PIN";
            /// <summary>
            /// PinRule and PinInvalid both state 4 to 8 digits as text only. If the accepted length
            /// changes, both strings need to change.
            /// </summary>
            public override string PinRule { get; } = "4 to 8 digits.";
            public override string Save { get; } = "Save";
            /// <summary>
            /// RemovePinConfirm is the confirm button, shorter than the RemovePin action label.
            /// </summary>
            public override string RemovePinConfirm { get; } = "Remove";
            public override string PinMismatch { get; } = "The new PIN entries do not match.";
            public override string PinInvalid { get; } = "The PIN must be 4 to 8 digits.";
            public override string CurrentPinWrong { get; } = "The current PIN is wrong.";
            public override string PinSaved { get; } = "PIN saved.";
            public override string PinRemoved { get; } = "PIN removed.";
            public override string DeviceTitle { get; } = "Device";
            /// <summary>
            /// ConfirmPin is the prompt used before the maintenance actions below.
            /// </summary>
            public override string ConfirmPin { get; } = "Enter the PIN to confirm";
            /// <summary>
            /// Each maintenance action has the same set of strings: Title, Body and Confirm, plus a
            /// short Sub line near the end of this class. Mode, Unpair, Refresh and FullReset
            /// follow this shape.
            /// </summary>
            public override string ModeTitle { get; } = "Switch to central management";
            public override string ModeBody { get; } = "The control screen disappears from this device and the player is managed from the panel only. Only the panel can bring on-site control back.";
            public override string ModeConfirm { get; } = "Switch";
            public override string UnpairTitle { get; } = "Unpair this device";
            public override string UnpairBody { get; } = "The device leaves its location and frees its place there. It needs a new pairing code to be paired again.";
            public override string UnpairConfirm { get; } = "Unpair";
            /// <summary>
            /// UnpairOffline and UnpairRefused are the two failure messages for unpairing: no
            /// connection, or the server refused.
            /// </summary>
            public override string UnpairOffline { get; } = "Unpairing needs the server and the device is offline. Nothing was changed; try again when the device is connected.";
            public override string UnpairRefused { get; } = "The server did not accept the unpair: this device is no longer registered there or the panel changed how it is managed. Ask the panel administrator to remove it.";
            public override string RefreshTitle { get; } = "Refresh data";
            public override string RefreshBody { get; } = "Program and settings are loaded from the server again. Downloaded tracks stay on the device.";
            public override string RefreshConfirm { get; } = "Refresh";
            /// <summary>
            /// FullReset also has a Warning line, which the other actions do not have.
            /// </summary>
            public override string FullResetTitle { get; } = "Full reset";
            public override string FullResetBody { get; } = "Program and settings are loaded again, and every track and announcement is deleted and downloaded again. Pairing is kept.";
            public override string FullResetWarning { get; } = "Playback stops for a moment, and downloading every track again takes time and bandwidth.";
            public override string FullResetConfirm { get; } = "Reset";
            /// <summary>
            /// ResetOffline has the same shape as UnpairOffline. The Done and Failed lines after it
            /// report how Refresh and FullReset ended.
            /// </summary>
            public override string ResetOffline { get; } = "The reset needs the server and the device is offline. Nothing was changed; try again when the device is connected.";
            public override string RefreshDone { get; } = "Data refreshed from the server.";
            public override string FullResetDone { get; } = "Reset done. Tracks are being downloaded again.";
            public override string RefreshFailed { get; } = "The data could not be refreshed from the server. Playback continues with the data already on the device.";
            public override string FullResetFailed { get; } = "The reset did not finish. Playback continues with what is left on the device and missing tracks are downloaded again.";
            public override string Lock { get; } = "Lock";
            /// <summary>
            /// The five-minute relock in these lock strings is plain text here, not a value read
            /// from anywhere, so it has to agree with the timer the controls use.
            /// </summary>
            public override string LockTipLocked { get; } = "Unlock the controls with the PIN · locks again after 5 min without use, on leaving the tab or when the window is hidden";
            public override string LockTipOpen { get; } = "Controls are unlocked · locks again after 5 min without use, on leaving the tab or when the window is hidden";
            public override string LockOpenName { get; } = "Controls are unlocked. Lock";
            public override string LockGateBody { get; } = "The controls of this device are protected with a PIN. Unlocking opens the controls; they lock again after 5 minutes without use, on leaving the tab or when the window is hidden.";
            /// <summary>
            /// LockPinNone and LockPinActive describe the two PIN states. The active one repeats
            /// the five-minute figure.
            /// </summary>
            public override string LockPinNone { get; } = "No PIN is set: the controls open without one.";
            public override string LockPinActive { get; } = "A PIN is set: the controls ask for it and lock again after 5 minutes without use.";
            public override string CentralNote { get; } = "Central management · controls are on the panel";
            /// <summary>
            /// ViewGroup names the group that holds the Card view and List view options.
            /// </summary>
            public override string ViewGroup { get; } = "View";
            public override string ViewCards { get; } = "Card view";
            public override string ViewList { get; } = "List view";
            /// <summary>
            /// Accessible-name templates that each take a zone name. "Bar" gives "Bar controls",
            /// "Play, Bar" and "Bar volume".
            /// </summary>
            public override string ControlsNameFormat { get; } = "{0} controls";
            public override string PlayNameFormat { get; } = "Play, {0}";
            public override string PauseNameFormat { get; } = "Pause, {0}";
            public override string MuteMusicNameFormat { get; } = "Mute music, {0}";
            public override string MuteAnnouncementsNameFormat { get; } = "Mute announcements, {0}";
            public override string VolumeNameFormat { get; } = "{0} volume";
            /// <summary>
            /// The same wording is repeated, split differently, in StartsInFormat and
            /// RowNoBroadcastTail further down. Keep the three in step when rewording.
            /// </summary>
            public override string NoBroadcastHint { get; } = "Nothing is scheduled right now: Play/Pause, Previous and Next open when the broadcast starts. Volume and mute are saved and applied when it starts.";
            public override string PlaybackGroupFormat { get; } = "{0} playback";
            public override string SoundGroupFormat { get; } = "{0} sound";
            /// <summary>
            /// Previous, Next and Restart are the plain button labels, and the NameFormat variants
            /// add the zone name after a comma.
            /// </summary>
            public override string Previous { get; } = "Previous track";
            public override string Next { get; } = "Next track";
            public override string Restart { get; } = "Restart the track";
            public override string PreviousNameFormat { get; } = "Previous track, {0}";
            public override string NextNameFormat { get; } = "Next track, {0}";
            public override string RestartNameFormat { get; } = "Restart the track, {0}";
            /// <summary>
            /// The slot after " · " fits the lowercase suffixes below. PausedSkipSuffix gives
            /// "Previous track · stays paused", and WrapsSuffix gives "Previous track · the list
            /// starts over".
            /// </summary>
            public override string PreviousTipFormat { get; } = "Previous track · {0}";
            public override string PausedSkipSuffix { get; } = "stays paused";
            public override string WrapsSuffix { get; } = "the list starts over";
            /// <summary>
            /// NextReshuffles is a full sentence rather than a suffix, so it does not fit into
            /// PreviousTipFormat.
            /// </summary>
            public override string NextReshuffles { get; } = "The list starts over in a new shuffled order";
            /// <summary>
            /// The announcement and stopped hints explain why skipping is unavailable at that
            /// moment.
            /// </summary>
            public override string AnnouncementPlaying { get; } = "Announcement playing";
            public override string AnnouncementSkipHint { get; } = "An announcement is playing. The music is lowered; Previous and Next open when it ends.";
            public override string StoppedSkipHint { get; } = "Previous and Next open when playback starts.";
            /// <summary>
            /// The Skipping strings are in-progress messages. The SkipFailed strings are the
            /// matching failures, and SkipFailedSub is a second line shared by all three.
            /// </summary>
            public override string SkippingPrevious { get; } = "Going to the previous track";
            public override string SkippingNext { get; } = "Going to the next track";
            public override string SkipFailedPrevious { get; } = "Could not go to the previous track";
            public override string SkipFailedNext { get; } = "Could not go to the next track";
            public override string SkipFailedRestart { get; } = "Could not restart the track";
            public override string SkipFailedSub { get; } = "The current track keeps playing. Try again.";
            public override string SkippingRestart { get; } = "Restarting the track";
            /// <summary>
            /// Three-argument templates ending in "playing", "ready, paused" or "restarted". "Bar",
            /// "track 3 of 12" and "Song" give "Bar: track 3 of 12, Song playing";
            /// TrackCountNameFormat below produces the middle part.
            /// </summary>
            public override string StepPlayingFormat { get; } = "{0}: {1}, {2} playing";
            public override string StepPausedReadyFormat { get; } = "{0}: {1}, {2} ready, paused";
            public override string StepRestartedFormat { get; } = "{0}: {1}, {2} restarted";
            public override string AnnouncementSlotSub { get; } = "The music is lowered. Previous and Next open when it ends.";
            /// <summary>
            /// The playlist-switch strings: a title, a named form that takes a playlist name, and
            /// an unnamed form.
            /// </summary>
            public override string PlaylistSwitchTitle { get; } = "New playlist downloading";
            public override string PlaylistSwitchNamedFormat { get; } = "{0}, switches over when ready";
            public override string PlaylistSwitchWhenReady { get; } = "Switches over when ready";
            /// <summary>
            /// RowPlanDue marks a zone row that should be playing according to the plan.
            /// </summary>
            public override string RowPlanDue { get; } = "Should be playing by the plan";
            /// <summary>
            /// Takes a position and a total, so 3 and 12 give "track 3 of 12".
            /// </summary>
            public override string TrackCountNameFormat { get; } = "track {0} of {1}";
            /// <summary>
            /// The badges are written in capitals in the text itself. Changing their case means
            /// editing these strings.
            /// </summary>
            public override string BadgePlaying { get; } = "PLAYING";
            public override string BadgePaused { get; } = "PAUSED";
            public override string BadgeStopped { get; } = "STOPPED";
            public override string BadgeIdle { get; } = "IDLE";
            public override string BadgeMuted { get; } = "MUTED";
            public override string BadgePassive { get; } = "PASSIVE";
            /// <summary>
            /// The Strip strings are short status words. StripStartsFormat takes a time text after
            /// "Starts".
            /// </summary>
            public override string StripPassive { get; } = "Passive";
            public override string PassiveReason { get; } = "This zone was set to passive on the panel and does not play.";
            /// <summary>
            /// Title/Sub pairs for a zone that should be playing but is paused, stopped or idle.
            /// Each Sub says when Previous and Next become available.
            /// </summary>
            public override string ReasonPausedTitle { get; } = "Paused, but the plan says it should play.";
            public override string ReasonPausedSub { get; } = "Press Play to return to the plan. Previous and Next change the track without starting playback.";
            public override string ReasonStoppedTitle { get; } = "Stopped, but the plan says it should play.";
            public override string ReasonStoppedSub { get; } = "The plan is active but playback stopped. Check the audio output and the device. Previous and Next open when playback starts.";
            public override string ReasonIdleTitle { get; } = "Idle, but the plan says it should play.";
            public override string ReasonIdleSub { get; } = "The plan is active but there is nothing to play. Check the downloads and the program. Previous and Next open when playback starts.";
            /// <summary>
            /// Takes a time text. StartsInFormat below takes a remaining-time text and adds the
            /// no-broadcast sentence after it.
            /// </summary>
            public override string StartsAtFormat { get; } = "Music starts around {0}";
            public override string StartsInFormat { get; } = "In {0} · Nothing is scheduled right now. Play/Pause, Previous and Next open when the broadcast starts; volume and mute are saved.";
            /// <summary>
            /// NoProgram and OutsideHours are Title/Sub pairs. OutsideHoursOpensFormat takes the
            /// opening time.
            /// </summary>
            public override string NoProgramTitle { get; } = "No program today";
            public override string NoProgramSub { get; } = "Nothing is scheduled for this zone today.";
            public override string OutsideHoursTitle { get; } = "Outside working hours";
            public override string OutsideHoursSub { get; } = "Playback follows the plan when the location opens.";
            public override string OutsideHoursOpensFormat { get; } = "The location opens at {0}.";
            public override string StripOutsideHours { get; } = "Closed";
            /// <summary>
            /// A row form of StartsAtFormat that puts "Nothing is scheduled right now" first.
            /// </summary>
            public override string RowStartsAtFormat { get; } = "Nothing is scheduled right now · Music starts around {0}.";
            public override string RowNoBroadcastTail { get; } = "Play/Pause, Previous and Next open when the broadcast starts; volume and mute are saved.";
            public override string StripPlaying { get; } = "Playing";
            public override string StripMuted { get; } = "Muted";
            public override string StripStopped { get; } = "Stopped";
            public override string StripIdle { get; } = "Idle";
            public override string StripStartsFormat { get; } = "Starts {0}";
            public override string StripNoProgram { get; } = "No program";
            /// <summary>
            /// "zone(s)" fits any count, so there is no One variant. 2 gives "2 zone(s) not playing
            /// as planned".
            /// </summary>
            public override string NotPlayingFormat { get; } = "{0} zone(s) not playing as planned";
            /// <summary>
            /// Labels for the list view and its selected-zone detail cells.
            /// </summary>
            public override string ListHint { get; } = "Select a zone for details";
            public override string SelectedZone { get; } = "Selected zone";
            public override string NowPlayingCell { get; } = "Now playing";
            public override string PlaylistCell { get; } = "Playlist";
            public override string TodayCell { get; } = "Today's program";
            public override string NoPlaylistNow { get; } = "No playlist is playing right now.";
            public override string PlaylistShouldPlay { get; } = "By the plan this list should be playing now";
            public override string NoBlocksToday { get; } = "Nothing is scheduled for this zone today.";
            /// <summary>
            /// Labels for the state of each of today's blocks. BlocksInTurnNote and LoopCaption
            /// both describe blocks that play in turn, one song each.
            /// </summary>
            public override string BlockDone { get; } = "Done";
            public override string BlockNow { get; } = "Now";
            public override string BlockNext { get; } = "Next";
            public override string BlockPlaying { get; } = "Playing";
            public override string BlockInTurn { get; } = "In turn";
            public override string BlocksInTurnNote { get; } = "Blocks at the same time play in turn, one song each.";
            public override string LoopCaption { get; } = "Plays in turn, one song each";
            public override string LoopListsName { get; } = "Lists in turn";
            public override string LoopOrderNote { get; } = "Order within this list. Songs from the other lists play in between.";
            /// <summary>
            /// Takes three arguments: a list name, its position, and the number of lists.
            /// "Morning", 2 and 3 give "Playing Morning, 2 of 3 in turn".
            /// </summary>
            public override string PlayingListNameFormat { get; } = "Playing {0}, {1} of {2} in turn";
            /// <summary>
            /// Both templates take a list name. NextFromFormat is a lowercase fragment, and
            /// NextSongFromFormat is a full phrase.
            /// </summary>
            public override string NextFromFormat { get; } = "from {0}";
            public override string NextSongFromFormat { get; } = "A song from {0}";
            public override string LegendPlayingNow { get; } = "Playing now";
            /// <summary>
            /// Accessible lane names that take a list name, one for the lane playing now and one
            /// for a lane waiting its turn.
            /// </summary>
            public override string LanePlayingNameFormat { get; } = "{0}, playing now";
            public override string LaneInTurnNameFormat { get; } = "{0}, plays in turn";
            public override string OnSiteTitle { get; } = "On-site control";
            /// <summary>
            /// Points to the Now Playing tab, matching Shell.Tabs.NowPlaying.
            /// </summary>
            public override string OnSiteSub { get; } = "PIN and device maintenance. Zone controls are on Now Playing.";
            public override string OnSiteLockedTitle { get; } = "This section is protected with a PIN";
            public override string OnSiteLockedBody { get; } = "PIN settings and device actions appear once unlocked.";
            /// <summary>
            /// The Sub lines for the four maintenance actions, in the same order as their
            /// Title/Body/Confirm sets above.
            /// </summary>
            public override string ModeSub { get; } = "Controls leave this device";
            public override string RefreshSub { get; } = "Program and settings are loaded again";
            public override string FullResetSub { get; } = "Tracks are deleted and downloaded again";
            public override string UnpairSub { get; } = "The device leaves its location";
        }
        /// <summary>
        /// The Pairing area has four sections: the code screen, the paired confirmation, intro
        /// slides, and gateway state labels.
        /// </summary>
        public class En_Player_Pairing : Player_PairingScope
        {
            public override Player_Pairing_PairingScope Pairing { get; } = new En_Player_Pairing_Pairing();
            public override Player_Pairing_PairedScope Paired { get; } = new En_Player_Pairing_Paired();
            public override Player_Pairing_IntroScope Intro { get; } = new En_Player_Pairing_Intro();
            public override Player_Pairing_SystemScope System { get; } = new En_Player_Pairing_System();

            public class En_Player_Pairing_Pairing : Player_Pairing_PairingScope
            {
                /// <summary>
                /// The code screen. Retry and Success frame the outcome, and the remaining strings
                /// cover the code's lifecycle.
                /// </summary>
                public override string Retry { get; } = "Try Again";
                public override string Success { get; } = "Pairing successful! Redirecting…";
                public override string Setup { get; } = "Player Setup";
                /// <summary>
                /// The dashboard is named here as "FenvaLin dashboard". The steps below refer to it
                /// as "the dashboard".
                /// </summary>
                public override string EnterCodePrompt { get; } = "Enter this code in the FenvaLin dashboard";
                /// <summary>
                /// Describes the dashboard path with an arrow character. PanelStep2 further down
                /// describes the same place in its own wording; the two are separate strings.
                /// </summary>
                public override string GoToPlayersHint { get; } = "Go to Players → Add Player and enter the code below";
                public override string ClickToCopy { get; } = "Click to copy";
                public override string WaitingForCodeHint { get; } = "Waiting for code…";
                /// <summary>
                /// The code-lifecycle messages are the waiting, expired, network-error and retrying
                /// texts shown around the code display.
                /// </summary>
                public override string CodeExpiredRequesting { get; } = "Code expired. Requesting new…";
                /// <summary>
                /// Takes two arguments, minutes and seconds, despite having no Format suffix. The
                /// template does not pad, so to show "9:05" the caller has to pass "05" as {1}.
                /// </summary>
                public override string ExpiresInClock { get; } = "Expires in {0}:{1}";
                public override string NetworkError { get; } = "Could not reach the server. Check your connection and try again.";
                public override string CodeUnavailableRetrying { get; } = "Could not get a code. Retrying…";
                public override string PairingCodeLabel { get; } = "Pairing Code";
                /// <summary>
                /// Expired, RequestNewCode and ExpiredNote make up the expired-code card. The ten
                /// minutes in the note is plain text.
                /// </summary>
                public override string Expired { get; } = "Code expired";
                public override string RequestNewCode { get; } = "Get a new code";
                public override string ExpiredNote { get; } = "Codes are refreshed every 10 minutes for security. Get the new code and enter it in the dashboard again.";
                /// <summary>
                /// The Verifying strings cover the wait after a code is entered in the dashboard.
                /// </summary>
                public override string Verifying { get; } = "Verifying";
                public override string VerifyingCard { get; } = "Code received, waiting for approval";
                public override string VerifyingNote { get; } = "The code you entered in the dashboard is being checked. This can take a few seconds.";
                /// <summary>
                /// The three numbered dashboard steps. Only PanelStep1 takes an argument, which
                /// goes after "at".
                /// </summary>
                public override string PanelStep1 { get; } = "Sign in to the dashboard at {0}";
                public override string PanelStep2 { get; } = "Players > Pair a new player";
                public override string PanelStep3 { get; } = "Enter the code above";
                /// <summary>
                /// Takes two arguments, joined by " - " after "Server:".
                /// </summary>
                public override string GatewayLineFormat { get; } = "Server: {0} - {1}";
            }
            /// <summary>
            /// The Paired section has a title, a body and a start button, none with placeholders.
            /// </summary>
            public class En_Player_Pairing_Paired : Player_Pairing_PairedScope
            {
                public override string Title { get; } = "Device paired";
                public override string Body { get; } = "This device will now broadcast in the zone below.";
                public override string Start { get; } = "Start";
            }
            /// <summary>
            /// The Intro section holds the navigation buttons and three Title/Body slide pairs.
            /// Only Slide2Body takes an argument.
            /// </summary>
            public class En_Player_Pairing_Intro : Player_Pairing_IntroScope
            {
                public override string Skip { get; } = "Skip";
                public override string Next { get; } = "Next";
                public override string GoToPairing { get; } = "Continue to pairing";
                public override string Slide1Title { get; } = "Your music plays from this device";
                public override string Slide1Body { get; } = "This app is the music player wired to your venue's speakers. Playback continues for as long as the device stays on.";
                public override string Slide2Title { get; } = "Settings live in the dashboard";
                public override string Slide2Body { get; } = "Schedules, playlists and announcements are configured at {0}. This app shows what is playing; open the dashboard to change it.";
                public override string Slide3Title { get; } = "It keeps playing offline";
                public override string Slide3Body { get; } = "Music is downloaded to the device in advance. Playback does not stop when the connection drops, and the list updates quietly once it returns.";
            }
            /// <summary>
            /// The System section holds three labels for gateway state.
            /// </summary>
            public class En_Player_Pairing_System : Player_Pairing_SystemScope
            {
                public override string GatewayBound { get; } = "Bound";
                public override string GatewayTarget { get; } = "Target";
                public override string GatewayCorrupt { get; } = "Record corrupt";
            }
        }
        /// <summary>
        /// The Playback area types are qualified with Player_PlaybackScope, so the base section
        /// types are nested inside that class. The English sections are nested here in the same
        /// way.
        /// </summary>
        public class En_Player_Playback : Player_PlaybackScope
        {
            public override Player_PlaybackScope.Player_Playback_HeroScope Hero { get; } = new En_Player_Playback_Hero();
            public override Player_PlaybackScope.Player_Playback_NowPlayingScope NowPlaying { get; } = new En_Player_Playback_NowPlaying();
            public override Player_PlaybackScope.Player_Playback_FloatingScope Floating { get; } = new En_Player_Playback_Floating();
            public override Player_PlaybackScope.Player_Playback_HomeScope Home { get; } = new En_Player_Playback_Home();
            public override Player_PlaybackScope.Player_Playback_StatsScope Stats { get; } = new En_Player_Playback_Stats();

            public class En_Player_Playback_Hero : Player_PlaybackScope.Player_Playback_HeroScope
            {
                public override string NoZones { get; } = "No zones configured";
                public override string WaitingForZones { get; } = "Waiting for zone assignment from the dashboard";
                public override string PlayingSmoothly { get; } = "Everything is playing smoothly.";
                /// <summary>
                /// Takes active and total counts with no Format suffix in the name. 2 and 3 give "2
                /// of 3 zones active".
                /// </summary>
                public override string ZonesActive { get; } = "{0} of {1} zones active";
            }
            public class En_Player_Playback_NowPlaying : Player_PlaybackScope.Player_Playback_NowPlayingScope
            {
                public override string NoActivePlayback { get; } = "No active playback";
                public override string DeviceDisconnectedFallback { get; } = "Audio device disconnected";
                /// <summary>
                /// 120 gives "120 BPM".
                /// </summary>
                public override string BpmFormat { get; } = "{0} BPM";
            }
            public class En_Player_Playback_Floating : Player_PlaybackScope.Player_Playback_FloatingScope
            {
                /// <summary>
                /// Device-change messages that take a device name. DeviceFallbackFormat builds a
                /// name from one argument when no device name is available.
                /// </summary>
                public override string DeviceLostFormat { get; } = "Audio device disconnected: {0}";
                public override string DeviceRestoredFormat { get; } = "Audio device restored: {0}";
                public override string DeviceFallbackFormat { get; } = "Device {0}";
                /// <summary>
                /// TrackOne and TrackMany are bare nouns with no number. Unlike the Format pairs,
                /// the caller places the count itself.
                /// </summary>
                public override string TrackOne { get; } = "track";
                public override string TrackMany { get; } = "tracks";
                /// <summary>
                /// Two arguments: {0} comes before the dash, and {1} is the minute count after
                /// "for".
                /// </summary>
                public override string PrayerDuckingFormat { get; } = "{0} - music paused for {1} min";
            }
            public class En_Player_Playback_Home : Player_PlaybackScope.Player_Playback_HomeScope
            {
                public override string OtherZonesTitle { get; } = "Other Zones";
                public override string SingleZoneNote { get; } = "This location runs on a single zone.";
                public override string NowPlayingBadge { get; } = "PLAYING NOW";
                public override string UpNextCaption { get; } = "UP NEXT";
                /// <summary>
                /// The % sign has no special meaning in composite format, so 80 gives "80% volume".
                /// </summary>
                public override string VolumeTagFormat { get; } = "{0}% volume";
            }
            public class En_Player_Playback_Stats : Player_PlaybackScope.Player_Playback_StatsScope
            {
                public override string Zones { get; } = "Zones";
            }
        }
        /// <summary>
        /// The Schedule area has ten sections. Three of them are weekday tables that share property
        /// names: Weekday, WeekdayName and WeekdayLetter.
        /// </summary>
        public class En_Player_Schedule : Player_ScheduleScope
        {
            public override Player_ScheduleScope.Player_Schedule_ScheduleScope Schedule { get; } = new En_Player_Schedule_Schedule();
            public override Player_ScheduleScope.Player_Schedule_WorkingHoursScope WorkingHours { get; } = new En_Player_Schedule_WorkingHours();
            public override Player_ScheduleScope.Player_Schedule_WeekdayScope Weekday { get; } = new En_Player_Schedule_Weekday();
            public override Player_ScheduleScope.Player_Schedule_WeekdayNameScope WeekdayName { get; } = new En_Player_Schedule_WeekdayName();
            public override Player_ScheduleScope.Player_Schedule_WeekdayLetterScope WeekdayLetter { get; } = new En_Player_Schedule_WeekdayLetter();
            public override Player_ScheduleScope.Player_Schedule_MonthsScope Months { get; } = new En_Player_Schedule_Months();
            public override Player_ScheduleScope.Player_Schedule_PrayerScope Prayer { get; } = new En_Player_Schedule_Prayer();
            public override Player_ScheduleScope.Player_Schedule_PrayerNamesScope PrayerNames { get; } = new En_Player_Schedule_PrayerNames();
            public override Player_ScheduleScope.Player_Schedule_HomeScope Home { get; } = new En_Player_Schedule_Home();
            public override Player_ScheduleScope.Player_Schedule_HeroScope Hero { get; } = new En_Player_Schedule_Hero();

            /// <summary>
            /// The largest section: block lists, working hours, play modes, in-turn explanations
            /// and download badges for the schedule view.
            /// </summary>
            public class En_Player_Schedule_Schedule : Player_ScheduleScope.Player_Schedule_ScheduleScope
            {
                public override string Title { get; } = "Schedule";
                public override string Subtitle { get; } = "Content playback, announcements, and working hours.";
                public override string LiveTimeline { get; } = "Live Timeline";
                /// <summary>
                /// Two counts, zones shown and active blocks, so 3 and 5 give "3 zones shown · 5
                /// active blocks today".
                /// </summary>
                public override string TimelineMetaFormat { get; } = "{0} zones shown · {1} active blocks today";
                public override string ScheduleBlocks { get; } = "Schedule Blocks";
                public override string Tracks { get; } = "tracks";
                public override string WorkingHours { get; } = "Working Hours";
                public override string EmptyBlocks { get; } = "No schedule blocks";
                public override string NoWorkingHours { get; } = "No working hours configured";
                public override string ZoneDividerFormat { get; } = "Zone: {0}";
                /// <summary>
                /// BlockFallback and PlaylistFallback stand in for a block or playlist with no
                /// name.
                /// </summary>
                public override string BlockFallback { get; } = "Block";
                public override string PlaylistFallback { get; } = "Playlist";
                /// <summary>
                /// Block status words. Indefinite is the end label for a block with no end date.
                /// </summary>
                public override string Expired { get; } = "Expired";
                public override string Scheduled { get; } = "Scheduled";
                public override string Priority { get; } = "Priority";
                public override string Inactive { get; } = "Inactive";
                public override string Indefinite { get; } = "Indefinite";
                /// <summary>
                /// Two more singular/plural pairs: TracksCount and ZoneBlockCount.
                /// </summary>
                public override string TracksCountFormat { get; } = "{0} tracks";
                public override string TracksCountOneFormat { get; } = "{0} track";
                public override string AllDay { get; } = "All day";
                public override string ZoneBlockCountFormat { get; } = "{0} blocks";
                public override string ZoneBlockCountOneFormat { get; } = "{0} block";
                /// <summary>
                /// Badge, title and hint for a location with no working-hours limit.
                /// </summary>
                public override string NoWorkingHoursBadge { get; } = "No limit";
                public override string NoWorkingHoursTitle { get; } = "No working-hours limit";
                public override string NoWorkingHoursHint { get; } = "Playback follows the schedule blocks. Add working hours in the management panel to stop automatically at closing time.";
                /// <summary>
                /// Takes open and close time texts, so "09:00" and "22:00" give "Today 09:00 -
                /// 22:00".
                /// </summary>
                public override string TodayHoursFormat { get; } = "Today {0} - {1}";
                public override string TodayClosedTitle { get; } = "Closed today";
                public override string ClosedAllWeekTitle { get; } = "Closed all week";
                public override string ClosedAllWeekHint { get; } = "No day is open, so playback is stopped. Open at least one day in the management panel to resume.";
                /// <summary>
                /// Open/closed status words. BeforeOpen and AfterClose split "closed" into before
                /// opening and after closing on the same day.
                /// </summary>
                public override string StatusOpen { get; } = "Open";
                public override string StatusClosed { get; } = "Closed";
                public override string StatusBeforeOpen { get; } = "Not open yet";
                public override string StatusAfterClose { get; } = "Closed for today";
                /// <summary>
                /// A duration trio, and the caller picks one by which parts are non-zero. 90 min
                /// gives "1 h 30 min", 120 gives "2 h", and 45 gives "45 min". The DurationShort
                /// trio at the end of this section has the same text as separate properties.
                /// </summary>
                public override string DurationHourMinuteFormat { get; } = "{0} h {1} min";
                public override string DurationHourFormat { get; } = "{0} h";
                public override string DurationMinuteFormat { get; } = "{0} min";
                /// <summary>
                /// Badge and hint shown before the first sync has finished.
                /// </summary>
                public override string SyncPendingBadge { get; } = "Pending";
                public override string SyncPendingHint { get; } = "The first sync with the server has not completed yet.";
                public override string EmptyBlocksTitle { get; } = "No schedule blocks yet";
                public override string EmptyBlocksHint { get; } = "Use the management panel to create a schedule.";
                /// <summary>
                /// Four play modes, each with a short label here and a longer Tip below.
                /// ModeTipFormat wraps a label, so ModeSequential gives "Play mode: In order".
                /// </summary>
                public override string ModeSequential { get; } = "In order";
                public override string ModeShuffleKeep { get; } = "Shuffled · same on repeat";
                public override string ModeSequentialThenShuffle { get; } = "In order · shuffled on repeat";
                public override string ModeShuffleNew { get; } = "Shuffled · new on repeat";
                public override string ModeTipFormat { get; } = "Play mode: {0}";
                public override string ModeSequentialTip { get; } = "Plays in the panel's order. When the list ends it starts over in the same order.";
                public override string ModeShuffleKeepTip { get; } = "Shuffled when the list reaches the device or its content changes. When the list ends it starts over in the same shuffled order.";
                public override string ModeSequentialThenShuffleTip { get; } = "The first round plays in the panel's order. Each time the list ends it continues in a new shuffled order.";
                public override string ModeShuffleNewTip { get; } = "Shuffled when the list reaches the device or its content changes. Each time the list ends it continues in a new shuffled order.";
                /// <summary>
                /// Badge, title and hint for working-hours data that could not be read. The hint
                /// says playback falls back to the schedule blocks.
                /// </summary>
                public override string HoursUnreadableBadge { get; } = "Unreadable";
                public override string HoursUnreadableTitle { get; } = "Working hours could not be read";
                public override string HoursUnreadableHint { get; } = "The working-hours data from the server is not in the expected format. Playback continues by the schedule blocks; check it in the management panel.";
                /// <summary>
                /// Takes a time text after "Now".
                /// </summary>
                public override string NowTimeFormat { get; } = "Now {0}";
                /// <summary>
                /// Week view headings. AlwaysOpen, Open24h and Open24HoursToday are three lengths
                /// of the round-the-clock case.
                /// </summary>
                public override string WeekSummary { get; } = "This week's schedule";
                public override string WeekTitle { get; } = "This week";
                public override string AlwaysOpen { get; } = "Open around the clock";
                public override string Open24h { get; } = "Open 24 h";
                public override string Open24HoursToday { get; } = "Open 24 hours today";
                /// <summary>
                /// Three arguments: day, open time, close time. Weekday.Mon with "09:00" and
                /// "22:00" gives "Mon 09:00 - 22:00".
                /// </summary>
                public override string DayHoursFormat { get; } = "{0} {1} - {2}";
                /// <summary>
                /// Both take a remaining-time text after "in".
                /// </summary>
                public override string ClosesInFormat { get; } = "Closes in {0}";
                public override string OpensInFormat { get; } = "Opens in {0}";
                /// <summary>
                /// Fixed window messages. SilentGapLead ends with a colon so that a time range can
                /// follow it.
                /// </summary>
                public override string WindowClosed { get; } = "Today's playback window has ended";
                public override string OutOfHours { get; } = "Outside hours, won't play";
                public override string SilentGapLead { get; } = "Open but nothing scheduled:";
                public override string NoBroadcast { get; } = "nothing scheduled";
                public override string CurrentBlock { get; } = "Current block";
                /// <summary>
                /// StartsOnFormat and EndsOnFormat take a time or date text.
                /// </summary>
                public override string StartsOnFormat { get; } = "Starts {0}";
                public override string EndsOnFormat { get; } = "Ends {0}";
                /// <summary>
                /// EmptyWindow covers a block whose start and end are equal.
                /// </summary>
                public override string EmptyWindow { get; } = "Start and end are the same, won't play";
                /// <summary>
                /// Takes a group label after "Disabled · ".
                /// </summary>
                public override string DisabledGroupFormat { get; } = "Disabled · {0}";
                /// <summary>
                /// NextDay is a lowercase fragment for a time that falls past midnight.
                /// </summary>
                public override string NextDay { get; } = "next day";
                public override string NotHeard { get; } = "Not heard";
                /// <summary>
                /// NotHeardRangesFormat takes time ranges after "Not heard". OutOfHoursRangesFormat
                /// puts the ranges first.
                /// </summary>
                public override string NotHeardRangesFormat { get; } = "Not heard {0}";
                public override string OutOfHoursRangesFormat { get; } = "{0} outside hours, won't play";
                public override string PausedNote { get; } = "Inactive, won't play";
                /// <summary>
                /// Both take names, for example names joined with NamesAnd. "Lunch and Evening"
                /// gives "Lunch and Evening in turn".
                /// </summary>
                public override string SayInTurnFormat { get; } = "{0} in turn";
                /// <summary>
                /// NamesAnd has spaces on both sides, so it can join names directly: "Lunch" + "
                /// and " + "Evening".
                /// </summary>
                public override string NamesAnd { get; } = " and ";
                public override string TipInTurnFormat { get; } = "plays in turn with {0}";
                /// <summary>
                /// {1} sits right after {0} with no space, because HearBothPriority and
                /// HearAllPriority start with their own space. "Lunch", " (both have priority)" and
                /// a time text give "Plays in turn with Lunch (both have priority): …"; an empty
                /// {1} leaves no gap.
                /// </summary>
                public override string HearInTurnFormat { get; } = "Plays in turn with {0}{1}: {2}";
                public override string HearBothPriority { get; } = " (both have priority)";
                public override string HearAllPriority { get; } = " (all have priority)";
                /// <summary>
                /// Takes a block name and a time text for a block that shares its playlist with
                /// another.
                /// </summary>
                public override string HearSamePlaylistFormat { get; } = "Same playlist as {0}: {1}. It plays once in the turn, in that block's play order.";
                /// <summary>
                /// Pairs with singular "has" and plural "have": one priority block uses the plain
                /// form, several use Many. HearNeverFormat and HearNeverManyFormat have only one
                /// placeholder.
                /// </summary>
                public override string HearNotHeardFormat { get; } = "Not heard {0}: {1} has priority.";
                public override string HearNotHeardManyFormat { get; } = "Not heard {0}: {1} have priority.";
                public override string HearNeverFormat { get; } = "Never heard. {0} has priority at these hours.";
                public override string HearNeverManyFormat { get; } = "Never heard. {0} have priority at these hours.";
                /// <summary>
                /// Legend lines for the in-turn lane and the hatched lane.
                /// </summary>
                public override string LegendInTurn { get; } = "Blocks at the same time play in turn, one song each";
                public override string LegendNotHeard { get; } = "Not heard: a priority block plays";
                /// <summary>
                /// Quotes "Not heard" with escaped quotes so that it matches the NotHeard string
                /// above. Change both together.
                /// </summary>
                public override string LaneRule { get; } = "Each block has its own lane. Blocks on at the same time play in turn, one song from each, starting with the block that started first. A priority block silences the blocks without priority at that time: their lane is hatched and says \"Not heard\". Priority blocks that share a time also play in turn.";
                /// <summary>
                /// Names for sets of days. EveryDayButFormat takes the excluded day or days, so
                /// "Sun" gives "Every day but Sun".
                /// </summary>
                public override string Weekdays { get; } = "Weekdays";
                public override string EveryDay { get; } = "Every day";
                public override string EveryDayButFormat { get; } = "Every day but {0}";
                public override string Weekend { get; } = "Weekend";
                public override string InTurn { get; } = "in turn";
                /// <summary>
                /// Badges for a block's download state. TracksProgressFormat has no spaces around
                /// the slash, so 8 and 12 give "8/12 downloaded".
                /// </summary>
                public override string TracksAllLocal { get; } = "All on device";
                public override string TracksNotYet { get; } = "Not downloaded yet";
                public override string TracksProgressFormat { get; } = "{0}/{1} downloaded";
                public override string TracksFailedFormat { get; } = "{0} tracks with problems";
                public override string DurationShortHourMinuteFormat { get; } = "{0} h {1} min";
                public override string DurationShortHourFormat { get; } = "{0} h";
                public override string DurationShortMinuteFormat { get; } = "{0} min";
            }
            /// <summary>
            /// Status words for the working-hours view.
            /// </summary>
            public class En_Player_Schedule_WorkingHours : Player_ScheduleScope.Player_Schedule_WorkingHoursScope
            {
                public override string Today { get; } = "Today";
                public override string NowPlaying { get; } = "Now Playing";
                public override string Active { get; } = "Active";
                public override string Closed { get; } = "Closed";
                public override string Standby { get; } = "Standby";
            }
            /// <summary>
            /// Weekday, WeekdayName and WeekdayLetter use the same seven property names. One day
            /// key selects the short, full or single-letter form by section.
            /// </summary>
            public class En_Player_Schedule_Weekday : Player_ScheduleScope.Player_Schedule_WeekdayScope
            {
                public override string Mon { get; } = "Mon";
                public override string Tue { get; } = "Tue";
                public override string Wed { get; } = "Wed";
                public override string Thu { get; } = "Thu";
                public override string Fri { get; } = "Fri";
                public override string Sat { get; } = "Sat";
                public override string Sun { get; } = "Sun";
            }
            public class En_Player_Schedule_WeekdayName : Player_ScheduleScope.Player_Schedule_WeekdayNameScope
            {
                public override string Mon { get; } = "Monday";
                public override string Tue { get; } = "Tuesday";
                public override string Wed { get; } = "Wednesday";
                public override string Thu { get; } = "Thursday";
                public override string Fri { get; } = "Friday";
                public override string Sat { get; } = "Saturday";
                public override string Sun { get; } = "Sunday";
            }
            /// <summary>
            /// The letters repeat: T for Tue and Thu, S for Sat and Sun. A letter alone does not
            /// identify a day, so use the property name as the key.
            /// </summary>
            public class En_Player_Schedule_WeekdayLetter : Player_ScheduleScope.Player_Schedule_WeekdayLetterScope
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
            /// Three-letter month abbreviations. May is the full name, since it is already three
            /// letters.
            /// </summary>
            public class En_Player_Schedule_Months : Player_ScheduleScope.Player_Schedule_MonthsScope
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
            /// StopFormat and ResumeFormat take a minute count and a time text. 5 and "12:25" give
            /// "Stop music: 5 min before (12:25)".
            /// </summary>
            public class En_Player_Schedule_Prayer : Player_ScheduleScope.Player_Schedule_PrayerScope
            {
                public override string Title { get; } = "Prayer Times";
                /// <summary>
                /// Header is written in capitals in the text itself, like the playback badges.
                /// </summary>
                public override string Header { get; } = "PRAYER SCHEDULE";
                public override string RowLabel { get; } = "Adhan";
                public override string StopFormat { get; } = "Stop music: {0} min before ({1})";
                public override string ResumeFormat { get; } = "Resume music: {0} min after ({1})";
            }
            /// <summary>
            /// English transliterations of the five daily prayer names. The activity and floating
            /// templates take these as their {0}.
            /// </summary>
            public class En_Player_Schedule_PrayerNames : Player_ScheduleScope.Player_Schedule_PrayerNamesScope
            {
                public override string Fajr { get; } = "Fajr";
                public override string Dhuhr { get; } = "Dhuhr";
                public override string Asr { get; } = "Asr";
                public override string Maghrib { get; } = "Maghrib";
                public override string Isha { get; } = "Isha";
            }
            /// <summary>
            /// Titles and empty states for today's schedule on the home view.
            /// </summary>
            public class En_Player_Schedule_Home : Player_ScheduleScope.Player_Schedule_HomeScope
            {
                public override string TodayScheduleTitle { get; } = "Today's Schedule";
                public override string TodayScheduleEmptyTitle { get; } = "No schedule blocks today";
                public override string TodayScheduleEmptyBody { get; } = "Blocks will appear here once a schedule is added.";
                public override string NoScheduleToday { get; } = "No schedule today";
            }
            public class En_Player_Schedule_Hero : Player_ScheduleScope.Player_Schedule_HeroScope
            {
                /// <summary>
                /// MusicStartsAt and InTimeRemaining take a time text and a remaining-time text,
                /// despite having no Format suffix.
                /// </summary>
                public override string MusicStartsAt { get; } = "Music starts at {0}";
                public override string InTimeRemaining { get; } = "in {0}";
                public override string QuietHours { get; } = "Quiet hours";
                public override string NoMoreToday { get; } = "No more schedules today";
                public override string NextBroadcastTitle { get; } = "Next broadcast";
                /// <summary>
                /// Three arguments, for example a name, a time and a zone. NextBroadcastTimeFormat
                /// drops the last one.
                /// </summary>
                public override string NextBroadcastFormat { get; } = "{0} at {1} · {2}";
                public override string NextBroadcastTimeFormat { get; } = "{0} at {1}";
            }
        }
        /// <summary>
        /// The Shell area sets its own Title directly and also exposes eight sections for app-wide
        /// chrome: common words, tabs, reconnect overlay, toasts, menus and settings.
        /// </summary>
        public class En_Player_Shell : Player_ShellScope
        {
            /// <summary>
            /// Same text as TrayMenu.Tooltip, but a separate property, so each can be changed
            /// alone.
            /// </summary>
            public override string Title { get; } = "FenvaLin Player";

            public override Player_ShellScope.Player_Shell_CommonScope Common { get; } = new En_Player_Shell_Common();
            public override Player_ShellScope.Player_Shell_TabsScope Tabs { get; } = new En_Player_Shell_Tabs();
            public override Player_ShellScope.Player_Shell_ShellScope Shell { get; } = new En_Player_Shell_Shell();
            public override Player_ShellScope.Player_Shell_ReconnectScope Reconnect { get; } = new En_Player_Shell_Reconnect();
            public override Player_ShellScope.Player_Shell_ToastsScope Toasts { get; } = new En_Player_Shell_Toasts();
            public override Player_ShellScope.Player_Shell_MenuBarScope MenuBar { get; } = new En_Player_Shell_MenuBar();
            public override Player_ShellScope.Player_Shell_TrayMenuScope TrayMenu { get; } = new En_Player_Shell_TrayMenu();
            public override Player_ShellScope.Player_Shell_SettingsScope Settings { get; } = new En_Player_Shell_Settings();

            public class En_Player_Shell_Common : Player_ShellScope.Player_Shell_CommonScope
            {
                /// <summary>
                /// Common words shared across views. Prev and Next have the arrow character written
                /// into the text.
                /// </summary>
                public override string Loading { get; } = "Loading…";
                public override string Unknown { get; } = "Unknown";
                public override string Zone { get; } = "Zone";
                public override string Close { get; } = "Close";
                public override string Tomorrow { get; } = "Tomorrow";
                public override string Prev { get; } = "← Prev";
                public override string Next { get; } = "Next →";
            }
            /// <summary>
            /// Tab names. Several strings elsewhere name these tabs in their own text: Downloads,
            /// System and Now Playing.
            /// </summary>
            public class En_Player_Shell_Tabs : Player_ShellScope.Player_Shell_TabsScope
            {
                public override string NowPlaying { get; } = "Now Playing";
                public override string Schedule { get; } = "Schedule";
                public override string Downloads { get; } = "Downloads";
                public override string Activity { get; } = "Activity";
                public override string System { get; } = "System";
            }
            public class En_Player_Shell_Shell : Player_ShellScope.Player_Shell_ShellScope
            {
                public override string PairedBadge { get; } = "Paired";
                /// <summary>
                /// The header's connection banner, sync label and manual-sync tooltip.
                /// </summary>
                public override string ConnectionLost { get; } = "Connection lost. Reconnecting…";
                public override string LastSyncLabel { get; } = "Last sync:";
                public override string SyncTooltip { get; } = "Manual sync";
            }
            /// <summary>
            /// Title/Text pairs for each phase of the reconnect overlay: show, retrying, failed,
            /// paused and resume failed. Retry, Resume and Reload are its buttons.
            /// </summary>
            public class En_Player_Shell_Reconnect : Player_ShellScope.Player_Shell_ReconnectScope
            {
                public override string ShowTitle { get; } = "Reconnecting…";
                public override string ShowText { get; } = "The connection to the player dropped. Trying to restore it now.";
                public override string RetryingTitle { get; } = "Still reconnecting";
                /// <summary>
                /// Takes a number of seconds, so 5 gives "Next attempt in 5 s."
                /// </summary>
                public override string RetryingText { get; } = "Couldn't reach the player. Next attempt in {0} s.";
                public override string FailedTitle { get; } = "Couldn't reconnect";
                public override string FailedText { get; } = "The player isn't responding. Try again, or reload the page.";
                public override string AutoReloadHint { get; } = "The page reloads by itself once the player is back.";
                public override string PausedTitle { get; } = "Session paused";
                public override string PausedText { get; } = "The player paused this session while it was idle. Resume to continue where you left off.";
                public override string ResumeFailedTitle { get; } = "Couldn't resume the session";
                public override string ResumeFailedText { get; } = "The session is no longer available. Reload the page to continue.";
                public override string Retry { get; } = "Retry";
                public override string Resume { get; } = "Resume";
                public override string Reload { get; } = "Reload";
            }
            public class En_Player_Shell_Toasts : Player_ShellScope.Player_Shell_ToastsScope
            {
                /// <summary>
                /// The single toast shown after the pairing code is copied.
                /// </summary>
                public override string CodeCopied { get; } = "Code copied!";
            }
            /// <summary>
            /// About, Hide and Quit each take an application name as {0}. HideOthers and ShowAll
            /// take no argument.
            /// </summary>
            public class En_Player_Shell_MenuBar : Player_ShellScope.Player_Shell_MenuBarScope
            {
                public override string About { get; } = "About {0}";
                public override string Hide { get; } = "Hide {0}";
                public override string HideOthers { get; } = "Hide Others";
                public override string ShowAll { get; } = "Show All";
                public override string Quit { get; } = "Quit {0}";
            }
            public class En_Player_Shell_TrayMenu : Player_ShellScope.Player_Shell_TrayMenuScope
            {
                /// <summary>
                /// The tray menu's tooltip and two menu items.
                /// </summary>
                public override string Tooltip { get; } = "FenvaLin Player";
                public override string Open { get; } = "Open";
                public override string Quit { get; } = "Quit";
            }
            /// <summary>
            /// Labels for the settings panel: theme choices and start-at-login.
            /// </summary>
            public class En_Player_Shell_Settings : Player_ShellScope.Player_Shell_SettingsScope
            {
                public override string Title { get; } = "Settings";
                public override string Theme { get; } = "Appearance";
                public override string ThemeDark { get; } = "Dark";
                public override string ThemeLight { get; } = "Light";
                public override string ThemeSystem { get; } = "System";
                public override string Autostart { get; } = "Start when the computer starts";
                public override string AutostartHint { get; } = "Player opens in the background and playback resumes on its own.";
            }
        }
        /// <summary>
        /// The Sync area has four sections: connection words, the Downloads page, relative-time
        /// templates and sync event titles.
        /// </summary>
        public class En_Player_Sync : Player_SyncScope
        {
            public override Player_SyncScope.Player_Sync_ConnectionScope Connection { get; } = new En_Player_Sync_Connection();
            public override Player_SyncScope.Player_Sync_DownloadsScope Downloads { get; } = new En_Player_Sync_Downloads();
            public override Player_SyncScope.Player_Sync_TimeAgoScope TimeAgo { get; } = new En_Player_Sync_TimeAgo();
            public override Player_SyncScope.Player_Sync_ActivityScope Activity { get; } = new En_Player_Sync_Activity();

            public class En_Player_Sync_Connection : Player_SyncScope.Player_Sync_ConnectionScope
            {
                /// <summary>
                /// Connected and Disconnected are the only two connection words.
                /// </summary>
                public override string Connected { get; } = "Connected";
                public override string Disconnected { get; } = "Disconnected";
            }

            /// <summary>
            /// Text for the Downloads page: the hero card, summary line, progress bar, file tables
            /// and the sync table.
            /// </summary>
            public class En_Player_Sync_Downloads : Player_SyncScope.Player_Sync_DownloadsScope
            {
                public override string Title { get; } = "Downloads";
                public override string Subtitle { get; } = "Track download progress and disk usage.";
                public override string Music { get; } = "Music";
                public override string Announcements { get; } = "Announcements";
                /// <summary>
                /// DiskLow is the short form of the disk-full state. HeroDiskTitle and
                /// HeroDiskDescFormat are the long form.
                /// </summary>
                public override string DiskLow { get; } = "Disk space critically low - downloads paused";
                public override string NoActive { get; } = "No active downloads";
                public override string Complete { get; } = "Complete";
                /// <summary>
                /// Two counts with spaces around the slash, so 3 and 10 give "3 / 10 files".
                /// </summary>
                public override string FilesProgressFormat { get; } = "{0} / {1} files";
                public override string AllDownloaded { get; } = "All files downloaded";
                public override string CurrentFile { get; } = "Current file";
                public override string Total { get; } = "Total";
                public override string Speed { get; } = "Speed";
                public override string LocalSize { get; } = "Local size";
                /// <summary>
                /// TracksLocalOfFormat and FilesLocalOfFormat begin with "/" so that they can
                /// follow a separately shown number. "12" then 40 reads "12 / 40 tracks local".
                /// </summary>
                public override string TracksLocalOfFormat { get; } = "/ {0} tracks local";
                public override string UsedFormat { get; } = "{0} used";
                public override string LastSyncAgoFormat { get; } = "Last sync {0}";
                public override string None { get; } = "None";
                public override string Never { get; } = "Never";
                /// <summary>
                /// Hero card Title/Desc pairs for the active, ok, problem, disk and empty states.
                /// </summary>
                public override string HeroActiveTitle { get; } = "Downloading";
                public override string HeroActiveDesc { get; } = "Tracks for the program playing now come first, then the upcoming blocks. Playback continues uninterrupted with the tracks already downloaded.";
                public override string HeroOkTitle { get; } = "All files ready";
                public override string HeroOkDesc { get; } = "Every track and announcement in the program is on this device. Playback is not affected if the internet drops.";
                public override string HeroProblemTitleFormat { get; } = "{0} files could not be downloaded";
                public override string HeroProblemDesc { get; } = "Playback continues with the downloaded files. These files have used up their retries; they are tried again when the content is updated or the player restarts.";
                public override string HeroDiskTitle { get; } = "Download paused";
                /// <summary>
                /// Takes the free space and the required space as ready-made size texts, so unit
                /// formatting is done by the caller.
                /// </summary>
                public override string HeroDiskDescFormat { get; } = "{0} of disk space is left; downloading needs at least {1}. It resumes by itself once space is freed. Playback continues with the downloaded files.";
                public override string HeroEmptyTitle { get; } = "Nothing to download yet";
                public override string HeroEmptyDesc { get; } = "Files land here once a program is assigned from the management panel.";
                /// <summary>
                /// 42 gives "42%".
                /// </summary>
                public override string PercentFormat { get; } = "{0}%";
                /// <summary>
                /// Summary templates take a ready count as {0}. The active and problem forms also
                /// take a file count as {1}.
                /// </summary>
                public override string SummaryActiveFormat { get; } = "{0} ready · {1} files left";
                public override string SummaryOkFormat { get; } = "{0} ready · All files local";
                public override string SummaryProblemFormat { get; } = "{0} ready · {1} files failed";
                public override string SummaryDiskFormat { get; } = "{0} · Disk full";
                /// <summary>
                /// Bar labels. BarLeftEtaFormat adds an ETA text, for example from the Eta
                /// templates below.
                /// </summary>
                public override string BarDoneFormat { get; } = "{0} / {1} downloaded";
                public override string BarLeftFormat { get; } = "{0} left";
                public override string BarLeftEtaFormat { get; } = "{0} left · about {1}";
                /// <summary>
                /// ETA forms. The hour form takes hours and minutes, so 1 and 5 give "~1 h 5 min".
                /// </summary>
                public override string EtaSecondsFormat { get; } = "~{0} s";
                public override string EtaMinutesFormat { get; } = "~{0} min";
                public override string EtaHoursFormat { get; } = "~{0} h {1} min";
                public override string FilesLocalFormat { get; } = "{0} files local";
                public override string SpeedFormat { get; } = "Speed {0}";
                public override string FreeDiskFormat { get; } = "Free space {0}";
                public override string LastDownloadedFormat { get; } = "Last downloaded {0}";
                public override string NowDownloading { get; } = "Downloading now";
                public override string NowDownloadingSubFormat { get; } = "{0} · {1}";
                /// <summary>
                /// Three arguments: downloaded size, total size and a third value, each inserted as
                /// given.
                /// </summary>
                public override string NowDownloadingBytesFormat { get; } = "{0} / {1} · {2}";
                public override string AnnouncementKind { get; } = "Announcement";
                public override string FilesLocalOfFormat { get; } = "/ {0} files local";
                /// <summary>
                /// Legend templates that take a count or size after the state word: Local,
                /// Downloading, Waiting, Failed.
                /// </summary>
                public override string LegendLocalFormat { get; } = "Local {0}";
                public override string LegendDownloadingFormat { get; } = "Downloading {0}";
                public override string LegendWaitingFormat { get; } = "Waiting {0}";
                public override string LegendFailedFormat { get; } = "Failed {0}";
                public override string LocalOfSizeFormat { get; } = "{0} / {1}";
                public override string Remaining { get; } = "Remaining";
                public override string Failed { get; } = "Failed";
                public override string LastDownloaded { get; } = "Last downloaded";
                /// <summary>
                /// Both take a count and a size, so 5 and "120 MB" give "5 tracks · 120 MB".
                /// </summary>
                public override string RemainingTracksFormat { get; } = "{0} tracks · {1}";
                public override string RemainingFilesFormat { get; } = "{0} files · {1}";
                public override string FailedCountFormat { get; } = "{0} files";
                public override string AnnouncementsPlannedFormat { get; } = "{0} announcements planned";
                public override string FilesTitle { get; } = "Files";
                public override string TabQueue { get; } = "Queue";
                public override string TabDone { get; } = "Done";
                public override string TabFailed { get; } = "Failed";
                /// <summary>
                /// Column headers for the file tables. Not every tab uses every column.
                /// </summary>
                public override string ColFile { get; } = "File";
                public override string ColSize { get; } = "Size";
                public override string ColWhy { get; } = "Why now";
                public override string ColStatus { get; } = "Status";
                public override string ColSource { get; } = "Source";
                public override string ColDownloaded { get; } = "Downloaded";
                public override string ColAttempts { get; } = "Attempts";
                public override string ColReason { get; } = "Reason";
                /// <summary>
                /// The Why strings explain why a file is queued. WhyNow and WhyAnnouncementNow put
                /// current content first.
                /// </summary>
                public override string WhyNow { get; } = "Program playing now";
                public override string WhyAnnouncementNow { get; } = "Announcement active now";
                public override string WhyQueued { get; } = "Queued";
                /// <summary>
                /// Retry counters with attempt and limit. 2 and 5 give "Retrying (2/5)". The Reason
                /// form adds a reason after " · ", and the NoLimit form takes only the reason.
                /// </summary>
                public override string WhyRetryFormat { get; } = "Retrying ({0}/{1})";
                public override string WhyRetryReasonFormat { get; } = "Retrying ({0}/{1}) · {2}";
                public override string WhyRetryNoLimitFormat { get; } = "Retrying · {0}";
                /// <summary>
                /// Day-relative templates that take a time text, so "09:15" gives "Today 09:15".
                /// </summary>
                public override string TodayAtFormat { get; } = "Today {0}";
                public override string YesterdayAtFormat { get; } = "Yesterday {0}";
                public override string TomorrowAtFormat { get; } = "Tomorrow {0}";
                /// <summary>
                /// Takes a queue position, so 4 gives "Queued · #4".
                /// </summary>
                public override string StatusQueuedFormat { get; } = "Queued · #{0}";
                public override string StatusPaused { get; } = "Paused";
                /// <summary>
                /// Attempt count out of the limit, so 3 and 5 give "3 / 5 attempts".
                /// </summary>
                public override string AttemptsFormat { get; } = "{0} / {1} attempts";
                /// <summary>
                /// Failure reason labels. FailureOther is the general label that is not tied to a
                /// specific cause.
                /// </summary>
                public override string FailureNotFound { get; } = "Not found on server";
                public override string FailureSizeMismatch { get; } = "File size does not match";
                public override string FailureNoSource { get; } = "No source address";
                public override string FailureStalled { get; } = "Server not responding";
                public override string FailureConnectionLost { get; } = "Connection lost";
                public override string FailureServerError { get; } = "Server returned an error";
                public override string FailureOther { get; } = "Could not download";
                /// <summary>
                /// Each tab has an Empty and a Foot string: Queue, Done, Failed and, further down,
                /// All.
                /// </summary>
                public override string QueueEmpty { get; } = "Queue is empty. New content appears here in order.";
                public override string DoneEmpty { get; } = "No files downloaded yet.";
                public override string FailedEmpty { get; } = "No failed files.";
                public override string QueueFoot { get; } = "Ordered by play time: the program playing now first, then the upcoming blocks.";
                public override string DoneFoot { get; } = "Newest first.";
                public override string FailedFoot { get; } = "A file out of retries re-enters the queue when the content is updated or the player restarts.";
                /// <summary>
                /// NowNext and NowStarting are the labels for the "downloading now" card before a
                /// file is active.
                /// </summary>
                public override string NowNext { get; } = "Up next";
                public override string NowStarting { get; } = "Starting…";
                public override string TabAll { get; } = "All";
                public override string ColDetail { get; } = "Detail";
                public override string AllEmpty { get; } = "No files yet.";
                public override string AllFoot { get; } = "Files downloading and failed first, then the queue, downloaded files last.";
                /// <summary>
                /// Pager button labels.
                /// </summary>
                public override string PagePrevious { get; } = "Previous page";
                public override string PageNext { get; } = "Next page";
                /// <summary>
                /// The sync table: panel change time against applied time, with three overall
                /// states.
                /// </summary>
                public override string SyncTitle { get; } = "Sync";
                public override string SyncMeta { get; } = "Did the change made in the panel reach this device?";
                public override string ColPanelChanged { get; } = "Changed in panel";
                public override string ColApplied { get; } = "Applied on this device";
                public override string SyncUpToDate { get; } = "Up to date";
                public override string SyncFailed { get; } = "Last change could not be applied";
                public override string SyncNone { get; } = "No changes";
                /// <summary>
                /// Each of these templates takes a time text.
                /// </summary>
                public override string SyncFailedAtFormat { get; } = "Last tried {0}";
                public override string SyncPanelChangedFormat { get; } = "Changed in panel: {0}";
                public override string SyncAppliedFormat { get; } = "Applied: {0}";
                /// <summary>
                /// Labels for the kind of data a sync row refers to.
                /// </summary>
                public override string SourceSchedule { get; } = "Schedule";
                public override string SourceHours { get; } = "Working hours";
                public override string SourcePrayer { get; } = "Prayer times";
                public override string SourceTimeZone { get; } = "Time zone";
                public override string SourceZones { get; } = "Zones";
            }

            /// <summary>
            /// Relative-time templates. MinFormat has a space before "min", while HourFormat and
            /// DayFormat do not: 5 gives "5 min ago" and 3 gives "3h ago".
            /// </summary>
            public class En_Player_Sync_TimeAgo : Player_SyncScope.Player_Sync_TimeAgoScope
            {
                public override string JustNow { get; } = "Just now";
                public override string MinFormat { get; } = "{0} min ago";
                public override string HourFormat { get; } = "{0}h ago";
                public override string DayFormat { get; } = "{0}d ago";
            }

            /// <summary>
            /// Feed titles for each kind of synced data. They are fixed strings with no count.
            /// </summary>
            public class En_Player_Sync_Activity : Player_SyncScope.Player_Sync_ActivityScope
            {
                public override string ScheduleSyncTitle { get; } = "Schedule updated";
                public override string AnnouncementsSyncTitle { get; } = "Announcements updated";
                public override string HoursSyncTitle { get; } = "Working hours updated";
                public override string PrayerSyncTitle { get; } = "Prayer times updated";
            }
        }
        /// <summary>
        /// The Update area nests three levels deep. Its section types are reached through
        /// Player_UpdateScope.Player_Update_UpdateScope.
        /// </summary>
        public class En_Player_Update : Player_UpdateScope
        {
            public override Player_UpdateScope.Player_Update_UpdateScope Update { get; } = new En_Player_Update_Update();

            public class En_Player_Update_Update : Player_UpdateScope.Player_Update_UpdateScope
            {
                public override Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_BannerScope Banner { get; } = new En_Player_Update_Update_Banner();
                public override Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_ConfirmScope Confirm { get; } = new En_Player_Update_Update_Confirm();
                /// <summary>
                /// Download is a plain string property placed among the section properties of this
                /// scope.
                /// </summary>
                public override string Download { get; } = "Download";
                public override Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_MacScope Mac { get; } = new En_Player_Update_Update_Mac();
                public override Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_NotesScope Notes { get; } = new En_Player_Update_Update_Notes();
                public override Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_SystemScope System { get; } = new En_Player_Update_Update_System();
                public override Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_TrayScope Tray { get; } = new En_Player_Update_Update_Tray();

                public class En_Player_Update_Update_Banner : Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_BannerScope
                {
                    /// <summary>
                    /// Takes a version text, and Notes.TitleFormat takes the same kind of value.
                    /// DownloadingFormat takes the version and a percent number, and 40 shows as
                    /// "40%".
                    /// </summary>
                    public override string TitleFormat { get; } = "New version {0} is ready";
                    public override string Desc { get; } = "Includes small improvements and fixes.";
                    public override string ViewNotes { get; } = "View notes";
                    public override string Update { get; } = "Update";
                    public override string Later { get; } = "Later";
                    /// <summary>
                    /// The 24 hours is plain text, not a value read from anywhere.
                    /// </summary>
                    public override string LaterHint { get; } = "Won't ask again for 24 hours.";
                    public override string DownloadingFormat { get; } = "Downloading version {0} · {1}%";
                    /// <summary>
                    /// Takes a size text after "about".
                    /// </summary>
                    public override string SizeFormat { get; } = "about {0}";
                    public override string Cancel { get; } = "Cancel";
                    /// <summary>
                    /// Restarting uses three periods, while most other strings in this file use the
                    /// single "…" character.
                    /// </summary>
                    public override string Restarting { get; } = "Update ready, restarting...";
                    /// <summary>
                    /// {0} is inserted after "reopen on", so it should be a ready-made text.
                    /// </summary>
                    public override string RestartingDescFormat { get; } = "Player will reopen on {0} in a few seconds.";
                    /// <summary>
                    /// Error and ErrorDesc are the failure pair. Retry is the button shown with
                    /// them.
                    /// </summary>
                    public override string Error { get; } = "Update could not be downloaded";
                    public override string ErrorDesc { get; } = "The connection dropped or the server could not be reached.";
                    public override string Retry { get; } = "Retry";
                }
                public class En_Player_Update_Update_Confirm : Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_ConfirmScope
                {
                    /// <summary>
                    /// The confirmation dialog. The 30 seconds in Body is plain text.
                    /// </summary>
                    public override string Title { get; } = "Update may interrupt playback";
                    public override string Body { get; } = "The update will pause playback for about 30 seconds. Continue now?";
                    public override string Cancel { get; } = "Cancel";
                    public override string Proceed { get; } = "Update";
                }
                public class En_Player_Update_Update_Mac : Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_MacScope
                {
                    /// <summary>
                    /// A fixed hint for the Mac install path.
                    /// </summary>
                    public override string Hint { get; } = "After you download and install it, the player reopens itself.";
                }
                public class En_Player_Update_Update_Notes : Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_NotesScope
                {
                    public override string TitleFormat { get; } = "Version {0} notes";
                    /// <summary>
                    /// Empty is the fallback text when a version has no notes.
                    /// </summary>
                    public override string Empty { get; } = "No notes were added for this version.";
                    public override string Close { get; } = "Close";
                }
                public class En_Player_Update_Update_System : Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_SystemScope
                {
                    /// <summary>
                    /// BadgeFormat takes a version text and LastCheckedFormat takes a time text.
                    /// StoreManaged is a fixed line.
                    /// </summary>
                    public override string BadgeFormat { get; } = "New: {0}";
                    public override string LastCheckedFormat { get; } = "Last checked {0}";
                    public override string StoreManaged { get; } = "Updates come from the Mac App Store";
                }
                public class En_Player_Update_Update_Tray : Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_TrayScope
                {
                    /// <summary>
                    /// Takes a version text, and the text ends with three periods.
                    /// </summary>
                    public override string ItemFormat { get; } = "Update available: {0}...";
                }
            }
        }
    }
}
