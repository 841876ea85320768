/*
 * Supplies the Greek text of the player's interface as one tree of objects. El_Player overrides
 * each scope property of PlayerScope with an instance of a nested subclass, and every leaf is a
 * get-only string property that returns a fixed Greek literal. Auto-property initializers build
 * the whole tree when an El_Player is constructed, so one instance holds every nested scope and no
 * value changes after that. Callers read a text by walking its path, for example
 * Playback.Home.VolumeTagFormat. Keys that take values use .NET composite format syntax, with
 * positional slots written {0}, {1} and so on.
 */
using System;

namespace FenvaLin.Player.Localization
{
    /// <summary>
    /// Greek set of the player's text, derived from PlayerScope. Each scope property here is an
    /// override whose initializer runs once when El_Player is constructed, so every read of
    /// Schedule, for example, returns the same nested object for the life of the instance. A new
    /// key needs a member on the matching base scope type and an override in the matching nested
    /// class below. If that base member is abstract, leaving the override out stops this class from
    /// compiling; if it is virtual, the base value is shown instead.
    /// </summary>
    public class El_Player : PlayerScope
    {
        /// <summary>
        /// Announcement resolves to El_Player_Announcement, whose own Announcement property holds
        /// the strings, so a caller reads Announcement.Announcement.Empty and the like. The outer
        /// level only carries the nesting.
        /// </summary>
        public override PlayerScope.Player_AnnouncementScope Announcement { get; } = new El_Player_Announcement();
        public class El_Player_Announcement : PlayerScope.Player_AnnouncementScope
        {
            /// <summary>
            /// Second level of the announcement path. The object is built together with its parent
            /// and cannot be replaced afterwards, because the property is get-only.
            /// </summary>
            public override PlayerScope.Player_AnnouncementScope.Player_Announcement_AnnouncementScope Announcement { get; } = new El_Player_Announcement_Announcement();
            public class El_Player_Announcement_Announcement : PlayerScope.Player_AnnouncementScope.Player_Announcement_AnnouncementScope
            {
                /// <summary>
                /// Empty and EmptyHint form a pair for the state with no announcements: a short
                /// headline, then a sentence that points to the management panel for adding them.
                /// </summary>
                public override string Empty { get; } = "Δεν υπάρχουν ανακοινώσεις";
                public override string ScheduleHeader { get; } = "Πρόγραμμα Ανακοινώσεων";
                public override string Active { get; } = "Ενεργό";
                public override string Inactive { get; } = "Ανενεργό";
                public override string TimeWindow { get; } = "Παράθυρο Ώρας";
                public override string Interval { get; } = "Διάστημα";
                /// <summary>
                /// Composite format with one slot for the interval in minutes; 15 gives "Κάθε 15
                /// λεπτά" (every 15 minutes). Only the plural noun appears in this string.
                /// </summary>
                public override string EveryMinFormat { get; } = "Κάθε {0} λεπτά";
                public override string Next { get; } = "Επόμενο";
                public override string Tracks { get; } = "Κομμάτια";
                /// <summary>
                /// FilesCountFormat and FilesCountOneFormat differ only in the noun. The One key
                /// has the singular "αρχείο", so 1 formats as "1 αρχείο", while 4 through the other
                /// key formats as "4 αρχεία". Choosing between the two is up to the caller.
                /// </summary>
                public override string FilesCountFormat { get; } = "{0} αρχεία";
                public override string FilesCountOneFormat { get; } = "{0} αρχείο";
                /// <summary>
                /// Fallback label with one slot; 3 gives "Ήχος 3" (sound 3).
                /// </summary>
                public override string TrackFallbackFormat { get; } = "Ήχος {0}";
                public override string DateRange { get; } = "Εύρος Ημερομηνίας";
                public override string NoExpiry { get; } = "Χωρίς λήξη";
                public override string PlayingNow { get; } = "Παίζει τώρα";
                /// <summary>
                /// InOneMin is a finished phrase with no slot, because the singular "λεπτό" differs
                /// from the plural used in InMinFormat. 5 through InMinFormat reads "σε 5 λεπτά".
                /// </summary>
                public override string InOneMin { get; } = "σε 1 λεπτό";
                public override string InMinFormat { get; } = "σε {0} λεπτά";
                /// <summary>
                /// Two slots: {0} follows "στις" (at) and {1} sits inside the parentheses before
                /// "λεπτά". With "14:30" and 12 it reads "στις 14:30 (12 λεπτά)". Both arguments
                /// must be supplied, because string.Format throws FormatException when a slot index
                /// has no matching argument.
                /// </summary>
                public override string AtTimeFormat { get; } = "στις {0} ({1} λεπτά)";
                public override string AllZones { get; } = "Όλες οι ζώνες";
                public override string AnnouncementFallback { get; } = "Ανακοίνωση";
                public override string TodayNoneScheduled { get; } = "Δεν έχουν προγραμματιστεί ανακοινώσεις σήμερα";
                /// <summary>
                /// Only a plural wording exists for this count in this scope; TodayNoneScheduled
                /// covers zero as a separate sentence. For example, 3 reads "3 ανακοινώσεις
                /// προγραμματισμένες σήμερα".
                /// </summary>
                public override string TodayCountFormat { get; } = "{0} ανακοινώσεις προγραμματισμένες σήμερα";
                /// <summary>
                /// Short pill text in which the slot follows the feminine "Επόμενη" (next); "16:00"
                /// gives "Επόμενη 16:00".
                /// </summary>
                public override string NextPillFormat { get; } = "Επόμενη {0}";
                /// <summary>
                /// NoInterval, NoTicksLeft and NoOccurrence each give a different reason an
                /// announcement does not play: no interval set, nothing left to play before expiry,
                /// and no day or hours chosen.
                /// </summary>
                public override string NoInterval { get; } = "Χωρίς διάστημα, δεν παίζει";
                public override string NoTicksLeft { get; } = "Δεν παίζει έως τη λήξη";
                public override string NoOccurrence { get; } = "Χωρίς ημέρα ή ώρες, δεν παίζει";
                public override string EmptyHint { get; } = "Χρησιμοποιήστε τον πίνακα διαχείρισης για να προσθέσετε ανακοινώσεις.";
            }
        }

        /// <summary>
        /// DeviceHealth groups five scopes for the status screens: System, Activity, Subscription,
        /// LocationQuota and Hero. Each is built together with the El_Player instance.
        /// </summary>
        public override PlayerScope.Player_DeviceHealthScope DeviceHealth { get; } = new El_Player_DeviceHealth();
        public class El_Player_DeviceHealth : PlayerScope.Player_DeviceHealthScope
        {
            /// <summary>
            /// Inside El_Player_DeviceHealth and the classes nested in it, the simple name System
            /// in an expression, as in System.Math.Max, binds to this property before the System
            /// namespace. Framework calls written in those classes therefore need the
            /// global::System prefix.
            /// </summary>
            public override PlayerScope.Player_DeviceHealthScope.Player_DeviceHealth_SystemScope System { get; } = new El_Player_DeviceHealth_System();
            /// <summary>
            /// Holds the System screen text: row labels for identity and connection, uptime parts,
            /// health titles and descriptions, self-test rows and support copy.
            /// </summary>
            public class El_Player_DeviceHealth_System : PlayerScope.Player_DeviceHealthScope.Player_DeviceHealth_SystemScope
            {
                // Hub CSS persistent hub__kv / hub__status names
                public override string Title { get; } = "Σύστημα";
                public override string LastSync { get; } = "Τελευταίος Συγχρονισμός";
                /// <summary>
                /// PlayerId keeps the English word Player inside the Greek label, the same loanword
                /// the pairing and reconnect texts use.
                /// </summary>
                public override string PlayerId { get; } = "Ταυτότητα Player";
                public override string ZoneConfigNote { get; } = "Η διαμόρφωση ζωνών προέρχεται από τον πίνακα διαχείρισης";
                public override string Tenant { get; } = "Επιχείρηση";
                public override string Location { get; } = "Τοποθεσία";
                public override string DeviceName { get; } = "Όνομα συσκευής";
                public override string BoundZone { get; } = "Συνδεδεμένη ζώνη";
                public override string PairDate { get; } = "Σύζευξη σε αυτή τη συσκευή";
                public override string Uptime { get; } = "Χρόνος λειτουργίας";
                /// <summary>
                /// ServerMqtt, StreamGateway and BrokerHost keep the technical terms MQTT, Gateway
                /// and broker in Latin script, after the Greek word for server or stream.
                /// </summary>
                public override string ServerMqtt { get; } = "Διακομιστής (MQTT)";
                public override string StreamGateway { get; } = "Ροή (Gateway)";
                public override string BrokerHost { get; } = "Διακομιστής broker";
                public override string AutoUpdates { get; } = "Οι ενημερώσεις έρχονται αυτόματα";
                /// <summary>
                /// Unknown has the same Greek as Shell.Common.Unknown but is a separate literal, so
                /// changing one leaves the other as it is.
                /// </summary>
                public override string Unknown { get; } = "Άγνωστο";
                // Hub CSS formatUptime parts
                public override string UptimeDaysOneFormat { get; } = "{0} ημέρα";
                /// <summary>
                /// Uptime pieces come in singular and plural pairs for days, hours, minutes and
                /// seconds, and the One keys carry the singular noun. An uptime of 1 day and 3
                /// hours would be built from "1 ημέρα" and "3 ώρες". These strings contain no
                /// separator between the pieces.
                /// </summary>
                public override string UptimeDaysFormat { get; } = "{0} ημέρες";
                public override string UptimeHoursOneFormat { get; } = "{0} ώρα";
                public override string UptimeHoursFormat { get; } = "{0} ώρες";
                public override string UptimeMinutesOneFormat { get; } = "{0} λεπτό";
                public override string UptimeMinutesFormat { get; } = "{0} λεπτά";
                public override string UptimeSecondsOneFormat { get; } = "{0} δευτερόλεπτο";
                public override string UptimeSecondsFormat { get; } = "{0} δευτερόλεπτα";
                // Hub CSS sound setpoints
                public override string DefaultDevice { get; } = "Προεπιλογή";
                /// <summary>
                /// DefaultChannel reads "Στέρεο" (stereo). It sits beside the single-channel labels
                /// ChannelLeft and ChannelRight further down.
                /// </summary>
                public override string DefaultChannel { get; } = "Στέρεο";
                public override string ThemeNoteDevice { get; } = "Ακολουθεί το θέμα της συσκευής σας από προεπιλογή. Μπορείτε να το σταθεροποιήσετε εδώ.";
                /// <summary>
                /// ProductName stays in Latin script and untranslated inside the Greek set, unlike
                /// the labels around it.
                /// </summary>
                public override string ProductName { get; } = "FenvaLin Player Desktop";
                // Hub CSS health assessment (hubAssess)
                public override string StatusCheckingTitle { get; } = "Έλεγχος";
                /// <summary>
                /// Each health state comes as a Title and a Desc. Most Desc strings are full
                /// sentences that end with a full stop; the healthy Zones and Zone variants below
                /// end without one.
                /// </summary>
                public override string StatusCheckingDesc { get; } = "Διαβάζεται η κατάσταση σύνδεσης και μετάδοσης.";
                public override string StatusReconnectingTitle { get; } = "Επανασύνδεση";
                public override string StatusReconnectingDesc { get; } = "Η σύνδεση με τον διακομιστή διακόπηκε. Η συσκευή επανασυνδέεται μόνη της.";
                public override string StatusNoZonesTitle { get; } = "Καμία ζώνη για αναπαραγωγή";
                public override string StatusNoZonesDesc { get; } = "Καμία ενεργή ζώνη δεν έχει ανατεθεί σε αυτή τη συσκευή. Οι ζώνες ανατίθενται από τον πίνακα διαχείρισης.";
                public override string StatusHealthyTitle { get; } = "Η συσκευή είναι εντάξει";
                /// <summary>
                /// StatusHealthyZonesDesc and StatusHealthyZoneDesc give the plural and singular
                /// device wording and end without a full stop. That suits the leading {0} of the
                /// Done and Pending formats below: Pending with the singular text and 2 reads
                /// "Συνδεδεμένη με τον διακομιστή, η συσκευή ήχου έτοιμη, 2 αρχεία κατεβαίνουν."
                /// </summary>
                public override string StatusHealthyZonesDesc { get; } = "Συνδεδεμένη με τον διακομιστή, οι συσκευές ήχου έτοιμες";

                public override string StatusHealthyZoneDesc { get; } = "Συνδεδεμένη με τον διακομιστή, η συσκευή ήχου έτοιμη";
                /// <summary>
                /// Slot {0} takes the leading health sentence. The string supplies the comma and
                /// the closing full stop, so the argument should carry neither.
                /// </summary>
                public override string StatusHealthyDoneFormat { get; } = "{0}, όλα τα αρχεία κατέβηκαν.";
                public override string StatusHealthyPendingFormat { get; } = "{0}, {1} αρχεία κατεβαίνουν.";
                /// <summary>
                /// Singular counterpart of the pending format. {1} with 1 reads "1 αρχείο
                /// κατεβαίνει", while the plural key gives "αρχεία κατεβαίνουν"; {0} is the same
                /// leading sentence in both.
                /// </summary>
                public override string StatusHealthyPendingOneFormat { get; } = "{0}, {1} αρχείο κατεβαίνει.";
                /// <summary>
                /// One title covers two blocked causes. StatusBlockedSubscriptionDesc and
                /// StatusBlockedLocationDesc give the reason, an expired subscription or a closed
                /// location, and both say streaming resumes by itself.
                /// </summary>
                public override string StatusBlockedTitle { get; } = "Η μετάδοση σταμάτησε";
                public override string StatusBlockedSubscriptionDesc { get; } = "Η συνδρομή έληξε. Η μετάδοση ξεκινά μόνη της μόλις ανανεωθεί.";
                public override string StatusBlockedLocationDesc { get; } = "Η τοποθεσία είναι κλειστή. Η μετάδοση ξεκινά μόνη της μόλις ανοίξει.";
                /// <summary>
                /// StatusConnectionDesc here has a second sentence asking the user to check the
                /// device's internet connection. The Activity scope has its own shorter copy of
                /// this key, and the two are edited separately.
                /// </summary>
                public override string StatusConnectionTitle { get; } = "Χωρίς σύνδεση με τον διακομιστή";
                public override string StatusConnectionDesc { get; } = "Οι αλλαγές από τον πίνακα θα έρθουν όταν επιστρέψει η σύνδεση. Ελέγξτε τη σύνδεση της συσκευής στο διαδίκτυο.";

                /// <summary>
                /// {0} takes a zone name; "Bar" gives "Δεν βγαίνει ήχος στη ζώνη Bar".
                /// </summary>
                public override string StatusZoneSilentFormat { get; } = "Δεν βγαίνει ήχος στη ζώνη {0}";
                /// <summary>
                /// The slot follows the neuter article "Το", so the device name is read as a neuter
                /// noun. The sentence then asks the user to check that the speaker is connected and
                /// switched on.
                /// </summary>
                public override string StatusDeviceMissingFormat { get; } = "Το {0} δεν βρέθηκε. Ελέγξτε ότι το ηχείο είναι συνδεδεμένο και αναμμένο.";

                /// <summary>
                /// Unlike the single-zone format above, {0} here is a count; 3 gives "Δεν βγαίνει
                /// ήχος σε 3 ζώνες".
                /// </summary>
                public override string StatusZonesSilentFormat { get; } = "Δεν βγαίνει ήχος σε {0} ζώνες";

                /// <summary>
                /// A description with no title of its own in this scope. It says the failed files
                /// will not play while other content continues, and it points to the Downloads tab
                /// by that tab's label "Λήψεις", which matches Shell.Tabs.Downloads.
                /// </summary>
                public override string StatusFilesFailedDesc { get; } = "Αυτά τα αρχεία δεν θα παίξουν· το υπόλοιπο περιεχόμενο συνεχίζει. Λεπτομέρειες στις Λήψεις.";

                /// <summary>
                /// SyncFailed title and description. The device keeps the schedule it already has
                /// and tries again at the next sync, so the text describes a state that does not
                /// stop playback.
                /// </summary>
                public override string StatusSyncFailedTitle { get; } = "Ο τελευταίος συγχρονισμός δεν έφτασε στον διακομιστή";
                public override string StatusSyncFailedDesc { get; } = "Η συσκευή συνεχίζει με το πρόγραμμα που έχει και δοκιμάζει ξανά στον επόμενο συγχρονισμό.";
                // Hub CSS self-test rows (hubBuildStatus) and states
                public override string CheckServer { get; } = "Διακομιστής";
                /// <summary>
                /// Audio and Content follow the Server row name. CheckReading and CheckReconnecting
                /// are status words for a row that is still being read and for a link that is being
                /// restored.
                /// </summary>
                public override string CheckAudio { get; } = "Ήχος";
                public override string CheckContent { get; } = "Περιεχόμενο";
                public override string CheckReading { get; } = "Ανάγνωση";
                public override string CheckReconnecting { get; } = "Επανασύνδεση";
                /// <summary>
                /// {0} is a number of minutes followed by the abbreviation "λ"; 7 gives
                /// "Αποσυνδεδεμένη εδώ και 7 λ". The feminine participle agrees with the feminine
                /// word for device.
                /// </summary>
                public override string CheckDisconnectedFormat { get; } = "Αποσυνδεδεμένη εδώ και {0} λ";
                public override string CheckNoZones { get; } = "Χωρίς ζώνες";
                /// <summary>
                /// Zones-missing pair: the plural key ends in "ζώνες" and the One key in "ζώνη", so
                /// 1 through the One key reads "Χωρίς συσκευή σε 1 ζώνη".
                /// </summary>
                public override string CheckZonesMissingFormat { get; } = "Χωρίς συσκευή σε {0} ζώνες";
                public override string CheckZonesMissingOneFormat { get; } = "Χωρίς συσκευή σε {0} ζώνη";
                /// <summary>
                /// Plural only; 4 gives "4 ζώνες έτοιμες".
                /// </summary>
                public override string CheckZonesReadyFormat { get; } = "{0} ζώνες έτοιμες";
                public override string CheckFilesPendingFormat { get; } = "{0} αρχεία κατεβαίνουν";
                public override string CheckFilesPendingOneFormat { get; } = "{0} αρχείο κατεβαίνει";
                /// <summary>
                /// CheckFilesReady has no slot. It is the value for the content row when nothing is
                /// left to download, next to the counted pending forms above.
                /// </summary>
                public override string CheckFilesReady { get; } = "Όλα τα αρχεία έτοιμα";
                /// <summary>
                /// CheckNoSync reads "not yet" and stands alone, for a sync row that has no time to
                /// show.
                /// </summary>
                public override string CheckNoSync { get; } = "Όχι ακόμη";
                /// <summary>
                /// StateReady, StateNotPlaying and StateMissing are per-zone states. The feminine
                /// ending of Έτοιμη agrees with both ζώνη and συσκευή.
                /// </summary>
                public override string StateReady { get; } = "Έτοιμη";
                public override string StateNotPlaying { get; } = "Δεν παίζει";
                public override string StateMissing { get; } = "Χωρίς συσκευή";
                /// <summary>
                /// ChannelLeft and ChannelRight name a single output channel, the alternatives to
                /// the stereo label DefaultChannel.
                /// </summary>
                public override string ChannelLeft { get; } = "Αριστερό κανάλι";
                public override string ChannelRight { get; } = "Δεξί κανάλι";
                /// <summary>
                /// ZonesLabel and ZoneLabel are the plural and singular noun with no slot, so the
                /// caller picks one by count. OperatingSystem, LocationTime and ThisDevice after
                /// them are plain row labels.
                /// </summary>
                public override string ZonesLabel { get; } = "Ζώνες";
                public override string ZoneLabel { get; } = "Ζώνη";
                public override string OperatingSystem { get; } = "Λειτουργικό σύστημα";
                public override string LocationTime { get; } = "Ώρα τοποθεσίας";
                public override string ThisDevice { get; } = "Αυτή η συσκευή";
                public override string ZonesAndAudio { get; } = "Ζώνες και ήχος";
                /// <summary>
                /// The note quotes the DefaultDevice word "Προεπιλογή" between escaped double
                /// quotes, which appear as plain quotation marks on screen. If DefaultDevice is
                /// reworded, this note has to change with it or it names a label that no longer
                /// appears.
                /// </summary>
                public override string AudioNote { get; } = "Σε ζώνη με \"Προεπιλογή\", ο ήχος βγαίνει από την έξοδο των ρυθμίσεων συστήματος. Άλλη συσκευή επιλέγεται από τον πίνακα διαχείρισης.";
                /// <summary>
                /// Copy and Copied are the states of a copy action before and after it runs.
                /// CopySupport names copying the support details that SupportTitle and SupportHint
                /// introduce.
                /// </summary>
                public override string Copy { get; } = "Αντιγραφή";
                public override string Copied { get; } = "Αντιγράφηκε";
                public override string CopySupport { get; } = "Αντιγραφή στοιχείων";
                public override string SupportTitle { get; } = "Στοιχεία υποστήριξης";
                public override string SupportHint { get; } = "Μοιραστείτε τα αν το ζητήσει η υποστήριξη.";
                /// <summary>
                /// Subtitle joins three nouns with middle dots set off by spaces, the separator
                /// used for compound lines throughout this file.
                /// </summary>
                public override string Subtitle { get; } = "Συσκευή · σύνδεση · ρυθμίσεις";

