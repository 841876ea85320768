/*
 * Supplies the Greek text for the player's interface by overriding the string properties of
 * MobilePlayerScope and of its nested scope types. The root class holds a few top-level strings
 * plus one get-only property per screen or feature area. Each of those properties is initialized
 * with an instance of a matching nested class, which overrides that area's strings, and the update
 * area nests further scopes one level deeper. Every value is set by a property initializer when
 * the object is constructed, so an instance holds no changing state and needs no particular call
 * order. Strings containing {0}, {1} or {2} are .NET composite-format templates whose arguments
 * must come from the caller.
 */
namespace FenvaLin.Player.Localization;
/// <summary>
/// The Greek implementation of MobilePlayerScope. Callers that hold a MobilePlayerScope reference
/// read every string through the overrides below, so a property added to the base scope must also
/// be given a value here if the base declares it abstract.
/// </summary>
public class El_MobilePlayer : MobilePlayerScope {
	/// <summary>
	/// Each `{ get; } = value` override is a read-only auto-property whose initializer runs once
	/// per instance. The value cannot be reassigned afterwards. TrayMenu.Tooltip below repeats this
	/// same text as a separate literal, so changing one does not change the other.
	/// </summary>
	public override string Title { get; } = "FenvaLin Player";
	public override string Tagline { get; } = "Η μηχανή μουσικής του χώρου σας.";
	public override string PageTitlePairing { get; } = "FenvaLin Player - Σύζευξη";
	public override string PairCta { get; } = "Σύζευξη Συσκευής";

	/// <summary>
	/// The property type is the base scope type while the initializer creates the Greek subclass,
	/// so callers see only MobilePlayer_CommonScope members. Constructing one El_MobilePlayer
	/// creates one Common object (and one of every other area object) and keeps it for the life of
	/// the instance.
	/// </summary>
	public override MobilePlayerScope.MobilePlayer_CommonScope Common { get; } = new El_MobilePlayer_Common();
	public class El_MobilePlayer_Common : MobilePlayerScope.MobilePlayer_CommonScope {
		public override string Loading { get; } = "Φόρτωση…";
		public override string Unknown { get; } = "Άγνωστο";
		public override string Zone { get; } = "Ζώνη";
		public override string Close { get; } = "Κλείσιμο";
		public override string Tomorrow { get; } = "Αύριο";
		/// <summary>
		/// The arrow glyphs are part of the translated text itself. Any code that draws its own
		/// arrow beside this label would show two.
		/// </summary>
		public override string Prev { get; } = "← Προηγούμενο";
		public override string Next { get; } = "Επόμενο →";
		public override string ErrorPrefix { get; } = "Σφάλμα";
	}

	public override MobilePlayerScope.MobilePlayer_WeekdayScope Weekday { get; } = new El_MobilePlayer_Weekday();
	/// <summary>
	/// Three-letter weekday abbreviations, one property per day. Callers map a day to a property by
	/// name, so nothing here depends on which weekday a week starts on.
	/// </summary>
	public class El_MobilePlayer_Weekday : MobilePlayerScope.MobilePlayer_WeekdayScope {
		public override string Mon { get; } = "Δευ";
		public override string Tue { get; } = "Τρι";
		public override string Wed { get; } = "Τετ";
		public override string Thu { get; } = "Πεμ";
		public override string Fri { get; } = "Παρ";
		public override string Sat { get; } = "Σαβ";
		public override string Sun { get; } = "Κυρ";
	}

	public override MobilePlayerScope.MobilePlayer_WeekdayLetterScope WeekdayLetter { get; } = new El_MobilePlayer_WeekdayLetter();
	/// <summary>
	/// The single letters are not unique: Tue and Wed are both "Τ", and Thu and Fri are both "Π".
	/// Code that needs to tell days apart must go by the property or by position, never by
	/// comparing these letters.
	/// </summary>
	public class El_MobilePlayer_WeekdayLetter : MobilePlayerScope.MobilePlayer_WeekdayLetterScope {
		public override string Mon { get; } = "Δ";
		public override string Tue { get; } = "Τ";
		public override string Wed { get; } = "Τ";
		public override string Thu { get; } = "Π";
		public override string Fri { get; } = "Π";
		public override string Sat { get; } = "Σ";
		public override string Sun { get; } = "Κ";
	}

	public override MobilePlayerScope.MobilePlayer_MonthsScope Months { get; } = new El_MobilePlayer_Months();
	/// <summary>
	/// The abbreviations are not all the same length: "Ιούν" and "Ιούλ" have four letters while
	/// most have three. A layout that assumes a fixed width for month labels has to allow for the
	/// longer ones.
	/// </summary>
	public class El_MobilePlayer_Months : MobilePlayerScope.MobilePlayer_MonthsScope {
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

	public override MobilePlayerScope.MobilePlayer_ToastsScope Toasts { get; } = new El_MobilePlayer_Toasts();
	public class El_MobilePlayer_Toasts : MobilePlayerScope.MobilePlayer_ToastsScope {
		/// <summary>
		/// Only one toast string is overridden in this scope.
		/// </summary>
		public override string CodeCopied { get; } = "Ο κωδικός αντιγράφηκε!";
	}

	public override MobilePlayerScope.MobilePlayer_ConnectionScope Connection { get; } = new El_MobilePlayer_Connection();
	public class El_MobilePlayer_Connection : MobilePlayerScope.MobilePlayer_ConnectionScope {
		/// <summary>
		/// The same Greek word is used here, in Status.Online and in Shell.PairedBadge. Each is an
		/// independent literal, so a wording change must be made in every place where it should
		/// apply.
		/// </summary>
		public override string Connected { get; } = "Συνδεδεμένο";
		public override string Disconnected { get; } = "Αποσυνδεδεμένο";
	}

	public override MobilePlayerScope.MobilePlayer_StatusScope Status { get; } = new El_MobilePlayer_Status();
	/// <summary>
	/// One string per player connection state, from idle and unpaired through authentication and
	/// MQTT connection to online, dropped or error. Each property is a plain label with no
	/// placeholders.
	/// </summary>
	public class El_MobilePlayer_Status : MobilePlayerScope.MobilePlayer_StatusScope {
		public override string Idle { get; } = "Σε αναμονή";
		public override string Unpaired { get; } = "Αναμονή για σύζευξη";
		public override string Authenticating { get; } = "Πιστοποίηση με τον διακομιστή";
		public override string AuthFailed { get; } = "Η πιστοποίηση απέτυχε";
		public override string ConnectingMqtt { get; } = "Σύνδεση με MQTT";
		public override string Online { get; } = "Συνδεδεμένο";
		public override string MqttDown { get; } = "Η σύνδεση χάθηκε, επανάληψη";
		public override string Error { get; } = "Παρουσιάστηκε σφάλμα";
	}

