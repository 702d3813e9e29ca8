// Fuel purchase (with the date and time pickers), costs and a new asset with its tracking icon, reached from the
// overflow menu's Assets entries; while the trial has expired their saves are refused.
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using FleetServer;
using MvvmCross;
using TalsaTix.Fleet.Common.Models;
using TalsaTix.Fleet.Core.Services;
using TalsaTix.Fleet.Tests.Start;
using Xunit;
using Res = TalsaTix.Fleet.Language.Resources;

namespace TalsaTix.Fleet.Tests.Transactions
{
    public class TransactionsTests : DeviceTest
    {
        /// <summary>
        /// The colour expected for the tracking icon picked at 634.
        /// </summary>
        private const string Orange = "#FFF08A1C";

        /// <summary>
        /// Signs in (licensed by default), opens the Assets entry of the menu tab, then the named
        /// entry, and returns that screen's dump.
        /// </summary>
        private string Open(string entry, bool licensed = true)
        {
            if (licensed) SignInLicensed(); else SignIn();
            return Run("item navigationTabs 3", "tap \"" + Res.MenuAssets + "\"", "tap \"" + entry + "\"", "screen");
        }

        /// <summary>The asset's transactions as the server now answers them, a line each.</summary>
        private static string[] Kept(long assetId) =>
            Task.Run(() => Mvx.IoCProvider.Resolve<ITransactionService>().GetTransactionsAsync(assetId)).Result
                .Select(t => $"{t.Date:dd/MM HH}h {t.TypeName} {t.Amount} {t.Volume} {t.VolumeInGallons} {t.Location}{t.Comments}").ToArray();

        [Fact]
        public void FuelPurchaseTakesDateAndTimeFromThePickersAndIsKept()
        {
            Assert.Contains("\"" + Res.FuelPurchaseTitle + "\"", Open(Res.FuelPurchaseTitle));
            // Day item 0 and hour item 7 give the first of the current month at 07.
            var picked = Run("tap purchaseDateInput", "item mdtp_day_picker 0", "tap mdtp_ok", "tap purchaseTimeInput", "item mdtp_hour_picker 7", "tap mdtp_ok", "screen");
            // The literal "01" in the format string is the picked first day.
            Assert.Contains("\"" + DateTime.Today.ToString("01/MM/yyyy") + "\"", picked);
            Assert.Contains("\"07:", picked);

            var filled = Run("tap assetInput", "item listView 0", "type transactionAmountInput 61.555", "type odometerInput 48300", "type volumeInput 40.5",
                "tap fillLocationInput/ActionIcon", "tap gallonsRadioButton", "screen");
            Assert.Contains("\"Van 1\"", filled);
            Assert.Contains("\"Trafalgar Square, London\"", filled);
            Assert.Contains("#gallonsRadioButton src=radio_button_selected", filled);
            // The three-decimal amount does not remain on the form as typed; the amount is retyped
            // with two decimals before saving.
            Assert.DoesNotContain("61.555", filled);

            Run("type transactionAmountInput 61.55");
            Assert.Contains(Res.SavedMessage, Run("tap appbarButtonRight1"));
            // The saved fuel purchase must read back with the picked date and hour, the gallons
            // flag and the filled location.
            Assert.Contains("01/" + DateTime.Today.ToString("MM") + " 07h  61.55 40.5 True Trafalgar Square, London", Kept(101));
        }

        [Fact]
        public void CostTakesTypeFromServerListAndIsKept()
        {
            Open(Res.CostsTitle);
            // Saving before any field is filled reports a required field.
            Assert.Contains(Res.FieldRequired, Run("tap appbarButtonRight1", "screen"));
            var types = Run("tap etTransactionType", "screen");
            // The three cost types come from the server's list.
            Assert.Contains("#costtypelist items=3", types);
            Assert.Contains("\"Insurance\"", types);

            var filled = Run("item costtypelist 1", "tap assetInput", "item listView 1", "type tfTransactionAmount 20", "type ccCostsComment Bridge toll", "screen");
            Assert.Contains("\"Tolls\"", filled);
            Assert.Contains("\"Truck 7\"", filled);
            Assert.Contains(Res.SavedMessage, Run("tap appbarButtonRight1"));
            // Two transactions for this asset, the new toll cost first.
            Assert.Equal(2, Kept(102).Length);
            Assert.EndsWith("Tolls 20  False Bridge toll", Kept(102)[0]);
        }