                // fail tile (Lýseis 3.2): the server/channel labels are shared with the gateway tiles above.
                public override string Mqtt { get; } = "MQTT";

                // bottom panel: device storage usage. The resident music (a 24h pool, see docs/Desktop_Playback.md) can sit
                // far above the device's free disk, so this is what the player reserves of the machine's own storage.
                public override string TotalSize { get; } = "Συνολικό Μέγεθος";
            }

            /// <summary>
            /// Activity holds the events feed and the Status panel text. Several Status keys repeat
            /// text from the System scope word for word as separate literals, so changing one copy
            /// leaves the other screen with the old wording.
            /// </summary>
            public override PlayerScope.Player_DeviceHealthScope.Player_DeviceHealth_ActivityScope Activity { get; } = new El_Player_DeviceHealth_Activity();
            /// <summary>
            /// Event titles without slots come first. Pause reasons, prayer entries, page labels,
            /// Status panel wording, the broadcast meter and the events feed entries follow, each a
            /// fixed literal.
            /// </summary>
            public class El_Player_DeviceHealth_Activity : PlayerScope.Player_DeviceHealthScope.Player_DeviceHealth_ActivityScope
            {
                // Lýseis 3.2 events feed, one copy line per kind (a new kind to record is a new line here).
                public override string AnnouncementPlayedTitle { get; } = "Η ανακοίνωση παίχτηκε";
                /// <summary>
                /// Titles in this group are whole past-tense sentences with no slot. The counted
                /// download failure just below is the only one in the group that needs an argument.
                /// </summary>
                public override string AppStartedTitle { get; } = "Η εφαρμογή ξεκίνησε";
                public override string ZonePausedTitle { get; } = "Η ζώνη σε παύση";
                public override string ZoneResumedTitle { get; } = "Η ζώνη συνεχίστηκε";
                public override string ConnectionLostTitle { get; } = "Η σύνδεση με τον διακομιστή χάθηκε";
                public override string AudioDeviceLostTitle { get; } = "Η συσκευή ήχου δεν βρέθηκε";
                public override string SyncFailedTitle { get; } = "Ο συγχρονισμός απέτυχε";
                /// <summary>
                /// DownloadsFailed pair. {0} is the count, and the One key switches both noun and
                /// verb to the singular ("αρχείο δεν λήφθηκε"), so a count of 1 reads correctly
                /// only through that key.
                /// </summary>
                public override string DownloadsFailedFormat { get; } = "{0} αρχεία δεν λήφθηκαν";
                public override string DownloadsFailedOneFormat { get; } = "{0} αρχείο δεν λήφθηκε";
                public override string PlaybackBlockedTitle { get; } = "Η αναπαραγωγή σταμάτησε";
                // pause_reason options, both written on the server side (updateTenan.go / enforceTenantLimits), see ON_SITE_CONTROL.md.
                public override string BlockSubscriptionExpired { get; } = "Η συνδρομή έληξε";
                /// <summary>
                /// BlockLocationClosed and the subscription line above are short reasons with no
                /// slot, naming why playback stopped.
                /// </summary>
                public override string BlockLocationClosed { get; } = "Η τοποθεσία έκλεισε";
                // the prayer window (wired on the dotnetmaui side, see the PrayerTime file id scheme)
                public override string PrayerStartedTitleFormat { get; } = "Ώρα προσευχής {0}";
                /// <summary>
                /// {0} is a number of minutes the music is lowered for; 20 gives "Η μουσική
                /// χαμήλωσε για 20 λεπτά". The title key just above takes a name in its own slot,
                /// after "Ώρα προσευχής".
                /// </summary>
                public override string PrayerStartedMetaFormat { get; } = "Η μουσική χαμήλωσε για {0} λεπτά";
                /// <summary>
                /// The end pair has no slots: a fixed title saying the call to prayer finished, and
                /// a meta line saying the volume came back.
                /// </summary>
                public override string PrayerEndedTitle { get; } = "Το αζάν ολοκληρώθηκε";
                public override string PrayerEndedMeta { get; } = "Η ένταση επανήλθε";
                // the events feed page (screen.jsx ActivityScreen, copy translated from the English text)
                public override string PageTitle { get; } = "Δραστηριότητα";
                /// <summary>
                /// Filter labels. All and Playback are here; Problems and Device come further down
                /// with the events feed. The four are separate keys.
                /// </summary>
                public override string FilterAll { get; } = "Όλα";
                public override string FilterPlayback { get; } = "Αναπαραγωγή";
                public override string FeedTitle { get; } = "Ροή συμβάντων";
                /// <summary>
                /// Today and Yesterday are day headings. No key in this scope names older days.
                /// </summary>
                public override string Today { get; } = "Σήμερα";
                public override string Yesterday { get; } = "Χθες";
                /// <summary>
                /// The short unit formats put the abbreviation straight after the number with no
                /// space, so 3 hours reads "3ω" and 45 seconds "45δ". DurationMinutesFormat below
                /// differs and reads "45 λ", with a space.
                /// </summary>
                public override string HoursShortFormat { get; } = "{0}ω";
                public override string MinutesShortFormat { get; } = "{0}λ";
                public override string DaysShortFormat { get; } = "{0}ημ";
                public override string SecondsShortFormat { get; } = "{0}δ";
                // the Status panel (screen.jsx ActivityTopbar / actBuildStatus); the No-record / Resolved family
                // uses FenvaLin. instead of the event log's Player. (dedicated log stream decision).
                public override string StatusNoRecordTitle { get; } = "Κανένα πρόβλημα σήμερα";
                /// <summary>
                /// StatusNoRecordDesc says connection, audio devices, sync and downloads are all
                /// fine right now. StatusNoProblemNowTitle after it is a second, present-tense
                /// title.
                /// </summary>
                public override string StatusNoRecordDesc { get; } = "Η σύνδεση, οι συσκευές ήχου, ο συγχρονισμός και οι λήψεις είναι εντάξει αυτή τη στιγμή.";
                public override string StatusNoProblemNowTitle { get; } = "Κανένα πρόβλημα αυτή τη στιγμή";
                /// <summary>
                /// Resolved pair. The plural key reads "3 προβλήματα σήμερα, όλα λύθηκαν." and the
                /// One key "1 πρόβλημα σήμερα, λύθηκε."; both end with a full stop.
                /// </summary>
                public override string StatusResolvedDescFormat { get; } = "{0} προβλήματα σήμερα, όλα λύθηκαν.";
                public override string StatusResolvedDescOneFormat { get; } = "{0} πρόβλημα σήμερα, λύθηκε.";
                /// <summary>
                /// Missed pair for announcements that did not play today: 2 gives "2 ανακοινώσεις
                /// δεν παίχτηκαν σήμερα." and 1 through the One key gives "1 ανακοίνωση δεν
                /// παίχτηκε σήμερα."
                /// </summary>
                public override string StatusMissedDescFormat { get; } = "{0} ανακοινώσεις δεν παίχτηκαν σήμερα.";
                public override string StatusMissedDescOneFormat { get; } = "{0} ανακοίνωση δεν παίχτηκε σήμερα.";
                /// <summary>
                /// StatusSeeFeed names the feed with the exact words of FeedTitle, "Ροή συμβάντων",
                /// so the two have to change together.
                /// </summary>
                public override string StatusSeeFeed { get; } = "Λεπτομέρειες στη Ροή συμβάντων.";
                /// <summary>
                /// Open-problem title pair, with the adjective agreeing in number: "ανοιχτά
                /// προβλήματα" for several and "ανοιχτό πρόβλημα" for one.
                /// </summary>
                public override string StatusOpenTitleFormat { get; } = "{0} ανοιχτά προβλήματα";
                public override string StatusOpenTitleOneFormat { get; } = "{0} ανοιχτό πρόβλημα";
                /// <summary>
                /// {0} is a zone name. The second sentence repeats the speaker advice of
                /// StatusDeviceMissingFormat in the System scope as its own separate text.
                /// </summary>
                public override string StatusOpenZoneDescFormat { get; } = "Δεν βγαίνει ήχος στη ζώνη {0}. Ελέγξτε ότι το ηχείο είναι συνδεδεμένο και αναμμένο.";
                /// <summary>
                /// From here through the reconnecting pair, and again in the NoZones pair below,
                /// each key has a same-named twin in the System scope. All of them match it word
                /// for word except StatusConnectionDesc, which lacks the internet-check sentence.
                /// </summary>
                public override string StatusConnectionTitle { get; } = "Χωρίς σύνδεση με τον διακομιστή";
                public override string StatusConnectionDesc { get; } = "Οι αλλαγές από τον πίνακα θα έρθουν όταν επιστρέψει η σύνδεση.";
                public override string StatusBlockedSubscriptionDesc { get; } = "Η συνδρομή έληξε. Η μετάδοση ξεκινά μόνη της μόλις ανανεωθεί.";
                public override string StatusBlockedLocationDesc { get; } = "Η τοποθεσία είναι κλειστή. Η μετάδοση ξεκινά μόνη της μόλις ανοίξει.";
                public override string StatusCheckingTitle { get; } = "Έλεγχος";
                public override string StatusCheckingDesc { get; } = "Διαβάζεται η κατάσταση σύνδεσης και μετάδοσης.";
                public override string StatusReconnectingTitle { get; } = "Επανασύνδεση";
                public override string StatusReconnectingDesc { get; } = "Η σύνδεση με τον διακομιστή διακόπηκε. Η συσκευή επανασυνδέεται μόνη της.";
                // the client-side CLOSED path of the device-missing alert (screen.jsx act_st_any_device_miss: device-missing and the location closed)
                public override string StatusClosedDeviceTitle { get; } = "Ελέγξτε τη συσκευή ήχου";
                /// <summary>
                /// The description ends by pointing to the System tab by its label "Σύστημα"
                /// (Shell.Tabs.System). It explains that playback is not due because the location
                /// is outside its working hours.
                /// </summary>
                public override string StatusClosedDeviceDesc { get; } = "Δεν είναι ώρα αναπαραγωγής: η τοποθεσία είναι εκτός ωραρίου λειτουργίας. Λεπτομέρειες στο Σύστημα.";
                /// <summary>
                /// {0} names a further zone whose device is missing, and the sentence says this
                /// does not count while the location is closed. With "Terrace" it starts "Χωρίς
                /// συσκευή και στη ζώνη Terrace, αλλά δεν μετράει".
                /// </summary>
                public override string StatusClosedOtherFormat { get; } = "Χωρίς συσκευή και στη ζώνη {0}, αλλά δεν μετράει: η τοποθεσία είναι εκτός ωραρίου λειτουργίας.";
                public override string StatusNoZonesTitle { get; } = "Καμία ζώνη για αναπαραγωγή";
                public override string StatusNoZonesDesc { get; } = "Καμία ενεργή ζώνη δεν έχει ανατεθεί σε αυτή τη συσκευή. Οι ζώνες ανατίθενται από τον πίνακα διαχείρισης.";
                /// <summary>
                /// StatusNewTitle and StatusNewDesc cover a device with no records yet. The
                /// StatusNoRecord pair above reads instead as a day with no problems.
                /// </summary>
                public override string StatusNewTitle { get; } = "Καμία εγγραφή ακόμη";
                public override string StatusNewDesc { get; } = "Τα πρώτα κομμάτια και συμβάντα θα εμφανιστούν εδώ.";
                /// <summary>
                /// The slot follows "Από τις" (since, as used before clock times), so it takes an
                /// hour such as "09:15".
                /// </summary>
                public override string SinceFormat { get; } = "Από τις {0}";
                // the broadcast meter
                public override string BroadcastTitle { get; } = "Σημερινή μετάδοση";
                /// <summary>
                /// Two slots joined by a spaced middle dot and nothing else; "12 κομμάτια" and "45
                /// λ" give "12 κομμάτια · 45 λ".
                /// </summary>
                public override string BroadcastMetaFormat { get; } = "{0} · {1}";
                /// <summary>
                /// BroadcastEmpty covers a day with nothing played yet and says the meter appears
                /// once the first track ends.
                /// </summary>
                public override string BroadcastEmpty { get; } = "Καμία μετάδοση ακόμη. Εμφανίζεται εδώ όταν τελειώσει το πρώτο κομμάτι.";
                /// <summary>
                /// Accessible text for the meter. {0} is the part before the colon and {1} the
                /// amount: "Σημερινή μετάδοση" and "2 ώ 10 λ" give "Σημερινή μετάδοση: 2 ώ 10 λ
                /// μετάδοση σήμερα".
                /// </summary>
                public override string BroadcastAccessibleFormat { get; } = "{0}: {1} μετάδοση σήμερα";
                /// <summary>
                /// Legend words for the three meter segments: played, closed hours and problem.
                /// </summary>
                public override string LegendPlayed { get; } = "Παίχτηκε";
                public override string LegendClosed { get; } = "Ώρες κλειστά";
                public override string LegendProblem { get; } = "Πρόβλημα";
                /// <summary>
                /// Track count pair: "{0} κομμάτια" for several and "{0} κομμάτι" for one. The same
                /// two wordings exist again under Schedule as TracksCountFormat and
                /// TracksCountOneFormat.
                /// </summary>
                public override string TracksFormat { get; } = "{0} κομμάτια";
                public override string TracksOneFormat { get; } = "{0} κομμάτι";
                /// <summary>
                /// Duration formats. Hours and minutes take two slots, so 2 and 5 give "2 ώ 5 λ";
                /// the minutes-only key gives "40 λ" for 40. Any zero padding has to come from the
                /// arguments.
                /// </summary>
                public override string DurationHoursFormat { get; } = "{0} ώ {1} λ";
                public override string DurationMinutesFormat { get; } = "{0} λ";
                // the events feed (screen.jsx ActivityScreen)
                public override string FilterProblems { get; } = "Προβλήματα";
                /// <summary>
                /// FilterDevice completes the four filter labels together with Problems just above.
                /// AllZones below repeats the Announcement scope's text as its own literal.
                /// </summary>
                public override string FilterDevice { get; } = "Συσκευή";
                public override string AllZones { get; } = "Όλες οι ζώνες";
                /// <summary>
                /// Plural wording only; 8 gives "8 κομμάτια παίχτηκαν".
                /// </summary>
                public override string TracksPlayedFormat { get; } = "{0} κομμάτια παίχτηκαν";
                /// <summary>
                /// AnnouncementMissedTitle names one missed announcement without a slot; the format
                /// below counts several, so 3 gives "3 ανακοινώσεις δεν ακούστηκαν".
                /// </summary>
                public override string AnnouncementMissedTitle { get; } = "Η ανακοίνωση δεν ακούστηκε";
                public override string AnnouncementsMissedFormat { get; } = "{0} ανακοινώσεις δεν ακούστηκαν";
                /// <summary>
                /// Miss reasons, one per cause: no file, failed to play, announcements muted in the
                /// zone, zone paused, and missed its time. Each is a short phrase without a full
                /// stop.
                /// </summary>
                public override string MissNoFile { get; } = "Χωρίς αρχείο";
                public override string MissFailed { get; } = "Δεν παίχτηκε";
                public override string MissZoneMuted { get; } = "Ανακοινώσεις κλειστές στη ζώνη";
                public override string MissZonePaused { get; } = "Ζώνη σε παύση";
                public override string MissLate { get; } = "Έχασε την ώρα της";
                /// <summary>
                /// StateOngoing and StateResolved mark a problem entry as still open or solved; the
                /// Lasting formats below give how long it has lasted.
                /// </summary>
                public override string StateOngoing { get; } = "Συνεχίζεται";
                public override string StateResolved { get; } = "Λύθηκε";
                /// <summary>
                /// {0} is a length of time after "εδώ και" (for): 25 gives "εδώ και 25 λ", and 2
                /// through the hours key gives "εδώ και 2 ώ".
                /// </summary>
                public override string LastingMinutesFormat { get; } = "εδώ και {0} λ";
                public override string LastingHoursFormat { get; } = "εδώ και {0} ώ";
                /// <summary>
                /// The limit of 500 events and the rule that tracks are written when they end are
                /// literal text here, not slots, so the wording does not follow any change to those
                /// limits.
                /// </summary>
                public override string FeedFoot { get; } = "Η συσκευή κρατά τα τελευταία 500 συμβάντα. Τα κομμάτια γράφονται όταν τελειώσουν.";
                /// <summary>
                /// Empty-state pairs for three of the feed filters (Problems, Playback and All),
                /// each with a title and a description.
                /// </summary>
                public override string EmptyProblemsTitle { get; } = "Κανένα καταγεγραμμένο πρόβλημα";
                /// <summary>
                /// EmptyProblemsDesc lists the kinds of problem the feed records: connection, audio
                /// device, sync, downloads, and announcements that did not play.
                /// </summary>
                public override string EmptyProblemsDesc { get; } = "Εδώ εμφανίζονται προβλήματα σύνδεσης, συσκευής ήχου, συγχρονισμού, λήψεων και ανακοινώσεων που δεν παίχτηκαν.";
                public override string EmptyPlaybackTitle { get; } = "Κανένα κομμάτι ακόμη";
                public override string EmptyPlaybackDesc { get; } = "Το κομμάτι γράφεται εδώ όταν τελειώσει.";
                public override string EmptyAllTitle { get; } = "Κανένα συμβάν ακόμη";
                public override string EmptyAllDesc { get; } = "Εδώ εμφανίζονται εγγραφές μετάδοσης, συγχρονισμού και προβλημάτων.";
            }

