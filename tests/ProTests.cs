/*
 * Checks that only a purchase paid in the billing store makes the user pro. A buy the store leaves
 * unpaid changes nothing. A paid one unlocks pro, removes the pro tab and survives a restart.
 * Restoring fails until the store holds a purchase.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using Plugin.InAppBilling;
using TorriVo.Core.ViewModels;
using Xunit;

namespace TorriVo.Tests
{
    public class ProTests
    {
        [Fact]
        public async Task OnlyAPaidPurchaseMakesTheUserPro()
        {
            var host = await TestApp.StartAsync();
            var pro = host.Tab<ProViewModel>();

            // No product is payable yet, so PurchaseAsync gives null and the view model stays on
            // the free version.
            pro.BuyProCommand.Execute();
            Assert.False(pro.IsProVersion);
            Assert.False(host.Root.ProTabWasRemoved);
            Assert.Equal("Go Pro", pro.Title);

            host.BuyPro();

            Assert.True(pro.IsProVersion);
            await host.Resolve<IMvxNavigationService>().ChangePresentation(new ActivateTabHint(typeof(SettingsViewModel)));
            Assert.DoesNotContain(host.Root.Tabs, t => t is ProViewModel);
            host.State().PracticeOnly("bailar");
            Assert.Equal("bailar", host.Tab<PracticeViewModel>().VerbName);
            // A second app started on the same data folder reads the pro flag back.
            Assert.True((await TestApp.StartAsync(Environment.GetEnvironmentVariable("HOME"))).State().IsProVersion);
        }

        [Fact]
        public async Task RestoreFailsWithNothingPurchasedAndUnlocksAPurchaseTheStoreHolds()
        {
            var host = await TestApp.StartAsync();
            var pro = host.Tab<ProViewModel>();
            var failed = false;
            pro.RestorePurchaseFailed += (sender, e) => failed = true;

            pro.RestorePurchaseCommand.Execute();

            Assert.True(failed);
            Assert.False(pro.IsProVersion);

            var billing = (InAppBillingImplementation)CrossInAppBilling.Current;
            // CrossInAppBilling.Current is one static instance shared by every test. It is made to
            // pay for pro here, and the finally block resets it to pay for nothing.
            billing.ReportPurchaseOf("pro");
            try
            {
                // The purchase is made straight on the store, not through the view model, so only
                // the restore below can unlock pro.
                await billing.PurchaseAsync("pro", ItemType.InAppPurchase);
                pro.RestorePurchaseCommand.Execute();
            }
            finally
            {
                billing.ReportPurchaseOf(null);
            }
            Assert.True(pro.IsProVersion);
        }
    }
}