	public override MobilePlayerScope.MobilePlayer_IntroScope Intro { get; } = new El_MobilePlayer_Intro();
	/// <summary>
	/// Three onboarding slides, each built from a numbered Title and Body pair, plus the Skip, Next
	/// and GoToPairing button labels. Adding a fourth slide would need new members in the base
	/// scope first.
	/// </summary>
	public class El_MobilePlayer_Intro : MobilePlayerScope.MobilePlayer_IntroScope {
		public override string Skip { get; } = "Παράλειψη";
		public override string Next { get; } = "Επόμενο";
		public override string GoToPairing { get; } = "Μετάβαση στη σύζευξη";
		public override string Slide1Title { get; } = "Η μουσική σας παίζει από αυτή τη συσκευή";
		/// <summary>
		/// A long sentence of plain text with no placeholders, so it can be shown directly without
		/// formatting.
		/// </summary>
		public override string Slide1Body { get; } = "Η εφαρμογή είναι το πρόγραμμα αναπαραγωγής που συνδέεται με τα ηχεία του χώρου σας. Η αναπαραγωγή συνεχίζεται όσο η συσκευή παραμένει ανοιχτή.";
		public override string Slide2Title { get; } = "Οι ρυθμίσεις γίνονται από τον πίνακα";
		public override string Slide2Body { get; } = "Τα προγράμματα, οι λίστες και οι ανακοινώσεις ρυθμίζονται στο panel.example. Η εφαρμογή δείχνει τι παίζει· για αλλαγές μπείτε στον πίνακα.";
		public override string Slide3Title { get; } = "Παίζει ακόμη και χωρίς σύνδεση";
		public override string Slide3Body { get; } = "Η μουσική κατεβαίνει εκ των προτέρων στη συσκευή. Η αναπαραγωγή δεν σταματά όταν κοπεί η σύνδεση και η λίστα ενημερώνεται αθόρυβα μόλις επανέλθει.";
	}

	public override MobilePlayerScope.MobilePlayer_PairingScope Pairing { get; } = new El_MobilePlayer_Pairing();
	public class El_MobilePlayer_Pairing : MobilePlayerScope.MobilePlayer_PairingScope {
		public override string Title { get; } = "Σύζευξη της Συσκευής σας";
		public override string Registering { get; } = "Καταχώρηση συσκευής…";
		public override string ProvideCode { get; } = "Δώστε τον παρακάτω κωδικό στον διαχειριστή σας.";
		/// <summary>
		/// The trailing space is deliberate. Whatever the caller places after this prefix stays
		/// separated from the last word, and trimming the string would glue the two together.
		/// </summary>
		public override string Step1Prefix { get; } = "Συνδεθείτε στο ";
		public override string Step1Suffix { get; } = "";
		public override string Step2Prefix { get; } = "Στη σελίδα ";
		/// <summary>
		/// Step2Middle carries a space on both sides. It sits between two inserted labels
		/// (presumably Step2DevicesLabel and Step2Action), so both spaces are needed to keep the
		/// three parts apart.
		/// </summary>
		public override string Step2Middle { get; } = " πατήστε ";
		public override string Step2Suffix { get; } = "";
		public override string Step2DevicesLabel { get; } = "Συσκευές";
		public override string Step2Action { get; } = "+ Σύζευξη";
		public override string Step3 { get; } = "Εισάγετε τον παραπάνω κωδικό";
		public override string WaitingForPair { get; } = "Αναμονή σύζευξης";
		/// <summary>
		/// A one-letter seconds unit for compact countdowns. It differs from the full word in
		/// ExpiresInSuffix.
		/// </summary>
		public override string SecondsShort { get; } = "δ";
		/// <summary>
		/// Prefix and suffix wrap a number inserted between them. The prefix ends with a space and
		/// the suffix starts with one. For example, with 45 in the middle the joined text reads "Ο
		/// κωδικός ανανεώνεται σε 45 δευτερόλεπτα".
		/// </summary>
		public override string ExpiresInPrefix { get; } = "Ο κωδικός ανανεώνεται σε ";
		public override string ExpiresInSuffix { get; } = " δευτερόλεπτα";
		public override string Retry { get; } = "Δοκιμάστε ξανά";
		public override string Success { get; } = "Επιτυχής σύζευξη! Ανακατεύθυνση…";
		public override string DevLog { get; } = "Ημερολόγιο προγραμματιστή";

		public override string Setup { get; } = "Ρύθμιση Player";
		public override string EnterCodePrompt { get; } = "Εισάγετε αυτόν τον κωδικό στον πίνακα FenvaLin";
		/// <summary>
		/// This hint uses "→" between menu names while PanelStep2 uses "&gt;". They are separate
		/// strings, so editing one leaves the other unchanged.
		/// </summary>
		public override string GoToPlayersHint { get; } = "Μεταβείτε σε Players → Add Player και εισάγετε τον παρακάτω κωδικό";
		public override string ClickToCopy { get; } = "Κλικ για αντιγραφή";
		public override string WaitingForCodeHint { get; } = "Αναμονή για κωδικό…";
		public override string CodeExpiredRequesting { get; } = "Ο κωδικός έληξε. Αίτημα για νέο…";
		/// <summary>
		/// This is a composite-format template with two slots. Called as
		/// string.Format(ExpiresInClock, "09", "05"), it yields "Λήγει σε 09:05". Any zero padding
		/// must be applied to the arguments before the call. A literal brace added to any template
		/// here must be doubled, and a template that names a slot index the caller does not supply
		/// makes string.Format throw FormatException.
		/// </summary>
		public override string ExpiresInClock { get; } = "Λήγει σε {0}:{1}";
		public override string NetworkError { get; } = "Αδυναμία επικοινωνίας με τον διακομιστή. Ελέγξτε τη σύνδεσή σας και δοκιμάστε ξανά.";
		public override string CodeUnavailableRetrying { get; } = "Δεν ήταν δυνατή η λήψη κωδικού. Νέα προσπάθεια…";
		public override string PairingCodeLabel { get; } = "Κωδικός Σύζευξης";
		public override string Expired { get; } = "Ο κωδικός έληξε";
		public override string RequestNewCode { get; } = "Λήψη νέου κωδικού";
		/// <summary>
		/// The number of minutes is literal text. Nothing in this file ties it to a timer value, so
		/// the sentence has to be edited by hand to stay accurate.
		/// </summary>
		public override string ExpiredNote { get; } = "Οι κωδικοί ανανεώνονται κάθε 10 λεπτά για λόγους ασφαλείας. Πάρτε τον νέο κωδικό και εισάγετέ τον ξανά στον πίνακα.";
		public override string Verifying { get; } = "Επαλήθευση";
		public override string VerifyingCard { get; } = "Ο κωδικός ελήφθη, αναμονή έγκρισης";
		/// <summary>
		/// Plain text with no placeholders. It pairs with Verifying and VerifyingCard for the state
		/// after a code has been entered.
		/// </summary>
		public override string VerifyingNote { get; } = "Ο κωδικός που εισαγάγατε στον πίνακα ελέγχεται. Μπορεί να διαρκέσει λίγα δευτερόλεπτα.";
		public override string PanelStep1 { get; } = "Συνδεθείτε στον πίνακα στο panel.example";
		public override string PanelStep2 { get; } = "Players > Σύζευξη νέας συσκευής";
		public override string PanelStep3 { get; } = "Εισάγετε τον παραπάνω κωδικό";
	}

	public override MobilePlayerScope.MobilePlayer_PairedScope Paired { get; } = new El_MobilePlayer_Paired();
	public class El_MobilePlayer_Paired : MobilePlayerScope.MobilePlayer_PairedScope {
		public override string Title { get; } = "Η συσκευή συζεύχθηκε";
		public override string Body { get; } = "Αυτή η συσκευή θα μεταδίδει πλέον στην παρακάτω ζώνη.";
		public override string Start { get; } = "Έναρξη";
	}

