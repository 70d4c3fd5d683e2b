/*
 * Holds the app's shared state: user settings kept in Xamarin.Essentials Preferences, the full
 * verb list loaded once from the database service, the ids of disabled verbs and a cache of
 * per-form health values. The constructor loads verbs and irregularities, restores the pro flag,
 * runs the disabled-verb migration, reads disabled verbs and health, and only then creates Queues,
 * so Queues is null during the earlier steps. Setters that change which items can be practised set
 * Queues.PracticeNeedsRebuilding, while the rhyme length toggles rebuild rhymes at once. Verb and
 * health changes go both to the in-memory collections and through the database service, keeping
 * the two in step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Plugin.DeviceInfo;
using Plugin.InAppBilling;
using Plugin.LocalNotification;
using Plugin.StoreReview.Abstractions;
using SQLite;
using Xamarin.Essentials;

namespace TorriVo.Core
{
	public class State
	{
		/// <summary>
		/// Published by UpdateReminders each time reminders are scheduled while enabled.
		/// </summary>
		public class NotificationsEnabledMessage : MvxMessage
		{
			public NotificationsEnabledMessage(object sender) : base(sender)
			{
			}
		}

		public const int kReviewLaunchMax = 2;
		/// <summary>
		/// Number of answer ratings after which ShowRateAnswerHint turns false;
		/// ModifyVerbFormHealth does the counting.
		/// </summary>
		private const int kRateAnswerHintLimit = 25;

		public Queues Queues { get; }
		public bool IsProVersion { get; private set; }

		public State(IDatabaseService databaseService, IStoreReview storeReview)
		{
			_databaseService = databaseService;
			_storeReview = storeReview;
			// Resolved on the first Value access, in UpdateReminders, not during construction.
			_messenger = new Lazy<IMvxMessenger>(() => Mvx.IoCProvider.Resolve<IMvxMessenger>());

			// The simple indicative tenses are free and the only ones enabled by default; every
			// other paradigm needs the pro version and is switched on in the paradigm settings.
			var simpleIndicative = Paradigm.ValidParadigms().Where(item => item.Mood == MoodType.Indicative && !item.IsPerfect).Select(item => item.Key);
			// Two separate sets built from the same query; ParadigmIsPurchased reads the first and
			// ParadigmIsEnabled the second.
			_freeParadigms = new HashSet<string>(simpleIndicative);
			_paradigmsEnabledByDefault = new HashSet<string>(simpleIndicative);

			_allVerbs = _databaseService.SelectVerbs();
			// ToDictionary throws ArgumentException if two verbs share an Id, or on the next line
			// a Spanish name.
			_verbsById = _allVerbs.ToDictionary(item => item.Id);
			_verbsBySpanishName = _allVerbs.ToDictionary(item => item.Spanish);
			foreach (var irregularity in _databaseService.SelectIrregularities())
			{
				// A VerbId with no loaded verb throws KeyNotFoundException; verbs without a row
				// keep Irregularity null, which Verb.IsRegular treats as fully regular.
				_verbsById[irregularity.VerbId].Irregularity = irregularity;
			}

			// Pro is restored only from a purchase saved on this device.
			var storedDeviceId = Preferences.Get("IsProVersion", null);
			// The stored value is the device hash written by SaveProPurchase; a missing or
			// different value leaves pro off.
			IsProVersion = !string.IsNullOrEmpty(storedDeviceId) && storedDeviceId == GetDeviceId();
			// Tries the older hash format; on a match it re-saves the id in the current format.
			CheckLegacyId(storedDeviceId);

			// Must run before anything writes LastLaunch.
			MigrateDisabledVerbs();
			// Read after the migration so verbs it moved into the database are included.
			_disabledVerbsIds = _databaseService.SelectDisabledVerbIds();
			_verbFormsHealth = _databaseService.SelectVerbFormsHealth();

			// Created last because Queues is given this State; SaveProPurchase checks for null
			// since CheckLegacyId can call it before this line.
			Queues = new Queues(this);
			UpdateVerbTranslations();
		}

		public int ReviewLaunchCounter
		{
			get => Preferences.Get(nameof(ReviewLaunchCounter), 0);
			set => Preferences.Set(nameof(ReviewLaunchCounter), value);
		}

		public int OnboardingLaunchCounter
		{
			get => Preferences.Get(nameof(OnboardingLaunchCounter), 0);
			set => Preferences.Set(nameof(OnboardingLaunchCounter), value);
		}

		/// <summary>
		/// A stored language wins; with nothing stored, a German or Russian UI picks that language;
		/// every other case, including a stored value other than those two, gives English. Example:
		/// nothing stored and UI "ru" gives Ru; stored "en" and UI "de" gives En.
		/// </summary>
		public string TranslationLanguage
		{
			get {
				const string key = nameof(TranslationLanguage);
				var language = Preferences.Get(key, null);
				if (language == Lang.De || (string.IsNullOrEmpty(language) && CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == Lang.De))
				{
					return Lang.De;
				}
				if (language == Lang.Ru || (string.IsNullOrEmpty(language) && CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == Lang.Ru))
				{
					return Lang.Ru;
				}
				return Lang.En;
			}
			set {
				const string key = nameof(TranslationLanguage);
				var cachedValue = Preferences.Get(key, null);
				// Compares with the raw stored value, not the getter, so a first explicit choice
				// is saved even when it equals the UI-derived default; verb translations are
				// refreshed only on a change.
				if (value != cachedValue)
				{
					Preferences.Set(key, value);
					UpdateVerbTranslations();
				}
			}
		}

		/// <summary>
		/// Turning reminders on or off reschedules them through UpdateReminders.
		/// </summary>
		public bool UseReminders
		{
			get => Preferences.Get(nameof(UseReminders), false);
			set {
				Preferences.Set(nameof(UseReminders), value);
				UpdateReminders();
			}
		}
		public DateTime ReminderTime
		{
			// Default 19:00 local; only the hour and minute are used anywhere.
			get => Preferences.Get(nameof(ReminderTime), new DateTime(2011, 1, 1, 19, 0, 0, DateTimeKind.Local));
			set {
				// Stores the next occurrence of the chosen hour and minute, not the given date.
				Preferences.Set(nameof(ReminderTime), NextReminderTime(value));
				UpdateReminders();
			}
		}
		private static DateTime NextReminderTime(DateTime value)
		{
			// Ignore the date portion. Always set the reminder time to the next upcoming time.
			var now = DateTime.Now;
			var reminderTime = new DateTime(now.Year, now.Month, now.Day, value.Hour, value.Minute, 0);
			// Example: at 20:30, a choice of 19:00 or 20:30 moves to tomorrow and 20:31 stays
			// today; seconds are dropped, so an equal minute counts as passed.
			if (reminderTime.Hour < now.Hour || (reminderTime.Hour == now.Hour && reminderTime.Minute <= now.Minute))
			{
				reminderTime = reminderTime.AddDays(1.0);
			}
			return reminderTime;
		}
		/// <summary>
		/// Changes the pronoun set returned by EnabledPronouns, so practice must be rebuilt.
		/// </summary>
		public bool UseVoseo
		{
			get => Preferences.Get(nameof(UseVoseo), true);
			set {
				Preferences.Set(nameof(UseVoseo), value);
				Queues.PracticeNeedsRebuilding = true;
			}
		}

		public bool UseSpanishParadigmNames
		{
			get {
				var defaultValue = false;
				var lang = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
				// Defaults to true only for a German or Russian UI; a saved setting overrides it.
				if (lang == Lang.De || lang == Lang.Ru) defaultValue = true;
				return Preferences.Get(nameof(UseSpanishParadigmNames), defaultValue);
			}
			set => Preferences.Set(nameof(UseSpanishParadigmNames), value);
		}
		public bool UseProgressiveParadigms
		{
			get => Preferences.Get(nameof(UseProgressiveParadigms), false);
			set {
				Preferences.Set(nameof(UseProgressiveParadigms), value);
				Queues.PracticeNeedsRebuilding = true;
			}
		}
		public InfinitivesInPractice InfinitivesInPractice
		{
			get {
				// Stored as an int. A stored or default Both is then replaced by EnglishOnly when
				// the older boolean UseEnglishInfinitivesInPractice is true.
				var result = (InfinitivesInPractice)Preferences.Get(nameof(InfinitivesInPractice), (int)(TorriVo.Core.InfinitivesInPractice.Both));

				if (result == TorriVo.Core.InfinitivesInPractice.Both)
				{
					bool obsoleteValue = UseEnglishInfinitivesInPractice;
					if (obsoleteValue)
					{
						result = TorriVo.Core.InfinitivesInPractice.EnglishOnly;
					}
					else
					{
						result = TorriVo.Core.InfinitivesInPractice.Both;
					}
				}

				return result;
			}
			set => Preferences.Set(nameof(InfinitivesInPractice), (int)value);
		}
		private bool UseEnglishInfinitivesInPractice
		{
			get => Preferences.Get(nameof(UseEnglishInfinitivesInPractice), false);
			set => Preferences.Set(nameof(UseEnglishInfinitivesInPractice), value);
		}
		public bool AutoPronounceSpanishInfinitives
		{
			get => Preferences.Get(nameof(AutoPronounceSpanishInfinitives), false);
			set => Preferences.Set(nameof(AutoPronounceSpanishInfinitives), value);
		}
		public bool UseTypingToAnswer
		{
			get => Preferences.Get(nameof(UseTypingToAnswer), false);
			set => Preferences.Set(nameof(UseTypingToAnswer), value);
		}
		public bool HighlightTypedAnswers
		{
			get => Preferences.Get(nameof(HighlightTypedAnswers), true);
			set => Preferences.Set(nameof(HighlightTypedAnswers), value);
		}
		public bool AutoPronounceAnswers
		{
			get => Preferences.Get(nameof(AutoPronounceAnswers), false);
			set => Preferences.Set(nameof(AutoPronounceAnswers), value);
		}
		public bool RateAnswers
		{
			get => Preferences.Get(nameof(RateAnswers), true);
			set => Preferences.Set(nameof(RateAnswers), value);
		}
		public bool ShowRateAnswerHint
		{
			// True while answer rating is on and fewer than kRateAnswerHintLimit ratings have been
			// counted under this key by ModifyVerbFormHealth.
			get => RateAnswers && Preferences.Get(nameof(ShowRateAnswerHint), 0) < kRateAnswerHintLimit;
		}
		public HashSet<PronounType> EnabledPronouns
		{
			// Builds a new set on each call; with UseVoseo it holds six pronouns including
			// Vosotros, otherwise five.
			get {
				if (UseVoseo)
				{
					return new HashSet<PronounType>
				{
					PronounType.Yo,
					PronounType.Tu,
					PronounType.El,
					PronounType.Nosotros,
					PronounType.Vosotros,
					PronounType.Ellos,
				};
				}

				return new HashSet<PronounType>
			{
				PronounType.Yo,
				PronounType.Tu,
				PronounType.El,
				PronounType.Nosotros,
				PronounType.Ellos,
			};
			}
		}
		public RegularityType EnabledRegularity
		{
			get
			{
				// Flag enum stored as an int; the default enables all three regularity kinds.
				var defaultValue = RegularityType.Regular | RegularityType.Orthography | RegularityType.Irregular;
				return (RegularityType)Preferences.Get(nameof(EnabledRegularity), (int)defaultValue);
			}
			private set {
				Preferences.Set(nameof(EnabledRegularity), (int)value);
				Queues.PracticeNeedsRebuilding = true;
			}
		}
		public EndingType EnabledEndings
		{
			get
			{
				var defaultValue = EndingType.Ar | EndingType.Er | EndingType.Ir;
				return (EndingType)Preferences.Get(nameof(EnabledEndings), (int)defaultValue);
			}
			private set {
				Preferences.Set(nameof(EnabledEndings), (int)value);
				Queues.PracticeNeedsRebuilding = true;
			}
		}

		/// <summary>
		/// Each assignment goes through the private setter, which saves the flags and marks
		/// practice for rebuilding. Example: Ar|Er|Ir with Er disabled becomes Ar|Ir.
		/// </summary>
		public void EnableEnding(EndingType ending, bool enable)
		{
			if (enable)
			{
				EnabledEndings |= ending;
			}
			else
			{
				EnabledEndings &= ~ending;
			}
		}

		public void EnableRegularity(RegularityType regularity, bool enable)
		{
			if (enable)
			{
				EnabledRegularity |= regularity;
			}
			else
			{
				EnabledRegularity &= ~regularity;
			}
		}

		public bool ParadigmIsEnabled(Paradigm paradigm)
		{
			// Without a saved value, only the simple indicative paradigms are on.
			bool defaultValue = _paradigmsEnabledByDefault.Contains(paradigm.Key);
			// The affirmative imperative may still be saved under the old shared key; it is moved
			// to the new key before reading, and removing the old key makes this a one-time move.
			if (paradigm.Mood == MoodType.Imperative && paradigm.Tense == TenseType.None)
			{
				MigrateOldImperativeKey("paradigm_" + paradigm.Key);
			}
			return Preferences.Get("paradigm_" + paradigm.Key, defaultValue);
		}

		public void EnableParadigm(Paradigm paradigm, bool enable)
		{
			Preferences.Set("paradigm_" + paradigm.Key, enable);
			Queues.PracticeNeedsRebuilding = true;
		}

		public bool ParadigmIsPurchased(Paradigm paradigm)
		{
			// Free paradigms count as purchased; all others follow IsProVersion.
			if (_freeParadigms.Contains(paradigm.Key))
			{
				return true;
			}

			return IsProVersion;
		}

		/// <summary>
		/// A paradigm must be both enabled and purchased; progressive ones are also dropped unless
		/// UseProgressiveParadigms is on, whatever their own setting.
		/// </summary>
		public List<Paradigm> SelectEnabledAndPurchasedParadigms()
		{
			var paradigms = Paradigm.ValidParadigms().FindAll(item => ParadigmIsEnabled(item) && ParadigmIsPurchased(item));
			if (!UseProgressiveParadigms)
			{
				paradigms = paradigms.FindAll(item => item.Mood != MoodType.Progressive);
			}
			return paradigms;
		}

		public int PracticeRangeStart
		{
			get => Preferences.Get(nameof(PracticeRangeStart), 1);
			set {
				// Start and end are kept at least two apart; a value that would break this is
				// silently ignored. Example: with end 1000, start 998 is saved and 999 is not.
				if ((value + 1) < PracticeRangeEnd)
				{
					Preferences.Set(nameof(PracticeRangeStart), value);
					Queues.PracticeNeedsRebuilding = true;
				}
			}
		}

		public int PracticeRangeEnd
		{
			get => Preferences.Get(nameof(PracticeRangeEnd), 1000);
			set {
				// Example: with start 1, end 3 is saved and end 2 is ignored.
				if ((value - 1) > PracticeRangeStart)
				{
					Preferences.Set(nameof(PracticeRangeEnd), value);
					Queues.PracticeNeedsRebuilding = true;
				}
			}
		}

		public int GoalProgress
		{
			get => Preferences.Get(nameof(GoalProgress), 0);
			set => Preferences.Set(nameof(GoalProgress), value);
		}

		public int DailyGoal
		{
			get => Preferences.Get(nameof(DailyGoal), 100);
			set => Preferences.Set(nameof(DailyGoal), value);
		}

		/// <summary>
		/// Unix seconds of the last CheckDailyGoal call; 0 means none yet, which
		/// MigrateDisabledVerbs reads as a new install.
		/// </summary>
		public long LastLaunch
		{
			get => Preferences.Get(nameof(LastLaunch), (long)0);
			set => Preferences.Set(nameof(LastLaunch), value);
		}

		public bool UseEnglishToSpanishInRhymes
		{
			get => Preferences.Get(nameof(UseEnglishToSpanishInRhymes), false);
			set => Preferences.Set(nameof(UseEnglishToSpanishInRhymes), value);
		}

		public bool AutoPronounceRhymes
		{
			get => Preferences.Get(nameof(AutoPronounceRhymes), false);
			set => Preferences.Set(nameof(AutoPronounceRhymes), value);
		}

		public bool ShuffleRhymes
		{
			get => Preferences.Get(nameof(ShuffleRhymes), false);
			set => Preferences.Set(nameof(ShuffleRhymes), value);
		}

		/// <summary>
		/// Each rhyme length toggle rebuilds the rhyme queues at once instead of setting a flag.
		/// </summary>
		public bool UseShortRhymes
		{
			get => Preferences.Get(nameof(UseShortRhymes), true);
			set {
				Preferences.Set(nameof(UseShortRhymes), value);
				Queues.RebuildRhymes();
			}
		}
		public bool UseMediumRhymes
		{
			get => Preferences.Get(nameof(UseMediumRhymes), true);
			set {
				Preferences.Set(nameof(UseMediumRhymes), value);
				Queues.RebuildRhymes();
			}
		}
		public bool UseLongRhymes
		{
			get => Preferences.Get(nameof(UseLongRhymes), true);
			set {
				Preferences.Set(nameof(UseLongRhymes), value);
				Queues.RebuildRhymes();
			}
		}

		public Verb VerbForId(int verbId)
		{
			// Throws KeyNotFoundException for an id not among the loaded verbs.
			return _verbsById[verbId];
		}

		public void AddConjugationsToVerb(Verb verb)
		{
			// Conjugations are loaded from the database once per verb; later calls do nothing.
			if (verb.NeedsConjugations)
			{
				var conjugations = _databaseService.ConjugationsForVerb(verb.Id);
				verb.AddConjugations(conjugations);
			}
		}

		/// <summary>
		/// Rank bounds are inclusive and freeOnly keeps verbs ranked up to Verb.kPaidRank; the
		/// defaults select every verb.
		/// </summary>
		public List<Verb> SelectVerbs(bool freeOnly = false, int rankStart = 0, int rankEnd = int.MaxValue)
		{
			var list = new List<Verb>();
			foreach (var verb in _allVerbs)
			{
				if (verb.Rank >= rankStart && verb.Rank <= rankEnd)
				{
					if (freeOnly)
					{
						if (verb.IsPro == false)
						{
							list.Add(verb);
						}
					}
					else
					{
						list.Add(verb);
					}
				}
			}
			return list;
		}

		public List<Verb> VerbsForRhyme(string rhymeId)
		{
			// Returns an empty list when no verb has this rhyme id; order follows RhymeIndex.
			return _allVerbs
				.Where(item => item.RhymeId == rhymeId)
				.OrderBy(item => item.RhymeIndex)
				.ToList();
		}

		public bool VerbIsEnabled(Verb verb)
		{
			return _disabledVerbsIds.Contains(verb.Id) == false;
		}

		public void EnableVerb(Verb verb, bool enable)
		{
			// Adding an id already present or removing an absent one leaves the set unchanged.
			if (enable)
			{
				_disabledVerbsIds.Remove(verb.Id);
				_databaseService.DisableVerb(verb.Id, false);
			}
			else
			{
				_disabledVerbsIds.Add(verb.Id);
				_databaseService.DisableVerb(verb.Id, true);
			}
			Queues.PracticeNeedsRebuilding = true;
		}

		public void EnableAllVerbs()
		{
			_disabledVerbsIds.Clear();
			_databaseService.EnableAllVerbs();
			Queues.PracticeNeedsRebuilding = true;
		}

		public void DisableAllVerbs()
		{
			foreach (var verb in _allVerbs)
			{
				_disabledVerbsIds.Add(verb.Id);
			}
			// Passes the full id set, now every loaded verb, to the database service.
			_databaseService.DisableAllVerbs(_disabledVerbsIds);
			Queues.PracticeNeedsRebuilding = true;
		}

		public int DisabledVerbCount()
		{
			return _disabledVerbsIds.Count;
		}

		private void UpdateVerbTranslations()
		{
		// Uses the resolved language, so a UI-derived default applies too.
		var lang = TranslationLanguage;
			foreach (var verb in _allVerbs)
			{
				verb.SetTranslationLanguage(lang);
			}
		}

		public VerbFormHealth HealthForVerbForm(int verbFormId)
		{
			// A form without a cached entry gets a fresh default (Value kDefault, no change time)
			// that is not added to the cache.
			if (_verbFormsHealth.ContainsKey(verbFormId))
			{
				return _verbFormsHealth[verbFormId];
			}
			return VerbFormHealth.CreateDefault(verbFormId);
		}

		public VerbFormHealth ModifyVerbFormHealth(int verbFormId, bool increase)
		{
			// Counts ratings for the rate-answer hint and stops at 25 so the stored count stops
			// growing.
			var hintsShown = Preferences.Get(nameof(ShowRateAnswerHint), 0);
			if (hintsShown < 25)
			{
				Preferences.Set(nameof(ShowRateAnswerHint), ++hintsShown);
			}

			// The database service computes the new health; the cache is overwritten with its
			// result.
			var health = _databaseService.ModifyVerbFormHealth(verbFormId, increase);
			_verbFormsHealth[verbFormId] = health;
			return health;
		}

		public void ExcludeVerbForm(int verbFormId, bool exclude)
		{
			// Id 0 is ignored.
			if (verbFormId == 0)
			{
				return;
			}

			if (exclude)
			{
				var health = _databaseService.ExcludeVerbForm(verbFormId);
				_verbFormsHealth[verbFormId] = health;
			}
			else
			{
				// Restoring drops the cached entry, so HealthForVerbForm falls back to the default
				// afterwards.
				_databaseService.RestoreExcludedVerbForm(verbFormId);

				if (_verbFormsHealth.ContainsKey(verbFormId))
				{
					_verbFormsHealth.Remove(verbFormId);
				}
			}

			Queues.PracticeNeedsRebuilding = true;
		}

		public void ResetVerbFormsHealth()
		{
			_databaseService.ResetVerbFormsHealth();
			_verbFormsHealth.Clear();
		}

		public List<HistoryRecord> SelectPracticeHistory()
		{
			return _databaseService.SelectPracticeHistory();
		}

		public void AddPracticeHistoryRecord(int verbFormId, string verbForm, VerbFormHealth oldHealth, VerbFormHealth newHealth)
		{
			// Only the numeric health values are recorded.
			_databaseService.AddPracticeHistoryRecord(verbFormId, verbForm, oldHealth.Value, newHealth.Value);
		}

		public void ResetPracticeHistory()
		{
			_databaseService.DeletePracticeHistory();
		}

		/// <summary>
		/// Saves the hashed device id as proof of purchase; when CheckLegacyId calls this from the
		/// constructor Queues is still null, so the rebuild flag is set only once it exists.
		/// </summary>
		public void SaveProPurchase()
		{
			IsProVersion = true;
			Preferences.Set("IsProVersion", this.GetDeviceId());
			if (Queues != null)
			{
				Queues.PracticeNeedsRebuilding = true;
			}
		}

		public void CheckDailyGoal()
		{
			// The day boundary is 5:00 local. Example: at 03:00 the boundary is yesterday 05:00,
			// so a launch at 23:00 last night keeps progress; at 06:00 the boundary is today 05:00
			// and the same launch resets it.
			var dayEnd = DateTime.Today.AddHours(5.0); // Sleep happens after 5am.
			if (DateTime.Now.Hour < 5)
			{
				// Midnight is before the user woke up.
				dayEnd = dayEnd.AddDays(-1.0);
			}

			if (TimeTools.LocalDateTimeFromUtcTimestamp(LastLaunch) < dayEnd)
			{
				GoalProgress = 0;
			}
			// Written after the comparison so it becomes the reference point for the next call.
			LastLaunch = TimeTools.UtcNow;
		}

		public void OpenStoreReviewPage()
		{
			// Only logs on emulators and simulators, and does nothing on platforms other than iOS
			// and Android.
			if (DeviceInfo.DeviceType == DeviceType.Physical)
			{
				if (DeviceInfo.Platform == DevicePlatform.iOS)
				{
					_storeReview.OpenStoreReviewPage("YOUR_APP_STORE_ID");
				}
				else if (DeviceInfo.Platform == DevicePlatform.Android)
				{
					_storeReview.OpenStoreReviewPage(AppInfo.PackageName);
				}
			}
			else
			{
				Dlog.Info("Store can be opened only on device");
			}
		}

		private string GetDeviceId() {
			// Uppercase hex SHA-256 of manufacturer plus model, through GetSha256Hash.
			return (DeviceInfo.Manufacturer + DeviceInfo.Model).GetSha256Hash();
		}

		private void UpdateReminders()
		{
			// Pending notifications are cancelled first, so reminders off leaves none and
			// reminders on leaves one daily notification with id 100.
			LocalNotificationCenter.Current.CancelAll();

			if (UseReminders)
			{
				_messenger.Value?.Publish(new NotificationsEnabledMessage(this));

				var notification = new NotificationRequest
				{
					NotificationId = 100,
					Title = Tools.GetText("RemindersViewModel", "notification.title"),
					Schedule = new NotificationRequestSchedule
					{
						// The stored time may have passed since it was chosen.
						NotifyTime = NextReminderTime(ReminderTime),
						RepeatType = NotificationRepeat.Daily,
					},
				};
				LocalNotificationCenter.Current.Show(notification);
			}
		}

		// MARK:- Migrations

		/// <summary>
		/// Before May 2020, disabled verbs were stored as user preferences. Since then, they are stored in the local database.
		/// </summary>
		private void MigrateDisabledVerbs()
		{
			const string key = "didMigrateDisabledVerbs";
			// Before the first CheckDailyGoal no launch has been recorded, so only the flag is
			// set.
			if (LastLaunch == 0)
			{
				// This runs only on new installs. No migration necessary.
				Preferences.Set(key, true);
				return;
			}

			if (Preferences.ContainsKey(key))
			{
				return;
			}

			// Each legacy "verb_" + Spanish key that is true becomes a disabled row and is
			// removed; false keys are left in place.
			foreach (var verb in _allVerbs)
			{
				var legacyKey = "verb_" + verb.Spanish;
				var value = Preferences.Get(legacyKey, false);

				if (value)
				{
					_databaseService.DisableVerb(verb.Id, true);
					Preferences.Remove(legacyKey);
				}
			}
			// Set after the loop, so a run that throws before this point repeats the whole
			// migration next time.
			Preferences.Set(key, true);
		}

		private void MigrateOldImperativeKey(string newKey)
        {
			const string oldKey = "paradigm_imperative";
			// Copies the value only when the old key exists, then removes it, so later calls do
			// nothing.
			if (Preferences.ContainsKey(oldKey))
            {
				bool savedValue = Preferences.Get(oldKey, false);
				Preferences.Remove(oldKey);

				Preferences.Set(newKey, savedValue);
            }
        }

		private void CheckLegacyId(string storedDeviceId)
		{
			// Only consulted when the current-format check failed; on a match SaveProPurchase
			// rewrites the stored id in the current format, so later launches pass the first
			// check.
			if (!string.IsNullOrEmpty(storedDeviceId) && !IsProVersion && storedDeviceId == Old_GetDeviceId())
			{
				IsProVersion = true;
				SaveProPurchase();
			}
		}

		private string Old_GetDeviceId()
		{
			// Same hash as GetDeviceId, but read from the CrossDeviceInfo plugin.
			return (CrossDeviceInfo.Current.Manufacturer + CrossDeviceInfo.Current.Model).GetSha256Hash();
		}

		private readonly System.Collections.Generic.HashSet<string> _freeParadigms;
		private readonly System.Collections.Generic.HashSet<string> _paradigmsEnabledByDefault;

		private readonly IDatabaseService _databaseService;
		private readonly IStoreReview _storeReview;
		private readonly System.Lazy<IMvxMessenger> _messenger;

		private readonly List<Verb> _allVerbs;
		private readonly Dictionary<int, Verb> _verbsById;
		private readonly Dictionary<string, Verb> _verbsBySpanishName;

		/// <summary>
		/// Ids of disabled verbs, mirrored in the database; verbs not listed are enabled.
		/// </summary>
		private readonly HashSet<int> _disabledVerbsIds;
		/// <summary>
		/// Health by verb form id, loaded at startup and updated by the modify, exclude and reset
		/// methods.
		/// </summary>
		private readonly Dictionary<int, VerbFormHealth> _verbFormsHealth;
	}
}