            /// <summary>
            /// Subscription, LocationQuota and Hero hold short banner texts for playback stopped by
            /// the plan or by a closed location.
            /// </summary>
            public override PlayerScope.Player_DeviceHealthScope.Player_DeviceHealth_SubscriptionScope Subscription { get; } = new El_Player_DeviceHealth_Subscription();
            public class El_Player_DeviceHealth_Subscription : PlayerScope.Player_DeviceHealthScope.Player_DeviceHealth_SubscriptionScope
            {
                /// <summary>
                /// Banner sentence and hint. The first says the subscription expired and playback
                /// stopped; the second asks the user to renew the plan from the management panel.
                /// </summary>
                public override string ExpiredBanner { get; } = "Η συνδρομή έληξε. Η αναπαραγωγή διακόπηκε.";
                public override string ExpiredBannerHint { get; } = "Ανανεώστε το πλάνο σας από τον πίνακα διαχείρισης για να συνεχίσετε.";
            }

            public override PlayerScope.Player_DeviceHealthScope.Player_DeviceHealth_LocationQuotaScope LocationQuota { get; } = new El_Player_DeviceHealth_LocationQuota();
            public class El_Player_DeviceHealth_LocationQuota : PlayerScope.Player_DeviceHealthScope.Player_DeviceHealth_LocationQuotaScope
            {
                /// <summary>
                /// ClosedBanner explains that the location closed because the location limit was
                /// lowered. ClosedBannerHint says it can be reopened from the panel if the plan has
                /// a free slot.
                /// </summary>
                public override string ClosedBanner { get; } = "Αυτή η τοποθεσία έκλεισε επειδή μειώθηκε το όριο τοποθεσιών σας. Η αναπαραγωγή διακόπηκε.";
                public override string ClosedBannerHint { get; } = "Αν το πλάνο σας έχει διαθέσιμη θέση, μπορείτε να την ανοίξετε ξανά από τον πίνακα διαχείρισης.";
            }

            public override PlayerScope.Player_DeviceHealthScope.Player_DeviceHealth_HeroScope Hero { get; } = new El_Player_DeviceHealth_Hero();
            public class El_Player_DeviceHealth_Hero : PlayerScope.Player_DeviceHealthScope.Player_DeviceHealth_HeroScope
            {
                /// <summary>
                /// The single hero line says playback is paused; the subscription reason itself is
                /// in the banner keys above.
                /// </summary>
                public override string SubscriptionExpired { get; } = "Η αναπαραγωγή έχει τεθεί σε παύση.";
            }

        }

        /// <summary>
        /// Language has one Settings scope, holding the language row and its selection sheet.
        /// </summary>
        public override PlayerScope.Player_LanguageScope Language { get; } = new El_Player_Language();
        public class El_Player_Language : PlayerScope.Player_LanguageScope
        {
            public override PlayerScope.Player_LanguageScope.Player_Language_SettingsScope Settings { get; } = new El_Player_Language_Settings();
            public class El_Player_Language_Settings : PlayerScope.Player_LanguageScope.Player_Language_SettingsScope
            {
                /// <summary>
                /// Language is the row label and LanguageHint its hint; the two Sheet keys give the
                /// chooser's title and note.
                /// </summary>
                public override string Language { get; } = "Γλώσσα";
                public override string LanguageHint { get; } = "Επιλέξτε τη γλώσσα της εφαρμογής";
                public override string LanguageSheetTitle { get; } = "Γλώσσα εφαρμογής";
                /// <summary>
                /// The note says the default follows the device language and that English is used
                /// when that language is not supported. It is fixed text, so it does not follow any
                /// change to the fallback.
                /// </summary>
                public override string LanguageSheetNote { get; } = "Από προεπιλογή επιλέγεται η γλώσσα της συσκευής σας. Αν η γλώσσα της συσκευής δεν υποστηρίζεται, χρησιμοποιούνται τα Αγγλικά.";
            }
        }
        /// <summary>
        /// OnSiteControl is one flat scope with no nested levels. It holds the PIN gate, zone
        /// controls, device actions, step buttons, badges, strips and the day breakdown text.
        /// </summary>
        public override PlayerScope.Player_OnSiteControlScope OnSiteControl { get; } = new El_Player_OnSiteControl();
        public class El_Player_OnSiteControl : PlayerScope.Player_OnSiteControlScope
        {
            // the hub's shared buttons (npCtl: .psheet-save, .psheet-danger.psheet-confirm, .hub-npbtn)
            public override string Cancel { get; } = "Άκυρο";
            /// <summary>
            /// Working ends with the single ellipsis character rather than three dots, like Loading
            /// in Shell.Common.
            /// </summary>
            public override string Working { get; } = "Σε εξέλιξη…";

            // the locked-screen dialog (signed off Sheet 28 Locked screen PIN, screen.jsx lockPromptHTML)
            public override string PinGateTitle { get; } = "Εισαγάγετε PIN";
            /// <summary>
            /// PinPlaceholder keeps the Latin acronym PIN, as the other PIN labels in this scope
            /// do.
            /// </summary>
            public override string PinPlaceholder { get; } = "PIN";
            public override string Unlock { get; } = "Ξεκλείδωμα";
            /// <summary>
            /// {0} is the number of attempts left before entry locks, followed by the plural
            /// "προσπάθειες". 3 gives "Λάθος PIN. Απομένουν 3 προσπάθειες πριν κλειδώσει η
            /// είσοδος." No singular key exists for a last attempt.
            /// </summary>
            public override string PinWrongFormat { get; } = "Λάθος PIN. Απομένουν {0} προσπάθειες πριν κλειδώσει η είσοδος.";
            /// <summary>
            /// {0} follows "σε" (in) and takes a finished duration phrase, so "5 λεπτά" gives
            /// "Δοκιμάστε ξανά σε 5 λεπτά." The caller supplies both the number and the unit.
            /// </summary>
            public override string PinLockedFormat { get; } = "Πάρα πολλές λάθος καταχωρίσεις. Δοκιμάστε ξανά σε {0}.";

            // the Unlocked screen's zones section (pscreenUnlocked)
            public override string ZonesTitle { get; } = "Ζώνες";
            /// <summary>
            /// ZonesNote says changes take effect at once on this device and reach the panel when
            /// there is a connection.
            /// </summary>
            public override string ZonesNote { get; } = "Οι αλλαγές εφαρμόζονται αμέσως σε αυτή τη συσκευή και φτάνουν στον πίνακα όταν υπάρχει σύνδεση.";
            /// <summary>
            /// Paused is a state word, Play and Pause are the button verbs, and the two Mute keys
            /// name the separate mutes for music and for announcements.
            /// </summary>
            public override string Paused { get; } = "Σε παύση";
            public override string Play { get; } = "Αναπαραγωγή";
            public override string Pause { get; } = "Παύση";
            public override string Volume { get; } = "Ένταση";
            public override string MuteMusic { get; } = "Σίγαση μουσικής";
            public override string MuteAnnouncements { get; } = "Σίγαση ανακοινώσεων";

            // the PIN section (pscreenUnlocked _pin, pscreenEditPin)
            public override string PinTitle { get; } = "PIN";
            /// <summary>
            /// Set, Change and Remove are the three PIN actions. Removing also has its own confirm
            /// word, RemovePinConfirm, a shorter verb.
            /// </summary>
            public override string SetPin { get; } = "Ορισμός PIN";
            public override string ChangePin { get; } = "Αλλαγή PIN";
            public override string RemovePin { get; } = "Κατάργηση PIN";
            /// <summary>
            /// CurrentPin, NewPin and RepeatPin label the three entries of the PIN form.
            /// PinMismatch below refers to the two new entries not matching.
            /// </summary>
            public override string CurrentPin { get; } = "Τρέχον PIN";
            public override string NewPin { get; } = "Νέο PIN";
            public override string RepeatPin { get; } = "Επανάληψη νέου PIN";
            /// <summary>
            /// PinRule and PinInvalid both give the range of 4 to 8 digits as literal numbers, not
            /// slots. Both sentences have to be edited together with whatever check enforces that
            /// range.
            /// </summary>
            public override string PinRule { get; } = "4 έως 8 ψηφία.";
            public override string Save { get; } = "Αποθήκευση";
            public override string RemovePinConfirm { get; } = "Κατάργηση";
            /// <summary>
            /// Form outcomes: new entries that do not match, an invalid length and a wrong current
            /// PIN, then the two success messages for saved and removed.
            /// </summary>
            public override string PinMismatch { get; } = "Οι καταχωρίσεις του νέου PIN δεν ταιριάζουν.";
            public override string PinInvalid { get; } = "Το PIN πρέπει να έχει 4 έως 8 ψηφία.";
            public override string CurrentPinWrong { get; } = "Το τρέχον PIN είναι λάθος.";
            public override string PinSaved { get; } = "Το PIN αποθηκεύτηκε.";
            public override string PinRemoved { get; } = "Το PIN καταργήθηκε.";

            // the device section (_device)
            public override string DeviceTitle { get; } = "Συσκευή";
            /// <summary>
            /// ConfirmPin asks for the PIN to confirm an action. The mode, unpair, refresh and
            /// reset groups below each have a Title, a Body and a Confirm verb.
            /// </summary>
            public override string ConfirmPin { get; } = "Εισαγάγετε το PIN για επιβεβαίωση";
            public override string ModeTitle { get; } = "Μετάβαση σε κεντρική διαχείριση";
            /// <summary>
            /// ModeBody says the control screen is removed from this device and only the panel can
            /// restore local control.
            /// </summary>
            public override string ModeBody { get; } = "Η οθόνη ελέγχου αφαιρείται από αυτή τη συσκευή και το player διαχειρίζεται μόνο από τον πίνακα. Μόνο ο πίνακας μπορεί να επαναφέρει τον τοπικό έλεγχο.";
            public override string ModeConfirm { get; } = "Μετάβαση";
            public override string UnpairTitle { get; } = "Αποσύζευξη αυτής της συσκευής";
            /// <summary>
            /// UnpairBody says the device leaves its location and frees its slot, and that pairing
            /// again needs a new pairing code.
            /// </summary>
            public override string UnpairBody { get; } = "Η συσκευή αποχωρεί από την τοποθεσία της και ελευθερώνει τη θέση της. Για νέα σύζευξη χρειάζεται νέος κωδικός σύζευξης.";
            public override string UnpairConfirm { get; } = "Αποσύζευξη";
            // offline, refused, a refresh failure and a repair failure are four different situations, so each has its own line
            public override string UnpairOffline { get; } = "Η αποσύζευξη χρειάζεται τον διακομιστή και η συσκευή είναι εκτός σύνδεσης. Δεν άλλαξε τίποτα· δοκιμάστε ξανά όταν συνδεθεί η συσκευή.";
            /// <summary>
            /// UnpairRefused gives two possible reasons on the server side and asks the panel
            /// administrator to remove the device.
            /// </summary>
            public override string UnpairRefused { get; } = "Ο διακομιστής δεν δέχτηκε την αποσύζευξη: η συσκευή δεν είναι πλέον καταχωρισμένη εκεί ή ο πίνακας άλλαξε τον τρόπο διαχείρισής της. Ζητήστε από τον διαχειριστή του πίνακα να την αφαιρέσει.";
            public override string RefreshTitle { get; } = "Ανανέωση δεδομένων";
            /// <summary>
            /// RefreshBody says downloaded songs stay on the device. That separates Refresh from
            /// FullReset, whose body says every song and announcement is deleted and downloaded
            /// again.
            /// </summary>
            public override string RefreshBody { get; } = "Το πρόγραμμα και οι ρυθμίσεις φορτώνονται ξανά από τον διακομιστή. Τα τραγούδια που έχουν ληφθεί παραμένουν στη συσκευή.";
            public override string RefreshConfirm { get; } = "Ανανέωση";
            public override string FullResetTitle { get; } = "Πλήρης επαναφορά";
            public override string FullResetBody { get; } = "Το πρόγραμμα και οι ρυθμίσεις φορτώνονται ξανά και κάθε τραγούδι και ανακοίνωση διαγράφεται και λαμβάνεται ξανά. Η σύζευξη διατηρείται.";
            /// <summary>
            /// FullResetWarning is the extra line for the reset confirmation: playback stops
            /// briefly, and downloading everything again takes time and bandwidth.
            /// </summary>
            public override string FullResetWarning { get; } = "Η αναπαραγωγή σταματά για λίγο και η εκ νέου λήψη όλων των τραγουδιών χρειάζεται χρόνο και εύρος ζώνης.";
            public override string FullResetConfirm { get; } = "Επαναφορά";
            /// <summary>
            /// ResetOffline ends with the same closing words as UnpairOffline above (nothing
            /// changed; try again once connected), but it names the reset instead of unpairing.
            /// </summary>
            public override string ResetOffline { get; } = "Η επαναφορά χρειάζεται τον διακομιστή και η συσκευή είναι εκτός σύνδεσης. Δεν άλλαξε τίποτα· δοκιμάστε ξανά όταν συνδεθεί η συσκευή.";
            /// <summary>
            /// RefreshDone and FullResetDone are the success lines; FullResetDone adds that songs
            /// are being downloaded again.
            /// </summary>
            public override string RefreshDone { get; } = "Τα δεδομένα ανανεώθηκαν από τον διακομιστή.";
            public override string FullResetDone { get; } = "Η επαναφορά ολοκληρώθηκε. Τα τραγούδια λαμβάνονται ξανά.";
            // the two operations are independent, so the line names which one did not finish
            public override string RefreshFailed { get; } = "Τα δεδομένα δεν ανανεώθηκαν από τον διακομιστή. Η αναπαραγωγή συνεχίζει με τα δεδομένα που υπάρχουν ήδη στη συσκευή.";
            /// <summary>
            /// FullResetFailed says playback continues with what is left on the device and that
            /// missing songs are downloaded again.
            /// </summary>
            public override string FullResetFailed { get; } = "Η επαναφορά δεν ολοκληρώθηκε. Η αναπαραγωγή συνεχίζει με ό,τι έμεινε στη συσκευή και τα τραγούδια που λείπουν λαμβάνονται ξανά.";

            // the header lock button's name and hover: the button that opens and closes the zone controls
            public override string Lock { get; } = "Κλείδωμα";
            /// <summary>
            /// Both tips give the 5-minute idle re-lock, leaving the tab and hiding the window as
            /// literal text. LockGateBody and LockPinActive repeat the same 5 minutes, so all four
            /// strings need editing if that time changes.
            /// </summary>
            public override string LockTipLocked { get; } = "Ξεκλείδωμα των ελέγχων με PIN · κλειδώνει ξανά μετά από 5 λεπτά αδράνειας, όταν φύγετε από την καρτέλα ή όταν κρυφτεί το παράθυρο";
            public override string LockTipOpen { get; } = "Οι έλεγχοι είναι ξεκλείδωτοι · κλειδώνει ξανά μετά από 5 λεπτά αδράνειας, όταν φύγετε από την καρτέλα ή όταν κρυφτεί το παράθυρο";
            // what the puck reads as after a press: the press opens the controls and is gone, so its own name (Lock) would wait for the next tap to say what the state is now
            public override string LockOpenName { get; } = "Οι έλεγχοι είναι ξεκλείδωτοι. Κλείδωμα";
            // the lock you press to open is explained in both states, whether or not the PIN is active: the button above already explains the press inside the app, and
            // this says what happens when this copy is no longer on screen, when the window hides or the tab changes
            public override string LockGateBody { get; } = "Οι έλεγχοι αυτής της συσκευής προστατεύονται με PIN. Με το ξεκλείδωμα ανοίγουν οι έλεγχοι· κλειδώνουν ξανά μετά από 5 λεπτά αδράνειας, όταν φύγετε από την καρτέλα ή όταν κρυφτεί το παράθυρο.";
            // which one of these two lines is true is read from the server's answer to the PIN check a moment earlier (local security PIN, zone-screen spec part 3),
            // not from the locked flag, because the same zone screen runs on a device with no PIN
            public override string LockPinNone { get; } = "Δεν έχει οριστεί PIN: οι έλεγχοι ανοίγουν χωρίς PIN.";
            /// <summary>
            /// LockPinActive repeats the 5-minute figure. LockPinNone has no figure because,
            /// without a PIN, the text describes nothing to re-lock.
            /// </summary>
            public override string LockPinActive { get; } = "Έχει οριστεί PIN: οι έλεγχοι το ζητούν και κλειδώνουν ξανά μετά από 5 λεπτά αδράνειας.";

            // the same two words beneath, for a central one: there is no PIN to gate and no re-lock (bullet 4 of the
            // spec: the two do not apply while the device is managed from another place)
            public override string CentralNote { get; } = "Κεντρική διαχείριση · οι έλεγχοι είναι στον πίνακα";

            // the zone screen's reading switch, named on the switch itself (a role must
            // not wait for the mouse to find out, the parent switch's lesson)
            public override string ViewGroup { get; } = "Προβολή";
            /// <summary>
            /// ViewCards and ViewList name the two display modes under the ViewGroup label.
            /// </summary>
            public override string ViewCards { get; } = "Προβολή καρτών";
            public override string ViewList { get; } = "Προβολή λίστας";

            // each zone's controls switch keeps the same name in every state, only its pressed bit changes, the rule on this screen is that a reader who has
            // never seen the card reads the same name twice, never a flag with a bit
            public override string ControlsNameFormat { get; } = "Έλεγχοι {0}";

            // the switch shows the name of what a press does now: Play for a stopped zone, Pause while playing, and the two mutes
            public override string PlayNameFormat { get; } = "Αναπαραγωγή, {0}";
            /// <summary>
            /// Each name format puts the zone name in {0} after the verb and a comma, so "Bar"
            /// gives "Παύση, Bar". PlayNameFormat above has the same shape.
            /// </summary>
            public override string PauseNameFormat { get; } = "Παύση, {0}";
            public override string MuteMusicNameFormat { get; } = "Σίγαση μουσικής, {0}";
            public override string MuteAnnouncementsNameFormat { get; } = "Σίγαση ανακοινώσεων, {0}";
            // the zone's level, named through its slider and its readout with the word Volume, the same name on both sides
            public override string VolumeNameFormat { get; } = "Ένταση {0}";