	public override MobilePlayerScope.MobilePlayer_SettingsScope Settings { get; } = new El_MobilePlayer_Settings();
	public class El_MobilePlayer_Settings : MobilePlayerScope.MobilePlayer_SettingsScope {
		public override string Title { get; } = "Ρυθμίσεις";
		public override string Language { get; } = "Γλώσσα";
		public override string LanguageHint { get; } = "Επιλέξτε τη γλώσσα της εφαρμογής";
		public override string LanguageSheetTitle { get; } = "Γλώσσα εφαρμογής";
		/// <summary>
		/// A fixed sentence describing how the default language and English fallback work. It only
		/// displays that behavior and does not perform any language selection.
		/// </summary>
		public override string LanguageSheetNote { get; } = "Από προεπιλογή επιλέγεται η γλώσσα της συσκευής σας. Αν η γλώσσα της συσκευής δεν υποστηρίζεται, χρησιμοποιούνται τα Αγγλικά.";
		public override string Theme { get; } = "Εμφάνιση";
		public override string ThemeDark { get; } = "Σκούρο";
		public override string ThemeLight { get; } = "Φωτεινό";
		public override string ThemeSystem { get; } = "Σύστημα";
		/// <summary>
		/// The Autostart label and AutostartHint belong together. The hint's claim that playback
		/// resumes is displayed text only and is not enforced by anything here.
		/// </summary>
		public override string Autostart { get; } = "Έναρξη με την εκκίνηση του υπολογιστή";
		public override string AutostartHint { get; } = "Το Player ανοίγει στο παρασκήνιο και η αναπαραγωγή συνεχίζεται αυτόματα.";
	}

	public override MobilePlayerScope.MobilePlayer_ShellScope Shell { get; } = new El_MobilePlayer_Shell();
	public class El_MobilePlayer_Shell : MobilePlayerScope.MobilePlayer_ShellScope {
		public override string PairedBadge { get; } = "Συνδεδεμένο";
		public override string ConnectionLost { get; } = "Η σύνδεση χάθηκε. Επανασύνδεση…";
		public override string LastSyncLabel { get; } = "Τελευταίος συγχρονισμός:";
		public override string SyncTooltip { get; } = "Χειροκίνητος συγχρονισμός";
	}

	public override MobilePlayerScope.MobilePlayer_TabsScope Tabs { get; } = new El_MobilePlayer_Tabs();
	public class El_MobilePlayer_Tabs : MobilePlayerScope.MobilePlayer_TabsScope {
		public override string NowPlaying { get; } = "Τώρα Παίζει";
		public override string Schedule { get; } = "Πρόγραμμα";
		public override string Downloads { get; } = "Λήψεις";
		public override string Activity { get; } = "Δραστηριότητα";
		public override string System { get; } = "Σύστημα";
	}

	public override MobilePlayerScope.MobilePlayer_HeroScope Hero { get; } = new El_MobilePlayer_Hero();
	public class El_MobilePlayer_Hero : MobilePlayerScope.MobilePlayer_HeroScope {
		public override string StartingUp { get; } = "Εκκίνηση…";
		public override string InitializingServices { get; } = "Αρχικοποίηση υπηρεσιών player";
		public override string NoZones { get; } = "Δεν έχουν οριστεί ζώνες";
		public override string WaitingForZones { get; } = "Αναμονή ανάθεσης ζώνης από τον πίνακα διαχείρισης";
		/// <summary>
		/// One slot, filled with a start time already formatted by the caller. With "08:30" the
		/// text becomes "Η μουσική ξεκινά στις 08:30".
		/// </summary>
		public override string MusicStartsAt { get; } = "Η μουσική ξεκινά στις {0}";
		/// <summary>
		/// One slot for a duration string. It can be filled with the output of one of the Schedule
		/// duration templates, for example "2 ώ", giving "σε 2 ώ".
		/// </summary>
		public override string InTimeRemaining { get; } = "σε {0}";
		public override string QuietHours { get; } = "Ώρες ησυχίας";
		public override string NoMoreToday { get; } = "Δεν υπάρχουν άλλα προγράμματα σήμερα";
		public override string PlayingSmoothly { get; } = "Όλα παίζουν ομαλά.";
		/// <summary>
		/// Slot order is active count first, then total. string.Format(ZonesActive, 2, 3) yields "2
		/// από 3 ζώνες ενεργές". Swapping the arguments would produce a count larger than the
		/// total.
		/// </summary>
		public override string ZonesActive { get; } = "{0} από {1} ζώνες ενεργές";
		public override string NextBroadcastTitle { get; } = "Επόμενη μετάδοση";
		/// <summary>
		/// Three slots, against two in NextBroadcastTimeFormat below. A caller choosing between
		/// them must pass three arguments for this one, or string.Format throws. With "Ανακοίνωση",
		/// "14:00" and "Ζώνη 1" it reads "Ανακοίνωση στις 14:00 · Ζώνη 1".
		/// </summary>
		public override string NextBroadcastFormat { get; } = "{0} στις {1} · {2}";
		public override string NextBroadcastTimeFormat { get; } = "{0} στις {1}";
		public override string SubscriptionExpired { get; } = "Η αναπαραγωγή έχει τεθεί σε παύση.";
	}

	public override MobilePlayerScope.MobilePlayer_StatsScope Stats { get; } = new El_MobilePlayer_Stats();
	public class El_MobilePlayer_Stats : MobilePlayerScope.MobilePlayer_StatsScope {
		public override string Zones { get; } = "Ζώνες";
		public override string Schedules { get; } = "Προγράμματα";
		public override string Announcements { get; } = "Ανακοινώσεις";
		public override string CachedTracks { get; } = "Αποθηκευμένα Κομμάτια";
	}

	public override MobilePlayerScope.MobilePlayer_NowPlayingScope NowPlaying { get; } = new El_MobilePlayer_NowPlaying();
	public class El_MobilePlayer_NowPlaying : MobilePlayerScope.MobilePlayer_NowPlayingScope {
		public override string NoActivePlayback { get; } = "Δεν υπάρχει ενεργή αναπαραγωγή";
		public override string NoActiveSchedule { get; } = "Δεν υπάρχει ενεργό πρόγραμμα";
		public override string DeviceDisconnectedFallback { get; } = "Αποσυνδέθηκε η συσκευή ήχου";
	}

	public override MobilePlayerScope.MobilePlayer_FloatingScope Floating { get; } = new El_MobilePlayer_Floating();
	public class El_MobilePlayer_Floating : MobilePlayerScope.MobilePlayer_FloatingScope {
		/// <summary>
		/// These device templates take one slot each, normally a device name. DeviceFallbackFormat
		/// supplies a label when no name is known.
		/// </summary>
		public override string DeviceLostFormat { get; } = "Αποσυνδέθηκε η συσκευή ήχου: {0}";
		public override string DeviceRestoredFormat { get; } = "Επανασυνδέθηκε η συσκευή ήχου: {0}";
		public override string DeviceFallbackFormat { get; } = "Συσκευή {0}";
		/// <summary>
		/// A singular and plural word pair. A caller picks TrackOne for a count of 1 and TrackMany
		/// otherwise. For example, 1 gives "1 κομμάτι" and 5 gives "5 κομμάτια".
		/// </summary>
		public override string TrackOne { get; } = "κομμάτι";
		public override string TrackMany { get; } = "κομμάτια";
		/// <summary>
		/// Slot {0} is a name and slot {1} a number of minutes. With "Ζουχρ" and 10 this yields
		/// "Ζουχρ - η μουσική σταμάτησε για 10 λεπτά".
		/// </summary>
		public override string PrayerDuckingFormat { get; } = "{0} - η μουσική σταμάτησε για {1} λεπτά";
	}

