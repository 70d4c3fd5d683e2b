using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.InAppBilling;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using TorriVo.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorriVo.Tests
{
    /// <summary>
    /// Starts the app as the example does, each time over a new empty data folder unless one is
    /// given, and moves through it as a user would.
    /// </summary>
    public static class TestApp
    {
        public static Task<ConsoleHost> StartAsync(string dataFolder = null) =>
            ConsoleHost.StartAsync(dataFolder ?? Directory.CreateTempSubdirectory("torrivo").FullName);

        public static State State(this ConsoleHost host) => host.Resolve<State>();

        public static T Tab<T>(this ConsoleHost host) where T : TabViewModel
        {
            var tab = host.Root.Tabs.OfType<T>().Single();
            host.Root.BottomNavigationItemSelectedCommand.Execute(tab.TabId);
            return tab;
        }

        public static T Top<T>(this ConsoleHost host) => (T)host.Screens.Last();

        /// <summary>
        /// Opens a row of a screen's table by its label, as a tap would.
        /// </summary>
        public static void Tap(this ITableViewModel screen, string label) =>
            screen.OnCellSelectionCommand.Execute(Cell<object>(screen, label));

        public static T Cell<T>(this ITableViewModel screen, string label)
        {
            var sections = (System.Collections.Generic.List<SectionViewModel>)screen.GetType().GetProperty("Sections").GetValue(screen);
            return sections.SelectMany(s => s.Items).OfType<T>()
                .Single(item => item.GetType().GetProperty("Label")?.GetValue(item) as string == label);
        }

        /// <summary>
        /// The store reports the upgrade paid for only for this purchase.
        /// </summary>
        public static void BuyPro(this ConsoleHost host)
        {
            var billing = (InAppBillingImplementation)CrossInAppBilling.Current;
            billing.ReportPurchaseOf("pro");
            try
            {
                host.Tab<ProViewModel>().BuyProCommand.Execute();
            }
            finally
            {
                billing.ReportPurchaseOf(null);
            }
        }

        /// <summary>
        /// Every answer practice serves until nothing is left, without rating.
        /// </summary>
        public static HashSet<string> DrawAll(this PracticeViewModel practice)
        {
            var answers = new HashSet<string>();
            while (practice.HiddenAnswer.Length > 0 && answers.Add(practice.HiddenAnswer))
            {
                practice.RateTypedAnswer(null);
            }
            return answers;
        }

        /// <summary>
        /// Practice narrowed to one verb's present indicative.
        /// </summary>
        public static void PracticeOnly(this State state, string spanish)
        {
            foreach (var paradigm in Paradigm.ValidParadigms())
            {
                state.EnableParadigm(paradigm, paradigm.Key == "indicative_present");
            }
            state.DisableAllVerbs();
            state.EnableVerb(state.SelectVerbs().Single(v => v.Spanish == spanish), true);
        }
    }
}
