/*
 * Sells and restores the single Pro in-app purchase through the InAppBilling plugin and records
 * the result in Settings.settingPurchased. Purchase and Restore each connect to the store and make
 * their one request. Each turns any billing error into an alert, disconnects in a finally block
 * whatever happened, and returns only a success flag. The two button handlers call them, write the
 * flag as true or false from that result, and on success thank the user and replace the root page
 * with a new MainPage. Failure alerts are shown inside Purchase and Restore, so the handlers show
 * nothing when the result is false.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.InAppBilling;
using Microsoft.AppCenter.Analytics;
using System.Threading.Tasks;

namespace Sidereal.Shared
{
    public partial class Pro : ContentPage
    {
        public Pro()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Records an analytics event each time the page appears.
        /// </summary>
        protected override void OnAppearing()
        {
             Analytics.TrackEvent("Pro Page clicked");
        }

        /// <summary>
        /// Returns true only when the store returns a purchase and, on Android, every item from
        /// finalizing its token reports success. Any exception shows an alert and yields false.
        /// </summary>
        public async Task<bool> Purchase()
        {
            // success starts as false, so any path that never sets it returns false.
            var success = false;
            var connected = false;
			
            try
            {
                // Restore matches ProductId against this same identifier, so the two literals must
                // stay equal.
                var productId = "1927";

                connected = await CrossInAppBilling.Current.ConnectAsync(throwIfFailedToConnect:true);
                if (!connected)
                {
                    await DisplayAlert("Connection Issue", "There has been a problem connecting to the store.  Are you offline?", "OK");
                    success = false;
                }

                //check purchases
                var purchase = await CrossInAppBilling.Current.PurchaseAsync(productId, ItemType.InAppPurchase);


                //possibility that a null came through.
                if (purchase == null)
                {
                    //did not purchase
                    await DisplayAlert("Not Purchased", "There was an error during the purchase process.  Please try again", "OK");
                    success = false;
                }
                else
                {
                    // The token is read only for the Android finalize call below.
                    var purchaseToken = purchase.PurchaseToken;
                    // On Android the token is finalized, and the purchase succeeds only if every
                    // returned pair reports success. On other platforms any non-null purchase
                    // counts as success.
                    if (Device.RuntimePlatform == "Android")
                    {
                        //if Android, finalize the purchase
                        var itemList = await CrossInAppBilling.Current.FinalizePurchaseAsync(purchaseToken);
                        // Item2 is the success flag of each returned tuple, and one false value
                        // makes the whole purchase count as failed.
                        if (itemList.Any(x => !x.Item2))
                        {
                            //got errors
                            success = false;
                        }
                        else
                        {
                            success = true;
                        }

                    }
                    else
                    {
                        success = true;
                    }
                }
            }
            catch (InAppBillingPurchaseException pEx)
            {
                //Something bad has occurred, alert user
                var message = String.Empty;
            // Maps each PurchaseError to its own message. UserCancelled also ends up here, so a
            // cancelled purchase is shown as an error and returns false.
            switch (pEx.PurchaseError)
            {
                case PurchaseError.AppStoreUnavailable:
                    message = "Currently the app store seems to be unavailble. Try again later.";
                    break;
                case PurchaseError.BillingUnavailable:
                    message = "Billing seems to be unavailable, please try again later.";
                    break;
                case PurchaseError.PaymentInvalid:
                    message = "Payment seems to be invalid, please try again.";
                    break;
                case PurchaseError.PaymentNotAllowed:
                    message = "Payment does not seem to be enabled/allowed, please try again.";
                    break;
                case PurchaseError.DeveloperError:
                    message = "There seems to be an error, please load the Contact Us page and send us an email.";
                    break;
                case PurchaseError.ItemUnavailable:
                    message = "The product sku is not available.  Please load the Contact Us page and send us an email.";
                    break;
                case PurchaseError.GeneralError:
                    message = "Sorry we are unable to process your purchase.  Please try again.";
                    break;
                case PurchaseError.UserCancelled:
                    message = "Why did you cancel?  You're missing out on some awesome features.";
                    break;
                case PurchaseError.InvalidProduct:
                    message = "The product you're trying to purchase is invalid.  Please load the Contact Us page and send us an email.";
                    break;
                case PurchaseError.ProductRequestFailed:
                    message = "The request to purchase the pro version has failed.  Please try again.";
                    break;
                case PurchaseError.ServiceUnavailable:
                    message = "You seem to be experiencing network issues.  Please try again.";
                    break;
                default:
                    message = "Sorry we are unable to process your purchase request.  Please try again.";
                    break;
            }

                await DisplayAlert("Error", message, "OK");
                success = false;

            }
            catch (Exception ex)
            {
                // Any exception other than a billing one gets this generic alert and returns
                // false.
                await DisplayAlert("Error", "There was an error during the purchase process.  Please try again", "OK");
                success = false;
            }
            finally
            {
                // Runs on success, failure and exception alike, so every path disconnects. The
                // disconnect is awaited before success is returned.
                await CrossInAppBilling.Current.DisconnectAsync();
            }

            return success;
        }

        /// <summary>
        /// Succeeds when the store's in-app purchase list contains an entry whose ProductId equals
        /// the Pro identifier. A null or non-matching list shows Not Found and returns false. Error
        /// handling and the disconnect mirror Purchase, with an extra RestoreFailed message.
        /// </summary>
        public async Task<bool> Restore()
        {
            var success = false;
            var connected = false;
            try
            {
                var productId = "1927";

                connected = await CrossInAppBilling.Current.ConnectAsync(throwIfFailedToConnect:true);
                if (!connected)
                {
                    await DisplayAlert("Connection Issue", "There has been a problem connecting to the store.  Are you offline?", "OK");
                    success = false;
                }
                
                //check purchases
                var purchases = await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.InAppPurchase);
                
                // The null check comes first, so Any is never called on a null list.
                if (purchases != null && purchases.Any(p => p.ProductId == productId))
                {
                    success = true;
                } else
                {
                    await DisplayAlert("Not Found", "No previous purchases have been found", "OK");
                    success = false;
                }
            }
            catch (InAppBillingPurchaseException pEx)
            {
                //Something bad has occurred, alert user
                var message = String.Empty;
            switch (pEx.PurchaseError)
            {
                case PurchaseError.AppStoreUnavailable:
                    message = "Currently the app store seems to be unavailble. Try again later.";
                    break;
                case PurchaseError.BillingUnavailable:
                    message = "Billing seems to be unavailable, please try again later.";
                    break;
                case PurchaseError.PaymentInvalid:
                    message = "Payment seems to be invalid, please try again.";
                    break;
                case PurchaseError.PaymentNotAllowed:
                    message = "Payment does not seem to be enabled/allowed, please try again.";
                    break;
                case PurchaseError.DeveloperError:
                    message = "There seems to be an error, please load the Contact Us page and send us an email.";
                    break;
                case PurchaseError.ItemUnavailable:
                    message = "The product sku is not available.  Please load the Contact Us page and send us an email.";
                    break;
                case PurchaseError.GeneralError:
                    message = "Sorry we are unable to process your purchase.  Please try again.";
                    break;
                case PurchaseError.UserCancelled:
                    message = "Why did you cancel?  You're missing out on some awesome features.";
                    break;
                case PurchaseError.InvalidProduct:
                    message = "The product you're trying to purchase is invalid.  Please load the Contact Us page and send us an email.";
                    break;
                case PurchaseError.ProductRequestFailed:
                    message = "The request to purchase the pro version has failed.  Please try again.";
                    break;
                case PurchaseError.ServiceUnavailable:
                    message = "You seem to be experiencing network issues.  Please try again.";
                    break;
                case PurchaseError.RestoreFailed:
                    message = "There was an error trying to restore your purchase.  Please try again.";
                    break;
                default:
                    message = "Sorry we are unable to process your restore purchase request.  Please try again.";
                    break;
            }

                // The mapped message is shown before false is returned, and the finally block
                // still disconnects afterwards.
                await DisplayAlert("Error", message, "OK");
                success = false;

            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", "There was an error trying to restore your purchase.  Please try again", "OK");
                success = false;
            }
            finally
            {
                // The same unconditional disconnect as in Purchase.
                await CrossInAppBilling.Current.DisconnectAsync();
            }

            return success;
        }

        /// <summary>
        /// A false result writes settingPurchased as false, so a cancelled or failed purchase
        /// clears a flag that was true before. The thank-you alert is awaited before the root page
        /// is swapped.
        /// </summary>
        async void Purchase_Clicked(object sender, EventArgs e)
        {
            var returned = await Purchase();
            if (returned)
            {
                Settings.settingPurchased = true;
                await DisplayAlert("Thanks", "Thanks for your support!  Enjoy the app!", "OK");
                // Replacing Application.Current.MainPage discards the current navigation stack,
                // including this page and whatever pushed it.
                Application.Current.MainPage = new MainPage();
                
            } else
            {
                Settings.settingPurchased = false;
            }
        }

        /// <summary>
        /// Restoring follows the same flow: true unlocks Pro and returns to a new MainPage, and
        /// false writes settingPurchased as false.
        /// </summary>
        async void Restore_Clicked(object sender, EventArgs e)
        {
            var returned = await Restore();
            if (returned)
            {
                Settings.settingPurchased = true;
                await DisplayAlert("Welcome Back", "Welcome Back!  Enjoy the app", "OK");
                Application.Current.MainPage = new MainPage();
                
            } else
            {
                Settings.settingPurchased = false;
            }
        }
    }
}