            // with no broadcast the controls are not disabled silently: the hint explains both cases in one place
            public override string NoBroadcastHint { get; } = "Δεν υπάρχει μετάδοση αυτή τη στιγμή: η Αναπαραγωγή/Παύση, το Προηγούμενο και το Επόμενο ανοίγουν όταν ξεκινήσει. Η ένταση και η σίγαση αποθηκεύονται και εφαρμόζονται όταν ξεκινήσει.";

            // the control groups of a zone card, and its step row (previous / next / restart)
            public override string PlaybackGroupFormat { get; } = "Αναπαραγωγή {0}";
            /// <summary>
            /// SoundGroupFormat puts the zone name after "Ήχος" (sound), as PlaybackGroupFormat
            /// does after "Αναπαραγωγή".
            /// </summary>
            public override string SoundGroupFormat { get; } = "Ήχος {0}";
            // the step buttons' names
            public override string Previous { get; } = "Προηγούμενο κομμάτι";
            /// <summary>
            /// Next, like Previous and Restart, is the bare button name; the NameFormat keys below
            /// add the zone name after a comma.
            /// </summary>
            public override string Next { get; } = "Επόμενο κομμάτι";
            public override string Restart { get; } = "Επανεκκίνηση κομματιού";
            /// <summary>
            /// PreviousNameFormat, NextNameFormat and RestartNameFormat share one shape: a verb
            /// phrase, a comma, then the zone name in {0}.
            /// </summary>
            public override string PreviousNameFormat { get; } = "Προηγούμενο κομμάτι, {0}";
            public override string NextNameFormat { get; } = "Επόμενο κομμάτι, {0}";
            public override string RestartNameFormat { get; } = "Επανεκκίνηση κομματιού, {0}";
            // hover of a step button: the verb, then what will play
            public override string PreviousTipFormat { get; } = "Προηγούμενο κομμάτι · {0}";
            /// <summary>
            /// PausedSkipSuffix and WrapsSuffix begin in lower case, so they read as endings added
            /// to another phrase. NextReshuffles is a full sentence with a capital.
            /// </summary>
            public override string PausedSkipSuffix { get; } = "παραμένει σε παύση";
            public override string WrapsSuffix { get; } = "η λίστα ξεκινά από την αρχή";
            public override string NextReshuffles { get; } = "Η λίστα ξεκινά από την αρχή με νέα τυχαία σειρά";
            /// <summary>
            /// AnnouncementPlaying is the short state line. AnnouncementSkipHint and
            /// AnnouncementSlotSub give the longer reason the step buttons are closed.
            /// </summary>
            public override string AnnouncementPlaying { get; } = "Παίζει ανακοίνωση";
            // while an announcement plays, the step buttons say why they are closed
            public override string AnnouncementSkipHint { get; } = "Παίζει ανακοίνωση. Η μουσική είναι χαμηλωμένη· το Προηγούμενο και το Επόμενο ανοίγουν όταν τελειώσει.";
            /// <summary>
            /// StoppedSkipHint covers the other closed case, when playback has not started.
            /// </summary>
            public override string StoppedSkipHint { get; } = "Το Προηγούμενο και το Επόμενο ανοίγουν όταν ξεκινήσει η αναπαραγωγή.";
            /// <summary>
            /// The Skipping lines are in-progress messages. The SkipFailed lines name the step that
            /// did not work, and SkipFailedSub adds that the current track goes on.
            /// </summary>
            public override string SkippingPrevious { get; } = "Μετάβαση στο προηγούμενο κομμάτι";
            public override string SkippingNext { get; } = "Μετάβαση στο επόμενο κομμάτι";
            public override string SkipFailedPrevious { get; } = "Δεν ήταν δυνατή η μετάβαση στο προηγούμενο κομμάτι";
            public override string SkipFailedNext { get; } = "Δεν ήταν δυνατή η μετάβαση στο επόμενο κομμάτι";
            public override string SkipFailedRestart { get; } = "Δεν ήταν δυνατή η επανεκκίνηση του κομματιού";
            public override string SkipFailedSub { get; } = "Το τρέχον κομμάτι συνεχίζει. Δοκιμάστε ξανά.";
            public override string SkippingRestart { get; } = "Επανεκκίνηση του κομματιού";
            /// <summary>
            /// Three-slot step lines, with {0} before the colon and {1} and {2} after it. X, Y and
            /// Z in the playing format read "X: παίζει Y, Z".
            /// </summary>
            public override string StepPlayingFormat { get; } = "{0}: παίζει {1}, {2}";
            /// <summary>
            /// The paused-ready format puts "έτοιμο, σε παύση" after {2}. The restarted format puts
            /// "ξεκίνησε από την αρχή" in that place instead.
            /// </summary>
            public override string StepPausedReadyFormat { get; } = "{0}: {1}, {2} έτοιμο, σε παύση";
            public override string StepRestartedFormat { get; } = "{0}: {1}, {2} ξεκίνησε από την αρχή";
            public override string AnnouncementSlotSub { get; } = "Η μουσική είναι χαμηλωμένη. Το Προηγούμενο και το Επόμενο ανοίγουν όταν τελειώσει.";
            /// <summary>
            /// Playlist switch lines: a title, a named form that puts the playlist name before the
            /// waiting phrase, and the same waiting phrase alone with a capital.
            /// </summary>
            public override string PlaylistSwitchTitle { get; } = "Γίνεται λήψη νέας playlist";
            public override string PlaylistSwitchNamedFormat { get; } = "{0}, η αλλαγή γίνεται μόλις είναι έτοιμη";
            public override string PlaylistSwitchWhenReady { get; } = "Η αλλαγή γίνεται μόλις είναι έτοιμη";
            // the today's-schedule cell: what the listener is missing versus what is on now
            public override string RowPlanDue { get; } = "Σύμφωνα με το πρόγραμμα πρέπει να παίζει";
            /// <summary>
            /// {0} and {1} are the position and the total, so 3 and 12 give "κομμάτι 3 από 12". The
            /// text starts in lower case, so it can sit inside a longer name.
            /// </summary>
            public override string TrackCountNameFormat { get; } = "κομμάτι {0} από {1}";

            // state badges mirror hub CSS hubzsBadgeData with the hub spelling (ΣΤΑΜΑΤΗΣΕ for a zone that is playing nothing); the strip carries the problem
            public override string BadgePlaying { get; } = "ΠΑΙΖΕΙ";
            /// <summary>
            /// Badge texts are written in capitals without accents, because Greek capitals drop the
            /// tonos. The Strip keys carry the same states in sentence case with accents, so the
            /// two sets are kept by hand rather than derived from one another.
            /// </summary>
            public override string BadgePaused { get; } = "ΣΕ ΠΑΥΣΗ";
            public override string BadgeStopped { get; } = "ΣΤΑΜΑΤΗΣΕ";
            // further badge and strip states: idle, muted, and a zone switched off from the panel
            public override string BadgeIdle { get; } = "ΑΔΡΑΝΕΣ";
            /// <summary>
            /// BadgeIdle, BadgeMuted and BadgePassive extend the badge set. The passive state also
            /// has a strip word and the PassiveReason sentence.
            /// </summary>
            public override string BadgeMuted { get; } = "ΣΕ ΣΙΓΑΣΗ";
            public override string BadgePassive { get; } = "ΑΝΕΝΕΡΓΗ";
            public override string StripPassive { get; } = "Ανενεργή";
            public override string PassiveReason { get; } = "Αυτή η ζώνη απενεργοποιήθηκε από τον πίνακα και δεν παίζει.";
            /// <summary>
            /// Reason pairs for a zone the schedule says should be playing. Paused, stopped and
            /// idle each get a title and a sub line; the stopped and idle subs point to the audio
            /// output, or to downloads and the schedule, as the place to check.
            /// </summary>
            public override string ReasonPausedTitle { get; } = "Σε παύση, αλλά σύμφωνα με το πρόγραμμα πρέπει να παίζει.";
            public override string ReasonPausedSub { get; } = "Πατήστε Αναπαραγωγή για επιστροφή στο πρόγραμμα. Το Προηγούμενο και το Επόμενο αλλάζουν το κομμάτι χωρίς να ξεκινούν την αναπαραγωγή.";
            public override string ReasonStoppedTitle { get; } = "Σταμάτησε, αλλά σύμφωνα με το πρόγραμμα πρέπει να παίζει.";
            public override string ReasonStoppedSub { get; } = "Το πρόγραμμα είναι ενεργό αλλά η αναπαραγωγή σταμάτησε. Ελέγξτε την έξοδο ήχου και τη συσκευή. Το Προηγούμενο και το Επόμενο ανοίγουν όταν ξεκινήσει η αναπαραγωγή.";
            public override string ReasonIdleTitle { get; } = "Αδρανές, αλλά σύμφωνα με το πρόγραμμα πρέπει να παίζει.";
            public override string ReasonIdleSub { get; } = "Το πρόγραμμα είναι ενεργό αλλά δεν υπάρχει τίποτα για αναπαραγωγή. Ελέγξτε τις λήψεις και το πρόγραμμα. Το Προηγούμενο και το Επόμενο ανοίγουν όταν ξεκινήσει η αναπαραγωγή.";
            /// <summary>
            /// StartsAtFormat takes a time after "γύρω στις" (around), e.g. "18:00". StartsInFormat
            /// below takes a relative duration and carries the whole no-broadcast explanation after
            /// it.
            /// </summary>
            public override string StartsAtFormat { get; } = "Η μουσική ξεκινά γύρω στις {0}";
            /// <summary>
            /// {0} is a relative duration such as "20 λεπτά". The rest repeats NoBroadcastHint in a
            /// shorter form, so rewording that hint may call for the same change here.
            /// </summary>
            public override string StartsInFormat { get; } = "Σε {0} · Δεν υπάρχει μετάδοση αυτή τη στιγμή. Η Αναπαραγωγή/Παύση, το Προηγούμενο και το Επόμενο ανοίγουν όταν ξεκινήσει· η ένταση και η σίγαση αποθηκεύονται.";
            public override string NoProgramTitle { get; } = "Χωρίς πρόγραμμα σήμερα";
            public override string NoProgramSub { get; } = "Δεν έχει προγραμματιστεί τίποτα για αυτή τη ζώνη σήμερα.";
            /// <summary>
            /// The OutsideHours title and sub are joined by OutsideHoursOpensFormat, which adds the
            /// opening time as its own sentence ("Η τοποθεσία ανοίγει στις 09:00."), and by
            /// StripOutsideHours as the one-word strip form.
            /// </summary>
            public override string OutsideHoursTitle { get; } = "Εκτός ωραρίου λειτουργίας";
            public override string OutsideHoursSub { get; } = "Η αναπαραγωγή ακολουθεί το πρόγραμμα όταν ανοίξει η τοποθεσία.";
            public override string OutsideHoursOpensFormat { get; } = "Η τοποθεσία ανοίγει στις {0}.";
            public override string StripOutsideHours { get; } = "Κλειστά";
            /// <summary>
            /// RowStartsAtFormat and RowNoBroadcastTail are the list-row counterparts of
            /// StartsAtFormat and NoBroadcastHint. They are split so that the tail sentence can
            /// follow the time line.
            /// </summary>
            public override string RowStartsAtFormat { get; } = "Δεν υπάρχει μετάδοση αυτή τη στιγμή · Η μουσική ξεκινά γύρω στις {0}.";
            public override string RowNoBroadcastTail { get; } = "Η Αναπαραγωγή/Παύση, το Προηγούμενο και το Επόμενο ανοίγουν όταν ξεκινήσει η μετάδοση· η ένταση και η σίγαση αποθηκεύονται.";

            // zone strip states, the hub's vocabulary
            public override string StripPlaying { get; } = "Παίζει";
            /// <summary>
            /// Strip words repeat the badge states in sentence case. StripStartsFormat takes a time
            /// or duration after "Ξεκινά" (starts), e.g. "Ξεκινά 18:00".
            /// </summary>
            public override string StripMuted { get; } = "Σε σίγαση";
            public override string StripStopped { get; } = "Σταμάτησε";
            public override string StripIdle { get; } = "Αδρανές";
            public override string StripStartsFormat { get; } = "Ξεκινά {0}";
            public override string StripNoProgram { get; } = "Χωρίς πρόγραμμα";
            /// <summary>
            /// The ending "(ες)" in parentheses covers one zone and many in a single string, so
            /// both 1 and 3 read with "ζώνη(ες)". There is no One variant.
            /// </summary>
            public override string NotPlayingFormat { get; } = "{0} ζώνη(ες) δεν παίζουν σύμφωνα με το πρόγραμμα";
            /// <summary>
            /// ListHint asks the user to pick a zone to see its details.
            /// </summary>
            public override string ListHint { get; } = "Επιλέξτε ζώνη για λεπτομέρειες";

            // detail names now playing ({zone}) playlist today
            public override string SelectedZone { get; } = "Επιλεγμένη ζώνη";
            /// <summary>
            /// Cell labels of the selected zone's detail: now playing, playlist and today's
            /// schedule. PlaylistCell keeps the English word Playlist.
            /// </summary>
            public override string NowPlayingCell { get; } = "Τώρα παίζει";
            public override string PlaylistCell { get; } = "Playlist";
            public override string TodayCell { get; } = "Σημερινό πρόγραμμα";
            /// <summary>
            /// NoPlaylistNow and PlaylistShouldPlay are the playlist cell's two messages: nothing
            /// is playing, or the schedule says this list should be playing now.
            /// </summary>
            public override string NoPlaylistNow { get; } = "Δεν παίζει καμία playlist αυτή τη στιγμή.";
            public override string PlaylistShouldPlay { get; } = "Σύμφωνα με το πρόγραμμα αυτή η λίστα πρέπει να παίζει τώρα";
            // the day breakdown: one row per block, with a status and a mark on the one currently playing
            public override string NoBlocksToday { get; } = "Δεν έχει προγραμματιστεί τίποτα για αυτή τη ζώνη σήμερα.";
            /// <summary>
            /// Block states in the day breakdown: done, now and next. BlockPlaying is a separate
            /// word for the row that is playing.
            /// </summary>
            public override string BlockDone { get; } = "Ολοκληρώθηκε";
            public override string BlockNow { get; } = "Τώρα";
            public override string BlockNext { get; } = "Επόμενο";
            public override string BlockPlaying { get; } = "Παίζει";

            // blocks on the same window play in turn, one song each
            public override string BlockInTurn { get; } = "Εναλλάξ";
            /// <summary>
            /// In-turn wording at several lengths: a note for blocks, a caption for lists, a name
            /// for the group of lists, and a note about order inside one list while songs from the
            /// other lists play in between.
            /// </summary>
            public override string BlocksInTurnNote { get; } = "Τα μπλοκ της ίδιας ώρας παίζουν εναλλάξ, ένα τραγούδι το καθένα.";
            public override string LoopCaption { get; } = "Παίζουν εναλλάξ, ένα τραγούδι η καθεμία";
            public override string LoopListsName { get; } = "Λίστες εναλλάξ";
            public override string LoopOrderNote { get; } = "Σειρά μέσα σε αυτή τη λίστα. Ενδιάμεσα παίζουν τραγούδια από τις άλλες λίστες.";
            // the two cut rows of the block detail read their own progress of the turn
            public override string PlayingListNameFormat { get; } = "Παίζει {0}, {1} από {2} εναλλάξ";
            /// <summary>
            /// NextFromFormat is the lower-case fragment "από {0}" for naming a source list.
            /// NextSongFromFormat is the full phrase "one song from {0}".
            /// </summary>
            public override string NextFromFormat { get; } = "από {0}";
            public override string NextSongFromFormat { get; } = "Ένα τραγούδι από {0}";

            // the running wedge of the Timeline loop legend
            public override string LegendPlayingNow { get; } = "Παίζει τώρα";

            // the names of a block lane in the zone view: playing now, or playing in turn
            public override string LanePlayingNameFormat { get; } = "{0}, παίζει τώρα";
            /// <summary>
            /// LaneInTurnNameFormat puts the block name before ", παίζει εναλλάξ", mirroring the
            /// playing-now lane name just above.
            /// </summary>
            public override string LaneInTurnNameFormat { get; } = "{0}, παίζει εναλλάξ";

            // the on-site control page: locked and unlocked states and the device actions
            public override string OnSiteTitle { get; } = "Τοπικός έλεγχος";
            /// <summary>
            /// OnSiteSub points to the zone controls by the Now Playing tab's label "Τώρα Παίζει",
            /// the same text as Shell.Tabs.NowPlaying.
            /// </summary>
            public override string OnSiteSub { get; } = "PIN και συντήρηση συσκευής. Οι έλεγχοι ζωνών είναι στο Τώρα Παίζει.";
            /// <summary>
            /// Locked title and body for the on-site page before it is unlocked with the PIN.
            /// </summary>
            public override string OnSiteLockedTitle { get; } = "Αυτή η ενότητα προστατεύεται με PIN";
            public override string OnSiteLockedBody { get; } = "Οι ρυθμίσεις PIN και οι ενέργειες συσκευής εμφανίζονται μετά το ξεκλείδωμα.";
            /// <summary>
            /// ModeSub, RefreshSub, FullResetSub and UnpairSub each shorten the Body of the
            /// matching action above to one line.
            /// </summary>
            public override string ModeSub { get; } = "Οι έλεγχοι αφαιρούνται από τη συσκευή";
            public override string RefreshSub { get; } = "Το πρόγραμμα και οι ρυθμίσεις φορτώνονται ξανά";
            public override string FullResetSub { get; } = "Τα τραγούδια διαγράφονται και λαμβάνονται ξανά";
            public override string UnpairSub { get; } = "Η συσκευή αποχωρεί από την τοποθεσία της";
        }

