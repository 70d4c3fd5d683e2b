/*
 * Exposes the localized title, description and continue-button label for an onboarding screen,
 * each fetched by key through Tools.GetText, and offers a command that closes this view model
 * through the navigation service.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace TorriVo.Core.ViewModels
{
    public class OnboardingViewModel : ThemedViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        public string Title => Tools.GetText(this, "title");
        public string Description => Tools.GetText(this, "description");
        public string ContinueBtnLabel => Tools.GetText(this, "continueBtn");
        public IMvxCommand CloseCommand { get; }

        public OnboardingViewModel(IMvxNavigationService navigationService, Theme theme) : base(theme)
        {
            _navigationService = navigationService;
            CloseCommand = new MvxCommand(CloseOnboarding);
        }

        private void CloseOnboarding()
        {
            _navigationService.Close(this);
        }
    }
}
