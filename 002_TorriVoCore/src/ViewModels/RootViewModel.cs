/*
 * Roots the app's bottom tab bar. It builds the tab view models, opens onboarding on the first
 * appearance, and navigates to a tab when the bottom navigation reports a tab id. The tabs are
 * Practice, Rhymes, Pro (only when State is not the pro version), Verbs and Settings, so the pro
 * tab sits at index 2 when present.
 */
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace TorriVo.Core.ViewModels
{
    public class RootViewModel : MvxNavigationViewModel
    {
        public State State { get; }
        public Theme Theme { get; }
        public IMvxCommand<string> BottomNavigationItemSelectedCommand { get; private set; }

        /// <summary>
        /// The new modifier hides the base member with a public property that returns the same
        /// navigation service.
        /// </summary>
        public new IMvxNavigationService NavigationService => base.NavigationService;

        private List<TabViewModel> _tabs;
        public List<TabViewModel> Tabs
        {
            get { return _tabs; }
            set
            {
                SetProperty(ref _tabs, value);
            }
        }
        public bool ProTabWasRemoved
        {
            get
            {
                // Four tabs means the pro tab was never added.
                if (Tabs.Count == 4)
                {
                    return true; // free version doesn't have the pro tab
                }
                // A pro version still holding five tabs has the pro tab at index 2; reading this
                // property removes it from the list in place and returns true.
                if (State.IsProVersion && Tabs.Count == 5)
                {
                    Tabs.RemoveAt(2); // remove pro tab
                    return true;
                }
                return false;
            }
        }

        public RootViewModel(ILoggerFactory logFactory, IMvxNavigationService navigationService, State state, Theme theme) : base(logFactory, navigationService)
        {
            State = state;
            Theme = theme;
            BottomNavigationItemSelectedCommand = new MvxCommand<string>(BottomNavigationItemSelected);

            var tabs = new List<TabViewModel>
            {
                Mvx.IoCProvider.IoCConstruct<PracticeViewModel>(),
                Mvx.IoCProvider.IoCConstruct<RhymesViewModel>(),
            };
            if (!state.IsProVersion)
            {
                tabs.Add(Mvx.IoCProvider.IoCConstruct<ProViewModel>());
            }
            tabs.Add(Mvx.IoCProvider.IoCConstruct<VerbsViewModel>());
            tabs.Add(Mvx.IoCProvider.IoCConstruct<SettingsViewModel>());
            Tabs = tabs;
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            // launch onboarding if this is the first time
            if (State.OnboardingLaunchCounter == 0)
            {
                // The counter is raised before navigating, so onboarding opens only while the
                // counter is still 0.
                State.OnboardingLaunchCounter += 1;
                NavigationService.Navigate<OnboardingViewModel>();
            }
        }

        public int TabIndexForViewModel(System.Type type)
        {
            // Returns the position of the first tab of exactly that type, or Tabs.Count when none
            // matches. Example: VerbsViewModel gives 3 with a pro tab and 2 without.
            var index = 0;
            foreach (var tab in Tabs)
            {
                if (type == tab.GetType())
                {
                    break;
                }
                index++;
            }
            return index;
        }

        private void BottomNavigationItemSelected(string tabId)
        {
            foreach (var tab in Tabs)
            {
                // Only the first tab with a matching id is navigated to; an unknown id does
                // nothing.
                if (tabId == tab.TabId)
                {
                    NavigationService.Navigate(tab);
                    break;
                }
            }
        }
    }
}