        /// <summary>
        /// Pairing groups four scopes: the code screen, the paired confirmation, the intro slides
        /// and the gateway record words.
        /// </summary>
        public override PlayerScope.Player_PairingScope Pairing { get; } = new El_Player_Pairing();
        public class El_Player_Pairing : PlayerScope.Player_PairingScope
        {
            /// <summary>
            /// The pairing screen text sits one level down, under Pairing.Pairing, with the same
            /// double level Announcement uses.
            /// </summary>
            public override PlayerScope.Player_PairingScope.Player_Pairing_PairingScope Pairing { get; } = new El_Player_Pairing_Pairing();
            public class El_Player_Pairing_Pairing : PlayerScope.Player_PairingScope.Player_Pairing_PairingScope
            {
                public override string Retry { get; } = "Δοκιμάστε ξανά";
                /// <summary>
                /// Success ends with the single ellipsis character, because its text says a
                /// redirect is in progress.
                /// </summary>
                public override string Success { get; } = "Επιτυχής σύζευξη! Ανακατεύθυνση…";
                public override string Setup { get; } = "Ρύθμιση Player";
                /// <summary>
                /// EnterCodePrompt names the panel by product. GoToPlayersHint keeps the panel's
                /// English menu words Players and Add Player, joined by an arrow.
                /// </summary>
                public override string EnterCodePrompt { get; } = "Εισάγετε αυτόν τον κωδικό στον πίνακα FenvaLin";
                public override string GoToPlayersHint { get; } = "Μεταβείτε σε Players → Add Player και εισάγετε τον παρακάτω κωδικό";
                public override string ClickToCopy { get; } = "Κλικ για αντιγραφή";
                /// <summary>
                /// WaitingForCodeHint, CodeExpiredRequesting and CodeUnavailableRetrying are
                /// progress lines ending in an ellipsis, for states in which a code is still being
                /// fetched.
                /// </summary>
                public override string WaitingForCodeHint { get; } = "Αναμονή για κωδικό…";
                public override string CodeExpiredRequesting { get; } = "Ο κωδικός έληξε. Αίτημα για νέο…";
                /// <summary>
                /// Despite its name, ExpiresInClock is a format with two slots joined by a colon. 9
                /// and "05" give "Λήγει σε 9:05", so any leading zero has to be in the argument.
                /// </summary>
                public override string ExpiresInClock { get; } = "Λήγει σε {0}:{1}";
                /// <summary>
                /// NetworkError is the full sentence for failing to reach the server; Retry above
                /// is its button word.
                /// </summary>
                public override string NetworkError { get; } = "Αδυναμία επικοινωνίας με τον διακομιστή. Ελέγξτε τη σύνδεσή σας και δοκιμάστε ξανά.";
                public override string CodeUnavailableRetrying { get; } = "Δεν ήταν δυνατή η λήψη κωδικού. Νέα προσπάθεια…";
                public override string PairingCodeLabel { get; } = "Κωδικός Σύζευξης";
                /// <summary>
                /// Expired, RequestNewCode and ExpiredNote make up the expired state. The note
                /// gives a 10-minute refresh as literal text, not a slot.
                /// </summary>
                public override string Expired { get; } = "Ο κωδικός έληξε";
                public override string RequestNewCode { get; } = "Λήψη νέου κωδικού";
                public override string ExpiredNote { get; } = "Οι κωδικοί ανανεώνονται κάθε 10 λεπτά για λόγους ασφαλείας. Πάρτε τον νέο κωδικό και εισάγετέ τον ξανά στον πίνακα.";
                /// <summary>
                /// Verifying states: a short word, a card line saying the code was received and is
                /// awaiting approval, and a note that the check can take a few seconds.
                /// </summary>
                public override string Verifying { get; } = "Επαλήθευση";
                public override string VerifyingCard { get; } = "Ο κωδικός ελήφθη, αναμονή έγκρισης";
                public override string VerifyingNote { get; } = "Ο κωδικός που εισαγάγατε στον πίνακα ελέγχεται. Μπορεί να διαρκέσει λίγα δευτερόλεπτα.";
                // the {0} is the panel address
                public override string PanelStep1 { get; } = "Συνδεθείτε στον πίνακα στο {0}";
                /// <summary>
                /// The three panel steps are numbered by key, not in the text. Step two uses a
                /// plain "&gt;" between menu words, unlike the arrow in GoToPlayersHint.
                /// </summary>
                public override string PanelStep2 { get; } = "Players > Σύζευξη νέας συσκευής";
                public override string PanelStep3 { get; } = "Εισάγετε τον παραπάνω κωδικό";
                /// <summary>
                /// Two slots on either side of a spaced hyphen, after the Greek word for server: A
                /// and B give "Διακομιστής: A - B".
                /// </summary>
                public override string GatewayLineFormat { get; } = "Διακομιστής: {0} - {1}";
            }

            /// <summary>
            /// Paired scope is the confirmation after pairing: a title, a body that refers to the
            /// zone shown below it, and a start button.
            /// </summary>
            public override PlayerScope.Player_PairingScope.Player_Pairing_PairedScope Paired { get; } = new El_Player_Pairing_Paired();
            public class El_Player_Pairing_Paired : PlayerScope.Player_PairingScope.Player_Pairing_PairedScope
            {
                public override string Title { get; } = "Η συσκευή συζεύχθηκε";
                public override string Body { get; } = "Αυτή η συσκευή θα μεταδίδει πλέον στην παρακάτω ζώνη.";
                public override string Start { get; } = "Έναρξη";
            }

            /// <summary>
            /// Intro holds the three onboarding slides and their navigation words; only Slide2Body
            /// has a slot.
            /// </summary>
            public override PlayerScope.Player_PairingScope.Player_Pairing_IntroScope Intro { get; } = new El_Player_Pairing_Intro();
            public class El_Player_Pairing_Intro : PlayerScope.Player_PairingScope.Player_Pairing_IntroScope
            {
                public override string Skip { get; } = "Παράλειψη";
                public override string Next { get; } = "Επόμενο";
                public override string GoToPairing { get; } = "Μετάβαση στη σύζευξη";
                public override string Slide1Title { get; } = "Η μουσική σας παίζει από αυτή τη συσκευή";
                public override string Slide1Body { get; } = "Η εφαρμογή είναι το πρόγραμμα αναπαραγωγής που συνδέεται με τα ηχεία του χώρου σας. Η αναπαραγωγή συνεχίζεται όσο η συσκευή παραμένει ανοιχτή.";
                public override string Slide2Title { get; } = "Οι ρυθμίσεις γίνονται από τον πίνακα";
                /// <summary>
                /// {0} stands where the panel is named, in "στο {0}" (in the {0}); the sentence
                /// says schedules, lists and announcements are set up there.
                /// </summary>
                public override string Slide2Body { get; } = "Τα προγράμματα, οι λίστες και οι ανακοινώσεις ρυθμίζονται στο {0}. Η εφαρμογή δείχνει τι παίζει· για αλλαγές μπείτε στον πίνακα.";
                public override string Slide3Title { get; } = "Παίζει ακόμη και χωρίς σύνδεση";
                /// <summary>
                /// Slide3Body says music is downloaded ahead of time and the list updates quietly
                /// when the connection returns, in line with Slide3Title about playing without a
                /// connection.
                /// </summary>
                public override string Slide3Body { get; } = "Η μουσική κατεβαίνει εκ των προτέρων στη συσκευή. Η αναπαραγωγή δεν σταματά όταν κοπεί η σύνδεση και η λίστα ενημερώνεται αθόρυβα μόλις επανέλθει.";
            }

            /// <summary>
            /// Pairing.System holds three gateway record words: bound, target and corrupt record.
            /// </summary>
            public override PlayerScope.Player_PairingScope.Player_Pairing_SystemScope System { get; } = new El_Player_Pairing_System();
            public class El_Player_Pairing_System : PlayerScope.Player_PairingScope.Player_Pairing_SystemScope
            {
                public override string GatewayBound { get; } = "Δεσμευμένο";
                public override string GatewayTarget { get; } = "Στόχος";
                public override string GatewayCorrupt { get; } = "Κατεστραμμένη εγγραφή";
            }

        }

        /// <summary>
        /// Playback groups the hero, now-playing, floating notice, home and stats text.
        /// </summary>
        public override PlayerScope.Player_PlaybackScope Playback { get; } = new El_Player_Playback();
        public class El_Player_Playback : PlayerScope.Player_PlaybackScope
        {
            public override PlayerScope.Player_PlaybackScope.Player_Playback_HeroScope Hero { get; } = new El_Player_Playback_Hero();
            public class El_Player_Playback_Hero : PlayerScope.Player_PlaybackScope.Player_Playback_HeroScope
            {
                /// <summary>
                /// NoZones and WaitingForZones cover an empty zone list. ZonesActive has no Format
                /// suffix but takes two slots, active and total, so 2 and 5 give "2 από 5 ζώνες
                /// ενεργές".
                /// </summary>
                public override string NoZones { get; } = "Δεν έχουν οριστεί ζώνες";
                public override string WaitingForZones { get; } = "Αναμονή ανάθεσης ζώνης από τον πίνακα διαχείρισης";
                public override string PlayingSmoothly { get; } = "Όλα παίζουν ομαλά.";
                public override string ZonesActive { get; } = "{0} από {1} ζώνες ενεργές";
            }

            public override PlayerScope.Player_PlaybackScope.Player_Playback_NowPlayingScope NowPlaying { get; } = new El_Player_Playback_NowPlaying();
            public class El_Player_Playback_NowPlaying : PlayerScope.Player_PlaybackScope.Player_Playback_NowPlayingScope
            {
                // hub CSS wave11 DEVICE_LOST label (Sheet 29)
                public override string NoActivePlayback { get; } = "Δεν υπάρχει ενεργή αναπαραγωγή";
                /// <summary>
                /// Line for a lost audio device with no device name in it;
                /// Floating.DeviceLostFormat has a slot for one.
                /// </summary>
                public override string DeviceDisconnectedFallback { get; } = "Αποσυνδέθηκε η συσκευή ήχου";
                // the BPM readout: "126 BPM", no middle dot separator
                public override string BpmFormat { get; } = "{0} BPM";
            }

            /// <summary>
            /// Floating holds short notices about audio devices, a pair of track nouns and prayer
            /// ducking.
            /// </summary>
            public override PlayerScope.Player_PlaybackScope.Player_Playback_FloatingScope Floating { get; } = new El_Player_Playback_Floating();
            public class El_Player_Playback_Floating : PlayerScope.Player_PlaybackScope.Player_Playback_FloatingScope
            {
                /// <summary>
                /// The lost and restored notices put the device name after a colon.
                /// DeviceFallbackFormat builds a name such as "Συσκευή 2" from the value passed in.
                /// </summary>
                public override string DeviceLostFormat { get; } = "Αποσυνδέθηκε η συσκευή ήχου: {0}";
                public override string DeviceRestoredFormat { get; } = "Επανασυνδέθηκε η συσκευή ήχου: {0}";
                public override string DeviceFallbackFormat { get; } = "Συσκευή {0}";
                /// <summary>
                /// TrackOne and TrackMany are bare nouns without slots, so the count and the space
                /// before the noun are put together outside these strings.
                /// </summary>
                public override string TrackOne { get; } = "κομμάτι";
                public override string TrackMany { get; } = "κομμάτια";
                /// <summary>
                /// Two slots: {0} before the spaced hyphen and {1} the minutes. "Ασρ" and 15 give
                /// "Ασρ - η μουσική σταμάτησε για 15 λεπτά".
                /// </summary>
                public override string PrayerDuckingFormat { get; } = "{0} - η μουσική σταμάτησε για {1} λεπτά";
            }

            /// <summary>
            /// Home holds the home screen captions. The badge and up-next captions are in capitals
            /// without accents.
            /// </summary>
            public override PlayerScope.Player_PlaybackScope.Player_Playback_HomeScope Home { get; } = new El_Player_Playback_Home();
            public class El_Player_Playback_Home : PlayerScope.Player_PlaybackScope.Player_Playback_HomeScope
            {
                public override string OtherZonesTitle { get; } = "Άλλες Ζώνες";
                public override string SingleZoneNote { get; } = "Αυτή η τοποθεσία λειτουργεί σε μία ζώνη.";
                public override string NowPlayingBadge { get; } = "ΠΑΙΖΕΙ ΤΩΡΑ";
                public override string UpNextCaption { get; } = "ΕΠΟΜΕΝΟ";
                /// <summary>
                /// {0} is a number placed directly before "%", so 80 gives "80% ένταση"; the
                /// argument should not carry its own percent sign.
                /// </summary>
                public override string VolumeTagFormat { get; } = "{0}% ένταση";
            }

            /// <summary>
            /// Stats has a single label.
            /// </summary>
            public override PlayerScope.Player_PlaybackScope.Player_Playback_StatsScope Stats { get; } = new El_Player_Playback_Stats();
            public class El_Player_Playback_Stats : PlayerScope.Player_PlaybackScope.Player_Playback_StatsScope
            {
                public override string Zones { get; } = "Ζώνες";
            }

        }

