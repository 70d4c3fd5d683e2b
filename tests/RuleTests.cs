/*
 * Checks three rules: an old imperative preference carries over to the affirmative imperative
 * paradigm, and its key is removed; a verb profile opened from a progressive card starts on the
 * Others segment; and gerund and participle regularity are classified per verb.
 */
using System.Linq;
using System.Threading.Tasks;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using Xamarin.Essentials;
using Xunit;

namespace TorriVo.Tests
{
    /// <summary>
    /// Rules the screens rest on, where a slip gave a wrong result.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public async Task OldImperativeChoiceMovesToTheAffirmativeImperative()
        {
            var state = (await TestApp.StartAsync()).State();
            // The old key is written after start, so the move has to happen when the paradigm is
            // read, not only at start.
            Preferences.Set("paradigm_imperative", true);

            Assert.True(state.ParadigmIsEnabled(Paradigm.Get(MoodType.Imperative, TenseType.None, false)));
            Assert.False(Preferences.ContainsKey("paradigm_imperative"));
        }

        [Fact]
        public async Task ProfileOpenedOnAProgressiveFormShowsTheOthersTab()
        {
            var host = await TestApp.StartAsync();
            host.BuyPro();
            var state = host.State();
            state.PracticeOnly("hablar");
            state.UseProgressiveParadigms = true;
            // With the indicative present off and the progressive present on, the only card is a
            // progressive one.
            state.EnableParadigm(Paradigm.Get("indicative_present"), false);
            state.EnableParadigm(Paradigm.Get("progressive_present"), true);
            var practice = host.Tab<PracticeViewModel>();
            Assert.Equal("Progressive", practice.MoodName);

            practice.ShowVerbProfileCommand.Execute();

            Assert.Equal(VerbProfileViewModel.Selection.Others, host.Top<VerbProfileViewModel>().SelectedSegment);
        }

        [Fact]
        public async Task ImpersonalFormsOfVerbsAreClassified()
        {
            var verbs = (await TestApp.StartAsync()).State().SelectVerbs();
            var quejarse = verbs.Single(v => v.Spanish == "quejarse");
            var leer = verbs.Single(v => v.Spanish == "leer");

            Assert.True(quejarse.GerundIsRegular && quejarse.ParticipleIsRegular);
            // leer changes only its spelling in both forms (leyendo, leído), and hacer has the
            // irregular participle hecho.
            Assert.Equal((RegularityType.Orthography, RegularityType.Orthography), (leer.GerundRegularity(), leer.ParticipleRegularity()));
            Assert.Equal(RegularityType.Irregular, verbs.Single(v => v.Spanish == "hacer").ParticipleRegularity());
        }
    }
}
