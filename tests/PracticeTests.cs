/*
 * Drives the practice tab of an app started by TestApp.StartAsync and checks both what the card
 * shows and what the rating writes into the shared state. The tests cover several paths: a card is
 * revealed and rated; filters empty the practice pool, and the alert leads to settings; typed
 * answers for one verb are checked, coloured and hinted; and the infinitive setting changes the
 * names on the card. After a state change, a test switches to the rhymes tab and back so that the
 * practice tab loads again.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using Xunit;

namespace TorriVo.Tests
{
    public class PracticeTests
    {
        [Fact]
        public async Task ACardIsRevealedAndRated()
        {
            var host = await TestApp.StartAsync();
            var state = host.State();
            var practice = (PracticeViewModel)host.CurrentTab;
            var formId = state.Queues.CurrentVerbFormId;
            // The current form id is split into verb, mood, tense, perfect flag and pronoun. The
            // expected name and hidden answer are then built from that verb's own conjugation.
            var (verbId, mood, tense, isPerfect, pronoun) = Conjugation.PropertiesFromId(formId);
            var verb = state.VerbForId(verbId);

            Assert.Equal(verb.Spanish, practice.VerbName);
            Assert.Equal(verb.GetConjugation(mood, tense, isPerfect).VerbFormForPronoun(pronoun), practice.HiddenAnswer);
            Assert.Equal(string.Empty, practice.Answer);

            practice.ShowAnswerCommand.Execute();
            Assert.Equal(practice.HiddenAnswer, practice.Answer);
            Assert.True(practice.RateIconsAreVisible);

            practice.RateCorrectCommand.Execute();
            // A correct rating takes the health one below the default. The single history record
            // shows the same step as 5 to 4.
            Assert.Equal(VerbFormHealth.kDefault - 1, (int)state.HealthForVerbForm(formId).Value);
            var record = Assert.Single(state.SelectPracticeHistory());
            Assert.Equal((formId, 5u, 4u), (record.VerbFormId, record.OldHealth, record.NewHealth));
            Assert.Equal("1/100", practice.ProgressText);

            // A tap on a rate button's area before the answer shows only reveals it.
            var nextId = state.Queues.CurrentVerbFormId;
            // This first tap only reveals the next card's answer, so the history still holds one
            // record.
            practice.RateIncorrectCommand.Execute();
            Assert.Equal(practice.HiddenAnswer, practice.Answer);
            Assert.Single(state.SelectPracticeHistory());
            practice.RateIncorrectCommand.Execute();
            // Now the tap rates the card: an incorrect answer puts the health one above the
            // default, the opposite way from a correct one.
            Assert.Equal(VerbFormHealth.kDefault + 1, (int)state.HealthForVerbForm(nextId).Value);
        }

        [Fact]
        public async Task NoVerbsAlertNamesTheFilterAndLeadsToSettings()
        {
            var host = await TestApp.StartAsync();
            var state = host.State();
            state.EnableEnding(EndingType.All, false);
            OkAlertPayload alert = null;
            var practice = host.Tab<PracticeViewModel>();
            practice.AlertInteraction.Requested += (sender, e) => alert = e.Value;
            // Leaving for the rhymes tab and coming back makes the practice tab load again. That
            // raises the alert caught by the handler above.
            host.Tab<RhymesViewModel>();

            host.Tab<PracticeViewModel>();

            Assert.Equal(string.Empty, practice.HiddenAnswer);
            Assert.Equal("There is nothing to practise. All verb endings are switched off in the filters.", alert.Description);
            alert.Callback();
            Assert.IsType<SettingsViewModel>(host.CurrentTab);

            state.EnableEnding(EndingType.All, true);
            state.PracticeRangeStart = 500;
            host.Tab<PracticeViewModel>();
            // Endings are back on, but a range that starts at 500 leaves no verb, so the alert now
            // ends with that reason instead.
            Assert.EndsWith("No verb lies in the chosen frequency range.", alert.Description);
        }

        [Fact]
        public async Task TypedAnswersAreCheckedColouredAndHinted()
        {
            var host = await TestApp.StartAsync();
            host.State().PracticeOnly("oír");
            var practice = host.Tab<PracticeViewModel>();
            // Each null typed answer moves on to another card of oír. The loop runs until the card
            // asks for oímos, which gives the checks below a known answer.
            while (practice.HiddenAnswer != "oímos")
            {
                practice.RateTypedAnswer(null);
            }

            // Surrounding spaces and letter case are ignored, but a missing accent makes the
            // answer wrong.
            Assert.True(practice.TypedAnswerIsCorrect(" Oímos "));
            Assert.False(practice.TypedAnswerIsCorrect("oimos"));
            // Against oímos, the typed letters o i a o s x give: o right; i, where í is needed,
            // Missing; a in place of m, wrong; o and s right; and the extra x wrong.
            Assert.Equal(new List<TypedAnswerColor> { TypedAnswerColor.Correct, TypedAnswerColor.Missing, TypedAnswerColor.Incorrect, TypedAnswerColor.Correct, TypedAnswerColor.Correct, TypedAnswerColor.Incorrect },
                practice.ColorsForTypedAnswer("oiaosx"));
            // The hint for oi corrects it to oí without going further, while the right prefix oím
            // is given one more letter, oímo.
            Assert.Equal("oí", practice.GetTypingHint("oi"));
            Assert.Equal("oímo", practice.GetTypingHint("oím"));
            practice.UpdateTypedAnswerHint(string.Empty);
            Assert.Equal("Tap the line to type the answer", practice.TapHint);

            host.State().HighlightTypedAnswers = false;
            Assert.Null(practice.ColorsForTypedAnswer("oi"));
        }

        [Fact]
        public async Task InfinitivesShowAsChosen()
        {
            var host = await TestApp.StartAsync();
            var state = host.State();
            state.PracticeOnly("hablar");
            var practice = host.Tab<PracticeViewModel>();
            Assert.Equal(("hablar", "to speak"), (practice.VerbName, practice.VerbTranslation));

            state.InfinitivesInPractice = InfinitivesInPractice.EnglishOnly;
            host.Tab<RhymesViewModel>();
            host.Tab<PracticeViewModel>();
            // English only moves the translation onto the name line and leaves the translation
            // line empty.
            Assert.Equal(("to speak", ""), (practice.VerbName, practice.VerbTranslation));

            state.InfinitivesInPractice = InfinitivesInPractice.SpanishOnly;
            state.UseSpanishParadigmNames = true;
            host.Tab<RhymesViewModel>();
            host.Tab<PracticeViewModel>();
            Assert.Equal(("hablar", "", "Presente", "Indicativo"), (practice.VerbName, practice.VerbTranslation, practice.TenseName, practice.MoodName));
        }
    }
}