	public override MobilePlayerScope.MobilePlayer_ScheduleScope Schedule { get; } = new El_MobilePlayer_Schedule();
	public class El_MobilePlayer_Schedule : MobilePlayerScope.MobilePlayer_ScheduleScope {
		public override string Title { get; } = "Πρόγραμμα";
		public override string Subtitle { get; } = "Αναπαραγωγή περιεχομένου, ανακοινώσεις και ώρες λειτουργίας.";
		public override string LiveTimeline { get; } = "Ζωντανή Χρονογραμμή";
		/// <summary>
		/// Zone count first, then active block count. With 2 and 7 the text reads "2 ζώνες σε
		/// προβολή · 7 ενεργά μπλοκ σήμερα".
		/// </summary>
		public override string TimelineMetaFormat { get; } = "{0} ζώνες σε προβολή · {1} ενεργά μπλοκ σήμερα";
		public override string ScheduleBlocks { get; } = "Μπλοκ Προγράμματος";
		/// <summary>
		/// The uppercase label ends with a colon but no space, so any value shown after it needs
		/// its own spacing.
		/// </summary>
		public override string ZonePrefix { get; } = "ΖΩΝΗ:";
		public override string TimeRange { get; } = "ΧΡΟΝΙΚΟ ΕΥΡΟΣ";
		public override string Tracks { get; } = "κομμάτια";
		public override string WorkingHours { get; } = "Ώρες Λειτουργίας";
		public override string EmptyBlocks { get; } = "Δεν υπάρχουν μπλοκ προγράμματος";
		public override string NoWorkingHours { get; } = "Δεν έχουν οριστεί ώρες λειτουργίας";
		public override string ZoneDividerFormat { get; } = "Ζώνη: {0}";
		public override string BlockFallback { get; } = "Μπλοκ";
		public override string PlaylistFallback { get; } = "Λίστα";
		public override string Expired { get; } = "Έληξε";
		public override string Scheduled { get; } = "Προγραμματισμένο";
		public override string Priority { get; } = "Προτεραιότητα";
		/// <summary>
		/// ModeShuffle further down has the same text as this Shuffle string, but the two are
		/// separate properties and can diverge.
		/// </summary>
		public override string Shuffle { get; } = "Τυχαία";
		public override string Inactive { get; } = "Ανενεργό";
		public override string Indefinite { get; } = "Επ' αόριστον";
		public override string TracksCountFormat { get; } = "{0} κομμάτια";
		public override string TimeRangeLabel { get; } = "Χρονικό Εύρος";
		public override string AllDay { get; } = "Όλη μέρα";
		public override string ZoneBlockCountFormat { get; } = "{0} μπλοκ";
		public override string NoWorkingHoursBadge { get; } = "Χωρίς όριο";
		public override string NoWorkingHoursTitle { get; } = "Χωρίς όριο ωρών λειτουργίας";
		public override string NoWorkingHoursHint { get; } = "Η αναπαραγωγή ακολουθεί τα μπλοκ προγράμματος. Προσθέστε ώρες λειτουργίας στον πίνακα διαχείρισης για αυτόματη διακοπή κατά το κλείσιμο.";
		/// <summary>
		/// Opening time goes in {0} and closing time in {1}. "09:00" and "18:00" give "Σήμερα 09:00
		/// - 18:00".
		/// </summary>
		public override string TodayHoursFormat { get; } = "Σήμερα {0} - {1}";
		public override string TodayClosedTitle { get; } = "Κλειστά σήμερα";
		public override string StatusOpen { get; } = "Ανοιχτά";
		public override string StatusClosed { get; } = "Κλειστά";
		public override string StatusBeforeOpen { get; } = "Δεν άνοιξε ακόμη";
		public override string StatusAfterClose { get; } = "Έκλεισε";
		public override string ClosingInFormat { get; } = "Κλείνει σε {0}. Η αναπαραγωγή σταματά αυτόματα κατά το κλείσιμο.";
		public override string OpeningInFormat { get; } = "Ανοίγει σε {0}.";
		public override string ClosedForTodayHint { get; } = "Το σημερινό παράθυρο αναπαραγωγής έκλεισε.";
		public override string ClosedTodayHint { get; } = "Δεν έχουν οριστεί ώρες λειτουργίας για σήμερα.";
		/// <summary>
		/// Three duration templates. A caller typically picks one by which parts are non-zero. For
		/// 90 minutes split into 1 hour and 30 minutes, this template gives "1 ώ 30 λ". For exactly
		/// 120 minutes DurationHourFormat gives "2 ώ", and for 45 minutes DurationMinuteFormat
		/// gives "45 λ".
		/// </summary>
		public override string DurationHourMinuteFormat { get; } = "{0} ώ {1} λ";
		public override string DurationHourFormat { get; } = "{0} ώ";
		public override string DurationMinuteFormat { get; } = "{0} λ";
		public override string SyncPendingBadge { get; } = "Σε αναμονή";
		public override string SyncPendingHoursTitle { get; } = "Φόρτωση ωρών λειτουργίας";
		public override string SyncPendingHint { get; } = "Ο πρώτος συγχρονισμός με τον διακομιστή δεν έχει ολοκληρωθεί ακόμη.";
		public override string EmptyBlocksTitle { get; } = "Δεν υπάρχουν ακόμη μπλοκ προγράμματος";
		public override string EmptyBlocksHint { get; } = "Χρησιμοποιήστε τον πίνακα διαχείρισης για να δημιουργήσετε πρόγραμμα.";
		public override string ModeShuffle { get; } = "Τυχαία";
		public override string ModeSequential { get; } = "Διαδοχικά";
		/// <summary>
		/// The Badge, Title and Hint strings form a triple for when working-hours data cannot be
		/// read, matching the NoWorkingHours and SyncPending triples above.
		/// </summary>
		public override string HoursUnreadableBadge { get; } = "Μη αναγνώσιμο";
		public override string HoursUnreadableTitle { get; } = "Δεν ήταν δυνατή η ανάγνωση των ωρών λειτουργίας";
		public override string HoursUnreadableHint { get; } = "Τα δεδομένα ωρών λειτουργίας από τον διακομιστή δεν έχουν την αναμενόμενη μορφή. Ελέγξτε τα στον πίνακα διαχείρισης.";
		public override string PageSummaryPrefix { get; } = "Όλα τα μπλοκ προγράμματος";
		/// <summary>
		/// A single slot for the current time, already formatted: "14:05" gives "Τώρα 14:05".
		/// </summary>
		public override string NowTimeFormat { get; } = "Τώρα {0}";
		public override string GroundLead { get; } = "Μόνο προβολή";
		public override string GroundText { get; } = "Χρησιμοποιήστε τον πίνακα διαχείρισης για να προσθέσετε προγράμματα ή ανακοινώσεις.";
		public override string GroundCta { get; } = "Άνοιγμα πίνακα διαχείρισης";
		public override string GroundCtaShort { get; } = "Άνοιγμα";
	}

