/*
 * Shared test data: a fixed-price helper, a reset for the process-wide AxisStock instance, and
 * builders for the sample product, its box code, the customer and stock lots. The operation tests
 * call ResetStock first so that lots from one test never reach the next, and the assembly
 * attribute keeps them from running side by side on that one instance.
 */
using System;
using System.Linq;
using System.Reflection;
using AxisDomain.Enums;
using AxisDomain.Interfaces;
using AxisDomain.Nomenclatures;
using AxisDomain.States;
using Microinvest.CommonLibrary.Enums;
using Xunit;

// AxisStock is one shared instance per process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AxisDomain.Tests
{
    /// <summary>
    /// The caller's helper: rounds to 2 places, last purchase price 1.50, average 1.40.
    /// </summary>
    internal sealed class Helper : INomenclatureHelper
    {
        public decimal RoundPrice(decimal price) => Math.Round(price, 2, MidpointRounding.AwayFromZero);

        public decimal RoundAmount(decimal amount) => Math.Round(amount, 2, MidpointRounding.AwayFromZero);

        /// <summary>
        /// Purchase prices ignore itemId, so every item gets 1.50 and 1.40.
        /// </summary>
        public decimal GetLastPurchasePrice(uint itemId) => 1.50m;

        public decimal GetAveragePurchasePrice(uint itemId) => 1.40m;

        public decimal GetVATValue(decimal price, decimal vatPercent, bool isVATIncluded) =>
            isVATIncluded ? price * vatPercent / (100 + vatPercent) : price * vatPercent / 100;
    }

    /// <summary>
    /// The sample data of the jobs list.
    /// </summary>
    internal static class Sample
    {
        public const uint ColaId = 7;

        public static readonly Helper Helper = new Helper();

        /// <summary>
        /// Drops the shared stock instance, so the next CreateInstance builds a new one.
        /// </summary>
        public static AxisStock ResetStock(ELotMethods lotMethod = ELotMethods.FIFO, params EControlStates[] controls)
        {
            // Setting the private static _instance field to null through reflection is what makes
            // CreateInstance build a new stock; if that field were renamed, GetField would return
            // null and SetValue would throw NullReferenceException.
            typeof(AxisStock).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // An empty params array gives an empty control list.
            return AxisStock.CreateInstance(lotMethod, controls.ToList());
        }

        /// <summary>
        /// Retail price 2.40, Price2 2.00, Price3 2.20 and one extra box code of 12; without a
        /// helper, prices are not rounded to 2 places.
        /// </summary>
        public static AxisProduct Cola(INomenclatureHelper helper = null, string barcode = "3800000000007")
        {
            var product = new AxisProduct(ColaId, "Cola", "C7", barcode, "pcs", 2.40m,
                new AxisVATGroup(1, "VAT 20", "B", 20m), new AxisNomenclatureGroup(1, "001", "Drinks", 10m),
                EItemTypes.Product, helper);
            product.UpdatePrice(2.00m, EPriceGroups.Price2);
            product.UpdatePrice(2.20m, EPriceGroups.Price3);
            product.AddCode(new AxisProductCode(0, "C7-12", "box", 12m));
            return product;
        }

        /// <summary>
        /// Single throws unless the product has exactly one additional code.
        /// </summary>
        public static AxisProductCode Box(AxisProduct product) => product.GetAdditionalCodes().Single();

        /// <summary>
        /// The customer is on Price2 with a group discount of 5.
        /// </summary>
        public static AxisCompany Acme() =>
            new AxisCompany(1, "ACME", "Boss", "Town", "Street 1", "555", "T1", "V1", "Bank", "BIC", "IBAN", "",
                "acme@example.com", new AxisNomenclatureGroup(2, "002", "VIP", 5m), EPartnerTypes.Customer,
                EPriceGroups.Price2);

        /// <summary>
        /// Each lot is an Incoming element with Id 0 dated on the given day, so day 2 places a lot
        /// after the default day 1.
        /// </summary>
        public static AxisStockElement Lot(decimal qty, decimal price, int day = 1, uint itemId = ColaId) =>
            new AxisStockElement(0, EOperTypes.Incoming, new DateTime(2026, 1, day), itemId, qty, price);
    }
}