        // schedule and working hours, weekday and month names, prayer times, home quick view and hero
        public override PlayerScope.Player_ScheduleScope Schedule { get; } = new El_Player_Schedule();
        /// <summary>
        /// Groups ten scopes: the schedule screen, working hours status words, three weekday forms,
        /// months, the prayer box, prayer names, the home card and the hero.
        /// </summary>
        public class El_Player_Schedule : PlayerScope.Player_ScheduleScope
        {
            /// <summary>
            /// Main schedule screen text, under the same double path, Schedule.Schedule, as other
            /// scopes here.
            /// </summary>
            public override PlayerScope.Player_ScheduleScope.Player_Schedule_ScheduleScope Schedule { get; } = new El_Player_Schedule_Schedule();
            public class El_Player_Schedule_Schedule : PlayerScope.Player_ScheduleScope.Player_Schedule_ScheduleScope
            {
                public override string Title { get; } = "Πρόγραμμα";
                public override string Subtitle { get; } = "Αναπαραγωγή περιεχομένου, ανακοινώσεις και ώρες λειτουργίας.";
                public override string LiveTimeline { get; } = "Ζωντανή Χρονογραμμή";
                /// <summary>
                /// Two slots: {0} the zones shown and {1} the active blocks today; 3 and 7 give "3
                /// ζώνες σε προβολή · 7 ενεργά μπλοκ σήμερα".
                /// </summary>
                public override string TimelineMetaFormat { get; } = "{0} ζώνες σε προβολή · {1} ενεργά μπλοκ σήμερα";
                public override string ScheduleBlocks { get; } = "Μπλοκ Προγράμματος";
                /// <summary>
                /// Tracks is a bare lower-case noun; TracksCountFormat below puts a count in front
                /// of it.
                /// </summary>
                public override string Tracks { get; } = "κομμάτια";
                public override string WorkingHours { get; } = "Ώρες Λειτουργίας";
                public override string EmptyBlocks { get; } = "Δεν υπάρχουν μπλοκ προγράμματος";
                public override string NoWorkingHours { get; } = "Δεν έχουν οριστεί ώρες λειτουργίας";
                /// <summary>
                /// {0} is the zone name after "Ζώνη:", e.g. "Ζώνη: Bar".
                /// </summary>
                public override string ZoneDividerFormat { get; } = "Ζώνη: {0}";
                public override string BlockFallback { get; } = "Μπλοκ";
                public override string PlaylistFallback { get; } = "Λίστα";
                /// <summary>
                /// Block status words in the neuter: expired, scheduled, priority, inactive and
                /// indefinite.
                /// </summary>
                public override string Expired { get; } = "Έληξε";
                public override string Scheduled { get; } = "Προγραμματισμένο";
                public override string Priority { get; } = "Προτεραιότητα";
                public override string Inactive { get; } = "Ανενεργό";
                /// <summary>
                /// The apostrophe is part of the Greek phrase and needs no escape in a regular C#
                /// string literal.
                /// </summary>
                public override string Indefinite { get; } = "Επ' αόριστον";
                public override string TracksCountFormat { get; } = "{0} κομμάτια";
                public override string TracksCountOneFormat { get; } = "{0} κομμάτι";
                public override string AllDay { get; } = "Όλη μέρα";
                /// <summary>
                /// ZoneBlockCountFormat and ZoneBlockCountOneFormat hold the same text because the
                /// loanword μπλοκ does not change in the plural. Both keys exist, so a caller that
                /// chooses by count gets correct text either way.
                /// </summary>
                public override string ZoneBlockCountFormat { get; } = "{0} μπλοκ";
                public override string ZoneBlockCountOneFormat { get; } = "{0} μπλοκ";
                // the states of the Working Hours panel: no limit set / a file the player cannot read
                public override string NoWorkingHoursBadge { get; } = "Χωρίς όριο";
                /// <summary>
                /// Badge, title and hint for a location with no working-hours limit. The hint says
                /// playback follows the schedule blocks and suggests adding hours in the panel.
                /// </summary>
                public override string NoWorkingHoursTitle { get; } = "Χωρίς όριο ωρών λειτουργίας";
                public override string NoWorkingHoursHint { get; } = "Η αναπαραγωγή ακολουθεί τα μπλοκ προγράμματος. Προσθέστε ώρες λειτουργίας στον πίνακα διαχείρισης για αυτόματη διακοπή κατά το κλείσιμο.";
                /// <summary>
                /// {0} and {1} are the opening and closing times around a spaced hyphen: "09:00"
                /// and "22:00" give "Σήμερα 09:00 - 22:00".
                /// </summary>
                public override string TodayHoursFormat { get; } = "Σήμερα {0} - {1}";
                /// <summary>
                /// TodayClosedTitle covers one closed day. The ClosedAllWeek pair explains that
                /// playback has stopped because no day is open.
                /// </summary>
                public override string TodayClosedTitle { get; } = "Κλειστά σήμερα";
                public override string ClosedAllWeekTitle { get; } = "Κλειστά όλη την εβδομάδα";
                public override string ClosedAllWeekHint { get; } = "Καμία ημέρα δεν είναι ανοιχτή, οπότε η αναπαραγωγή έχει σταματήσει. Ανοίξτε τουλάχιστον μία ημέρα από τον πίνακα διαχείρισης για να συνεχιστεί.";
                // the status wording of one day row (row_status_label)
                public override string StatusOpen { get; } = "Ανοιχτά";
                /// <summary>
                /// Day row status words: open, closed, not yet open and already closed.
                /// </summary>
                public override string StatusClosed { get; } = "Κλειστά";
                public override string StatusBeforeOpen { get; } = "Δεν άνοιξε ακόμη";
                public override string StatusAfterClose { get; } = "Έκλεισε";
                /// <summary>
                /// Three duration shapes: hours and minutes, hours only, and minutes only. 1 and 30
                /// give "1 ώ 30 λ", and 2 alone gives "2 ώ". The block hint formats at the end of
                /// this scope repeat these literals.
                /// </summary>
                public override string DurationHourMinuteFormat { get; } = "{0} ώ {1} λ";
                public override string DurationHourFormat { get; } = "{0} ώ";
                public override string DurationMinuteFormat { get; } = "{0} λ";
                // the empty state before the first sync has completed
                public override string SyncPendingBadge { get; } = "Σε αναμονή";
                /// <summary>
                /// The SyncPending badge and hint cover the time before the first sync. The
                /// EmptyBlocks pair covers a completed sync that brought no blocks.
                /// </summary>
                public override string SyncPendingHint { get; } = "Ο πρώτος συγχρονισμός με τον διακομιστή δεν έχει ολοκληρωθεί ακόμη.";
                public override string EmptyBlocksTitle { get; } = "Δεν υπάρχουν ακόμη μπλοκ προγράμματος";
                public override string EmptyBlocksHint { get; } = "Χρησιμοποιήστε τον πίνακα διαχείρισης για να δημιουργήσετε πρόγραμμα.";
                // the playback modes: one reading per mode, plus the tip of each
                public override string ModeSequential { get; } = "Διαδοχικά";
                /// <summary>
                /// Mode names, one per play order. Each has a Tip key with the same stem below, and
                /// ModeTipFormat puts a name after "Λειτουργία αναπαραγωγής:".
                /// </summary>
                public override string ModeShuffleKeep { get; } = "Τυχαία · ίδια στην επανάληψη";
                public override string ModeSequentialThenShuffle { get; } = "Διαδοχικά · τυχαία στην επανάληψη";
                public override string ModeShuffleNew { get; } = "Τυχαία · νέα στην επανάληψη";
                /// <summary>
                /// {0} takes one of the mode names, e.g. "Λειτουργία αναπαραγωγής: Διαδοχικά".
                /// </summary>
                public override string ModeTipFormat { get; } = "Λειτουργία αναπαραγωγής: {0}";
                // the four modes read the server's play order flag, the English wording is the device's mode_* strings in Strings/AppResources.resx
                public override string ModeSequentialTip { get; } = "Παίζει με τη σειρά του πίνακα. Όταν τελειώσει η λίστα, ξεκινά ξανά με την ίδια σειρά.";
                /// <summary>
                /// The four tips differ on two points: the order of the first pass (panel order, or
                /// shuffled when the list arrives or changes) and what happens at the end (the same
                /// order again, or a new shuffle). These match the mode names above.
                /// </summary>
                public override string ModeShuffleKeepTip { get; } = "Ανακατεύεται όταν η λίστα φτάσει στη συσκευή ή αλλάξει το περιεχόμενό της. Όταν τελειώσει, ξεκινά ξανά με την ίδια τυχαία σειρά.";
                public override string ModeSequentialThenShuffleTip { get; } = "Ο πρώτος γύρος παίζει με τη σειρά του πίνακα. Κάθε φορά που τελειώνει η λίστα, συνεχίζει με νέα τυχαία σειρά.";
                public override string ModeShuffleNewTip { get; } = "Ανακατεύεται όταν η λίστα φτάσει στη συσκευή ή αλλάξει το περιεχόμενό της. Κάθε φορά που τελειώνει, συνεχίζει με νέα τυχαία σειρά.";
                /// <summary>
                /// The HoursUnreadable badge, title and hint cover working-hours data in an
                /// unexpected form; the hint says playback goes on by the schedule blocks.
                /// </summary>
                public override string HoursUnreadableBadge { get; } = "Μη αναγνώσιμο";
                public override string HoursUnreadableTitle { get; } = "Δεν ήταν δυνατή η ανάγνωση των ωρών λειτουργίας";
                public override string HoursUnreadableHint { get; } = "Τα δεδομένα ωρών λειτουργίας από τον διακομιστή δεν έχουν την αναμενόμενη μορφή. Η αναπαραγωγή συνεχίζεται με βάση τα μπλοκ προγράμματος· ελέγξτε τα στον πίνακα διαχείρισης.";
                /// <summary>
                /// {0} is the current time, e.g. "Τώρα 14:05".
                /// </summary>
                public override string NowTimeFormat { get; } = "Τώρα {0}";
                public override string WeekSummary { get; } = "Το πρόγραμμα της εβδομάδας";
                public override string WeekTitle { get; } = "Αυτή την εβδομάδα";
                /// <summary>
                /// AlwaysOpen, Open24h and Open24HoursToday are three lengths of the same all-day
                /// state: a label, a short badge with the abbreviated hour, and a full sentence for
                /// today.
                /// </summary>
                public override string AlwaysOpen { get; } = "Ανοιχτά συνεχώς";
                public override string Open24h { get; } = "Ανοιχτά 24 ώ";
                public override string Open24HoursToday { get; } = "Σήμερα ανοιχτά 24 ώρες";
                /// <summary>
                /// Three slots: a day label, then start and end around a spaced hyphen. "Δευ",
                /// "09:00" and "18:00" give "Δευ 09:00 - 18:00".
                /// </summary>
                public override string DayHoursFormat { get; } = "{0} {1} - {2}";
                /// <summary>
                /// ClosesInFormat and OpensInFormat take a relative duration; "45 λ" gives "Κλείνει
                /// σε 45 λ".
                /// </summary>
                public override string ClosesInFormat { get; } = "Κλείνει σε {0}";
                public override string OpensInFormat { get; } = "Ανοίγει σε {0}";
                /// <summary>
                /// Window messages: today's window has closed, and out of hours. SilentGapLead ends
                /// with a colon so that a time range can follow it.
                /// </summary>
                public override string WindowClosed { get; } = "Το σημερινό παράθυρο αναπαραγωγής έκλεισε";
                public override string OutOfHours { get; } = "Εκτός ωραρίου, δεν παίζει";
                public override string SilentGapLead { get; } = "Ανοιχτά αλλά χωρίς πρόγραμμα:";
                /// <summary>
                /// NoBroadcast is a lower-case "no schedule" for use inside a line; CurrentBlock
                /// labels the running block.
                /// </summary>
                public override string NoBroadcast { get; } = "χωρίς πρόγραμμα";
                public override string CurrentBlock { get; } = "Τρέχον μπλοκ";
                /// <summary>
                /// StartsOnFormat and EndsOnFormat put their value after "Έναρξη" (start) and
                /// "Λήξη" (end).
                /// </summary>
                public override string StartsOnFormat { get; } = "Έναρξη {0}";
                public override string EndsOnFormat { get; } = "Λήξη {0}";
                /// <summary>
                /// EmptyWindow covers a block whose start and end times are the same, which the
                /// text says does not play.
                /// </summary>
                public override string EmptyWindow { get; } = "Ίδια ώρα έναρξης και λήξης, δεν παίζει";
                /// <summary>
                /// {0} follows the word "Ανενεργά" and a spaced middle dot.
                /// </summary>
                public override string DisabledGroupFormat { get; } = "Ανενεργά · {0}";
                /// <summary>
                /// NextDay is lower case, so it can follow a time that runs past midnight.
                /// </summary>
                public override string NextDay { get; } = "επόμενη μέρα";
                /// <summary>
                /// NotHeard stands alone; the Ranges form below adds the ranges after the same
                /// words.
                /// </summary>
                public override string NotHeard { get; } = "Δεν ακούγεται";
                // phrase building blocks of the conflict roles line (no machine translation of the three grammar variants)
                public override string NotHeardRangesFormat { get; } = "Δεν ακούγεται {0}";
                /// <summary>
                /// {0} comes first, so the ranges lead and the out-of-hours phrase follows:
                /// "22:00-23:00" gives "22:00-23:00 εκτός ωραρίου, δεν παίζει".
                /// </summary>
                public override string OutOfHoursRangesFormat { get; } = "{0} εκτός ωραρίου, δεν παίζει";
                // voices in the grid
                public override string PausedNote { get; } = "Ανενεργό, δεν παίζει";
                /// <summary>
                /// {0} takes block names before "εναλλάξ"; two names joined with NamesAnd give "A
                /// και B εναλλάξ".
                /// </summary>
                public override string SayInTurnFormat { get; } = "{0} εναλλάξ";
                /// <summary>
                /// NamesAnd has a space on each side of "και", so names can be placed directly
                /// around it. Trimming the literal would run the names into the word.
                /// </summary>
                public override string NamesAnd { get; } = " και ";
                /// <summary>
                /// TipInTurnFormat is lower case, so it can follow another phrase, and takes the
                /// other block names in {0}.
                /// </summary>
                public override string TipInTurnFormat { get; } = "παίζει εναλλάξ με {0}";
                // what is heard inside one hour cell
                public override string HearInTurnFormat { get; } = "Παίζει εναλλάξ με {0}{1}: {2}";
                /// <summary>
                /// HearBothPriority and HearAllPriority begin with a space and fit slot {1} of
                /// HearInTurnFormat just above. That format's three slots are the other names, this
                /// note and what plays; with an empty {1}, A and B give "Παίζει εναλλάξ με A: B".
                /// </summary>
                public override string HearBothPriority { get; } = " (και τα δύο έχουν προτεραιότητα)";
                public override string HearAllPriority { get; } = " (όλα έχουν προτεραιότητα)";
                /// <summary>
                /// {0} names the other block and {1} the shared list; the rest says the list plays
                /// once per cycle, in that block's play order.
                /// </summary>
                public override string HearSamePlaylistFormat { get; } = "Ίδια λίστα με {0}: {1}. Παίζει μία φορά στον κύκλο, με τη σειρά αναπαραγωγής εκείνου του μπλοκ.";
                /// <summary>
                /// NotHeard pair: {0} the hours not heard and {1} the priority block. The Many key
                /// switches verb and article to the plural "έχουν τα" for several blocks.
                /// </summary>
                public override string HearNotHeardFormat { get; } = "Δεν ακούγεται {0}: προτεραιότητα έχει το {1}.";
                public override string HearNotHeardManyFormat { get; } = "Δεν ακούγεται {0}: προτεραιότητα έχουν τα {1}.";
                /// <summary>
                /// Never pair: no range slot, only the priority block or blocks in {0}, again with
                /// singular and plural verb forms.
                /// </summary>
                public override string HearNeverFormat { get; } = "Δεν ακούγεται ποτέ. Αυτές τις ώρες προτεραιότητα έχει το {0}.";
                public override string HearNeverManyFormat { get; } = "Δεν ακούγεται ποτέ. Αυτές τις ώρες προτεραιότητα έχουν τα {0}.";
                // the grid legend and the lane rule
                public override string LegendInTurn { get; } = "Τα μπλοκ την ίδια ώρα παίζουν εναλλάξ, ένα τραγούδι το καθένα";
                /// <summary>
                /// LegendNotHeard pairs with LegendInTurn above. LaneRule restates both rules at
                /// length and quotes the lane text «Δεν ακούγεται», which matches NotHeard.
                /// </summary>
                public override string LegendNotHeard { get; } = "Δεν ακούγεται: παίζει μπλοκ με προτεραιότητα";
                public override string LaneRule { get; } = "Κάθε μπλοκ έχει τη δική του λωρίδα. Τα μπλοκ που είναι ενεργά την ίδια ώρα παίζουν εναλλάξ, ένα τραγούδι από το καθένα, ξεκινώντας από αυτό που ξεκίνησε πρώτο. Ένα μπλοκ με προτεραιότητα σωπαίνει τα μπλοκ χωρίς προτεραιότητα εκείνη την ώρα: η λωρίδα τους είναι διαγραμμισμένη και γράφει «Δεν ακούγεται». Τα μπλοκ με προτεραιότητα την ίδια ώρα παίζουν επίσης εναλλάξ.";
                /// <summary>
                /// Day group names that replace a list of days: weekdays, every day and weekend.
                /// EveryDayButFormat puts the excluded day after "εκτός", e.g. "Κάθε μέρα εκτός
                /// Κυρ".
                /// </summary>
                public override string Weekdays { get; } = "Καθημερινές";
                public override string EveryDay { get; } = "Κάθε μέρα";
                public override string EveryDayButFormat { get; } = "Κάθε μέρα εκτός {0}";
                public override string Weekend { get; } = "Σαββατοκύριακο";
                /// <summary>
                /// InTurn is the bare lower-case word "in turn".
                /// </summary>
                public override string InTurn { get; } = "εναλλάξ";
                // block hint: how many of the block's tracks are on the device
                public override string TracksAllLocal { get; } = "Όλα στη συσκευή";
                /// <summary>
                /// Download hint states for a block: everything on the device, nothing yet, a
                /// progress count and a count of failures.
                /// </summary>
                public override string TracksNotYet { get; } = "Δεν έχουν ληφθεί ακόμη";
                /// <summary>
                /// {0} and {1} are the downloaded and total counts around a slash with no spaces: 8
                /// and 12 give "8/12 λήφθηκαν".
                /// </summary>
                public override string TracksProgressFormat { get; } = "{0}/{1} λήφθηκαν";
                /// <summary>
                /// {0} is the number of problem tracks; only the plural form exists.
                /// </summary>
                public override string TracksFailedFormat { get; } = "{0} κομμάτια με πρόβλημα";
                // block hint: the block's length
                public override string DurationShortHourMinuteFormat { get; } = "{0} ώ {1} λ";
                /// <summary>
                /// These block-length formats hold the same literals as the Duration keys above,
                /// kept under separate names.
                /// </summary>
                public override string DurationShortHourFormat { get; } = "{0} ώ";
                public override string DurationShortMinuteFormat { get; } = "{0} λ";
            }

            /// <summary>
            /// WorkingHours holds status words for the hours panel: today, now playing, active,
            /// closed and standby.
            /// </summary>
            public override PlayerScope.Player_ScheduleScope.Player_Schedule_WorkingHoursScope WorkingHours { get; } = new El_Player_Schedule_WorkingHours();
            public class El_Player_Schedule_WorkingHours : PlayerScope.Player_ScheduleScope.Player_Schedule_WorkingHoursScope
            {
                public override string Today { get; } = "Σήμερα";
                /// <summary>
                /// NowPlaying has the same text as the tab label Shell.Tabs.NowPlaying, as its own
                /// literal.
                /// </summary>
                public override string NowPlaying { get; } = "Τώρα Παίζει";
                public override string Active { get; } = "Ενεργό";
                public override string Closed { get; } = "Κλειστό";
                public override string Standby { get; } = "Σε αναμονή";
            }

            /// <summary>
            /// Three-letter weekday abbreviations, Monday first. WeekdayName below holds the full
            /// names and WeekdayLetter the single letters, all keyed by the same English day names.
            /// </summary>
            public override PlayerScope.Player_ScheduleScope.Player_Schedule_WeekdayScope Weekday { get; } = new El_Player_Schedule_Weekday();
            public class El_Player_Schedule_Weekday : PlayerScope.Player_ScheduleScope.Player_Schedule_WeekdayScope
            {
                public override string Mon { get; } = "Δευ";
                public override string Tue { get; } = "Τρι";
                public override string Wed { get; } = "Τετ";
                public override string Thu { get; } = "Πεμ";
                public override string Fri { get; } = "Παρ";
                public override string Sat { get; } = "Σαβ";
                public override string Sun { get; } = "Κυρ";
            }

            /// <summary>
            /// Full weekday names, in the nominative case.
            /// </summary>
            public override PlayerScope.Player_ScheduleScope.Player_Schedule_WeekdayNameScope WeekdayName { get; } = new El_Player_Schedule_WeekdayName();
            public class El_Player_Schedule_WeekdayName : PlayerScope.Player_ScheduleScope.Player_Schedule_WeekdayNameScope
            {
                public override string Mon { get; } = "Δευτέρα";
                public override string Tue { get; } = "Τρίτη";
                public override string Wed { get; } = "Τετάρτη";
                public override string Thu { get; } = "Πέμπτη";
                public override string Fri { get; } = "Παρασκευή";
                public override string Sat { get; } = "Σάββατο";
                public override string Sun { get; } = "Κυριακή";
            }

            /// <summary>
            /// Single-letter weekday forms.
            /// </summary>
            public override PlayerScope.Player_ScheduleScope.Player_Schedule_WeekdayLetterScope WeekdayLetter { get; } = new El_Player_Schedule_WeekdayLetter();
            public class El_Player_Schedule_WeekdayLetter : PlayerScope.Player_ScheduleScope.Player_Schedule_WeekdayLetterScope
            {
                // Τ and Π repeat because Tue/Wed and Thu/Fri share their first letter
                public override string Mon { get; } = "Δ";
                public override string Tue { get; } = "Τ";
                public override string Wed { get; } = "Τ";
                public override string Thu { get; } = "Π";
                public override string Fri { get; } = "Π";
                public override string Sat { get; } = "Σ";
                public override string Sun { get; } = "Κ";
            }

            /// <summary>
            /// Month abbreviations. Jun and Jul have four letters because their first three, Ιού,
            /// are the same; May, Jun, Jul, Aug and Nov keep their accents.
            /// </summary>
            public override PlayerScope.Player_ScheduleScope.Player_Schedule_MonthsScope Months { get; } = new El_Player_Schedule_Months();
            public class El_Player_Schedule_Months : PlayerScope.Player_ScheduleScope.Player_Schedule_MonthsScope
            {
                public override string Jan { get; } = "Ιαν";
                public override string Feb { get; } = "Φεβ";
                public override string Mar { get; } = "Μαρ";
                public override string Apr { get; } = "Απρ";
                public override string May { get; } = "Μάι";
                public override string Jun { get; } = "Ιούν";
                public override string Jul { get; } = "Ιούλ";
                public override string Aug { get; } = "Αύγ";
                public override string Sep { get; } = "Σεπ";
                public override string Oct { get; } = "Οκτ";
                public override string Nov { get; } = "Νοέ";
                public override string Dec { get; } = "Δεκ";
            }

            /// <summary>
            /// Prayer box text: a title, a header in capitals, a row label, and the lines for
            /// stopping and resuming music.
            /// </summary>
            public override PlayerScope.Player_ScheduleScope.Player_Schedule_PrayerScope Prayer { get; } = new El_Player_Schedule_Prayer();
            public class El_Player_Schedule_Prayer : PlayerScope.Player_ScheduleScope.Player_Schedule_PrayerScope
            {
                // the Working Hours prayer box (hub CSS fp-boxes, prayerBoxHTML columns)
                public override string Title { get; } = "Ώρες Προσευχής";
                /// <summary>
                /// Header is written in capitals without accents, because Greek capitals drop the
                /// tonos.
                /// </summary>
                public override string Header { get; } = "ΠΡΟΓΡΑΜΜΑ ΠΡΟΣΕΥΧΗΣ";
                public override string RowLabel { get; } = "Αδάν";
                /// <summary>
                /// Two slots each: {0} the minutes and {1} the clock time in parentheses. 10 and
                /// "12:20" give "Διακοπή μουσικής: 10 λεπτά πριν (12:20)".
                /// </summary>
                public override string StopFormat { get; } = "Διακοπή μουσικής: {0} λεπτά πριν ({1})";
                public override string ResumeFormat { get; } = "Συνέχιση μουσικής: {0} λεπτά μετά ({1})";
            }

            /// <summary>
            /// PrayerNames holds the five daily prayer names written in Greek letters.
            /// </summary>
            public override PlayerScope.Player_ScheduleScope.Player_Schedule_PrayerNamesScope PrayerNames { get; } = new El_Player_Schedule_PrayerNames();
            public class El_Player_Schedule_PrayerNames : PlayerScope.Player_ScheduleScope.Player_Schedule_PrayerNamesScope
            {
                public override string Fajr { get; } = "Φατζρ";
                public override string Dhuhr { get; } = "Ζουχρ";
                public override string Asr { get; } = "Ασρ";
                public override string Maghrib { get; } = "Μάγκριμπ";
                public override string Isha { get; } = "Ισά";
            }

            /// <summary>
            /// Home holds the text of today's schedule card: a title, an empty-state title and
            /// body, and a short no-schedule line.
            /// </summary>
            public override PlayerScope.Player_ScheduleScope.Player_Schedule_HomeScope Home { get; } = new El_Player_Schedule_Home();
            public class El_Player_Schedule_Home : PlayerScope.Player_ScheduleScope.Player_Schedule_HomeScope
            {
                public override string TodayScheduleTitle { get; } = "Σημερινό Πρόγραμμα";
                public override string TodayScheduleEmptyTitle { get; } = "Δεν υπάρχουν μπλοκ προγράμματος σήμερα";
                public override string TodayScheduleEmptyBody { get; } = "Τα μπλοκ θα εμφανίζονται εδώ μόλις προστεθεί πρόγραμμα.";
                public override string NoScheduleToday { get; } = "Κανένα πρόγραμμα σήμερα";
            }