        [Fact]
        public void NewAssetWithItsTrackingIconJoinsTheFleetList()
        {
            Open(Res.CreateAssetTitle);
            var icon = Run("tap trackingIconContainer", "item trackingIconGrid 2", "item trackingIconColourGrid 3", "screen");
            Assert.Matches("#trackingIconPreview picture=\\S+ colours=" + Orange, icon);
            // Confirming the picker returns to the form, whose read-only preview keeps the chosen
            // colour.
            Assert.Matches("#readonlyImageView picture=\\S+ colours=" + Orange, Run("tap appbarButtonRight1", "screen"));

            var form = Run("type assetDescriptionEdit Tipper lorry", "tap assetTypeContainer", "item costtypelist 2", "tap createAssetImageCamera", "tap ccmiCrop", "tap fuelTypeContainer", "item costtypelist 0",
                "tap siteContainer", "item listView 1", "tap defaultUserContainer", "item listView 1", "tap countryContainer", "item countryList 1",
                "type overspeedingInput 90", "tap revertThresholds", "screen");
            Assert.Contains("ImageView #createAssetImage bitmap=", form);
            foreach (var shown in new[] { "\"Truck\"", "\"Diesel\"", "\"South depot\"", "\"Ben Carter\"", "\"Ireland\"", "\"120\"" })
                Assert.Contains(shown, form);

            // A four-digit IMEI is refused; the fifteen-digit one is accepted.
            Assert.Contains(Res.ImeiInvalid, Run("tap unitActivationTab", "type imeiEdit 1234", "tap appbarButtonRight1", "screen"));
            Assert.Contains(Res.SavedMessage, Run("type imeiEdit 356938035643809", "tap appbarButtonRight1"));
            var fleet = Run("item navigationTabs 0", "screen");
            // The new asset makes a fifth row, shown with its chosen icon colour.
            Assert.Contains("#listview items=5", fleet);
            Assert.Contains("#favouriteName \"Tipper lorry\"", fleet);
            Assert.Matches("#favourite_icon picture=\\S+ colours=" + Orange, fleet);
        }

        [Fact]
        public void EmptyRequiredFieldsShowErrorsAndSavesAreRefusedWhileTrialExpired()
        {
            // licensed: false leaves the trial expired.
            Open(Res.FuelPurchaseTitle, licensed: false);
            var fuel = Run("tap appbarButtonRight1", "screen");
            Assert.Contains(Res.AssetRequired, fuel);
            Assert.Contains(Res.NumberInvalid, fuel);
            var refused = Run("tap assetInput", "item listView 0", "type transactionAmountInput 50", "type odometerInput 1", "type volumeInput 30", "tap appbarButtonRight1");
            Assert.Contains(Res.SubscriptionWriteRefused, refused);
            // The refused save leaves the asset's transaction count at 2.
            Assert.Equal(2, Kept(101).Length);
        }

        [Fact]
        public void ServerAnswersUnknownAssetWithNotFoundAndBadTransactionWithBadRequest()
        {
            SignInLicensed();
            var service = Mvx.IoCProvider.Resolve<ITransactionService>();
            // Wait wraps failures in AggregateException, and Single requires exactly one
            // ApiException inside it.
            ApiException Refusal(Func<Task> call) => Assert.ThrowsAny<AggregateException>(() => Task.Run(call).Wait()).InnerExceptions.OfType<ApiException>().Single();

            Assert.Equal(HttpStatusCode.NotFound, Refusal(() => service.GetTransactionsAsync(999)).StatusCode);
            // This transaction has no amount and must be refused with BadRequest.
            Assert.Equal(HttpStatusCode.BadRequest, Refusal(() => service.AddTransactionAsync(new TransactionDto { AssetId = 101, Date = DateTimeOffset.Now, CostTypeId = 1 })).StatusCode);
            // Here the amount is given but cost type 9 is used, which must also give BadRequest.
            Assert.Equal(HttpStatusCode.BadRequest, Refusal(() => service.AddTransactionAsync(new TransactionDto { AssetId = 101, Date = DateTimeOffset.Now, CostTypeId = 9, Amount = 5 })).StatusCode);
        }
    }
}