	public override MobilePlayerScope.MobilePlayer_AnnouncementScope Announcement { get; } = new El_MobilePlayer_Announcement();
	public class El_MobilePlayer_Announcement : MobilePlayerScope.MobilePlayer_AnnouncementScope {
		public override string Empty { get; } = "Δεν υπάρχουν ανακοινώσεις";
		public override string ScheduleHeader { get; } = "Πρόγραμμα Ανακοινώσεων";
		public override string Active { get; } = "Ενεργό";
		public override string Inactive { get; } = "Ανενεργό";
		public override string TimeWindow { get; } = "Παράθυρο Ώρας";
		public override string Interval { get; } = "Διάστημα";
		/// <summary>
		/// {0} is a number of minutes. 15 yields "Κάθε 15 λεπτά".
		/// </summary>
		public override string EveryMinFormat { get; } = "Κάθε {0} λεπτά";
		public override string Next { get; } = "Επόμενο";
		public override string Tracks { get; } = "Κομμάτια";
		public override string FilesCountFormat { get; } = "{0} αρχεία";
		public override string DateRange { get; } = "Εύρος Ημερομηνίας";
		public override string NoExpiry { get; } = "Χωρίς λήξη";
		public override string PlayingNow { get; } = "Παίζει τώρα";
		/// <summary>
		/// InOneMin is the singular form with no slot, and InMinFormat covers other counts. A
		/// caller would show InOneMin when the value is 1 and otherwise call
		/// string.Format(InMinFormat, 5), giving "σε 5 λεπτά".
		/// </summary>
		public override string InOneMin { get; } = "σε 1 λεπτό";
		public override string InMinFormat { get; } = "σε {0} λεπτά";
		/// <summary>
		/// {0} is a time and {1} a minute count. "16:30" and 20 give "στις 16:30 (20 λεπτά)".
		/// </summary>
		public override string AtTimeFormat { get; } = "στις {0} ({1} λεπτά)";
		public override string AllZones { get; } = "Όλες οι ζώνες";
		public override string AnnouncementFallback { get; } = "Ανακοίνωση";
		public override string TodayNoneScheduled { get; } = "Δεν έχουν προγραμματιστεί ανακοινώσεις σήμερα";
		public override string TodayCountFormat { get; } = "{0} ανακοινώσεις προγραμματισμένες σήμερα";
		/// <summary>
		/// CountPillSingularFormat near the end of this class is the one-item form of this
		/// template. Both take one slot, so a caller selects between them by count: 1 gives "1
		/// ανακοίνωση" and 3 gives "3 ανακοινώσεις".
		/// </summary>
		public override string CountPillFormat { get; } = "{0} ανακοινώσεις";
		public override string NextPillFormat { get; } = "Επόμενη {0}";
		public override string NoneUpcomingDesc { get; } = "Δεν υπάρχουν προγραμματισμένες ανακοινώσεις για αυτήν την εβδομάδα.";
		public override string SyncPendingTitle { get; } = "Φόρτωση ανακοινώσεων";
		public override string CountPillSingularFormat { get; } = "{0} ανακοίνωση";
	}

	public override MobilePlayerScope.MobilePlayer_PrayerScope Prayer { get; } = new El_MobilePlayer_Prayer();
	public class El_MobilePlayer_Prayer : MobilePlayerScope.MobilePlayer_PrayerScope {
		public override string Title { get; } = "Ώρες Προσευχής";
		public override string Header { get; } = "ΠΡΟΓΡΑΜΜΑ ΠΡΟΣΕΥΧΗΣ";
		public override string RowLabel { get; } = "Αδάν";
		/// <summary>
		/// In both templates {0} is a number of minutes and {1} a clock time. For example, 10 and
		/// "12:50" give "Διακοπή μουσικής: 10 λεπτά πριν (12:50)".
		/// </summary>
		public override string StopFormat { get; } = "Διακοπή μουσικής: {0} λεπτά πριν ({1})";
		public override string ResumeFormat { get; } = "Συνέχιση μουσικής: {0} λεπτά μετά ({1})";
	}

	public override MobilePlayerScope.MobilePlayer_PrayerNamesScope PrayerNames { get; } = new El_MobilePlayer_PrayerNames();
	public class El_MobilePlayer_PrayerNames : MobilePlayerScope.MobilePlayer_PrayerNamesScope {
		/// <summary>
		/// One display name per prayer. Callers select by property, so these Greek transliterations
		/// never act as lookup keys.
		/// </summary>
		public override string Fajr { get; } = "Φατζρ";
		public override string Dhuhr { get; } = "Ζουχρ";
		public override string Asr { get; } = "Ασρ";
		public override string Maghrib { get; } = "Μάγκριμπ";
		public override string Isha { get; } = "Ισά";
	}

	public override MobilePlayerScope.MobilePlayer_SubscriptionScope Subscription { get; } = new El_MobilePlayer_Subscription();
	public class El_MobilePlayer_Subscription : MobilePlayerScope.MobilePlayer_SubscriptionScope {
		public override string ExpiredBanner { get; } = "Η συνδρομή έληξε. Η αναπαραγωγή διακόπηκε.";
		public override string ExpiredBannerHint { get; } = "Ανανεώστε το πλάνο σας από τον πίνακα διαχείρισης για να συνεχίσετε.";
	}

	public override MobilePlayerScope.MobilePlayer_LocationQuotaScope LocationQuota { get; } = new El_MobilePlayer_LocationQuota();
	public class El_MobilePlayer_LocationQuota : MobilePlayerScope.MobilePlayer_LocationQuotaScope {
		/// <summary>
		/// Banner and hint strings for one condition, following the same two-part pattern as the
		/// Subscription scope above.
		/// </summary>
		public override string ClosedBanner { get; } = "Αυτή η τοποθεσία έκλεισε επειδή μειώθηκε το όριο τοποθεσιών σας. Η αναπαραγωγή διακόπηκε.";
		public override string ClosedBannerHint { get; } = "Αν το πλάνο σας έχει διαθέσιμη θέση, μπορείτε να την ανοίξετε ξανά από τον πίνακα διαχείρισης.";
	}

	public override MobilePlayerScope.MobilePlayer_WorkingHoursScope WorkingHours { get; } = new El_MobilePlayer_WorkingHours();
	public class El_MobilePlayer_WorkingHours : MobilePlayerScope.MobilePlayer_WorkingHoursScope {
		public override string Today { get; } = "Σήμερα";
		public override string NowPlaying { get; } = "Παίζει Τώρα";
		public override string Active { get; } = "Ενεργό";
		public override string Closed { get; } = "Κλειστό";
		public override string Standby { get; } = "Σε αναμονή";
	}

