/*
 * Declares a read-only contract for player text as a tree of abstract classes, with no state and
 * no logic. The root exposes one property per area, area classes expose nested scope objects or
 * strings, and the leaves are string getters. A caller reaches a value by walking properties, for
 * example Schedule.WeekdayName.Mon, and gets whatever the implementing subclass returns. Every
 * class and property here is abstract, so a working instance needs a concrete subclass of the root
 * and of each nested class it hands out. Adding, removing or renaming any member therefore forces
 * matching changes in each implementation and in each caller that uses it.
 */
namespace FenvaLin.Player.Localization;

/// <summary>
/// Strongly-typed view of the <c>Player</c> section of the localized strings.
/// </summary>
public abstract class PlayerScope
{
    /// <summary>
    /// Each area property returns an instance of the nested abstract class of the same area
    /// declared below. The contract declares no null check, caching or lifetime rule. Whether
    /// repeated reads return the same object, or whether a value can be null, depends only on the
    /// implementing subclass.
    /// </summary>
    public abstract Player_AnnouncementScope Announcement { get; }
    public abstract Player_DeviceHealthScope DeviceHealth { get; }
    public abstract Player_LanguageScope Language { get; }
    public abstract Player_OnSiteControlScope OnSiteControl { get; }
    public abstract Player_PairingScope Pairing { get; }
    public abstract Player_PlaybackScope Playback { get; }
    public abstract Player_ScheduleScope Schedule { get; }
    public abstract Player_ShellScope Shell { get; }
    public abstract Player_SyncScope Sync { get; }
    public abstract Player_UpdateScope Update { get; }

    /// <summary>
    /// Holds a single nested scope that has the same short name as its parent, so callers write
    /// Announcement.Announcement.X. The duplicated name is part of the public path, and flattening
    /// it would break every caller that uses the two-step form.
    /// </summary>
    public abstract class Player_AnnouncementScope
    {
        public abstract Player_Announcement_AnnouncementScope Announcement { get; }