            // the schedule hero: when music starts, quiet hours, and the next broadcast
            public override PlayerScope.Player_ScheduleScope.Player_Schedule_HeroScope Hero { get; } = new El_Player_Schedule_Hero();
            /// <summary>
            /// The hero lines; MusicStartsAt and InTimeRemaining take slots even though their names
            /// lack Format.
            /// </summary>
            public class El_Player_Schedule_Hero : PlayerScope.Player_ScheduleScope.Player_Schedule_HeroScope
            {
                /// <summary>
                /// {0} is a time after "στις" (at): "18:00" gives "Η μουσική ξεκινά στις 18:00".
                /// InTimeRemaining puts a duration after "σε", e.g. "σε 20 λεπτά".
                /// </summary>
                public override string MusicStartsAt { get; } = "Η μουσική ξεκινά στις {0}";
                public override string InTimeRemaining { get; } = "σε {0}";
                /// <summary>
                /// QuietHours and NoMoreToday have no slots.
                /// </summary>
                public override string QuietHours { get; } = "Ώρες ησυχίας";
                public override string NoMoreToday { get; } = "Δεν υπάρχουν άλλα προγράμματα σήμερα";
                // the next-broadcast line
                public override string NextBroadcastTitle { get; } = "Επόμενη μετάδοση";
                /// <summary>
                /// Three slots: {0} the broadcast, {1} a time after "στις" and {2} a detail after a
                /// spaced middle dot. NextBroadcastTimeFormat is the same line without the detail.
                /// </summary>
                public override string NextBroadcastFormat { get; } = "{0} στις {1} · {2}";
                public override string NextBroadcastTimeFormat { get; } = "{0} στις {1}";
            }
        }

        // the player's own windows: the window and native frame titles plus the few words these screens ship with
        public override PlayerScope.Player_ShellScope Shell { get; } = new El_Player_Shell();
        /// <summary>
        /// Shell holds the window title directly, plus eight nested scopes: common words, tabs,
        /// footer, reconnect, toasts, the macOS menu, the tray menu and settings.
        /// </summary>
        public class El_Player_Shell : PlayerScope.Player_ShellScope
        {
            // the window and OS frame title, named here rather than taken from the framework's default
            public override string Title { get; } = "FenvaLin Player";

            /// <summary>
            /// Common words used across screens, each a single literal.
            /// </summary>
            public override PlayerScope.Player_ShellScope.Player_Shell_CommonScope Common { get; } = new El_Player_Shell_Common();
            public class El_Player_Shell_Common : PlayerScope.Player_ShellScope.Player_Shell_CommonScope
            {
                /// <summary>
                /// Loading ends with the single ellipsis character. Unknown has the same Greek as
                /// DeviceHealth.System.Unknown but is kept separately.
                /// </summary>
                public override string Loading { get; } = "Φόρτωση…";
                public override string Unknown { get; } = "Άγνωστο";
                // the singular of the ZONES noun: the now-playing player strip caption (screen.jsx npPlayerHTML)
                public override string Zone { get; } = "Ζώνη";
                // the last-resort closing word for controls with no caption of their own
                public override string Close { get; } = "Κλείσιμο";
                /// <summary>
                /// Tomorrow is a capitalised standalone word; Sync.Downloads has its own
                /// TomorrowAtFormat for a time.
                /// </summary>
                public override string Tomorrow { get; } = "Αύριο";
                // the calendar's pair of month buttons keep the Prev and Next glyphs
                public override string Prev { get; } = "← Προηγούμενο";
                /// <summary>
                /// The arrows are part of the literals: Prev has its arrow on the left and Next on
                /// the right. A layout that adds its own arrows would show two.
                /// </summary>
                public override string Next { get; } = "Επόμενο →";
            }

            /// <summary>
            /// Tab labels. Other texts quote these words exactly, such as "Λήψεις" in
            /// StatusFilesFailedDesc and "Σύστημα" in StatusClosedDeviceDesc, so renaming a tab
            /// means updating those sentences too.
            /// </summary>
            public override PlayerScope.Player_ShellScope.Player_Shell_TabsScope Tabs { get; } = new El_Player_Shell_Tabs();
            public class El_Player_Shell_Tabs : PlayerScope.Player_ShellScope.Player_Shell_TabsScope
            {
                public override string NowPlaying { get; } = "Τώρα Παίζει";
                public override string Schedule { get; } = "Πρόγραμμα";
                public override string Downloads { get; } = "Λήψεις";
                public override string Activity { get; } = "Δραστηριότητα";
                public override string System { get; } = "Σύστημα";
            }

            // the shell's inner footer: the connection signal and the last-sync line
            public override PlayerScope.Player_ShellScope.Player_Shell_ShellScope Shell { get; } = new El_Player_Shell_Shell();
            /// <summary>
            /// Footer texts: PairedBadge reads "connected", ConnectionLost ends with a reconnecting
            /// ellipsis, and LastSyncLabel ends with a colon for the time that follows.
            /// </summary>
            public class El_Player_Shell_Shell : PlayerScope.Player_ShellScope.Player_Shell_ShellScope
            {
                public override string PairedBadge { get; } = "Συνδεδεμένο";
                public override string ConnectionLost { get; } = "Η σύνδεση χάθηκε. Επανασύνδεση…";
                public override string LastSyncLabel { get; } = "Τελευταίος συγχρονισμός:";
                public override string SyncTooltip { get; } = "Χειροκίνητος συγχρονισμός";
            }

            /// <summary>
            /// Reconnect holds the overlay text for a lost link to the Player: title and text pairs
            /// for reconnecting, retrying, failed, paused and resume failed, plus three button
            /// words.
            /// </summary>
            public override PlayerScope.Player_ShellScope.Player_Shell_ReconnectScope Reconnect { get; } = new El_Player_Shell_Reconnect();
            public class El_Player_Shell_Reconnect : PlayerScope.Player_ShellScope.Player_Shell_ReconnectScope
            {
                public override string ShowTitle { get; } = "Επανασύνδεση…";
                public override string ShowText { get; } = "Η σύνδεση με το Player διακόπηκε. Γίνεται προσπάθεια αποκατάστασης.";
                public override string RetryingTitle { get; } = "Η επανασύνδεση συνεχίζεται";
                /// <summary>
                /// {0} is a number of seconds before the next attempt, followed by the abbreviation
                /// "δλ."; 5 gives "Επόμενη προσπάθεια σε 5 δλ."
                /// </summary>
                public override string RetryingText { get; } = "Το Player δεν ήταν προσβάσιμο. Επόμενη προσπάθεια σε {0} δλ.";
                public override string FailedTitle { get; } = "Η επανασύνδεση απέτυχε";
                public override string FailedText { get; } = "Το Player δεν αποκρίνεται. Δοκιμάστε ξανά ή ανανεώστε τη σελίδα.";
                public override string AutoReloadHint { get; } = "Η σελίδα ανανεώνεται αυτόματα μόλις επανέλθει το Player.";
                public override string PausedTitle { get; } = "Η συνεδρία τέθηκε σε παύση";
                /// <summary>
                /// PausedText tells the user to press the button named "Συνέχεια", the same word as
                /// Resume below.
                /// </summary>
                public override string PausedText { get; } = "Το Player έθεσε αυτή τη συνεδρία σε παύση λόγω αδράνειας. Πατήστε Συνέχεια για να συνεχίσετε από εκεί που σταματήσατε.";
                public override string ResumeFailedTitle { get; } = "Δεν ήταν δυνατή η συνέχιση της συνεδρίας";
                public override string ResumeFailedText { get; } = "Η συνεδρία δεν είναι πλέον διαθέσιμη. Ανανεώστε τη σελίδα για να συνεχίσετε.";
                /// <summary>
                /// Retry here is the noun phrase "Δοκιμή ξανά", while Pairing.Retry uses the
                /// imperative "Δοκιμάστε ξανά"; they are separate keys.
                /// </summary>
                public override string Retry { get; } = "Δοκιμή ξανά";
                public override string Resume { get; } = "Συνέχεια";
                public override string Reload { get; } = "Ανανέωση";
            }

            // the copy toast
            public override PlayerScope.Player_ShellScope.Player_Shell_ToastsScope Toasts { get; } = new El_Player_Shell_Toasts();
            /// <summary>
            /// Toasts has one line, the copied-code message, ending with an exclamation mark.
            /// </summary>
            public class El_Player_Shell_Toasts : PlayerScope.Player_ShellScope.Player_Shell_ToastsScope
            {
                public override string CodeCopied { get; } = "Ο κωδικός αντιγράφηκε!";
            }

            // the macOS application menu of the player desktop shell; {0} is the application name
            public override PlayerScope.Player_ShellScope.Player_Shell_MenuBarScope MenuBar { get; } = new El_Player_Shell_MenuBar();
            /// <summary>
            /// About, Hide and Quit take the application name in {0}, e.g. "Έξοδος από X";
            /// HideOthers and ShowAll have no slot.
            /// </summary>
            public class El_Player_Shell_MenuBar : PlayerScope.Player_ShellScope.Player_Shell_MenuBarScope
            {
                public override string About { get; } = "Σχετικά με {0}";
                public override string Hide { get; } = "Απόκρυψη {0}";
                public override string HideOthers { get; } = "Απόκρυψη Άλλων";
                public override string ShowAll { get; } = "Εμφάνιση Όλων";
                public override string Quit { get; } = "Έξοδος από {0}";
            }

            /// <summary>
            /// Tray menu: Tooltip repeats the window title as a separate literal, and Open and Quit
            /// are the two menu words.
            /// </summary>
            public override PlayerScope.Player_ShellScope.Player_Shell_TrayMenuScope TrayMenu { get; } = new El_Player_Shell_TrayMenu();
            public class El_Player_Shell_TrayMenu : PlayerScope.Player_ShellScope.Player_Shell_TrayMenuScope
            {
                public override string Tooltip { get; } = "FenvaLin Player";
                public override string Open { get; } = "Άνοιγμα";
                public override string Quit { get; } = "Έξοδος";
            }

            // the settings window: appearance and autostart
            public override PlayerScope.Player_ShellScope.Player_Shell_SettingsScope Settings { get; } = new El_Player_Shell_Settings();
            /// <summary>
            /// Settings window words: a title, the theme row with three choices, and the autostart
            /// row with its hint.
            /// </summary>
            public class El_Player_Shell_Settings : PlayerScope.Player_ShellScope.Player_Shell_SettingsScope
            {
                public override string Title { get; } = "Ρυθμίσεις";
                public override string Theme { get; } = "Εμφάνιση";
                public override string ThemeDark { get; } = "Σκούρο";
                public override string ThemeLight { get; } = "Φωτεινό";
                /// <summary>
                /// ThemeSystem is the same word as the System tab label; here it names the theme
                /// choice that follows the system.
                /// </summary>
                public override string ThemeSystem { get; } = "Σύστημα";
                public override string Autostart { get; } = "Έναρξη με την εκκίνηση του υπολογιστή";
                public override string AutostartHint { get; } = "Το Player ανοίγει στο παρασκήνιο και η αναπαραγωγή συνεχίζεται αυτόματα.";
            }
        }