	public override MobilePlayerScope.MobilePlayer_DownloadsScope Downloads { get; } = new El_MobilePlayer_Downloads();
	public class El_MobilePlayer_Downloads : MobilePlayerScope.MobilePlayer_DownloadsScope {
		public override string Title { get; } = "Λήψεις";
		public override string Subtitle { get; } = "Κατάσταση αρχείων μουσικής και ανακοινώσεων.";
		public override string Music { get; } = "Μουσική";
		public override string Announcements { get; } = "Ανακοινώσεις";
		public override string Idle { get; } = "Αδρανές";
		public override string Pending { get; } = "Σε εκκρεμότητα";
		public override string DiskLow { get; } = "Ο χώρος δίσκου είναι κρίσιμα χαμηλός - οι λήψεις διακόπηκαν";
		public override string NoActive { get; } = "Δεν υπάρχουν ενεργές λήψεις";
		public override string Complete { get; } = "Ολοκληρώθηκε";
		/// <summary>
		/// Completed count first, then total. 12 and 40 give "12 / 40 αρχεία".
		/// </summary>
		public override string FilesProgressFormat { get; } = "{0} / {1} αρχεία";
		public override string AllDownloaded { get; } = "Όλα τα αρχεία λήφθηκαν";
		public override string CurrentFile { get; } = "Τρέχον αρχείο";
		public override string Total { get; } = "Σύνολο";
		public override string Speed { get; } = "Ταχύτητα";
		public override string LocalSize { get; } = "Τοπικό μέγεθος";
		public override string MissingTracks { get; } = "Κομμάτια που λείπουν";
		public override string LastSyncLabel { get; } = "Τελευταίος συγχρονισμός";
		public override string NextSyncLabel { get; } = "Επόμενος συγχρονισμός";
		public override string Automatic { get; } = "Αυτόματα";
		public override string ActiveAnnouncementsLabel { get; } = "Ενεργές ανακοινώσεις";
		public override string LastUpdateLabel { get; } = "Τελευταία ενημέρωση";
		public override string FromAdminPanel { get; } = "Από τον πίνακα διαχείρισης";
		public override string SyncHistoryTitle { get; } = "Ιστορικό Συγχρονισμού";
		public override string LastSyncsFormat { get; } = "Τελευταίοι {0} συγχρονισμοί";
		public override string NoSyncRecords { get; } = "Δεν υπάρχουν ακόμη εγγραφές συγχρονισμού";
		public override string CacheHealthyTitle { get; } = "Η cache είναι ενημερωμένη";
		public override string CachePreparingTitle { get; } = "Προετοιμασία της cache";
		public override string CacheHealthyDesc { get; } = "Όλα τα κομμάτια είναι αποθηκευμένα τοπικά. Η αναπαραγωγή συνεχίζεται αν κοπεί το internet.";
		public override string CachePreparingDesc { get; } = "Η cache δεν είναι έτοιμη ακόμη. Ο συγχρονισμός συνεχίζεται.";
		/// <summary>
		/// TracksLocalPairFormat holds both numbers, while TracksLocalOfFormat starts with "/" and
		/// holds only the total. The second is meant to follow a count shown separately, so for 40
		/// it renders "/ 40 κομμάτια τοπικά" after the separately displayed count.
		/// </summary>
		public override string TracksLocalPairFormat { get; } = "{0} / {1} κομμάτια τοπικά";
		public override string TracksLocalOfFormat { get; } = "/ {0} κομμάτια τοπικά";
		public override string UsedFormat { get; } = "{0} σε χρήση";
		public override string LastSyncAgoFormat { get; } = "Τελευταίος συγχρονισμός {0}";
		/// <summary>
		/// Like TracksLocalOfFormat, this text begins with "/" and carries only the total, so the
		/// current count must be drawn beside it.
		/// </summary>
		public override string AnnouncementsOfFormat { get; } = "/ {0} ανακοινώσεις";
		public override string ActiveCountFormat { get; } = "{0} ενεργές";
		public override string None { get; } = "Καμία";
		public override string Never { get; } = "Ποτέ";
		public override string GenericSyncFormat { get; } = "Συγχρονισμός: {0}";
		public override string NoSyncRecordsDesc { get; } = "Οι εγγραφές θα εμφανιστούν εδώ μόλις ολοκληρωθεί ο πρώτος συγχρονισμός.";
	}

	/// <summary>
	/// Naming this member System hides the System namespace inside El_MobilePlayer. Inside the
	/// class body a qualified name such as System.String resolves to this property, so framework
	/// types must be written with global::System or brought in by a using directive.
	/// </summary>
	public override MobilePlayerScope.MobilePlayer_SystemScope System { get; } = new El_MobilePlayer_System();
	public class El_MobilePlayer_System : MobilePlayerScope.MobilePlayer_SystemScope {
		public override string Title { get; } = "Σύστημα";
		public override string Subtitle { get; } = "Συσκευή · σύνδεση · ρυθμίσεις";
		public override string PlayerIdentity { get; } = "Ταυτότητα Player";
		public override string Connection { get; } = "Σύνδεση";
		public override string Storage { get; } = "Αποθηκευτικός χώρος";
		public override string Mqtt { get; } = "MQTT";
		public override string LastSync { get; } = "Τελευταίος Συγχρονισμός";
		public override string TotalSize { get; } = "Συνολικό Μέγεθος";
		public override string DeviceId { get; } = "Ταυτότητα Συσκευής";
		public override string PlayerId { get; } = "Ταυτότητα Player";
		public override string ZoneConfigNote { get; } = "Η διαμόρφωση ζωνών προέρχεται από τον πίνακα διαχείρισης";
		public override string Tenant { get; } = "Επιχείρηση";
		public override string DeviceName { get; } = "Όνομα συσκευής";
		public override string BoundZone { get; } = "Συνδεδεμένη ζώνη";
		public override string PairDate { get; } = "Ημερομηνία σύζευξης";
		public override string Uptime { get; } = "Χρόνος λειτουργίας";
		public override string Healthy { get; } = "Υγιής";
		public override string ServerMqtt { get; } = "Διακομιστής (MQTT)";
		public override string StreamGateway { get; } = "Ροή (Gateway)";
		public override string GatewayBound { get; } = "Δεσμευμένο";
		public override string GatewayTarget { get; } = "Στόχος";
		/// <summary>
		/// GatewayBound, GatewayTarget and GatewayCorrupt are labels for gateway states. They are
		/// plain text with no slots.
		/// </summary>
		public override string GatewayCorrupt { get; } = "Κατεστραμμένη εγγραφή";
		public override string BrokerHost { get; } = "Διακομιστής broker";
		public override string AudioOutputTitle { get; } = "Έξοδος Ήχου";
		public override string PerZone { get; } = "Ανά ζώνη";
		public override string MacAudioNote { get; } = "Η έξοδος ήχου διαχειρίζεται από τις Ρυθμίσεις Συστήματος του macOS.";
		public override string ThemeNote { get; } = "Το θέμα μπορεί να ακολουθεί το σύστημα ή να επιλεγεί χειροκίνητα.";
		public override string ActivityLogSize { get; } = "Μέγεθος αρχείου δραστηριότητας";
		public override string ActivityLogDesc { get; } = "Πόσα συμβάντα να διατηρούνται τοπικά.";
		public override string LastEventsFormat { get; } = "Τελευταία {0} συμβάντα";
		public override string AutoUpdates { get; } = "Οι ενημερώσεις έρχονται αυτόματα";
		public override string Unknown { get; } = "Άγνωστο";
		public override string PairDateAfterSync { get; } = "Η ημερομηνία σύζευξης διαθέσιμη μετά τον συγχρονισμό";
		/// <summary>
		/// Four uptime templates at decreasing scale. The days form takes days then hours: 3 and 4
		/// give "3 ημέρες 4 ώρες". The hours form takes hours then minutes, the minutes form takes
		/// minutes only, and the seconds form takes seconds only.
		/// </summary>
		public override string UptimeDaysFormat { get; } = "{0} ημέρες {1} ώρες";
		public override string UptimeHoursFormat { get; } = "{0} ώρες {1} λεπτά";
		public override string UptimeMinutesFormat { get; } = "{0} λεπτά";
		public override string UptimeSecondsFormat { get; } = "{0} δευτερόλεπτα";
		public override string DeviceAudioNote { get; } = "Η έξοδος ήχου ρυθμίζεται από τις ρυθμίσεις συστήματος της συσκευής.";
		public override string DefaultDevice { get; } = "Προεπιλογή";
		public override string DefaultChannel { get; } = "Στέρεο";
		public override string ThemeNoteDevice { get; } = "Ακολουθεί το θέμα της συσκευής σας από προεπιλογή. Μπορείτε να το σταθεροποιήσετε εδώ.";
		public override string AutoUpdateTitle { get; } = "Αυτόματες ενημερώσεις";
		public override string AutoUpdateOn { get; } = "Ενεργό";
		/// <summary>
		/// This product name is a separate literal from Title and TrayMenu.Tooltip.
		/// </summary>
		public override string ProductName { get; } = "FenvaLin Player Desktop";
	}

