using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TorriVo.Core.ViewModels;

namespace TorriVo.Example
{
    /// <summary>
    /// Starts the app over its data folder (the first argument, else ~/.local/share/TorriVo) and
    /// prints what the first screens show. A second run keeps the first run's settings and data.
    /// </summary>
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var dataFolder = args.Length > 0 ? Path.GetFullPath(args[0])
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TorriVo");
            var host = await ConsoleHost.StartAsync(dataFolder);

            Console.WriteLine("Data folder: " + dataFolder);
            Console.WriteLine("Tabs: " + string.Join(" | ", host.Root.Tabs.Select(tab => tab.TabName)));
            if (host.Screens.LastOrDefault() is OnboardingViewModel onboarding)
            {
                Console.WriteLine("Onboarding: " + onboarding.Title + " - " + onboarding.Description);
            }

            var practice = (PracticeViewModel)host.CurrentTab;
            Console.WriteLine("Practice card:");
            Console.WriteLine("  verb:        " + practice.VerbName);
            Console.WriteLine("  translation: " + practice.VerbTranslation);
            Console.WriteLine("  pronoun:     " + practice.Pronoun);
            Console.WriteLine("  tense:       " + practice.TenseName);
            Console.WriteLine("  mood:        " + practice.MoodName);
            Console.WriteLine("  " + practice.TapHint + " (" + practice.ProgressName + " " + practice.ProgressText + ")");
        }
    }
}