        /// <summary>
        /// Every member here is a plain string getter. None of them takes arguments, so any value
        /// that a caller places into the text is substituted outside this contract.
        /// </summary>
        public abstract class Player_Announcement_AnnouncementScope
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
            /// <summary>
            /// FilesCountFormat and FilesCountOneFormat are two independent members. No code here
            /// chooses between them, so any choice by count happens at the call site. Removing
            /// either one leaves callers that still read it unable to compile.
            /// </summary>
            public abstract string FilesCountFormat { get; }
            public abstract string FilesCountOneFormat { get; }
            public abstract string TrackFallbackFormat { get; }
            public abstract string DateRange { get; }
            public abstract string NoExpiry { get; }
            public abstract string PlayingNow { get; }
            /// <summary>
            /// InOneMin and InMinFormat are separate getters, and nothing here relates them to a
            /// minute value. If a caller shows a countdown, that caller must decide which getter to
            /// read for a given count of minutes.
            /// </summary>
            public abstract string InOneMin { get; }
            public abstract string InMinFormat { get; }
            public abstract string AtTimeFormat { get; }
            /// <summary>
            /// AllZones is also declared on the DeviceHealth Activity scope. The two are distinct
            /// abstract members, so each implementation supplies both, and changing one value has
            /// no effect on the other.
            /// </summary>
            public abstract string AllZones { get; }
            public abstract string AnnouncementFallback { get; }
            public abstract string TodayNoneScheduled { get; }
            public abstract string TodayCountFormat { get; }
            public abstract string NextPillFormat { get; }
            public abstract string NoInterval { get; }
            public abstract string NoTicksLeft { get; }
            public abstract string NoOccurrence { get; }
            public abstract string EmptyHint { get; }
        }
    }

    /// <summary>
    /// Groups five nested scopes behind one area property. System and Activity declare several
    /// members with identical names, among them StatusCheckingTitle, StatusConnectionDesc,
    /// StatusNoZonesTitle and StatusBlockedLocationDesc. Each copy is a separate member that is
    /// overridden separately, so text can differ between the two screens even when the names match.
    /// </summary>
    public abstract class Player_DeviceHealthScope
    {
        public abstract Player_DeviceHealth_SystemScope System { get; }
        public abstract Player_DeviceHealth_ActivityScope Activity { get; }
        public abstract Player_DeviceHealth_SubscriptionScope Subscription { get; }
        public abstract Player_DeviceHealth_LocationQuotaScope LocationQuota { get; }
        public abstract Player_DeviceHealth_HeroScope Hero { get; }

        /// <summary>
        /// This is the largest leaf scope in the DeviceHealth area. Because it is abstract, an
        /// implementation must override each of its getters before an instance can exist, and a new
        /// member added here breaks each implementation until that member is overridden.
        /// </summary>
        public abstract class Player_DeviceHealth_SystemScope
        {
            public abstract string Title { get; }
            /// <summary>
            /// LastSync here and LastSyncLabel on the Shell scope are unrelated members. Nothing
            /// ties their values together.
            /// </summary>
            public abstract string LastSync { get; }
            public abstract string PlayerId { get; }
            public abstract string ZoneConfigNote { get; }
            public abstract string Tenant { get; }
            public abstract string Location { get; }
            public abstract string DeviceName { get; }
            public abstract string BoundZone { get; }
            public abstract string PairDate { get; }
            public abstract string Uptime { get; }
            public abstract string ServerMqtt { get; }
            public abstract string StreamGateway { get; }
            public abstract string BrokerHost { get; }
            public abstract string AutoUpdates { get; }
            /// <summary>
            /// Unknown is also declared on the Shell Common scope. Callers choose a scope by path,
            /// and the two values are supplied independently.
            /// </summary>
            public abstract string Unknown { get; }
            /// <summary>
            /// Four units each get a singular member and a general member: days, hours, minutes and
            /// seconds. Splitting a duration into these units and choosing between the two forms
            /// both happen outside this contract, which only supplies the eight strings.
            /// </summary>
            public abstract string UptimeDaysOneFormat { get; }
            public abstract string UptimeDaysFormat { get; }
            public abstract string UptimeHoursOneFormat { get; }
            public abstract string UptimeHoursFormat { get; }
            public abstract string UptimeMinutesOneFormat { get; }
            public abstract string UptimeMinutesFormat { get; }
            public abstract string UptimeSecondsOneFormat { get; }
            public abstract string UptimeSecondsFormat { get; }
            public abstract string DefaultDevice { get; }
            public abstract string DefaultChannel { get; }
            public abstract string ThemeNoteDevice { get; }
            public abstract string ProductName { get; }
            /// <summary>
            /// The Status members come in Title and Desc pairs, plus several Format variants. No
            /// member here links a title to its description, so a caller that shows a pair has to
            /// read both getters itself.
            /// </summary>
            public abstract string StatusCheckingTitle { get; }
            public abstract string StatusCheckingDesc { get; }
            public abstract string StatusReconnectingTitle { get; }
            public abstract string StatusReconnectingDesc { get; }
            public abstract string StatusNoZonesTitle { get; }
            public abstract string StatusNoZonesDesc { get; }
            public abstract string StatusHealthyTitle { get; }
            public abstract string StatusHealthyZonesDesc { get; }
            public abstract string StatusHealthyZoneDesc { get; }
            /// <summary>
            /// StatusHealthyDoneFormat, StatusHealthyPendingFormat and
            /// StatusHealthyPendingOneFormat are three independent getters. Choosing among them by
            /// state or count is left to the caller.
            /// </summary>
            public abstract string StatusHealthyDoneFormat { get; }
            public abstract string StatusHealthyPendingFormat { get; }
            public abstract string StatusHealthyPendingOneFormat { get; }
            public abstract string StatusBlockedTitle { get; }
            public abstract string StatusBlockedSubscriptionDesc { get; }
            public abstract string StatusBlockedLocationDesc { get; }
            public abstract string StatusConnectionTitle { get; }
            public abstract string StatusConnectionDesc { get; }
            public abstract string StatusZoneSilentFormat { get; }
            public abstract string StatusDeviceMissingFormat { get; }
            public abstract string StatusZonesSilentFormat { get; }
            public abstract string StatusFilesFailedDesc { get; }
            public abstract string StatusSyncFailedTitle { get; }
            public abstract string StatusSyncFailedDesc { get; }
            /// <summary>
            /// The Check members appear in the same kinds of groups as the Status ones: a fixed
            /// label per check, plus Format and OneFormat variants for counted cases. No member
            /// here evaluates any check.
            /// </summary>
            public abstract string CheckServer { get; }
            public abstract string CheckAudio { get; }
            public abstract string CheckContent { get; }
            public abstract string CheckReading { get; }
            public abstract string CheckReconnecting { get; }
            public abstract string CheckDisconnectedFormat { get; }
            public abstract string CheckNoZones { get; }
            public abstract string CheckZonesMissingFormat { get; }
            public abstract string CheckZonesMissingOneFormat { get; }
            public abstract string CheckZonesReadyFormat { get; }
            public abstract string CheckFilesPendingFormat { get; }
            public abstract string CheckFilesPendingOneFormat { get; }
            public abstract string CheckFilesReady { get; }
            public abstract string CheckNoSync { get; }
            /// <summary>
            /// StateReady, StateNotPlaying and StateMissing are three separate labels. Mapping an
            /// actual device or zone state onto one of them happens outside this class.
            /// </summary>
            public abstract string StateReady { get; }
            public abstract string StateNotPlaying { get; }
            public abstract string StateMissing { get; }
            /// <summary>
            /// ChannelLeft and ChannelRight are two fixed labels. The contract exposes no indexer
            /// over channels, so callers pick a member by name.
            /// </summary>
            public abstract string ChannelLeft { get; }
            public abstract string ChannelRight { get; }
            public abstract string ZonesLabel { get; }
            public abstract string ZoneLabel { get; }
            public abstract string OperatingSystem { get; }
            public abstract string LocationTime { get; }
            public abstract string ThisDevice { get; }
            public abstract string ZonesAndAudio { get; }
            public abstract string AudioNote { get; }
            /// <summary>
            /// Copy and Copied are independent values. Any switch from one to the other after a
            /// copy action is performed by the caller, not here.
            /// </summary>
            public abstract string Copy { get; }
            public abstract string Copied { get; }
            public abstract string CopySupport { get; }
            public abstract string SupportTitle { get; }
            public abstract string SupportHint { get; }
            public abstract string Subtitle { get; }
            public abstract string Mqtt { get; }
            public abstract string TotalSize { get; }
        }

        /// <summary>
        /// Activity duplicates several status-style names from the System scope under the same
        /// DeviceHealth area. Both copies must be overridden separately, and a caller must use the
        /// scope path to say which copy it means.
        /// </summary>
        public abstract class Player_DeviceHealth_ActivityScope
        {
            public abstract string AnnouncementPlayedTitle { get; }
            public abstract string AppStartedTitle { get; }
            public abstract string ZonePausedTitle { get; }
            public abstract string ZoneResumedTitle { get; }
            public abstract string ConnectionLostTitle { get; }
            public abstract string AudioDeviceLostTitle { get; }
            public abstract string SyncFailedTitle { get; }
            /// <summary>
            /// DownloadsFailedFormat and DownloadsFailedOneFormat follow the same pattern as the
            /// other Format and OneFormat pairs in this file: two members and no selection logic
            /// between them.
            /// </summary>
            public abstract string DownloadsFailedFormat { get; }
            public abstract string DownloadsFailedOneFormat { get; }
            public abstract string PlaybackBlockedTitle { get; }
            public abstract string BlockSubscriptionExpired { get; }
            public abstract string BlockLocationClosed { get; }
            /// <summary>
            /// PrayerStartedTitleFormat and PrayerStartedMetaFormat are Format members, while their
            /// counterparts PrayerEndedTitle and PrayerEndedMeta are not. The contract does not
            /// make the two pairs match in shape.
            /// </summary>
            public abstract string PrayerStartedTitleFormat { get; }
            public abstract string PrayerStartedMetaFormat { get; }
            public abstract string PrayerEndedTitle { get; }
            public abstract string PrayerEndedMeta { get; }
            public abstract string PageTitle { get; }
            public abstract string FilterAll { get; }
            public abstract string FilterPlayback { get; }
            public abstract string FeedTitle { get; }
            /// <summary>
            /// Today and Yesterday are fixed labels. No date comparison exists here, so deciding
            /// which label applies to a timestamp is the caller's job.
            /// </summary>
            public abstract string Today { get; }
            public abstract string Yesterday { get; }
            /// <summary>
            /// The four short-unit members stand apart from the Uptime members on the System scope
            /// and from the Duration members further down. Overriding one set changes nothing in
            /// the others.
            /// </summary>
            public abstract string HoursShortFormat { get; }
            public abstract string MinutesShortFormat { get; }
            public abstract string DaysShortFormat { get; }
            public abstract string SecondsShortFormat { get; }
            public abstract string StatusNoRecordTitle { get; }
            public abstract string StatusNoRecordDesc { get; }
            public abstract string StatusNoProblemNowTitle { get; }
            /// <summary>
            /// The Resolved and Missed descriptions each have a general member and a One member.
            /// The count that decides between them comes from the caller.
            /// </summary>
            public abstract string StatusResolvedDescFormat { get; }
            public abstract string StatusResolvedDescOneFormat { get; }
            public abstract string StatusMissedDescFormat { get; }
            public abstract string StatusMissedDescOneFormat { get; }
            public abstract string StatusSeeFeed { get; }
            public abstract string StatusOpenTitleFormat { get; }
            public abstract string StatusOpenTitleOneFormat { get; }
            public abstract string StatusOpenZoneDescFormat { get; }
            public abstract string StatusConnectionTitle { get; }
            public abstract string StatusConnectionDesc { get; }
            public abstract string StatusBlockedSubscriptionDesc { get; }
            public abstract string StatusBlockedLocationDesc { get; }
            public abstract string StatusCheckingTitle { get; }
            public abstract string StatusCheckingDesc { get; }
            public abstract string StatusReconnectingTitle { get; }
            public abstract string StatusReconnectingDesc { get; }
            public abstract string StatusClosedDeviceTitle { get; }
            public abstract string StatusClosedDeviceDesc { get; }
            public abstract string StatusClosedOtherFormat { get; }
            public abstract string StatusNoZonesTitle { get; }
            public abstract string StatusNoZonesDesc { get; }
            public abstract string StatusNewTitle { get; }
            public abstract string StatusNewDesc { get; }
            public abstract string SinceFormat { get; }
            public abstract string BroadcastTitle { get; }
            public abstract string BroadcastMetaFormat { get; }
            public abstract string BroadcastEmpty { get; }
            public abstract string BroadcastAccessibleFormat { get; }
            /// <summary>
            /// LegendPlayed, LegendClosed and LegendProblem are three fixed legend labels. Nothing
            /// in the contract requires them to match the Filter members or the Status members.
            /// </summary>
            public abstract string LegendPlayed { get; }
            public abstract string LegendClosed { get; }
            public abstract string LegendProblem { get; }
            public abstract string TracksFormat { get; }
            public abstract string TracksOneFormat { get; }
            /// <summary>
            /// DurationHoursFormat and DurationMinutesFormat, and the Lasting pair below them, are
            /// separate getters. Splitting a span into hours or minutes happens in calling code.
            /// </summary>
            public abstract string DurationHoursFormat { get; }
            public abstract string DurationMinutesFormat { get; }
            public abstract string FilterProblems { get; }
            public abstract string FilterDevice { get; }
            public abstract string AllZones { get; }
            public abstract string TracksPlayedFormat { get; }
            public abstract string AnnouncementMissedTitle { get; }
            public abstract string AnnouncementsMissedFormat { get; }
            /// <summary>
            /// The five Miss members are independent strings. The class has no enumeration or
            /// lookup that maps a reason value to one of them, so any such mapping lives at the
            /// call site.
            /// </summary>
            public abstract string MissNoFile { get; }
            public abstract string MissFailed { get; }
            public abstract string MissZoneMuted { get; }
            public abstract string MissZonePaused { get; }
            public abstract string MissLate { get; }
            /// <summary>
            /// StateOngoing and StateResolved are two fixed labels. They are separate from the
            /// State members on the System scope even though their prefix is the same.
            /// </summary>
            public abstract string StateOngoing { get; }
            public abstract string StateResolved { get; }
            public abstract string LastingMinutesFormat { get; }
            public abstract string LastingHoursFormat { get; }
            public abstract string FeedFoot { get; }
            /// <summary>
            /// Empty members come in Title and Desc pairs, one pair each for problems, playback and
            /// all. A caller showing an empty view for a filter has to read the matching pair.
            /// </summary>
            public abstract string EmptyProblemsTitle { get; }
            public abstract string EmptyProblemsDesc { get; }
            public abstract string EmptyPlaybackTitle { get; }
            public abstract string EmptyPlaybackDesc { get; }
            public abstract string EmptyAllTitle { get; }
            public abstract string EmptyAllDesc { get; }
        }

        /// <summary>
        /// A scope with two members. ExpiredBanner here and SubscriptionExpired on the Hero scope
        /// are unrelated overrides, so the text of each is set independently.
        /// </summary>
        public abstract class Player_DeviceHealth_SubscriptionScope
        {
            public abstract string ExpiredBanner { get; }
            public abstract string ExpiredBannerHint { get; }
        }

        /// <summary>
        /// Like the Subscription scope, this one holds only a banner and its hint. Each still needs
        /// its own concrete subclass to exist at runtime.
        /// </summary>
        public abstract class Player_DeviceHealth_LocationQuotaScope
        {
            public abstract string ClosedBanner { get; }
            public abstract string ClosedBannerHint { get; }
        }

        /// <summary>
        /// A nested abstract class with a single member still needs a concrete subclass and a
        /// parent property override that returns it. This holds even though it carries only one
        /// string.
        /// </summary>
        public abstract class Player_DeviceHealth_HeroScope
        {
            public abstract string SubscriptionExpired { get; }
        }
    }

    /// <summary>
    /// Holds one nested Settings scope, so its strings are reached as Language.Settings.X. It is
    /// distinct from the Settings scope under Shell.
    /// </summary>
    public abstract class Player_LanguageScope
    {
        public abstract Player_Language_SettingsScope Settings { get; }

        /// <summary>
        /// Language inside Language.Settings is a string, while Language on the root is a scope.
        /// The repeated names resolve by position in the path.
        /// </summary>
        public abstract class Player_Language_SettingsScope
        {
            public abstract string Language { get; }
            public abstract string LanguageHint { get; }
            public abstract string LanguageSheetTitle { get; }
            public abstract string LanguageSheetNote { get; }
        }
    }

    /// <summary>
    /// Unlike most areas, this scope has no nested scopes: every member is a direct string getter,
    /// reached as OnSiteControl.X. Its size means a new implementation has the most overrides to
    /// supply here, and renaming any member breaks each caller on this path.
    /// </summary>
    public abstract class Player_OnSiteControlScope
    {
        /// <summary>
        /// Cancel is also declared on the Update Banner and Update Confirm scopes. Each copy is its
        /// own abstract member and is overridden independently.
        /// </summary>
        public abstract string Cancel { get; }
        public abstract string Working { get; }
        public abstract string PinGateTitle { get; }
        public abstract string PinPlaceholder { get; }
        public abstract string Unlock { get; }
        /// <summary>
        /// PinWrongFormat and PinLockedFormat are getters only. Any attempt count or wait time
        /// shown with them is inserted by the caller.
        /// </summary>
        public abstract string PinWrongFormat { get; }
        public abstract string PinLockedFormat { get; }
        public abstract string ZonesTitle { get; }
        public abstract string ZonesNote { get; }
        public abstract string Paused { get; }
        public abstract string Play { get; }
        public abstract string Pause { get; }
        public abstract string Volume { get; }
        public abstract string MuteMusic { get; }
        public abstract string MuteAnnouncements { get; }
        /// <summary>
        /// The PIN members cover setting, changing, removing, validation results and confirmations
        /// as separate strings. The contract holds no PIN rules or checks, and PinRule is only
        /// text.
        /// </summary>
        public abstract string PinTitle { get; }
        public abstract string SetPin { get; }
        public abstract string ChangePin { get; }
        public abstract string RemovePin { get; }
        public abstract string CurrentPin { get; }
        public abstract string NewPin { get; }
        public abstract string RepeatPin { get; }
        public abstract string PinRule { get; }
        public abstract string Save { get; }
        public abstract string RemovePinConfirm { get; }
        public abstract string PinMismatch { get; }
        public abstract string PinInvalid { get; }
        public abstract string CurrentPinWrong { get; }
        public abstract string PinSaved { get; }
        public abstract string PinRemoved { get; }
        /// <summary>
        /// Each action has separate Title, Body and Confirm members, with Sub members further down.
        /// A caller building a confirmation dialog reads all of them individually.
        /// </summary>
        public abstract string DeviceTitle { get; }
        public abstract string ConfirmPin { get; }
        public abstract string ModeTitle { get; }
        public abstract string ModeBody { get; }
        public abstract string ModeConfirm { get; }
        public abstract string UnpairTitle { get; }
        public abstract string UnpairBody { get; }
        public abstract string UnpairConfirm { get; }
        public abstract string UnpairOffline { get; }
        public abstract string UnpairRefused { get; }
        public abstract string RefreshTitle { get; }
        public abstract string RefreshBody { get; }
        public abstract string RefreshConfirm { get; }
        public abstract string FullResetTitle { get; }
        public abstract string FullResetBody { get; }
        public abstract string FullResetWarning { get; }
        public abstract string FullResetConfirm { get; }
        /// <summary>
        /// ResetOffline, RefreshDone, FullResetDone, RefreshFailed and FullResetFailed are
        /// independent outcome strings. Choosing one from an operation's result happens outside
        /// this class.
        /// </summary>
        public abstract string ResetOffline { get; }
        public abstract string RefreshDone { get; }
        public abstract string FullResetDone { get; }
        public abstract string RefreshFailed { get; }
        public abstract string FullResetFailed { get; }
        public abstract string Lock { get; }
        public abstract string LockTipLocked { get; }
        public abstract string LockTipOpen { get; }
        public abstract string LockOpenName { get; }
        public abstract string LockGateBody { get; }
        public abstract string LockPinNone { get; }
        public abstract string LockPinActive { get; }
        public abstract string CentralNote { get; }
        /// <summary>
        /// ViewGroup, ViewCards and ViewList are three fixed labels. The contract has no member
        /// that reports which view is active.
        /// </summary>
        public abstract string ViewGroup { get; }
        public abstract string ViewCards { get; }
        public abstract string ViewList { get; }
        /// <summary>
        /// The NameFormat members are separate from their plain counterparts, such as Play and
        /// PlayNameFormat. Each pair is overridden independently, so changing the visible label
        /// does not change the Format member.
        /// </summary>
        public abstract string ControlsNameFormat { get; }
        public abstract string PlayNameFormat { get; }
        public abstract string PauseNameFormat { get; }
        public abstract string MuteMusicNameFormat { get; }
        public abstract string MuteAnnouncementsNameFormat { get; }
        public abstract string VolumeNameFormat { get; }
        public abstract string NoBroadcastHint { get; }
        public abstract string PlaybackGroupFormat { get; }
        public abstract string SoundGroupFormat { get; }
        public abstract string Previous { get; }
        public abstract string Next { get; }
        public abstract string Restart { get; }
        public abstract string PreviousNameFormat { get; }
        public abstract string NextNameFormat { get; }
        public abstract string RestartNameFormat { get; }
        public abstract string PreviousTipFormat { get; }
        /// <summary>
        /// PausedSkipSuffix and WrapsSuffix are standalone strings. Joining them onto another
        /// string, and in what order, is done by the caller.
        /// </summary>
        public abstract string PausedSkipSuffix { get; }
        public abstract string WrapsSuffix { get; }
        public abstract string NextReshuffles { get; }
        public abstract string AnnouncementPlaying { get; }
        public abstract string AnnouncementSkipHint { get; }
        public abstract string StoppedSkipHint { get; }
        /// <summary>
        /// SkippingPrevious, SkippingNext and SkippingRestart have matching SkipFailed members,
        /// plus the shared SkipFailedSub. The three actions use separate members, not one
        /// parameterized string.
        /// </summary>
        public abstract string SkippingPrevious { get; }
        public abstract string SkippingNext { get; }
        public abstract string SkipFailedPrevious { get; }
        public abstract string SkipFailedNext { get; }
        public abstract string SkipFailedRestart { get; }
        public abstract string SkipFailedSub { get; }
        public abstract string SkippingRestart { get; }
        /// <summary>
        /// StepPlayingFormat, StepPausedReadyFormat and StepRestartedFormat are three separate
        /// results. The caller picks one per outcome.
        /// </summary>
        public abstract string StepPlayingFormat { get; }
        public abstract string StepPausedReadyFormat { get; }
        public abstract string StepRestartedFormat { get; }
        public abstract string AnnouncementSlotSub { get; }
        public abstract string PlaylistSwitchTitle { get; }
        public abstract string PlaylistSwitchNamedFormat { get; }
        public abstract string PlaylistSwitchWhenReady { get; }
        public abstract string RowPlanDue { get; }
        public abstract string TrackCountNameFormat { get; }
        /// <summary>
        /// The Badge members and the Strip members further down cover overlapping states under
        /// different names: playing, muted, stopped, idle and passive. Each set is overridden
        /// separately, and nothing keeps them consistent.
        /// </summary>
        public abstract string BadgePlaying { get; }
        public abstract string BadgePaused { get; }
        public abstract string BadgeStopped { get; }
        public abstract string BadgeIdle { get; }
        public abstract string BadgeMuted { get; }
        public abstract string BadgePassive { get; }
        public abstract string StripPassive { get; }
        public abstract string PassiveReason { get; }
        /// <summary>
        /// The Reason members come in Title and Sub pairs for paused, stopped and idle. A caller
        /// reads both members of a pair to show one reason.
        /// </summary>
        public abstract string ReasonPausedTitle { get; }
        public abstract string ReasonPausedSub { get; }
        public abstract string ReasonStoppedTitle { get; }
        public abstract string ReasonStoppedSub { get; }
        public abstract string ReasonIdleTitle { get; }
        public abstract string ReasonIdleSub { get; }
        public abstract string StartsAtFormat { get; }
        public abstract string StartsInFormat { get; }
        public abstract string NoProgramTitle { get; }
        public abstract string NoProgramSub { get; }
        public abstract string OutsideHoursTitle { get; }
        public abstract string OutsideHoursSub { get; }
        public abstract string OutsideHoursOpensFormat { get; }
        public abstract string StripOutsideHours { get; }
        public abstract string RowStartsAtFormat { get; }
        public abstract string RowNoBroadcastTail { get; }
        public abstract string StripPlaying { get; }
        public abstract string StripMuted { get; }
        public abstract string StripStopped { get; }
        public abstract string StripIdle { get; }
        public abstract string StripStartsFormat { get; }
        public abstract string StripNoProgram { get; }
        public abstract string NotPlayingFormat { get; }
        public abstract string ListHint { get; }
        public abstract string SelectedZone { get; }
        public abstract string NowPlayingCell { get; }
        public abstract string PlaylistCell { get; }
        public abstract string TodayCell { get; }
        public abstract string NoPlaylistNow { get; }
        public abstract string PlaylistShouldPlay { get; }
        public abstract string NoBlocksToday { get; }
        /// <summary>
        /// BlockDone, BlockNow, BlockNext, BlockPlaying and BlockInTurn are five separate labels.
        /// Deciding which one applies to a schedule block happens in calling code.
        /// </summary>
        public abstract string BlockDone { get; }
        public abstract string BlockNow { get; }
        public abstract string BlockNext { get; }
        public abstract string BlockPlaying { get; }
        public abstract string BlockInTurn { get; }
        public abstract string BlocksInTurnNote { get; }
        public abstract string LoopCaption { get; }
        public abstract string LoopListsName { get; }
        public abstract string LoopOrderNote { get; }
        public abstract string PlayingListNameFormat { get; }
        public abstract string NextFromFormat { get; }
        public abstract string NextSongFromFormat { get; }
        public abstract string LegendPlayingNow { get; }
        public abstract string LanePlayingNameFormat { get; }
        public abstract string LaneInTurnNameFormat { get; }
        /// <summary>
        /// The OnSite, Mode, Refresh, FullReset and Unpair Sub members sit at the end of the class.
        /// Their position has no effect, because members are accessed by name.
        /// </summary>
        public abstract string OnSiteTitle { get; }
        public abstract string OnSiteSub { get; }
        public abstract string OnSiteLockedTitle { get; }
        public abstract string OnSiteLockedBody { get; }
        public abstract string ModeSub { get; }
        public abstract string RefreshSub { get; }
        public abstract string FullResetSub { get; }
        public abstract string UnpairSub { get; }
    }

    /// <summary>
    /// The Pairing area contains a nested Pairing scope, so its strings are reached as
    /// Pairing.Pairing.X. Paired, Intro and System are siblings of that scope.
    /// </summary>
    public abstract class Player_PairingScope
    {
        public abstract Player_Pairing_PairingScope Pairing { get; }
        public abstract Player_Pairing_PairedScope Paired { get; }
        public abstract Player_Pairing_IntroScope Intro { get; }
        public abstract Player_Pairing_SystemScope System { get; }

        public abstract class Player_Pairing_PairingScope
        {
            public abstract string Retry { get; }
            public abstract string Success { get; }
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
            public abstract string Expired { get; }
            public abstract string RequestNewCode { get; }
            public abstract string ExpiredNote { get; }
            public abstract string Verifying { get; }
            public abstract string VerifyingCard { get; }
            public abstract string VerifyingNote { get; }
            /// <summary>
            /// Exactly three panel step members are declared. Showing a fourth step would need a
            /// new abstract member, which each implementation must then override.
            /// </summary>
            public abstract string PanelStep1 { get; }
            public abstract string PanelStep2 { get; }
            public abstract string PanelStep3 { get; }
            public abstract string GatewayLineFormat { get; }
        }

        public abstract class Player_Pairing_PairedScope
        {
            public abstract string Title { get; }
            public abstract string Body { get; }
            public abstract string Start { get; }
        }

        public abstract class Player_Pairing_IntroScope
        {
            public abstract string Skip { get; }
            public abstract string Next { get; }
            public abstract string GoToPairing { get; }
            /// <summary>
            /// The intro holds three slides as fixed Title and Body pairs. There is no slide list
            /// or count member, so callers address each slide by member name.
            /// </summary>
            public abstract string Slide1Title { get; }
            public abstract string Slide1Body { get; }
            public abstract string Slide2Title { get; }
            public abstract string Slide2Body { get; }
            public abstract string Slide3Title { get; }
            public abstract string Slide3Body { get; }
        }

        public abstract class Player_Pairing_SystemScope
        {
            /// <summary>
            /// GatewayBound, GatewayTarget and GatewayCorrupt are separate strings under
            /// Pairing.System. They do not relate to GatewayLineFormat on the Pairing.Pairing
            /// scope.
            /// </summary>
            public abstract string GatewayBound { get; }
            public abstract string GatewayTarget { get; }
            public abstract string GatewayCorrupt { get; }
        }
    }

    /// <summary>
    /// Groups five nested scopes. Hero and Home share names with scopes under the Schedule area but
    /// are distinct types, for example Player_Playback_HeroScope and Player_Schedule_HeroScope.
    /// </summary>
    public abstract class Player_PlaybackScope
    {
        public abstract Player_Playback_HeroScope Hero { get; }
        public abstract Player_Playback_NowPlayingScope NowPlaying { get; }
        public abstract Player_Playback_FloatingScope Floating { get; }
        public abstract Player_Playback_HomeScope Home { get; }
        public abstract Player_Playback_StatsScope Stats { get; }

        public abstract class Player_Playback_HeroScope
        {
            public abstract string NoZones { get; }
            public abstract string WaitingForZones { get; }
            public abstract string PlayingSmoothly { get; }
            public abstract string ZonesActive { get; }
        }

        public abstract class Player_Playback_NowPlayingScope
        {
            public abstract string NoActivePlayback { get; }
            public abstract string DeviceDisconnectedFallback { get; }
            public abstract string BpmFormat { get; }
        }

        public abstract class Player_Playback_FloatingScope
        {
            /// <summary>
            /// DeviceLostFormat, DeviceRestoredFormat and DeviceFallbackFormat are three separate
            /// getters. The caller supplies any device name and chooses which event's text to read.
            /// </summary>
            public abstract string DeviceLostFormat { get; }
            public abstract string DeviceRestoredFormat { get; }
            public abstract string DeviceFallbackFormat { get; }
            /// <summary>
            /// TrackOne and TrackMany are two members with no count logic. The caller picks one of
            /// them.
            /// </summary>
            public abstract string TrackOne { get; }
            public abstract string TrackMany { get; }
            public abstract string PrayerDuckingFormat { get; }
        }

        public abstract class Player_Playback_HomeScope
        {
            public abstract string OtherZonesTitle { get; }
            public abstract string SingleZoneNote { get; }
            public abstract string NowPlayingBadge { get; }
            public abstract string UpNextCaption { get; }
            public abstract string VolumeTagFormat { get; }
        }

        /// <summary>
        /// A scope with one member still needs its own concrete subclass and an override of Stats
        /// on the Playback implementation.
        /// </summary>
        public abstract class Player_Playback_StatsScope
        {
            public abstract string Zones { get; }
        }
    }

    /// <summary>
    /// This is the area with the most nested scopes, ten in all. It includes three weekday scopes
    /// with identical member names and a months scope, each reached by its own property.
    /// </summary>
    public abstract class Player_ScheduleScope
    {
        public abstract Player_Schedule_ScheduleScope Schedule { get; }
        public abstract Player_Schedule_WorkingHoursScope WorkingHours { get; }
        public abstract Player_Schedule_WeekdayScope Weekday { get; }
        public abstract Player_Schedule_WeekdayNameScope WeekdayName { get; }
        public abstract Player_Schedule_WeekdayLetterScope WeekdayLetter { get; }
        public abstract Player_Schedule_MonthsScope Months { get; }
        public abstract Player_Schedule_PrayerScope Prayer { get; }
        public abstract Player_Schedule_PrayerNamesScope PrayerNames { get; }
        public abstract Player_Schedule_HomeScope Home { get; }
        public abstract Player_Schedule_HeroScope Hero { get; }

        /// <summary>
        /// This is the largest leaf scope in the Schedule area, reached as Schedule.Schedule.X.
        /// Many of its members pair a fixed label with Format or One variants, with no selection
        /// logic between them.
        /// </summary>
        public abstract class Player_Schedule_ScheduleScope
        {
            public abstract string Title { get; }
            public abstract string Subtitle { get; }
            public abstract string LiveTimeline { get; }
            public abstract string TimelineMetaFormat { get; }
            public abstract string ScheduleBlocks { get; }
            public abstract string Tracks { get; }
            public abstract string WorkingHours { get; }
            public abstract string EmptyBlocks { get; }
            public abstract string NoWorkingHours { get; }
            public abstract string ZoneDividerFormat { get; }
            public abstract string BlockFallback { get; }
            public abstract string PlaylistFallback { get; }
            public abstract string Expired { get; }
            public abstract string Scheduled { get; }
            public abstract string Priority { get; }
            public abstract string Inactive { get; }
            public abstract string Indefinite { get; }
            public abstract string TracksCountFormat { get; }
            public abstract string TracksCountOneFormat { get; }
            /// <summary>
            /// AllDay, AlwaysOpen, Open24h and Open24HoursToday are four independent members.
            /// Nothing here decides which applies to a given set of hours.
            /// </summary>
            public abstract string AllDay { get; }
            public abstract string ZoneBlockCountFormat { get; }
            public abstract string ZoneBlockCountOneFormat { get; }
            public abstract string NoWorkingHoursBadge { get; }
            public abstract string NoWorkingHoursTitle { get; }
            public abstract string NoWorkingHoursHint { get; }
            public abstract string TodayHoursFormat { get; }
            public abstract string TodayClosedTitle { get; }
            public abstract string ClosedAllWeekTitle { get; }
            public abstract string ClosedAllWeekHint { get; }
            /// <summary>
            /// StatusOpen, StatusClosed, StatusBeforeOpen and StatusAfterClose are four fixed
            /// labels. The opening-hours state that selects one of them is computed elsewhere.
            /// </summary>
            public abstract string StatusOpen { get; }
            public abstract string StatusClosed { get; }
            public abstract string StatusBeforeOpen { get; }
            public abstract string StatusAfterClose { get; }
            /// <summary>
            /// This Duration trio and the DurationShort trio at the end of the class are separate
            /// sets. Each set offers hour-and-minute, hour-only and minute-only members, and the
            /// caller chooses both the set and the member.
            /// </summary>
            public abstract string DurationHourMinuteFormat { get; }
            public abstract string DurationHourFormat { get; }
            public abstract string DurationMinuteFormat { get; }
            public abstract string SyncPendingBadge { get; }
            public abstract string SyncPendingHint { get; }
            public abstract string EmptyBlocksTitle { get; }
            public abstract string EmptyBlocksHint { get; }
            /// <summary>
            /// There are four mode names, a tip for each, and a shared ModeTipFormat. Adding a mode
            /// requires a new name member and a new tip member in this contract.
            /// </summary>
            public abstract string ModeSequential { get; }
            public abstract string ModeShuffleKeep { get; }
            public abstract string ModeSequentialThenShuffle { get; }
            public abstract string ModeShuffleNew { get; }
            public abstract string ModeTipFormat { get; }
            public abstract string ModeSequentialTip { get; }
            public abstract string ModeShuffleKeepTip { get; }
            public abstract string ModeSequentialThenShuffleTip { get; }
            public abstract string ModeShuffleNewTip { get; }
            public abstract string HoursUnreadableBadge { get; }
            public abstract string HoursUnreadableTitle { get; }
            public abstract string HoursUnreadableHint { get; }
            public abstract string NowTimeFormat { get; }
            public abstract string WeekSummary { get; }
            public abstract string WeekTitle { get; }
            public abstract string AlwaysOpen { get; }
            public abstract string Open24h { get; }
            public abstract string Open24HoursToday { get; }
            public abstract string DayHoursFormat { get; }
            public abstract string ClosesInFormat { get; }
            public abstract string OpensInFormat { get; }
            public abstract string WindowClosed { get; }
            public abstract string OutOfHours { get; }
            public abstract string SilentGapLead { get; }
            public abstract string NoBroadcast { get; }
            public abstract string CurrentBlock { get; }
            public abstract string StartsOnFormat { get; }
            public abstract string EndsOnFormat { get; }
            public abstract string EmptyWindow { get; }
            public abstract string DisabledGroupFormat { get; }
            public abstract string NextDay { get; }
            public abstract string NotHeard { get; }
            public abstract string NotHeardRangesFormat { get; }
            public abstract string OutOfHoursRangesFormat { get; }
            public abstract string PausedNote { get; }
            public abstract string SayInTurnFormat { get; }
            /// <summary>
            /// NamesAnd is a standalone string. Any list joining that uses it is done by the
            /// caller.
            /// </summary>
            public abstract string NamesAnd { get; }
            public abstract string TipInTurnFormat { get; }
            public abstract string HearInTurnFormat { get; }
            public abstract string HearBothPriority { get; }
            public abstract string HearAllPriority { get; }
            /// <summary>
            /// The HearNotHeard and HearNever members each have a general and a Many variant. The
            /// caller's own count decides which one to read.
            /// </summary>
            public abstract string HearSamePlaylistFormat { get; }
            public abstract string HearNotHeardFormat { get; }
            public abstract string HearNotHeardManyFormat { get; }
            public abstract string HearNeverFormat { get; }
            public abstract string HearNeverManyFormat { get; }
            public abstract string LegendInTurn { get; }
            public abstract string LegendNotHeard { get; }
            public abstract string LaneRule { get; }
            /// <summary>
            /// Weekdays, EveryDay, EveryDayButFormat and Weekend are fixed labels. Recognizing
            /// which day pattern a schedule matches happens outside this contract.
            /// </summary>
            public abstract string Weekdays { get; }
            public abstract string EveryDay { get; }
            public abstract string EveryDayButFormat { get; }
            public abstract string Weekend { get; }
            public abstract string InTurn { get; }
            public abstract string TracksAllLocal { get; }
            public abstract string TracksNotYet { get; }
            public abstract string TracksProgressFormat { get; }
            public abstract string TracksFailedFormat { get; }
            public abstract string DurationShortHourMinuteFormat { get; }
            public abstract string DurationShortHourFormat { get; }
            public abstract string DurationShortMinuteFormat { get; }
        }

        public abstract class Player_Schedule_WorkingHoursScope
        {
            public abstract string Today { get; }
            public abstract string NowPlaying { get; }
            public abstract string Active { get; }
            public abstract string Closed { get; }
            public abstract string Standby { get; }
        }

        /// <summary>
        /// This is the first of three weekday scopes with the same seven member names, starting at
        /// Mon. None has an indexer, and System.DayOfWeek numbers Sunday as zero, so callers
        /// converting from it must map each value to a member explicitly rather than by declaration
        /// order.
        /// </summary>
        public abstract class Player_Schedule_WeekdayScope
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
        /// Has the same seven names as Weekday and WeekdayLetter but is a separate type with
        /// separate overrides. Filling one scope leaves the other two unset.
        /// </summary>
        public abstract class Player_Schedule_WeekdayNameScope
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
        /// The third set of weekday members. Its values are independent of Weekday and WeekdayName
        /// even where an implementation might derive them from those.
        /// </summary>
        public abstract class Player_Schedule_WeekdayLetterScope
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
        /// Twelve fixed month members with no indexer. DateTime.Month runs from 1 to 12, so a
        /// caller must map, for example, 3 to Mar itself.
        /// </summary>
        public abstract class Player_Schedule_MonthsScope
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
        /// StopFormat and ResumeFormat are getters only. Any time or name shown with them is
        /// inserted by the caller.
        /// </summary>
        public abstract class Player_Schedule_PrayerScope
        {
            public abstract string Title { get; }
            public abstract string Header { get; }
            public abstract string RowLabel { get; }
            public abstract string StopFormat { get; }
            public abstract string ResumeFormat { get; }
        }

        /// <summary>
        /// There are exactly five named members and no collection view. A caller iterating over
        /// prayers must list these five properties itself.
        /// </summary>
        public abstract class Player_Schedule_PrayerNamesScope
        {
            public abstract string Fajr { get; }
            public abstract string Dhuhr { get; }
            public abstract string Asr { get; }
            public abstract string Maghrib { get; }
            public abstract string Isha { get; }
        }

        public abstract class Player_Schedule_HomeScope
        {
            public abstract string TodayScheduleTitle { get; }
            public abstract string TodayScheduleEmptyTitle { get; }
            public abstract string TodayScheduleEmptyBody { get; }
            public abstract string NoScheduleToday { get; }
        }

        /// <summary>
        /// MusicStartsAt and InTimeRemaining are plain strings, while the NextBroadcast members
        /// include Format variants. The contract does not relate them to each other.
        /// </summary>
        public abstract class Player_Schedule_HeroScope
        {
            public abstract string MusicStartsAt { get; }
            public abstract string InTimeRemaining { get; }
            public abstract string QuietHours { get; }
            public abstract string NoMoreToday { get; }
            public abstract string NextBroadcastTitle { get; }
            public abstract string NextBroadcastFormat { get; }
            public abstract string NextBroadcastTimeFormat { get; }
        }
    }

    /// <summary>Top bar, nav, alerts and toasts.</summary>
    public abstract class Player_ShellScope
    {
        /// <summary>
        /// Title sits directly on the Shell scope beside its nested scopes. It is the only string
        /// member here, and it is reached as Shell.Title, not through a child scope.
        /// </summary>
        public abstract string Title { get; }
        public abstract Player_Shell_CommonScope Common { get; }
        public abstract Player_Shell_TabsScope Tabs { get; }
        public abstract Player_Shell_ShellScope Shell { get; }
        public abstract Player_Shell_ReconnectScope Reconnect { get; }
        public abstract Player_Shell_ToastsScope Toasts { get; }
        public abstract Player_Shell_MenuBarScope MenuBar { get; }
        public abstract Player_Shell_TrayMenuScope TrayMenu { get; }
        public abstract Player_Shell_SettingsScope Settings { get; }

        /// <summary>
        /// These are common labels held under Shell. Other scopes declare members with the same
        /// names, such as Next and Close, that are overridden separately and are not linked to
        /// these.
        /// </summary>
        public abstract class Player_Shell_CommonScope
        {
            public abstract string Loading { get; }
            public abstract string Unknown { get; }
            public abstract string Zone { get; }
            public abstract string Close { get; }
            public abstract string Tomorrow { get; }
            public abstract string Prev { get; }
            public abstract string Next { get; }
        }

        public abstract class Player_Shell_TabsScope
        {
            /// <summary>
            /// The five tab labels are fixed members. Tab order is not encoded here, because
            /// property declaration order has no effect on callers.
            /// </summary>
            public abstract string NowPlaying { get; }
            public abstract string Schedule { get; }
            public abstract string Downloads { get; }
            public abstract string Activity { get; }
            public abstract string System { get; }
        }

        public abstract class Player_Shell_ShellScope
        {
            public abstract string PairedBadge { get; }
            public abstract string ConnectionLost { get; }
            public abstract string LastSyncLabel { get; }
            public abstract string SyncTooltip { get; }
        }

        /// <summary>
        /// States come as Title and Text pairs for show, retrying, failed, paused and
        /// resume-failed, plus button labels. A caller shows a state by reading its pair.
        /// </summary>
        public abstract class Player_Shell_ReconnectScope
        {
            public abstract string ShowTitle { get; }
            public abstract string ShowText { get; }
            public abstract string RetryingTitle { get; }
            public abstract string RetryingText { get; }
            public abstract string FailedTitle { get; }
            public abstract string FailedText { get; }
            public abstract string AutoReloadHint { get; }
            public abstract string PausedTitle { get; }
            public abstract string PausedText { get; }
            public abstract string ResumeFailedTitle { get; }
            public abstract string ResumeFailedText { get; }
            public abstract string Retry { get; }
            public abstract string Resume { get; }
            public abstract string Reload { get; }
        }

        public abstract class Player_Shell_ToastsScope
        {
            public abstract string CodeCopied { get; }
        }

        public abstract class Player_Shell_MenuBarScope
        {
            /// <summary>
            /// Quit is declared here and again on TrayMenu. The two are independent overrides, so
            /// the menu bar and tray can carry different text.
            /// </summary>
            public abstract string About { get; }
            public abstract string Hide { get; }
            public abstract string HideOthers { get; }
            public abstract string ShowAll { get; }
            public abstract string Quit { get; }
        }

        public abstract class Player_Shell_TrayMenuScope
        {
            public abstract string Tooltip { get; }
            public abstract string Open { get; }
            public abstract string Quit { get; }
        }

        /// <summary>
        /// ThemeDark, ThemeLight and ThemeSystem are three separate labels. Mapping a stored theme
        /// setting onto one of them happens outside this class.
        /// </summary>
        public abstract class Player_Shell_SettingsScope
        {
            public abstract string Title { get; }
            public abstract string Theme { get; }
            public abstract string ThemeDark { get; }
            public abstract string ThemeLight { get; }
            public abstract string ThemeSystem { get; }
            public abstract string Autostart { get; }
            public abstract string AutostartHint { get; }
        }
    }

    /// <summary>
    /// Groups four nested scopes. Activity here is a different type from the Activity scope under
    /// DeviceHealth, and the two share no members.
    /// </summary>
    public abstract class Player_SyncScope
    {
        public abstract Player_Sync_ConnectionScope Connection { get; }
        public abstract Player_Sync_DownloadsScope Downloads { get; }
        public abstract Player_Sync_TimeAgoScope TimeAgo { get; }
        public abstract Player_Sync_ActivityScope Activity { get; }

        public abstract class Player_Sync_ConnectionScope
        {
            /// <summary>
            /// Connected and Disconnected are two fixed labels. The connection state that chooses
            /// between them is not part of this contract.
            /// </summary>
            public abstract string Connected { get; }
            public abstract string Disconnected { get; }
        }

        /// <summary>
        /// This is the largest leaf scope in the Sync area. Its members fall into groups by prefix:
        /// Hero, Summary, Bar, Eta, Legend, Why, Failure and column labels. Each group is read
        /// member by member, with no collection access.
        /// </summary>
        public abstract class Player_Sync_DownloadsScope
        {
            public abstract string Title { get; }
            public abstract string Subtitle { get; }
            public abstract string Music { get; }
            public abstract string Announcements { get; }
            public abstract string DiskLow { get; }
            public abstract string NoActive { get; }
            public abstract string Complete { get; }
            public abstract string FilesProgressFormat { get; }
            public abstract string AllDownloaded { get; }
            public abstract string CurrentFile { get; }
            public abstract string Total { get; }
            public abstract string Speed { get; }
            public abstract string LocalSize { get; }
            public abstract string TracksLocalOfFormat { get; }
            public abstract string UsedFormat { get; }
            public abstract string LastSyncAgoFormat { get; }
            public abstract string None { get; }
            public abstract string Never { get; }
            public abstract string HeroActiveTitle { get; }
            public abstract string HeroActiveDesc { get; }
            public abstract string HeroOkTitle { get; }
            public abstract string HeroOkDesc { get; }
            public abstract string HeroProblemTitleFormat { get; }
            public abstract string HeroProblemDesc { get; }
            public abstract string HeroDiskTitle { get; }
            public abstract string HeroDiskDescFormat { get; }
            public abstract string HeroEmptyTitle { get; }
            public abstract string HeroEmptyDesc { get; }
            public abstract string PercentFormat { get; }
            public abstract string SummaryActiveFormat { get; }
            public abstract string SummaryOkFormat { get; }
            public abstract string SummaryProblemFormat { get; }
            public abstract string SummaryDiskFormat { get; }
            public abstract string BarDoneFormat { get; }
            public abstract string BarLeftFormat { get; }
            public abstract string BarLeftEtaFormat { get; }
            /// <summary>
            /// EtaSecondsFormat, EtaMinutesFormat and EtaHoursFormat are separate getters. Choosing
            /// the unit for a remaining time, and computing that time, both happen in calling code.
            /// </summary>
            public abstract string EtaSecondsFormat { get; }
            public abstract string EtaMinutesFormat { get; }
            public abstract string EtaHoursFormat { get; }
            public abstract string FilesLocalFormat { get; }
            public abstract string SpeedFormat { get; }
            public abstract string FreeDiskFormat { get; }
            public abstract string LastDownloadedFormat { get; }
            public abstract string NowDownloading { get; }
            public abstract string NowDownloadingSubFormat { get; }
            public abstract string NowDownloadingBytesFormat { get; }
            public abstract string AnnouncementKind { get; }
            public abstract string FilesLocalOfFormat { get; }
            public abstract string LegendLocalFormat { get; }
            public abstract string LegendDownloadingFormat { get; }
            public abstract string LegendWaitingFormat { get; }
            public abstract string LegendFailedFormat { get; }
            public abstract string LocalOfSizeFormat { get; }
            public abstract string Remaining { get; }
            public abstract string Failed { get; }
            public abstract string LastDownloaded { get; }
            public abstract string RemainingTracksFormat { get; }
            public abstract string RemainingFilesFormat { get; }
            public abstract string FailedCountFormat { get; }
            public abstract string AnnouncementsPlannedFormat { get; }
            public abstract string FilesTitle { get; }
            /// <summary>
            /// TabQueue, TabDone, TabFailed and TabAll each pair with their own Empty and Foot
            /// members further down. A caller showing a tab reads the members of that tab's set.
            /// </summary>
            public abstract string TabQueue { get; }
            public abstract string TabDone { get; }
            public abstract string TabFailed { get; }
            public abstract string ColFile { get; }
            public abstract string ColSize { get; }
            public abstract string ColWhy { get; }
            public abstract string ColStatus { get; }
            public abstract string ColSource { get; }
            public abstract string ColDownloaded { get; }
            public abstract string ColAttempts { get; }
            public abstract string ColReason { get; }
            public abstract string WhyNow { get; }
            public abstract string WhyAnnouncementNow { get; }
            public abstract string WhyQueued { get; }
            /// <summary>
            /// WhyRetryFormat, WhyRetryReasonFormat and WhyRetryNoLimitFormat are independent
            /// members. Which one applies depends on retry data held by the caller.
            /// </summary>
            public abstract string WhyRetryFormat { get; }
            public abstract string WhyRetryReasonFormat { get; }
            public abstract string WhyRetryNoLimitFormat { get; }
            public abstract string TodayAtFormat { get; }
            public abstract string YesterdayAtFormat { get; }
            public abstract string TomorrowAtFormat { get; }
            public abstract string StatusQueuedFormat { get; }
            public abstract string StatusPaused { get; }
            public abstract string AttemptsFormat { get; }
            /// <summary>
            /// The seven Failure members are independent strings, with FailureOther among them.
            /// There is no lookup from an error value here, so any mapping to these members is done
            /// by the caller.
            /// </summary>
            public abstract string FailureNotFound { get; }
            public abstract string FailureSizeMismatch { get; }
            public abstract string FailureNoSource { get; }
            public abstract string FailureStalled { get; }
            public abstract string FailureConnectionLost { get; }
            public abstract string FailureServerError { get; }
            public abstract string FailureOther { get; }
            public abstract string QueueEmpty { get; }
            public abstract string DoneEmpty { get; }
            public abstract string FailedEmpty { get; }
            public abstract string QueueFoot { get; }
            public abstract string DoneFoot { get; }
            public abstract string FailedFoot { get; }
            public abstract string NowNext { get; }
            public abstract string NowStarting { get; }
            public abstract string TabAll { get; }
            public abstract string ColDetail { get; }
            public abstract string AllEmpty { get; }
            public abstract string AllFoot { get; }
            public abstract string PagePrevious { get; }
            public abstract string PageNext { get; }
            public abstract string SyncTitle { get; }
            public abstract string SyncMeta { get; }
            public abstract string ColPanelChanged { get; }
            public abstract string ColApplied { get; }
            public abstract string SyncUpToDate { get; }
            public abstract string SyncFailed { get; }
            public abstract string SyncNone { get; }
            public abstract string SyncFailedAtFormat { get; }
            public abstract string SyncPanelChangedFormat { get; }
            public abstract string SyncAppliedFormat { get; }
            /// <summary>
            /// The five Source members are fixed labels with no enumeration behind them. Adding a
            /// new source needs a new abstract member.
            /// </summary>
            public abstract string SourceSchedule { get; }
            public abstract string SourceHours { get; }
            public abstract string SourcePrayer { get; }
            public abstract string SourceTimeZone { get; }
            public abstract string SourceZones { get; }
        }

        public abstract class Player_Sync_TimeAgoScope
        {
            /// <summary>
            /// JustNow and the three unit Format members are separate getters. The elapsed time,
            /// and the cutoff at which one member gives way to the next, come from the caller.
            /// </summary>
            public abstract string JustNow { get; }
            public abstract string MinFormat { get; }
            public abstract string HourFormat { get; }
            public abstract string DayFormat { get; }
        }

        public abstract class Player_Sync_ActivityScope
        {
            public abstract string ScheduleSyncTitle { get; }
            public abstract string AnnouncementsSyncTitle { get; }
            public abstract string HoursSyncTitle { get; }
            public abstract string PrayerSyncTitle { get; }
        }
    }

    /// <summary>
    /// Holds a single nested Update scope, so its strings are reached as Update.Update.X. Banner,
    /// Confirm, Notes, System, Mac and Tray are one level further down.
    /// </summary>
    public abstract class Player_UpdateScope
    {
        public abstract Player_Update_UpdateScope Update { get; }

        public abstract class Player_Update_UpdateScope
        {
            public abstract Player_Update_Update_BannerScope Banner { get; }
            public abstract Player_Update_Update_ConfirmScope Confirm { get; }
            public abstract Player_Update_Update_NotesScope Notes { get; }
            public abstract Player_Update_Update_SystemScope System { get; }
            /// <summary>
            /// Download is a direct string member placed among the nested scope properties. It is
            /// read as Update.Update.Download, not through a child scope.
            /// </summary>
            public abstract string Download { get; }
            public abstract Player_Update_Update_MacScope Mac { get; }
            public abstract Player_Update_Update_TrayScope Tray { get; }

            public abstract class Player_Update_Update_BannerScope
            {
                public abstract string TitleFormat { get; }
                public abstract string Desc { get; }
                public abstract string ViewNotes { get; }
                /// <summary>
                /// Update here is a string on the Banner scope, read as
                /// Update.Update.Banner.Update. Its name matches the area and scope names above it
                /// only by position in the path.
                /// </summary>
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

            public abstract class Player_Update_Update_ConfirmScope
            {
                public abstract string Title { get; }
                public abstract string Body { get; }
                public abstract string Cancel { get; }
                public abstract string Proceed { get; }
            }

            public abstract class Player_Update_Update_NotesScope
            {
                public abstract string TitleFormat { get; }
                public abstract string Empty { get; }
                public abstract string Close { get; }
            }

            public abstract class Player_Update_Update_SystemScope
            {
                /// <summary>
                /// BadgeFormat and LastCheckedFormat are getters only. Any values shown with them
                /// are supplied by the caller.
                /// </summary>
                public abstract string BadgeFormat { get; }
                public abstract string LastCheckedFormat { get; }
                public abstract string StoreManaged { get; }
            }

            public abstract class Player_Update_Update_MacScope
            {
                public abstract string Hint { get; }
            }

            public abstract class Player_Update_Update_TrayScope
            {
                /// <summary>
                /// The only member of the Tray scope under Update. It is unrelated to the TrayMenu
                /// scope under Shell.
                /// </summary>
                public abstract string ItemFormat { get; }
            }
        }
    }
}