	public override MobilePlayerScope.MobilePlayer_HomeScope Home { get; } = new El_MobilePlayer_Home();
	public class El_MobilePlayer_Home : MobilePlayerScope.MobilePlayer_HomeScope {
		public override string TodayScheduleTitle { get; } = "Σημερινό Πρόγραμμα";
		public override string TodayScheduleEmptyTitle { get; } = "Δεν υπάρχουν μπλοκ προγράμματος σήμερα";
		public override string TodayScheduleEmptyBody { get; } = "Τα μπλοκ θα εμφανίζονται εδώ μόλις προστεθεί πρόγραμμα.";
		public override string RecentActivityTitle { get; } = "Πρόσφατη Δραστηριότητα";
		public override string RecentActivityAllClearTitle { get; } = "Όλα καλά";
		public override string RecentActivityAllClearBody { get; } = "Κανένα αξιοσημείωτο συμβάν. Οι προειδοποιήσεις και οι ανακοινώσεις θα εμφανίζονται εδώ.";
		public override string OtherZonesTitle { get; } = "Άλλες Ζώνες";
		public override string SingleZoneNote { get; } = "Αυτή η τοποθεσία λειτουργεί σε μία ζώνη.";
		public override string NowPlayingBadge { get; } = "ΠΑΙΖΕΙ ΤΩΡΑ";
		public override string UpNextCaption { get; } = "ΕΠΟΜΕΝΟ";
		public override string ZonesUnit { get; } = "ζώνες";
		public override string NoScheduleToday { get; } = "Κανένα πρόγραμμα σήμερα";
		/// <summary>
		/// The percent sign sits outside the braces, so composite formatting treats it as literal
		/// text rather than a format specifier. An argument of 80 gives "80% ένταση".
		/// </summary>
		public override string VolumeTagFormat { get; } = "{0}% ένταση";
	}

	public override MobilePlayerScope.MobilePlayer_ActivityScope Activity { get; } = new El_MobilePlayer_Activity();
	public class El_MobilePlayer_Activity : MobilePlayerScope.MobilePlayer_ActivityScope {
		public override string AnnouncementStartedTitle { get; } = "Η ανακοίνωση ξεκίνησε";
		public override string AnnouncementStartedMetaFallback { get; } = "Η ανακοίνωση παίζει";
		public override string AnnouncementEndedTitle { get; } = "Η ανακοίνωση ολοκληρώθηκε";
		public override string AnnouncementEndedMeta { get; } = "Η μουσική επανήλθε";
		/// <summary>
		/// The prayer start title and meta text each take one slot. The title receives a name and
		/// the meta receives minutes, so 10 in the meta gives "Η μουσική χαμήλωσε για 10 λεπτά".
		/// </summary>
		public override string PrayerStartedTitleFormat { get; } = "Ώρα προσευχής {0}";
		public override string PrayerStartedMetaFormat { get; } = "Η μουσική χαμήλωσε για {0} λεπτά";
		public override string PrayerEndedTitle { get; } = "Το αζάν ολοκληρώθηκε";
		public override string PrayerEndedMeta { get; } = "Η ένταση επανήλθε";
		public override string ScheduleSyncTitle { get; } = "Το πρόγραμμα ενημερώθηκε";
		public override string ScheduleSyncMeta { get; } = "Λήφθηκε νέος προγραμματισμός";
		public override string AnnouncementsSyncTitle { get; } = "Οι ανακοινώσεις ενημερώθηκαν";
		public override string AnnouncementsSyncMeta { get; } = "Αλλαγή από τον πίνακα διαχείρισης";
		public override string HoursSyncTitle { get; } = "Το ωράριο ενημερώθηκε";
		public override string HoursSyncMeta { get; } = "Το ωράριο καταστήματος ανανεώθηκε";
		public override string PrayerSyncTitle { get; } = "Οι ώρες προσευχής ενημερώθηκαν";
		public override string PrayerSyncMeta { get; } = "Τα δεδομένα ωρών προσευχής ανανεώθηκαν";
		public override string TracksSyncTitle { get; } = "Ο συγχρονισμός cache ολοκληρώθηκε";
		public override string TracksSyncMeta { get; } = "Η προσωρινή μνήμη κομματιών είναι ενημερωμένη";
		public override string PageTitle { get; } = "Δραστηριότητα";
		public override string PageSubtitle { get; } = "Πρόσφατα συμβάντα και αλλαγές";
		public override string StatTotalToday { get; } = "ΣΥΝΟΛΟ (ΣΗΜΕΡΑ)";
		public override string StatActivePlayback { get; } = "ΕΝΕΡΓΗ ΑΝΑΠΑΡΑΓΩΓΗ";
		public override string StatWarnings { get; } = "ΠΡΟΕΙΔΟΠΟΙΗΣΕΙΣ";
		public override string StatCacheOps { get; } = "ΛΕΙΤΟΥΡΓΙΕΣ CACHE";
		public override string FilterAll { get; } = "Όλα";
		public override string FilterPlayback { get; } = "Αναπαραγωγή";
		public override string FilterSync { get; } = "Συγχρονισμός";
		public override string FilterWarning { get; } = "Προειδοποιήσεις";
		public override string FeedTitle { get; } = "Ροή συμβάντων";
		/// <summary>
		/// {0} is an event count. 50 yields "Σήμερα · τελευταία 50 συμβάντα".
		/// </summary>
		public override string FeedMetaFormat { get; } = "Σήμερα · τελευταία {0} συμβάντα";
		public override string EmptyTitle { get; } = "Δεν υπάρχει δραστηριότητα ακόμη";
		public override string EmptyDesc { get; } = "Τα συμβάντα αναπαραγωγής, τα αποτελέσματα συγχρονισμού και οι προειδοποιήσεις θα εμφανίζονται εδώ.";
		public override string SinceAppStart { get; } = "Από την εκκίνηση της εφαρμογής";
		public override string NoIssues { get; } = "Κανένα πρόβλημα";
		public override string AutoSync { get; } = "Αυτόματος συγχρονισμός";
		public override string NoSyncYet { get; } = "Χωρίς συγχρονισμό ακόμη";
		public override string WarningsTodayFormat { get; } = "{0} προειδοποιήσεις σήμερα";
		/// <summary>
		/// Slot order is playback, sync, then warnings. 3, 2 and 1 give "3 αναπαραγωγή · 2
		/// συγχρονισμοί · 1 προειδοποιήσεις".
		/// </summary>
		public override string BreakdownFormat { get; } = "{0} αναπαραγωγή · {1} συγχρονισμοί · {2} προειδοποιήσεις";
		public override string Today { get; } = "Σήμερα";
		public override string Yesterday { get; } = "Χθες";
		/// <summary>
		/// The compact unit templates put the unit letter right after the number, with no space. 5
		/// yields "5ω", "5λ", "5ημ" or "5δ" depending on which template is used.
		/// </summary>
		public override string HoursShortFormat { get; } = "{0}ω";
		public override string MinutesShortFormat { get; } = "{0}λ";
		public override string DaysShortFormat { get; } = "{0}ημ";
		public override string SecondsShortFormat { get; } = "{0}δ";
		public override string ZonesSyncTitle { get; } = "Η λίστα ζωνών ενημερώθηκε";
	}

