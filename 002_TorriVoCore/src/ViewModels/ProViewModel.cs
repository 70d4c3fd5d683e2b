/*
 * Drives the Pro upgrade tab. Labels come from Tools.GetText, the price hint loads from the
 * billing service each time the view appears, and two commands run the purchase and restore flows.
 * Either flow unlocks only on PurchaseResult.Purchased. Unlocking saves through the shared State
 * and announces IsProVersion and Title, so bound views switch to the thank-you title.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Commands;

namespace TorriVo.Core.ViewModels
{
    /// <summary>
    /// Pro tab for free users: buys or restores the upgrade through the billing service; only a
    /// purchase the store reports unlocks it.
    /// </summary>
    public class ProViewModel : TabViewModel
    {
        public static readonly string Id = "tab_pro";

        private readonly State _state;
        private readonly IInAppBillingService _billingService;
        private string _priceHint = string.Empty;

        public string Title => Tools.GetText(this, IsProVersion ? "thanksTitle" : "featureTitle");
        public string Features => Tools.GetText(this, "features");
        public string BuyBtnLabel => Tools.GetText(this, "buyBtn");
        public string RestoreBtnLabel => Tools.GetText(this, "restoreBtn");

        public string PriceHint
        {
            get => _priceHint;
            private set => SetProperty(ref _priceHint, value);
        }

        /// <summary>
        /// Read from State on each access; within this class only Unlock raises its change
        /// notification.
        /// </summary>
        public bool IsProVersion => _state.IsProVersion;

        public IMvxCommand BuyProCommand { get; }
        public IMvxCommand RestorePurchaseCommand { get; }

        public event EventHandler RestorePurchaseFailed;

        public ProViewModel(State state, Theme theme, IInAppBillingService billingService) : base(Id, theme)
        {
            _state = state;
            _billingService = billingService;

            BuyProCommand = new MvxCommand(async () => await BuyProAsync());
            RestorePurchaseCommand = new MvxCommand(async () => await RestorePurchaseAsync());
        }

        /// <summary>
        /// This is async void because the base method returns void: the price arrives after the
        /// method has returned, and the PriceHint setter raises the change at that point.
        /// </summary>
        public override async void ViewAppearing()
        {
            base.ViewAppearing();

            // The price is shown only where the store gives one.
            var product = await _billingService.FetchProductInfoAsync();
            PriceHint = product == null ? string.Empty : string.Format(Tools.GetText(this, "hint.price"), product.LocalizedPrice);
        }

        private async Task BuyProAsync()
        {
            var result = await _billingService.PurchaseItemAsync();
            // Any other result is dropped without notice, whereas a failed restore raises
            // RestorePurchaseFailed.
            if (result == PurchaseResult.Purchased)
            {
                Unlock();
            }
        }

        private async Task RestorePurchaseAsync()
        {
            var result = await _billingService.WasItemPurchasedAsync();
            if (result == PurchaseResult.Purchased)
            {
                Unlock();
            }
            else
            {
                RestorePurchaseFailed?.Invoke(this, EventArgs.Empty);
            }
        }

        private void Unlock()
        {
            // Saving first means handlers of the notifications raised below already read the
            // unlocked state through IsProVersion and Title.
            _state.SaveProPurchase();
            RaisePropertyChanged(nameof(IsProVersion));
            RaisePropertyChanged(nameof(Title));
        }
    }
}