        // the shell's connection state and the Downloads screen
        public override PlayerScope.Player_SyncScope Sync { get; } = new El_Player_Sync();
        /// <summary>
        /// Sync groups the connection words, the Downloads screen, relative times and the sync
        /// titles of the activity feed.
        /// </summary>
        public class El_Player_Sync : PlayerScope.Player_SyncScope
        {
            public override PlayerScope.Player_SyncScope.Player_Sync_ConnectionScope Connection { get; } = new El_Player_Sync_Connection();
            public class El_Player_Sync_Connection : PlayerScope.Player_SyncScope.Player_Sync_ConnectionScope
            {
                /// <summary>
                /// Connected and Disconnected are neuter adjectives that stand alone as status
                /// words.
                /// </summary>
                public override string Connected { get; } = "Συνδεδεμένο";
                public override string Disconnected { get; } = "Αποσυνδεδεμένο";
            }
            /// <summary>
            /// Downloads is the largest scope: hero states, summary and progress formats, file
            /// table columns and reasons, tab empty texts and the sync table.
            /// </summary>
            public override PlayerScope.Player_SyncScope.Player_Sync_DownloadsScope Downloads { get; } = new El_Player_Sync_Downloads();
            public class El_Player_Sync_Downloads : PlayerScope.Player_SyncScope.Player_Sync_DownloadsScope
            {
                public override string Title { get; } = "Λήψεις";
                public override string Subtitle { get; } = "Κατάσταση αρχείων μουσικής και ανακοινώσεων.";
                public override string Music { get; } = "Μουσική";
                public override string Announcements { get; } = "Ανακοινώσεις";
                /// <summary>
                /// DiskLow joins its two parts with a spaced hyphen.
                /// </summary>
                public override string DiskLow { get; } = "Ο χώρος δίσκου είναι κρίσιμα χαμηλός - οι λήψεις διακόπηκαν";
                public override string NoActive { get; } = "Δεν υπάρχουν ενεργές λήψεις";
                public override string Complete { get; } = "Ολοκληρώθηκε";
                /// <summary>
                /// {0} done and {1} total around a spaced slash, e.g. "12 / 40 αρχεία".
                /// </summary>
                public override string FilesProgressFormat { get; } = "{0} / {1} αρχεία";
                public override string AllDownloaded { get; } = "Όλα τα αρχεία λήφθηκαν";
                public override string CurrentFile { get; } = "Τρέχον αρχείο";
                public override string Total { get; } = "Σύνολο";
                public override string Speed { get; } = "Ταχύτητα";
                public override string LocalSize { get; } = "Τοπικό μέγεθος";
                /// <summary>
                /// TracksLocalOfFormat starts with "/ " and has no number before it, so it follows
                /// a count shown separately: 40 gives "/ 40 κομμάτια τοπικά". FilesLocalOfFormat
                /// below has the same shape for files.
                /// </summary>
                public override string TracksLocalOfFormat { get; } = "/ {0} κομμάτια τοπικά";
                public override string UsedFormat { get; } = "{0} σε χρήση";
                /// <summary>
                /// {0} takes a relative time. With TimeAgo.MinFormat and 5 it reads "Τελευταίος
                /// συγχρονισμός πριν από 5 λ".
                /// </summary>
                public override string LastSyncAgoFormat { get; } = "Τελευταίος συγχρονισμός {0}";
                /// <summary>
                /// None is the feminine "Καμία"; Never reads "never".
                /// </summary>
                public override string None { get; } = "Καμία";
                public override string Never { get; } = "Ποτέ";
                // the hero states of the Downloads screen
                public override string HeroActiveTitle { get; } = "Λήψη σε εξέλιξη";
                /// <summary>
                /// Hero states come as title and description pairs: active, ok, problem, disk and
                /// empty. Only the problem title and the disk description take slots.
                /// </summary>
                public override string HeroActiveDesc { get; } = "Πρώτα κατεβαίνουν τα κομμάτια του προγράμματος που παίζει τώρα και μετά τα επόμενα μπλοκ. Η αναπαραγωγή συνεχίζεται απρόσκοπτα με όσα έχουν ήδη ληφθεί.";
                public override string HeroOkTitle { get; } = "Όλα τα αρχεία είναι έτοιμα";
                public override string HeroOkDesc { get; } = "Όλα τα κομμάτια και οι ανακοινώσεις του προγράμματος βρίσκονται στη συσκευή. Η αναπαραγωγή δεν επηρεάζεται αν διακοπεί το διαδίκτυο.";
                /// <summary>
                /// {0} is the number of files that failed, plural only; 2 gives "2 αρχεία δεν ήταν
                /// δυνατό να ληφθούν".
                /// </summary>
                public override string HeroProblemTitleFormat { get; } = "{0} αρχεία δεν ήταν δυνατό να ληφθούν";
                public override string HeroProblemDesc { get; } = "Η αναπαραγωγή συνεχίζεται με τα αρχεία που έχουν ληφθεί. Οι προσπάθειες για αυτά τα αρχεία εξαντλήθηκαν· δοκιμάζονται ξανά όταν ενημερωθεί το περιεχόμενο ή όταν επανεκκινηθεί το player.";
                public override string HeroDiskTitle { get; } = "Η λήψη διακόπηκε";
                /// <summary>
                /// {0} is the free space left and {1} the minimum needed, both as finished size
                /// texts. The sentence then says downloading resumes by itself once space is freed.
                /// </summary>
                public override string HeroDiskDescFormat { get; } = "Απομένουν {0} ελεύθερου χώρου· η λήψη χρειάζεται τουλάχιστον {1}. Συνεχίζεται αυτόματα μόλις ελευθερωθεί χώρος. Η αναπαραγωγή συνεχίζεται με τα αρχεία που έχουν ληφθεί.";
                public override string HeroEmptyTitle { get; } = "Δεν υπάρχει ακόμη περιεχόμενο για λήψη";
                public override string HeroEmptyDesc { get; } = "Τα αρχεία έρχονται εδώ μόλις οριστεί πρόγραμμα από τον πίνακα διαχείρισης.";
                /// <summary>
                /// {0} is a number placed directly before the percent sign.
                /// </summary>
                public override string PercentFormat { get; } = "{0}%";
                /// <summary>
                /// Summary lines start with the ready figure in {0} and add the state after a
                /// spaced middle dot; the active one also takes the remaining file count in {1}.
                /// </summary>
                public override string SummaryActiveFormat { get; } = "{0} έτοιμα · απομένουν {1} αρχεία";
                public override string SummaryOkFormat { get; } = "{0} έτοιμα · Όλα τα αρχεία τοπικά";
                public override string SummaryProblemFormat { get; } = "{0} έτοιμα · {1} αρχεία απέτυχαν";
                /// <summary>
                /// SummaryDiskFormat has {0} followed directly by the disk-full phrase, without
                /// "έτοιμα".
                /// </summary>
                public override string SummaryDiskFormat { get; } = "{0} · Ο δίσκος είναι γεμάτος";
                /// <summary>
                /// Progress bar texts: done over total with a spaced slash, what is left, and what
                /// is left with an estimate after a middle dot.
                /// </summary>
                public override string BarDoneFormat { get; } = "{0} / {1} ελήφθησαν";
                public override string BarLeftFormat { get; } = "Απομένουν {0}";
                public override string BarLeftEtaFormat { get; } = "Απομένουν {0} · περίπου {1}";
                /// <summary>
                /// Each estimate format starts with a tilde. The hours one takes hours and minutes,
                /// so 1 and 20 give "~1 ώρ. 20 λεπτά".
                /// </summary>
                public override string EtaSecondsFormat { get; } = "~{0} δευτ.";
                public override string EtaMinutesFormat { get; } = "~{0} λεπτά";
                public override string EtaHoursFormat { get; } = "~{0} ώρ. {1} λεπτά";
                /// <summary>
                /// Stat lines with one slot each, holding a finished value: files local, speed,
                /// free space and last download.
                /// </summary>
                public override string FilesLocalFormat { get; } = "{0} αρχεία τοπικά";
                public override string SpeedFormat { get; } = "Ταχύτητα {0}";
                public override string FreeDiskFormat { get; } = "Ελεύθερος χώρος {0}";
                public override string LastDownloadedFormat { get; } = "Τελευταία λήψη {0}";
                public override string NowDownloading { get; } = "Λήψη τώρα";
                /// <summary>
                /// Lines for the file being downloaded, joined by middle dots. The bytes form puts
                /// {0} over {1}, then {2}: "3 MB", "8 MB" and "1 MB/s" give "3 MB / 8 MB · 1 MB/s".
                /// </summary>
                public override string NowDownloadingSubFormat { get; } = "{0} · {1}";
                public override string NowDownloadingBytesFormat { get; } = "{0} / {1} · {2}";
                /// <summary>
                /// AnnouncementKind labels a file that is an announcement.
                /// </summary>
                public override string AnnouncementKind { get; } = "Ανακοίνωση";
                public override string FilesLocalOfFormat { get; } = "/ {0} αρχεία τοπικά";
                /// <summary>
                /// Legend formats put the count after the state word: local, downloading, waiting
                /// and failed.
                /// </summary>
                public override string LegendLocalFormat { get; } = "Τοπικά {0}";
                public override string LegendDownloadingFormat { get; } = "Λήψη {0}";
                public override string LegendWaitingFormat { get; } = "Αναμονή {0}";
                public override string LegendFailedFormat { get; } = "Απέτυχαν {0}";
                /// <summary>
                /// Bare pair of sizes around a spaced slash.
                /// </summary>
                public override string LocalOfSizeFormat { get; } = "{0} / {1}";
                /// <summary>
                /// Remaining, Failed and LastDownloaded are headings. Failed has the same Greek as
                /// TabFailed, as a separate literal.
                /// </summary>
                public override string Remaining { get; } = "Απομένουν";
                public override string Failed { get; } = "Απέτυχαν";
                public override string LastDownloaded { get; } = "Τελευταία λήψη";
                /// <summary>
                /// Remaining lines with a count and a size after a middle dot: 5 and "40 MB" give
                /// "5 κομμάτια · 40 MB", and the files form gives the same with "αρχεία".
                /// </summary>
                public override string RemainingTracksFormat { get; } = "{0} κομμάτια · {1}";
                public override string RemainingFilesFormat { get; } = "{0} αρχεία · {1}";
                /// <summary>
                /// FailedCountFormat is a count with the plural noun only, as in "3 αρχεία".
                /// </summary>
                public override string FailedCountFormat { get; } = "{0} αρχεία";
                /// <summary>
                /// {0} is the number of planned announcements.
                /// </summary>
                public override string AnnouncementsPlannedFormat { get; } = "{0} προγραμματισμένες ανακοινώσεις";
                public override string FilesTitle { get; } = "Αρχεία";
                /// <summary>
                /// File table tabs: queue, done and failed; TabAll comes further down.
                /// </summary>
                public override string TabQueue { get; } = "Ουρά";
                public override string TabDone { get; } = "Έτοιμα";
                public override string TabFailed { get; } = "Απέτυχαν";
                /// <summary>
                /// Column headings. ColWhy reads "why now", and the Why keys below are its values.
                /// </summary>
                public override string ColFile { get; } = "Αρχείο";
                public override string ColSize { get; } = "Μέγεθος";
                public override string ColWhy { get; } = "Γιατί τώρα";
                public override string ColStatus { get; } = "Κατάσταση";
                public override string ColSource { get; } = "Πηγή";
                public override string ColDownloaded { get; } = "Λήψη";
                public override string ColAttempts { get; } = "Προσπάθειες";
                public override string ColReason { get; } = "Αιτία";
                /// <summary>
                /// Why values: the schedule playing now, an announcement active now, queued, or a
                /// retry.
                /// </summary>
                public override string WhyNow { get; } = "Πρόγραμμα που παίζει τώρα";
                public override string WhyAnnouncementNow { get; } = "Ενεργή ανακοίνωση τώρα";
                public override string WhyQueued { get; } = "Στην ουρά";
                /// <summary>
                /// Retry formats: {0} the attempt and {1} the limit in parentheses. The Reason form
                /// adds {2} after a middle dot, and the NoLimit form shows only the reason. 2, 5
                /// and R give "Νέα προσπάθεια (2/5) · R".
                /// </summary>
                public override string WhyRetryFormat { get; } = "Νέα προσπάθεια ({0}/{1})";
                public override string WhyRetryReasonFormat { get; } = "Νέα προσπάθεια ({0}/{1}) · {2}";
                public override string WhyRetryNoLimitFormat { get; } = "Νέα προσπάθεια · {0}";
                /// <summary>
                /// Relative-day time formats, each with a time in {0}: today, yesterday and
                /// tomorrow.
                /// </summary>
                public override string TodayAtFormat { get; } = "Σήμερα {0}";
                public override string YesterdayAtFormat { get; } = "Χθες {0}";
                public override string TomorrowAtFormat { get; } = "Αύριο {0}";
                /// <summary>
                /// StatusQueuedFormat ends with a full stop after the slot, so the argument should
                /// not carry one.
                /// </summary>
                public override string StatusQueuedFormat { get; } = "Στην ουρά · {0}.";
                public override string StatusPaused { get; } = "Σε παύση";
                /// <summary>
                /// {0} attempts made over {1} allowed, e.g. "2 / 5 προσπάθειες".
                /// </summary>
                public override string AttemptsFormat { get; } = "{0} / {1} προσπάθειες";
                // the failure reasons (screen.jsx dl_reason_label)
                public override string FailureNotFound { get; } = "Δεν βρέθηκε στον διακομιστή";
                /// <summary>
                /// Failure reasons, one per cause: not found, size mismatch, no source address,
                /// server not responding, connection lost and server error, followed by a general
                /// one.
                /// </summary>
                public override string FailureSizeMismatch { get; } = "Το μέγεθος αρχείου δεν ταιριάζει";
                public override string FailureNoSource { get; } = "Δεν υπάρχει διεύθυνση πηγής";
                public override string FailureStalled { get; } = "Ο διακομιστής δεν αποκρίνεται";
                public override string FailureConnectionLost { get; } = "Η σύνδεση διακόπηκε";
                public override string FailureServerError { get; } = "Ο διακομιστής επέστρεψε σφάλμα";
                public override string FailureOther { get; } = "Δεν ήταν δυνατή η λήψη";
                /// <summary>
                /// Empty texts and footers for the Queue, Done and Failed tabs; the footers state
                /// each tab's order.
                /// </summary>
                public override string QueueEmpty { get; } = "Η ουρά είναι κενή. Το νέο περιεχόμενο εμφανίζεται εδώ με τη σειρά.";
                public override string DoneEmpty { get; } = "Δεν έχουν ληφθεί ακόμη αρχεία.";
                public override string FailedEmpty { get; } = "Δεν υπάρχουν αποτυχημένα αρχεία.";
                public override string QueueFoot { get; } = "Σειρά με βάση την ώρα αναπαραγωγής: πρώτα το πρόγραμμα που παίζει τώρα, μετά τα επόμενα μπλοκ.";
                public override string DoneFoot { get; } = "Τα νεότερα πρώτα.";
                /// <summary>
                /// FailedFoot repeats what HeroProblemDesc says: failed files come back to the
                /// queue when content is updated or the player restarts.
                /// </summary>
                public override string FailedFoot { get; } = "Ένα αρχείο χωρίς άλλες προσπάθειες επιστρέφει στην ουρά όταν ενημερωθεί το περιεχόμενο ή όταν επανεκκινηθεί το player.";
                // the now strip's queue head (screen.jsx dl_now_strip)
                public override string NowNext { get; } = "Επόμενο";
                /// <summary>
                /// NowStarting ends with the single ellipsis character; it pairs with NowNext for
                /// the head of the queue.
                /// </summary>
                public override string NowStarting { get; } = "Ξεκινά…";
                /// <summary>
                /// TabAll, ColDetail, AllEmpty and AllFoot belong to the All tab. AllFoot states
                /// its order: downloading and failed files first, then the queue, then finished
                /// files.
                /// </summary>
                public override string TabAll { get; } = "Όλα";
                public override string ColDetail { get; } = "Λεπτομέρεια";
                public override string AllEmpty { get; } = "Δεν υπάρχουν ακόμη αρχεία.";
                public override string AllFoot { get; } = "Πρώτα τα αρχεία σε λήψη και τα αποτυχημένα, μετά η ουρά, τελευταία όσα έχουν ληφθεί.";
                /// <summary>
                /// Page buttons for the file table, feminine to agree with σελίδα (page).
                /// </summary>
                public override string PagePrevious { get; } = "Προηγούμενη σελίδα";
                public override string PageNext { get; } = "Επόμενη σελίδα";
                // the sync table: whether each change made in the panel has reached this device
                public override string SyncTitle { get; } = "Συγχρονισμός";
                /// <summary>
                /// SyncMeta asks whether the panel's change has reached this device.
                /// </summary>
                public override string SyncMeta { get; } = "Έφτασε σε αυτή τη συσκευή η αλλαγή από τον πίνακα;";
                /// <summary>
                /// Two column headings, panel change and applied on the device, followed by three
                /// row states: up to date, last change not applied, and no change.
                /// </summary>
                public override string ColPanelChanged { get; } = "Αλλαγή στον πίνακα";
                public override string ColApplied { get; } = "Εφαρμογή στη συσκευή";
                public override string SyncUpToDate { get; } = "Ενημερωμένο";
                public override string SyncFailed { get; } = "Η τελευταία αλλαγή δεν εφαρμόστηκε";
                public override string SyncNone { get; } = "Καμία αλλαγή";
                /// <summary>
                /// Time formats for a sync row: last attempt, panel change and applied, each taking
                /// a finished time in {0}.
                /// </summary>
                public override string SyncFailedAtFormat { get; } = "Τελευταία προσπάθεια {0}";
                public override string SyncPanelChangedFormat { get; } = "Αλλαγή στον πίνακα: {0}";
                public override string SyncAppliedFormat { get; } = "Εφαρμογή: {0}";
                /// <summary>
                /// Source names for the sync rows: schedule, working hours, prayer times, time zone
                /// and zones.
                /// </summary>
                public override string SourceSchedule { get; } = "Πρόγραμμα";
                public override string SourceHours { get; } = "Ώρες λειτουργίας";
                public override string SourcePrayer { get; } = "Ώρες προσευχής";
                public override string SourceTimeZone { get; } = "Ζώνη ώρας";
                public override string SourceZones { get; } = "Ζώνες";
            }

            // relative times of the last sync
            public override PlayerScope.Player_SyncScope.Player_Sync_TimeAgoScope TimeAgo { get; } = new El_Player_Sync_TimeAgo();
            /// <summary>
            /// TimeAgo gives relative times for the last sync.
            /// </summary>
            public class El_Player_Sync_TimeAgo : PlayerScope.Player_SyncScope.Player_Sync_TimeAgoScope
            {
                public override string JustNow { get; } = "Μόλις τώρα";
                /// <summary>
                /// The formats differ in spacing and word order: 5 gives "πριν από 5 λ" with a
                /// space, 2 gives "πριν από 2ώ" without one, and 3 days gives "3 ημέρες πριν" with
                /// "πριν" at the end.
                /// </summary>
                public override string MinFormat { get; } = "πριν από {0} λ";
                public override string HourFormat { get; } = "πριν από {0}ώ";
                public override string DayFormat { get; } = "{0} ημέρες πριν";
            }

            // the titles of the sync entries in the activity feed
            public override PlayerScope.Player_SyncScope.Player_Sync_ActivityScope Activity { get; } = new El_Player_Sync_Activity();
            /// <summary>
            /// Sync titles for the activity feed, one per synced source: schedule, announcements,
            /// hours and prayer times.
            /// </summary>
            public class El_Player_Sync_Activity : PlayerScope.Player_SyncScope.Player_Sync_ActivityScope
            {
                public override string ScheduleSyncTitle { get; } = "Το πρόγραμμα ενημερώθηκε";
                public override string AnnouncementsSyncTitle { get; } = "Οι ανακοινώσεις ενημερώθηκαν";
                public override string HoursSyncTitle { get; } = "Το ωράριο ενημερώθηκε";
                public override string PrayerSyncTitle { get; } = "Οι ώρες προσευχής ενημερώθηκαν";
            }
        }

        // the update banner, confirmation, release notes, system row, Mac hint and tray line
        public override PlayerScope.Player_UpdateScope Update { get; } = new El_Player_Update();
        /// <summary>
        /// Update has one scope, Update.Update, holding the banner, confirm, notes, system row, a
        /// Download word, the Mac hint and the tray line.
        /// </summary>
        public class El_Player_Update : PlayerScope.Player_UpdateScope
        {
            public override PlayerScope.Player_UpdateScope.Player_Update_UpdateScope Update { get; } = new El_Player_Update_Update();
            public class El_Player_Update_Update : PlayerScope.Player_UpdateScope.Player_Update_UpdateScope
            {
                /// <summary>
                /// Banner texts across the update flow: the offer, download progress, the restart
                /// handover and the error.
                /// </summary>
                public override PlayerScope.Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_BannerScope Banner { get; } = new El_Player_Update_Update_Banner();
                public class El_Player_Update_Update_Banner : PlayerScope.Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_BannerScope
                {
                    /// <summary>
                    /// {0} is the version text; X gives "Η νέα έκδοση X είναι έτοιμη".
                    /// </summary>
                    public override string TitleFormat { get; } = "Η νέα έκδοση {0} είναι έτοιμη";
                    public override string Desc { get; } = "Περιλαμβάνει μικρές βελτιώσεις και διορθώσεις.";
                    public override string ViewNotes { get; } = "Προβολή σημειώσεων";
                    public override string Update { get; } = "Ενημέρωση";
                    public override string Later { get; } = "Αργότερα";
                    /// <summary>
                    /// LaterHint gives a 24-hour wait as literal text, not a slot.
                    /// </summary>
                    public override string LaterHint { get; } = "Δεν θα ξαναρωτήσει για 24 ώρες.";
                    /// <summary>
                    /// Two slots: {0} the version and {1} a percent number before "%"; X and 40
                    /// give "Λήψη έκδοσης X · 40%".
                    /// </summary>
                    public override string DownloadingFormat { get; } = "Λήψη έκδοσης {0} · {1}%";
                    /// <summary>
                    /// {0} is a finished size after "περίπου" (about).
                    /// </summary>
                    public override string SizeFormat { get; } = "περίπου {0}";
                    /// <summary>
                    /// Cancel here is "Ακύρωση", while Confirm.Cancel below uses "Άκυρο"; they are
                    /// separate literals.
                    /// </summary>
                    public override string Cancel { get; } = "Ακύρωση";
                    // the install handover: the updater is closing the app right now
                    public override string Restarting { get; } = "Η ενημέρωση είναι έτοιμη, γίνεται επανεκκίνηση...";
                    /// <summary>
                    /// {0} is the version the Player reopens in.
                    /// </summary>
                    public override string RestartingDescFormat { get; } = "Το Player θα ανοίξει ξανά στην έκδοση {0} σε λίγα δευτερόλεπτα.";
                    /// <summary>
                    /// Error and ErrorDesc describe a failed update download; Retry below is its
                    /// button word.
                    /// </summary>
                    public override string Error { get; } = "Η ενημέρωση δεν ήταν δυνατό να ληφθεί";
                    public override string ErrorDesc { get; } = "Η σύνδεση διακόπηκε ή ο διακομιστής δεν ήταν προσβάσιμος.";
                    public override string Retry { get; } = "Δοκιμή ξανά";
                }

                /// <summary>
                /// Confirm dialog before updating: a title, a body with the 30-second estimate as
                /// literal text, and the two buttons.
                /// </summary>
                public override PlayerScope.Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_ConfirmScope Confirm { get; } = new El_Player_Update_Update_Confirm();
                public class El_Player_Update_Update_Confirm : PlayerScope.Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_ConfirmScope
                {
                    public override string Title { get; } = "Η ενημέρωση ενδέχεται να διακόψει την αναπαραγωγή";
                    public override string Body { get; } = "Η ενημέρωση θα διακόψει την αναπαραγωγή για περίπου 30 δευτερόλεπτα. Συνέχεια τώρα;";
                    public override string Cancel { get; } = "Άκυρο";
                    public override string Proceed { get; } = "Ενημέρωση";
                }

                public override PlayerScope.Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_NotesScope Notes { get; } = new El_Player_Update_Update_Notes();
                public class El_Player_Update_Update_Notes : PlayerScope.Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_NotesScope
                {
                    /// <summary>
                    /// {0} is the version. Empty says no notes were added for this version, and
                    /// Close closes the dialog.
                    /// </summary>
                    public override string TitleFormat { get; } = "Σημειώσεις έκδοσης {0}";
                    public override string Empty { get; } = "Δεν προστέθηκαν σημειώσεις για αυτήν την έκδοση.";
                    public override string Close { get; } = "Κλείσιμο";
                }

                public override PlayerScope.Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_SystemScope System { get; } = new El_Player_Update_Update_System();
                public class El_Player_Update_Update_System : PlayerScope.Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_SystemScope
                {
                    /// <summary>
                    /// BadgeFormat puts the new version after "Νέο:"; LastCheckedFormat takes a
                    /// finished time after "Τελευταίος έλεγχος".
                    /// </summary>
                    public override string BadgeFormat { get; } = "Νέο: {0}";
                    public override string LastCheckedFormat { get; } = "Τελευταίος έλεγχος {0}";
                    // Mac desktop: updates come through the App Store
                    public override string StoreManaged { get; } = "Οι ενημερώσεις έρχονται από το Mac App Store";
                }

                /// <summary>
                /// Download is a string key directly on Update.Update, not inside a nested scope.
                /// </summary>
                public override string Download { get; } = "Λήψη";

                public override PlayerScope.Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_MacScope Mac { get; } = new El_Player_Update_Update_Mac();
                public class El_Player_Update_Update_Mac : PlayerScope.Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_MacScope
                {
                    /// <summary>
                    /// The hint says the player reopens by itself after the update is downloaded
                    /// and installed.
                    /// </summary>
                    public override string Hint { get; } = "Αφού το κατεβάσετε και το εγκαταστήσετε, το player ανοίγει ξανά μόνο του.";
                }

                /// <summary>
                /// Tray holds one format whose {0} names the available update, followed by three
                /// ASCII dots rather than the ellipsis character.
                /// </summary>
                public override PlayerScope.Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_TrayScope Tray { get; } = new El_Player_Update_Update_Tray();
                public class El_Player_Update_Update_Tray : PlayerScope.Player_UpdateScope.Player_Update_UpdateScope.Player_Update_Update_TrayScope
                {
                    // the tray's line while an update is available
                    public override string ItemFormat { get; } = "Διαθέσιμη ενημέρωση: {0}...";
                }
            }
        }
    }
}
