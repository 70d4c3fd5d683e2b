/*
 * Checks, buys and verifies one in-app product with id "pro" through the cross-platform billing
 * plugin. Each public method clears LastExceptionMessage, connects, makes its store requests and
 * disconnects in a finally block that also runs on early returns. Failures never propagate.
 * Purchase exceptions become user-facing text via OnPurchaseException, other exceptions keep their
 * own message, and the method returns null or NotPurchased. Callers read LastExceptionMessage
 * after awaiting, and all calls share that one property.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.InAppBilling;

namespace TorriVo.Core
{
    public class InAppBillingService : IInAppBillingService
    {
        /// <summary>
        /// Used for the product lookup, for the purchase and for matching an owned purchase.
        /// </summary>
        private const string _kProId = "pro";

        /// <summary>
        /// Reset at the start of every call and set only in catch blocks. A NotPurchased or null
        /// result with no message therefore means the store was unreachable or reported no
        /// purchase, not that an exception occurred.
        /// </summary>
        public string LastExceptionMessage { get; private set; }

        public async Task<InAppBillingProduct> FetchProductInfoAsync()
        {
            var billing = CrossInAppBilling.Current;

            LastExceptionMessage = null;

            try
            {
                var connected = await billing.ConnectAsync();
                // Connection refused: returns null without setting a message.
                if (!connected)
                {
                    return null;
                }

                var productInfo = await billing.GetProductInfoAsync(ItemType.InAppPurchase, _kProId);
                // First product the store returned for the id, or null if the list is empty.
                return productInfo.FirstOrDefault();
            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                OnPurchaseException(purchaseEx);
            }
            catch (Exception ex)
            {
                //Something else has gone wrong, log it
                Dlog.Error("Issue connecting: " + ex);
                LastExceptionMessage = ex.Message;
            }
            finally
            {
                // Runs on every path, including the early returns inside try.
                await billing.DisconnectAsync();
            }

            // Reached only after one of the catch blocks handled an exception.
            return null;
        }

        public async Task<PurchaseResult> PurchaseItemAsync()
        {
            var billing = CrossInAppBilling.Current;

            LastExceptionMessage = null;

            try
            {
                var connected = await billing.ConnectAsync();
                if (!connected)
                {
                    return PurchaseResult.NotPurchased;
                }

                //try to purchase item
                var purchase = await billing.PurchaseAsync(_kProId, ItemType.InAppPurchase);
                if (purchase == null)
                {
                    //Not purchased, this can also mean that the user has canceled
                    return PurchaseResult.NotPurchased;
                }
                else if (purchase.State == PurchaseState.Purchased)
                {
                    // Android requires all purchases be consumed or acknowledged, or they will be refunded automatically
                    if (Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.Android)
                    {
                        //NOTE: Android MUST consume purchases, this can be done with billing.FinalizePurchaseAsync(transaction.PurchaseToken) 
                        if (purchase.IsAcknowledged != null && purchase.IsAcknowledged == true)
                        {
                            // will treat acknowledged as purchased as the item could already have been acknowledged
                            return PurchaseResult.Purchased;
                        }

                        // Acknowledges the purchase; the first result's Item2 flag decides the
                        // outcome, so a failed acknowledgment reports NotPurchased.
                        var acknowledged = await billing.FinalizePurchaseAsync(purchase.PurchaseToken);
                        return acknowledged.FirstOrDefault().Item2 ? PurchaseResult.Purchased : PurchaseResult.NotPurchased;
                    }
                    else
                    {
                        // Non-Android platforms skip the acknowledgment step and count the
                        // Purchased state as final.
                        return PurchaseResult.Purchased;
                    }
                }
                else if (purchase.State == PurchaseState.PaymentPending)
                {
                    // Pending payments get their own result so callers can tell them apart from a
                    // failure.
                    return PurchaseResult.Pending;
                }
            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                OnPurchaseException(purchaseEx);
            }
            catch (Exception ex)
            {
                //Something else has gone wrong, log it
                Dlog.Error("Issue connecting: " + ex);
                LastExceptionMessage = ex.Message;
            }
            finally
            {
                await billing.DisconnectAsync();
            }

            // Reached for purchase states other than Purchased or PaymentPending, and after any
            // caught exception.
            return PurchaseResult.NotPurchased;
        }

        /// <summary>
        /// Restores ownership by searching the account's existing in-app purchases for the "pro"
        /// product. Restored counts the same as Purchased, and the Android acknowledgment step
        /// mirrors PurchaseItemAsync.
        /// </summary>
        public async Task<PurchaseResult> WasItemPurchasedAsync()
        {
            var billing = CrossInAppBilling.Current;

            LastExceptionMessage = null;

            try
            {
                var connected = await billing.ConnectAsync();
                if (!connected)
                {
                    return PurchaseResult.NotPurchased;
                }

                //check purchases
                var purchases = await billing.GetPurchasesAsync(ItemType.InAppPurchase);

                //check for null just in case
                var purchase = purchases?.FirstOrDefault(p => p.ProductId == _kProId);
                if (purchase == null)
                {
                    return PurchaseResult.NotPurchased;
                }
                else if (purchase.State == PurchaseState.Purchased || purchase.State == PurchaseState.Restored)
                {
                    // Android requires all purchases be consumed or acknowledged, or they will be refunded automatically
                    if (Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.Android)
                    {
                        //NOTE: Android MUST consume purchases, this can be done with billing.FinalizePurchaseAsync(transaction.PurchaseToken) 
                        if (purchase.IsAcknowledged != null && purchase.IsAcknowledged == true)
                        {
                            // will treat acknowledged as purchased as the item could already have been acknowledged
                            return PurchaseResult.Purchased;
                        }

                        var acknowledged = await billing.FinalizePurchaseAsync(purchase.PurchaseToken);
                        return acknowledged.FirstOrDefault().Item2 ? PurchaseResult.Purchased : PurchaseResult.NotPurchased;
                    }
                    else
                    {
                        return PurchaseResult.Purchased; // apple doesn't need to acknowlege
                    }
                }
                else if (purchase.State == PurchaseState.PaymentPending)
                {
                    return PurchaseResult.Pending;
                }
                // Any other state counts as not owned.
                return PurchaseResult.NotPurchased;
            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                OnPurchaseException(purchaseEx);
            }
            catch (Exception ex)
            {
                //Something else has gone wrong, log it
                Dlog.Error("Issue connecting: " + ex);
                LastExceptionMessage = ex.Message;
            }
            finally
            {
                await billing.DisconnectAsync();
            }

            return PurchaseResult.NotPurchased;
        }

        /// <summary>
        /// Maps each PurchaseError to a user-facing message, stores it in LastExceptionMessage and
        /// logs it as a warning. InvalidProduct and ItemUnavailable share one message, and unlisted
        /// errors get a generic one.
        /// </summary>
        private void OnPurchaseException(InAppBillingPurchaseException ex)
        {
            //Specific error purchase exceptions can be handdled different
            switch (ex.PurchaseError)
            {
                case PurchaseError.AppStoreUnavailable:
                    LastExceptionMessage = "Currently the store seems to be unavailble, please try again later.";
                    break;
                case PurchaseError.BillingUnavailable:
                    LastExceptionMessage = "Billing seems to be unavailable, please try again later.";
                    break;
                case PurchaseError.InvalidProduct:
                case PurchaseError.ItemUnavailable:
                    LastExceptionMessage = "Product is unavailable.";
                    break;
                case PurchaseError.PaymentInvalid:
                    LastExceptionMessage = "Payment seems to be invalid, please try again.";
                    break;
                case PurchaseError.PaymentNotAllowed:
                    LastExceptionMessage = "Payment does not seem to be enabled/allowed, please try again.";
                    break;
                case PurchaseError.ProductRequestFailed:
                    LastExceptionMessage = "Product request failed, please try again.";
                    break;
                case PurchaseError.RestoreFailed:
                    LastExceptionMessage = "Product restore failed, please try again.";
                    break;
                case PurchaseError.ServiceUnavailable:
                    LastExceptionMessage = "Network is unavailable, please try again later.";
                    break;
                case PurchaseError.UserCancelled:
                    LastExceptionMessage = "Purchase was cancelled.";
                    break;
                default:
                    LastExceptionMessage = "Unknown error, sorry.";
                    break;
            }

            Dlog.Warning(LastExceptionMessage);
        }
    }
}
