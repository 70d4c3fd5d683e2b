/*
 * Each test starts the app with TestApp.StartAsync, moves between tabs and pushed screens through
 * the host, and acts on view models by command, cell or tap. It then checks what the screens show
 * and what reached the shared state or the static services: mail, store review, web browser, local
 * notifications and pronunciation. Tests of persistence start a second app on DataFolder and read
 * the values back. The static services keep what earlier calls left, so tests read the last or
 * only entry. The one flag flipped on them, the mail flag, is put back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Plugin.WebBrowser;
using Plugin.LocalNotification;
using Plugin.StoreReview;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using TorriVo.Example;
using Xamarin.Essentials;
using Xunit;

namespace TorriVo.Tests
{
    /// <summary>
    /// One test a screen's job, through the started app.
    /// </summary>
    public class ScreenTests
    {
        /// <summary>
        /// A restart starts the app again on this folder, taken from the HOME variable, so it finds
        /// what the earlier start saved.
        /// </summary>
        private static string DataFolder => Environment.GetEnvironmentVariable("HOME");

        [Fact]
        public async Task RhymesRevealOneByOneAndOnlyProAddsLongerRhymes()
        {
            var host = await TestApp.StartAsync();
            var rhymes = host.Tab<RhymesViewModel>();
            // A fresh start shows two rhyme pairs, each with its Spanish word as the key and its
            // English as the value.
            Assert.Equal(new[] { ("comer", "to eat"), ("beber", "to drink") }, rhymes.Pairs.Select(p => (p.Key, p.Value)));

            rhymes.ShowAnswerOrNextCommand.Execute();
            rhymes.ShowAnswerOrNextCommand.Execute();
            // Each of the first two taps reveals one answer of the current rhyme.
            Assert.Equal(0, rhymes.AnswersLeft);
            var changed = new List<string>();
            rhymes.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            // With all answers revealed, the next tap moves to a new rhyme. The pairs are replaced
            // and two answers are left again, with change notices for Pairs and then AnswersLeft
            // and no others.
            rhymes.ShowAnswerOrNextCommand.Execute();
            Assert.Equal(2, rhymes.AnswersLeft);
            Assert.Equal(new[] { "Pairs", "AnswersLeft" }, changed);

            var settings = host.Tab<SettingsViewModel>();
            // These two switches swap each pair so the English comes first, and make revealing
            // speak the Spanish answer. Comer is then the last word in the pronunciation service's
            // Spoken list.
            settings.Cell<SwitchCellViewModel>("Translation to Spanish").IsOn = true;
            settings.Cell<SwitchCellViewModel>("Pronounce rhymes").IsOn = true;
            host.Tab<RhymesViewModel>();
            Assert.Equal(("to eat", "comer"), (rhymes.Pairs[0].Key, rhymes.Pairs[0].Value));
            rhymes.ShowAnswerOrNextCommand.Execute();
            Assert.Equal("comer", ((ConsolePronunciationService)host.Resolve<IPronunciationService>()).Spoken.Last());

            var queues = host.State().Queues;
            host.BuyPro();
            // The query is lazy: the six NextRhyme calls run only when Distinct enumerates it
            // inside the assertion, after BuyPro. With pro, the six draws cover exactly these
            // three rhyme ids, sorted for the comparison.
            var rhymeIds = Enumerable.Range(0, 6).Select(_ => { queues.NextRhyme(); return queues.CurrentRhyme; });
            Assert.Equal(new[] { "ar_hablar", "er_comer", "ir_vivir" }, rhymeIds.Distinct().OrderBy(id => id));
        }

        [Fact]
        public async Task VerbListGroupsSearchesScopesAndLocksProVerbs()
        {
            var host = await TestApp.StartAsync();
            var verbs = host.Tab<VerbsViewModel>();
            // Verbs are first grouped by frequency rank in hundreds, five groups in all.
            Assert.Equal(new[] { "1–100", "101–200", "201–300", "301–400", "401–500" }, verbs.Sections.Select(s => s.Header));

            // After the switch they are grouped alphabetically, starting with A.
            verbs.SwitchSortingCommand.Execute();
            Assert.Equal("A", verbs.Sections[0].Header);
            // Search ignores accents, so oir finds oír, and it also matches translations, so drink
            // finds beber.
            verbs.SearchFilter = "oir";
            Assert.Equal("oír", verbs.Sections.Single().Items.Cast<Verb>().Single().Spanish);
            verbs.SearchFilter = "drink";
            Assert.Equal("beber", verbs.Sections.Single().Items.Cast<Verb>().Single().Spanish);
            verbs.SearchFilter = string.Empty;

            var all = verbs.Sections.SelectMany(s => s.Items).Cast<Verb>().ToList();
            // Disabling ir leaves it alone in the Disabled scope. The Enabled scope holds the
            // other 14 of the 15 verbs that the filters test counts.
            verbs.DisableOrEnableVerb(all.Single(v => v.Spanish == "ir"));
            verbs.SelectedScope = VerbsViewModel.Scope.Disabled;
            Assert.Equal("ir", verbs.Sections.Single().Items.Cast<Verb>().Single().Spanish);
            verbs.SelectedScope = VerbsViewModel.Scope.Enabled;
            Assert.Equal(14, verbs.Sections.Sum(s => s.Items.Count));

            // Without pro, cantar is locked, so choosing it opens the pro tab rather than a
            // profile. Hablar is open, and its profile is pushed.
            verbs.OnCellSelectionCommand.Execute(all.Single(v => v.Spanish == "cantar"));
            Assert.IsType<ProViewModel>(host.CurrentTab);
            verbs.OnCellSelectionCommand.Execute(all.Single(v => v.Spanish == "hablar"));
            Assert.Equal("hablar", host.Top<VerbProfileViewModel>().Verb.Spanish);
        }

        [Fact]
        public async Task DisabledVerbLeavesPracticeAndStaysSoAfterRestart()
        {
            var host = await TestApp.StartAsync();
            host.State().PracticeOnly("hablar");
            var verbs = host.Tab<VerbsViewModel>();
            // EnableAndDisable takes section and row pairs. Here it gets the row of hablar in the
            // first section, which switches that verb off.
            var row = verbs.Sections[0].Items.FindIndex(item => ((Verb)item).Spanish == "hablar");
            verbs.EnableAndDisable(new List<(int, int)> { (0, row) });
            OkAlertPayload alert = null;
            var practice = host.Tab<PracticeViewModel>();
            practice.AlertInteraction.Requested += (sender, e) => alert = e.Value;
            host.Tab<VerbsViewModel>();
            // Practice was limited to hablar, so with it disabled the reloaded practice tab finds
            // nothing and alerts with that reason.
            host.Tab<PracticeViewModel>();
            Assert.EndsWith("Every verb in the chosen range is disabled.", alert.Description);

            // The restart on the same data folder keeps hablar disabled, so there is still no
            // card.
            var restarted = await TestApp.StartAsync(DataFolder);
            Assert.Equal(string.Empty, ((PracticeViewModel)restarted.CurrentTab).HiddenAnswer);
            verbs = restarted.Tab<VerbsViewModel>();
            // The same row index picks hablar again, which relies on the restarted list keeping
            // its order. Its profile switch turns practice back on, and a second restart shows
            // that.
            verbs.OnCellSelectionCommand.Execute(verbs.Sections[0].Items[row]);
            restarted.Top<VerbProfileViewModel>().Cell<SwitchCellViewModel>("Practise this verb").IsOn = true;

            restarted = await TestApp.StartAsync(DataFolder);
            Assert.Equal("hablar", ((PracticeViewModel)restarted.CurrentTab).VerbName);
        }

        [Fact]
        public async Task VerbProfileShowsTheTableByMood()
        {
            var host = await TestApp.StartAsync();
            var state = host.State();
            var verbs = host.Tab<VerbsViewModel>();
            verbs.OnCellSelectionCommand.Execute(state.SelectVerbs().Single(v => v.Spanish == "tener"));
            var profile = host.Top<VerbProfileViewModel>();

            Assert.Equal(VerbProfileViewModel.Selection.Indicative, profile.SelectedSegment);
            // For tener the indicative segment has 11 sections, and the present tense is the
            // second.
            Assert.Equal(11, profile.Sections.Count);
            var present = profile.Sections[1].Items.Cast<VerbProfileCellViewModel>().ToList();
            Assert.Equal(new[] { "tengo", "tienes", "tiene", "tenemos", "tenéis", "tienen" }, present.Select(c => c.ConjugatedVerb));
            // Tengo is drawn in the irregular colour, and tenemos, a regular form, in the plain
            // text colour.
            Assert.Equal(profile.Theme.IrregularText, present[0].VerbColor);
            Assert.Equal(profile.Theme.Text, present[3].VerbColor);

            state.UseVoseo = false;
            // Setting the segment builds its sections afresh, which takes in the voseo change
            // above.
            profile.SelectedSegment = VerbProfileViewModel.Selection.Others;
            Assert.Equal(new[] { null, "Impersonal forms", "Imperative", "Negative imperative" }, profile.Sections.Select(s => s.Header));
            // With voseo off, the imperative row has five cells; the first person singular has no
            // imperative and shows a dash.
            Assert.Equal(new[] { "-", "ten", "tenga", "tengamos", "tengan" }, profile.Sections[2].Items.Cast<VerbProfileCellViewModel>().Select(c => c.ConjugatedVerb));

            state.UseProgressiveParadigms = true;
            // Setting the same segment again rebuilds it. With progressive paradigms on, the
            // present progressive is the fifth section.
            profile.SelectedSegment = VerbProfileViewModel.Selection.Others;
            Assert.Equal("Present progressive", profile.Sections[4].Header);
        }

        [Fact]
        public async Task ExcludedFormLeavesPracticeAndRestoredFormReturns()
        {
            var host = await TestApp.StartAsync();
            var state = host.State();
            state.PracticeOnly("tener");
            var practice = host.Tab<PracticeViewModel>();
            practice.ShowVerbProfileCommand.Execute();
            // Tengo is the first cell of the present section in the profile opened from the
            // practice card.
            var tengo = host.Top<VerbProfileViewModel>().Sections[1].Items.Cast<VerbProfileCellViewModel>().First();

            tengo.IsExcluded = true;
            host.Tab<PracticeViewModel>();
            // DrawAll lists the answers practice can still draw. With tengo excluded, the other
            // five present forms remain, compared sorted so their order does not matter.
            Assert.Equal(new[] { "tenemos", "tenéis", "tienen", "tienes", "tiene" }.OrderBy(a => a), practice.DrawAll().OrderBy(a => a));

            // Bringing the form back also resets its health to the default.
            tengo.IsExcluded = false;
            Assert.Equal((uint)VerbFormHealth.kDefault, state.HealthForVerbForm(tengo.VerbFormId).Value);
            host.Tab<PracticeViewModel>();
            Assert.Contains("tengo", practice.DrawAll());

            // A long press on the card asks first; only Yes takes the form out.
            YesNoDialogPayload dialog = null;
            practice.DialogInteraction.Requested += (sender, e) => dialog = e.Value;
            host.Tab<PracticeViewModel>();
            var card = practice.HiddenAnswer;
            practice.ExcludeVerbFormCommand.Execute();
            // Answering No leaves the same card in place.
            dialog.Callback(false);
            Assert.Equal(card, practice.HiddenAnswer);
            practice.ExcludeVerbFormCommand.Execute();
            dialog.Callback(true);
            var restarted = await TestApp.StartAsync(DataFolder);
            var drawn = ((PracticeViewModel)restarted.CurrentTab).DrawAll();
            // After Yes and a restart, five forms are left to draw and the excluded card is not
            // among them, so the exclusion was saved.
            Assert.Equal(5, drawn.Count);
            Assert.DoesNotContain(card, drawn);
        }

        [Fact]
        public async Task HistoryListsRatedFormsNewestFirst()
        {
            var host = await TestApp.StartAsync();
            var practice = (PracticeViewModel)host.CurrentTab;
            var answers = new List<string>();
            // Two cards are revealed and rated correct in turn, and their answers are kept in the
            // order they were seen.
            for (var i = 0; i < 2; i++)
            {
                answers.Add(practice.HiddenAnswer);
                practice.ShowAnswerCommand.Execute();
                practice.RateCorrectCommand.Execute();
            }

            practice.ShowHistoryCommand.Execute();
            var history = host.Top<HistoryViewModel>();
            // Today is the second section, and it lists the later rating first.
            Assert.Equal("Today", history.Sections[1].Header);
            Assert.Equal(new[] { answers[1], answers[0] }, history.Sections[1].Items.Cast<HistoryRecord>().Select(r => r.VerbForm));

            // Tapping the help row pushes the rating help, whose first interval line starts with
            // Hardest.
            history.Tap("How rating works");
            Assert.StartsWith("Hardest", host.Top<HelpRatingViewModel>().Intervals[0]);
        }

        [Fact]
        public async Task OnboardingOpensOnTheFirstStartOnly()
        {
            var host = await TestApp.StartAsync();
            // Closing the onboarding screen that the first start opens leaves nothing pushed, and
            // a restart on the same data opens none.
            host.Top<OnboardingViewModel>().CloseCommand.Execute();
            Assert.Empty(host.Screens);

            var restarted = await TestApp.StartAsync(DataFolder);
            Assert.Empty(restarted.Screens);
        }

        [Fact]
        public async Task SettingsChangePronounsRhymesAndReachSupportAndStore()
        {
            var host = await TestApp.StartAsync();
            var settings = host.Tab<SettingsViewModel>();
            // With vosotros off, vivir offers five forms, without vivís.
            settings.Cell<SwitchCellViewModel>("Use vosotros").IsOn = false;
            host.State().PracticeOnly("vivir");
            Assert.Equal(new[] { "vivimos", "viven", "vives", "vive", "vivo" }.OrderBy(a => a), host.Tab<PracticeViewModel>().DrawAll().OrderBy(a => a));

            settings = host.Tab<SettingsViewModel>();
            settings.Tap("Contact support");
            // Contact support composes a mail whose body ends with a summary of the app settings.
            Assert.EndsWith("App settings: 0/0, All, All, 1-1000", Email.Composed.Last().Body);
            // Without a mail app the composer throws, and the contact page opens in the web
            // browser instead; it is the only page opened in this test. Email is static, so the
            // finally block restores the flag.
            Email.HasMailApp = false;
            try
            {
                settings.Tap("Contact support");
            }
            finally
            {
                Email.HasMailApp = true;
            }
            Assert.StartsWith("https://valrovik.com/contact/?debugInfo=", ((MvxWebBrowserTask)host.Resolve<IMvxWebBrowserTask>()).OpenedPages.Single());

            // Cell throws InvalidOperationException when no row has the title, so a user without
            // pro has no row for rating the app.
            Assert.Throws<InvalidOperationException>(() => settings.Cell<object>("Rate in the store"));
            host.BuyPro();
            host.Tab<SettingsViewModel>().Tap("Rate in the store");
            // Once pro is bought, rating opens the store review page for the app's package name.
            Assert.Equal(AppInfo.PackageName, ((StoreReviewImplementation)CrossStoreReview.Current).OpenedPages.Last());
        }

        [Fact]
        public async Task AppearanceRecoloursAndKeepsTheChoice()
        {
            var host = await TestApp.StartAsync();
            host.Tab<SettingsViewModel>().Tap("Appearance");
            var appearance = host.Top<AppearanceViewModel>();

            // Dark applies the dark style and background at once and unselects Auto.
            appearance.Tap("Dark");
            Assert.Equal((ThemeStyle.Dark, Color.FromArgb(31, 33, 39)), (appearance.Theme.Style, appearance.Theme.Background));
            Assert.False(appearance.Cell<SingleSelectionCellViewModel>("Auto").IsSelected);

            // A restart keeps Dark. Switching back to Auto then gives the light style with a white
            // background here.
            var restarted = await TestApp.StartAsync(DataFolder);
            var theme = restarted.Resolve<Theme>();
            Assert.Equal(ThemeStyle.Dark, theme.Style);
            theme.StyleSetting = ThemeStyleSetting.Auto;
            Assert.Equal((ThemeStyle.Light, Color.FromArgb(255, 255, 255)), (theme.Style, theme.Background));
        }

        [Fact]
        public async Task ReminderIsScheduledDailyAtTheNextTimeAndCancelled()
        {
            var host = await TestApp.StartAsync();
            host.Tab<SettingsViewModel>().Tap("Reminders");
            var reminders = host.Top<RemindersViewModel>();

            // Switching the reminder on schedules a single notification at 19 o'clock, the next
            // such time within a day.
            reminders.Cell<SwitchCellViewModel>("Daily reminder").IsOn = true;
            var notifyTime = (await LocalNotificationCenter.Current.GetPendingNotificationList()).Single().Schedule.NotifyTime.Value;
            Assert.Equal(19, notifyTime.Hour);
            Assert.InRange(notifyTime, DateTime.Now, DateTime.Now.AddDays(1));
            // Only the time of day is used: the date part is dropped, and the request is replaced
            // by one at 7:30, repeated daily and due within the next day. At 20:00 it falls on
            // 7:30 tomorrow; at 6:00 on 7:30 today.
            reminders.Cell<TimeInputCellViewModel>("Time").Value = new DateTime(2000, 1, 1, 7, 30, 0);

            var request = (await LocalNotificationCenter.Current.GetPendingNotificationList()).Single();
            notifyTime = request.Schedule.NotifyTime.Value;
            Assert.Equal((7, 30, NotificationRepeat.Daily), (notifyTime.Hour, notifyTime.Minute, request.Schedule.RepeatType));
            Assert.InRange(notifyTime, DateTime.Now, DateTime.Now.AddDays(1));

            // Switching the reminder off cancels every pending notification.
            reminders.Cell<SwitchCellViewModel>("Daily reminder").IsOn = false;
            Assert.Empty(await LocalNotificationCenter.Current.GetPendingNotificationList());
        }

        [Fact]
        public async Task ParadigmSwitchesKeepOneOnAndLockUnpurchasedTenses()
        {
            var host = await TestApp.StartAsync();
            host.Tab<SettingsViewModel>().Tap("Tenses");
            var paradigms = host.Top<ParadigmsViewModel>();
            // With four tenses off, only Present stays on. Its switch is locked so that one stays
            // on, while Future, though off, can still be turned on.
            foreach (var name in new[] { "Preterite", "Imperfect", "Conditional", "Future" })
            {
                paradigms.Cell<SwitchCellViewModel>(name).IsOn = false;
            }
            Assert.False(paradigms.Cell<SwitchCellViewModel>("Present").InputEnabled);
            Assert.True(paradigms.Cell<SwitchCellViewModel>("Future").InputEnabled);

            // Spanish names and progressive tenses together add a section titled Progresivo.
            paradigms.Cell<SwitchCellViewModel>("Spanish tense names").IsOn = true;
            paradigms.Cell<SwitchCellViewModel>("Progressive tenses").IsOn = true;
            Assert.Contains("Progresivo", paradigms.Sections.Select(s => s.Header));
            // Without pro the present subjunctive is locked, so tapping it opens the pro tab.
            paradigms.Tap("Presente de subjuntivo");
            Assert.IsType<ProViewModel>(host.CurrentTab);
        }

        [Fact]
        public async Task FiltersKeepOneOnCheckTheRangeAndSwitchAllVerbs()
        {
            var host = await TestApp.StartAsync();
            var state = host.State();
            host.Tab<SettingsViewModel>().Tap("Filters");
            var filters = host.Top<FiltersViewModel>();
            // Once -ar and -er are off, -ir is the last ending left and its switch is locked,
            // while -ar can be turned on again. Irregular stays switchable although Regular is
            // off.
            filters.Cell<SwitchCellViewModel>("-ar").IsOn = false;
            filters.Cell<SwitchCellViewModel>("-er").IsOn = false;
            filters.Cell<SwitchCellViewModel>("Regular").IsOn = false;
            Assert.Equal((false, true, EndingType.Ir), (filters.Cell<SwitchCellViewModel>("-ir").InputEnabled, filters.Cell<SwitchCellViewModel>("-ar").InputEnabled, state.EnabledEndings));
            Assert.True(filters.Cell<SwitchCellViewModel>("Irregular").InputEnabled);

            // A start of 999 is not taken, and the start stays 1. A start of 500 is taken, but an
            // end of 400, below that start, is not, so the range reads 500 to 1000.
            filters.Cell<InputCellViewModel>("From").Value = 999;
            Assert.Equal(1, state.PracticeRangeStart);
            filters.Cell<InputCellViewModel>("From").Value = 500;
            filters.Cell<InputCellViewModel>("To").Value = 400;
            Assert.Equal((500, 1000), (state.PracticeRangeStart, state.PracticeRangeEnd));

            YesNoDialogPayload dialog = null;
            OkAlertPayload alert = null;
            filters.DialogInteraction.Requested += (sender, e) => dialog = e.Value;
            filters.AlertInteraction.Requested += (sender, e) => alert = e.Value;
            // Disabling all asks first and counts the 15 verbs, and Yes disables them all. A
            // second tap only alerts that all are already disabled. Enabling all with Yes brings
            // the count back to 0.
            filters.Tap("Disable all verbs");
            Assert.Equal("15 verbs will be left out of practice.", dialog.Description);
            dialog.Callback(true);
            Assert.Equal(15, state.DisabledVerbCount());
            filters.Tap("Disable all verbs");
            Assert.Equal("All verbs are already disabled", alert.Title);
            filters.Tap("Enable all verbs");
            dialog.Callback(true);
            Assert.Equal(0, state.DisabledVerbCount());
        }

        [Fact]
        public async Task InfinitiveModeAndTranslationLanguageAreKept()
        {
            var host = await TestApp.StartAsync();
            host.Tab<SettingsViewModel>().Tap("Infinitives");
            var infinitives = host.Top<InfinitivesViewModel>();

            // Translation only sets EnglishOnly and disables the switch for pronouncing Spanish
            // infinitives.
            infinitives.Tap("Translation only");
            Assert.Equal(InfinitivesInPractice.EnglishOnly, host.State().InfinitivesInPractice);
            Assert.False(infinitives.Cell<SwitchCellViewModel>("Pronounce Spanish infinitives").InputEnabled);

            // Choosing Deutsch changes the translations at once, so tener becomes haben.
            infinitives.Tap("Translation language");
            host.Top<LanguageViewModel>().Tap("Deutsch");
            Assert.Equal("haben", host.State().SelectVerbs().Single(v => v.Spanish == "tener").Translation);

            // A restart keeps both the language and the infinitive mode.
            var restarted = (await TestApp.StartAsync(DataFolder)).State();
            Assert.Equal("haben", restarted.SelectVerbs().Single(v => v.Spanish == "tener").Translation);
            Assert.Equal(InfinitivesInPractice.EnglishOnly, restarted.InfinitivesInPractice);
        }

        [Fact]
        public async Task AnswerSettingsAndResetOfRatingsAndHistory()
        {
            var host = await TestApp.StartAsync();
            var practice = (PracticeViewModel)host.CurrentTab;
            var formId = host.State().Queues.CurrentVerbFormId;
            // One incorrect rating gives the reset below a changed health and a history record to
            // clear.
            practice.ShowAnswerCommand.Execute();
            practice.RateIncorrectCommand.Execute();
            host.Tab<SettingsViewModel>().Tap("Answers");
            var answers = host.Top<AnswersViewModel>();

            // A goal of 3 is not taken, and the goal reads 5.
            answers.Cell<InputCellViewModel>("Daily goal").Value = 3;
            Assert.Equal(5, host.State().DailyGoal);
            // Letter highlighting can only be switched once typed answers are on.
            Assert.False(answers.Cell<SwitchCellViewModel>("Highlight typed letters").InputEnabled);
            answers.Cell<SwitchCellViewModel>("Type answers").IsOn = true;
            Assert.True(answers.Cell<SwitchCellViewModel>("Highlight typed letters").InputEnabled);

            YesNoDialogPayload dialog = null;
            answers.DialogInteraction.Requested += (sender, e) => dialog = e.Value;
            // After Yes the history is empty and the rated form's health is back at the default.
            answers.Tap("Reset ratings and history");
            dialog.Callback(true);
            Assert.Empty(host.State().SelectPracticeHistory());
            Assert.Equal((uint)VerbFormHealth.kDefault, host.State().HealthForVerbForm(formId).Value);
        }
    }
}