	public override MobilePlayerScope.MobilePlayer_TimeAgoScope TimeAgo { get; } = new El_MobilePlayer_TimeAgo();
	public class El_MobilePlayer_TimeAgo : MobilePlayerScope.MobilePlayer_TimeAgoScope {
		/// <summary>
		/// JustNow has no slot. The other three templates take one number, so 3 in DayFormat gives
		/// "3 ημέρες πριν".
		/// </summary>
		public override string JustNow { get; } = "Μόλις τώρα";
		public override string MinFormat { get; } = "πριν από {0} λ";
		public override string HourFormat { get; } = "πριν από {0}ώ";
		public override string DayFormat { get; } = "{0} ημέρες πριν";
	}

	public override MobilePlayerScope.MobilePlayer_TrayMenuScope TrayMenu { get; } = new El_MobilePlayer_TrayMenu();
	public class El_MobilePlayer_TrayMenu : MobilePlayerScope.MobilePlayer_TrayMenuScope {
		public override string Tooltip { get; } = "FenvaLin Player";
		public override string Open { get; } = "Άνοιγμα";
		public override string Quit { get; } = "Έξοδος";
	}

	public override MobilePlayerScope.MobilePlayer_MenuBarScope MenuBar { get; } = new El_MobilePlayer_MenuBar();
	public class El_MobilePlayer_MenuBar : MobilePlayerScope.MobilePlayer_MenuBarScope {
		/// <summary>
		/// About, Hide and Quit each take one slot, while HideOthers and ShowAll take none. Passing
		/// an argument to a template without a slot is harmless, but leaving out the argument for a
		/// templated one throws.
		/// </summary>
		public override string About { get; } = "Σχετικά με {0}";
		public override string Hide { get; } = "Απόκρυψη {0}";
		public override string HideOthers { get; } = "Απόκρυψη Άλλων";
		public override string ShowAll { get; } = "Εμφάνιση Όλων";
		public override string Quit { get; } = "Έξοδος από {0}";
	}

	/// <summary>
	/// The update area groups its strings into nested scopes. Like the root, this class creates
	/// each sub-scope once, in its own property initializers, when it is constructed.
	/// </summary>
	public override MobilePlayerScope.MobilePlayer_UpdateScope Update { get; } = new El_MobilePlayer_Update();
	public class El_MobilePlayer_Update : MobilePlayerScope.MobilePlayer_UpdateScope {
		public override MobilePlayerScope.MobilePlayer_UpdateScope.MobilePlayer_Update_BannerScope Banner { get; } = new El_MobilePlayer_Update_Banner();
		public class El_MobilePlayer_Update_Banner : MobilePlayerScope.MobilePlayer_UpdateScope.MobilePlayer_Update_BannerScope {
			/// <summary>
			/// {0} receives a version label from the caller.
			/// </summary>
			public override string TitleFormat { get; } = "Η νέα έκδοση {0} είναι έτοιμη";
			public override string Desc { get; } = "Περιλαμβάνει μικρές βελτιώσεις και διορθώσεις.";
			public override string ViewNotes { get; } = "Προβολή σημειώσεων";
			public override string Update { get; } = "Ενημέρωση";
			public override string Later { get; } = "Αργότερα";
			/// <summary>
			/// The hour count is literal text and does not follow any delay value. Nothing here
			/// links it to code that enforces the wait.
			/// </summary>
			public override string LaterHint { get; } = "Δεν θα ξαναρωτήσει για 24 ώρες.";
			/// <summary>
			/// {0} is a version label and {1} a percentage, and the "%" after the slot is literal.
			/// With a version label v and 40, the text ends in "· 40%".
			/// </summary>
			public override string DownloadingFormat { get; } = "Λήψη έκδοσης {0} · {1}%";
			public override string SizeFormat { get; } = "περίπου {0}";
			public override string Cancel { get; } = "Ακύρωση";
			public override string Restarting { get; } = "Η ενημέρωση είναι έτοιμη, γίνεται επανεκκίνηση...";
			public override string RestartingDescFormat { get; } = "Το Player θα ανοίξει ξανά στην έκδοση {0} σε λίγα δευτερόλεπτα.";
			public override string Error { get; } = "Η ενημέρωση δεν ήταν δυνατό να ληφθεί";
			public override string ErrorDesc { get; } = "Η σύνδεση διακόπηκε ή ο διακομιστής δεν ήταν προσβάσιμος.";
			public override string Retry { get; } = "Δοκιμή ξανά";
		}

		public override string Download { get; } = "Λήψη";
		public override MobilePlayerScope.MobilePlayer_UpdateScope.MobilePlayer_Update_ConfirmScope Confirm { get; } = new El_MobilePlayer_Update_Confirm();
		public class El_MobilePlayer_Update_Confirm : MobilePlayerScope.MobilePlayer_UpdateScope.MobilePlayer_Update_ConfirmScope {
			public override string Title { get; } = "Η ενημέρωση ενδέχεται να διακόψει την αναπαραγωγή";
			/// <summary>
			/// The thirty-second figure is fixed wording, like the counts in LaterHint and
			/// Pairing.ExpiredNote.
			/// </summary>
			public override string Body { get; } = "Η ενημέρωση θα διακόψει την αναπαραγωγή για περίπου 30 δευτερόλεπτα. Συνέχεια τώρα;";
			public override string Cancel { get; } = "Άκυρο";
			public override string Proceed { get; } = "Ενημέρωση";
		}

		public override MobilePlayerScope.MobilePlayer_UpdateScope.MobilePlayer_Update_NotesScope Notes { get; } = new El_MobilePlayer_Update_Notes();
		public class El_MobilePlayer_Update_Notes : MobilePlayerScope.MobilePlayer_UpdateScope.MobilePlayer_Update_NotesScope {
			public override string TitleFormat { get; } = "Σημειώσεις έκδοσης {0}";
			public override string Empty { get; } = "Δεν προστέθηκαν σημειώσεις για αυτήν την έκδοση.";
			public override string Close { get; } = "Κλείσιμο";
		}

		/// <summary>
		/// As at the root, a member named System hides the System namespace inside
		/// El_MobilePlayer_Update, so framework types there need global:: qualification.
		/// </summary>
		public override MobilePlayerScope.MobilePlayer_UpdateScope.MobilePlayer_Update_SystemScope System { get; } = new El_MobilePlayer_Update_System();
		public class El_MobilePlayer_Update_System : MobilePlayerScope.MobilePlayer_UpdateScope.MobilePlayer_Update_SystemScope {
			public override string BadgeFormat { get; } = "Νέο: {0}";
			public override string LastCheckedFormat { get; } = "Τελευταίος έλεγχος {0}";
			public override string StoreManaged { get; } = "Οι ενημερώσεις έρχονται από το Mac App Store";
		}

		public override MobilePlayerScope.MobilePlayer_UpdateScope.MobilePlayer_Update_MacScope Mac { get; } = new El_MobilePlayer_Update_Mac();
		public class El_MobilePlayer_Update_Mac : MobilePlayerScope.MobilePlayer_UpdateScope.MobilePlayer_Update_MacScope {
			public override string Hint { get; } = "Αφού το κατεβάσετε και το εγκαταστήσετε, το player ανοίγει ξανά μόνο του.";
		}

		public override MobilePlayerScope.MobilePlayer_UpdateScope.MobilePlayer_Update_TrayScope Tray { get; } = new El_MobilePlayer_Update_Tray();
		public class El_MobilePlayer_Update_Tray : MobilePlayerScope.MobilePlayer_UpdateScope.MobilePlayer_Update_TrayScope {
			/// <summary>
			/// {0} receives the new version label. The trailing three full stops are ASCII
			/// characters, not the single ellipsis character used in Common.Loading.
			/// </summary>
			public override string ItemFormat { get; } = "Διαθέσιμη ενημέρωση: {0}...";
		}
	}
}
