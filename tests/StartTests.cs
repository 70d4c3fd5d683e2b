/*
 * Starts the app through TestApp and checks tab order, the seeded verb list, saved settings and
 * Pro status across restarts; restarts pass the HOME folder instead of a fresh temporary one.
 */
using System.Linq;
using System.Threading.Tasks;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using Xamarin.Essentials;
using Xunit;

namespace TorriVo.Tests
{
    public class StartTests
    {
        [Fact]
        public async Task AppStartsWithTabsInOrder()
        {
            var host = await TestApp.StartAsync();

            // Practice, the first tab, is expected to be current after start.
            Assert.Equal(new[] { "Practice", "Rhymes", "Pro", "Verbs", "Settings" }, host.Root.Tabs.Select(t => t.TabName));
            Assert.IsType<PracticeViewModel>(host.CurrentTab);
        }

        [Fact]
        public async Task FreshStartLoadsVerbsAndSecondStartKeepsData()
        {
            var host = await TestApp.StartAsync();
            var state = host.State();
            var verbs = state.SelectVerbs();

            Assert.Equal(15, verbs.Count);
            Assert.False(state.IsProVersion);
            Assert.Null(verbs.Single(v => v.Spanish == "hablar").Irregularity);
            var tener = verbs.Single(v => v.Spanish == "tener");
            // Irregularity depends on pronoun: tener is irregular for yo (tengo) but regular for
            // nosotros (tenemos).
            Assert.False(tener.IsRegular(Paradigm.Get("indicative_present"), PronounType.Yo));
            Assert.True(tener.IsRegular(Paradigm.Get("indicative_present"), PronounType.Nosotros));
            Assert.Equal("to have", tener.Translation);

            state.EnableVerb(tener, false);
            state.UseVoseo = false;
            var restarted = (await TestApp.StartAsync(System.Environment.GetEnvironmentVariable("HOME"))).State();

            // The verb is found again by Id in the restarted State, so only its saved enabled flag
            // is checked.
            Assert.False(restarted.VerbIsEnabled(restarted.VerbForId(tener.Id)));
            Assert.False(restarted.UseVoseo);
        }

        [Fact]
        public async Task ProIsNotRestoredFromAnotherDevicesHash()
        {
            var host = await TestApp.StartAsync();
            // A hash made from a different device name must not restore Pro, though the Pro tab
            // still shows.
            Preferences.Set("IsProVersion", ("Other" + "Phone").GetSha256Hash());

            var restarted = await TestApp.StartAsync(System.Environment.GetEnvironmentVariable("HOME"));

            Assert.False(restarted.State().IsProVersion);
            Assert.Contains(restarted.Root.Tabs, t => t is ProViewModel);
        }
    }
}
