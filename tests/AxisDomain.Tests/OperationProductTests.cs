/*
 * Tests the operation lines that AxisOperationProductFactory builds for one product: which line
 * class each operation type gets, how control states limit edits, how the starting quantity,
 * price, discount, VAT and balance price come out with and without a helper, and what Clone and
 * price-group changes keep. Each test resets the shared stock first, since lines take balance
 * prices from its lots.
 */
using System;
using AxisDomain.Enums;
using AxisDomain.Nomenclatures;
using AxisDomain.Operations.OperationElement;
using AxisDomain.States;
using Microinvest.CommonLibrary.Enums;
using Xunit;

namespace AxisDomain.Tests
{
    public class OperationProductTests
    {
        /// <summary>
        /// Both price groups are Retail and the mode is Last, so a sale line starts at the 2.40
        /// retail price and a purchase line at the helper's 1.50.
        /// </summary>
        private static IAxisOperationProduct Line(EOperTypes operType, AxisProduct product, params EControlStates[] controls) =>
            AxisOperationProductFactory.CreateInstance(operType, product, EPriceGroups.Retail, EPriceGroups.Retail,
                EPurchasePriceModes.Last, controls, Sample.Helper);

        [Fact]
        public void Factory_PicksTheLineClassByOperationType()
        {
            Sample.ResetStock();
            var cola = Sample.Cola(Sample.Helper);
            // OtAddition, OtSubtraction and otRefundFromCustomer are other names of Incoming,
            // Outcoming and ReverseSurplus; the stock-taking overload takes no control states.
            Assert.IsType<AxisPurchaseProduct>(Line(EOperTypes.OtAddition, cola));
            Assert.IsType<AxisSaleProduct>(Line(EOperTypes.OtSubtraction, cola));
            Assert.IsType<AxisRefundProduct>(Line(EOperTypes.otRefundFromCustomer, cola));
            Assert.IsType<AxisStockTakingProduct>(AxisOperationProductFactory.CreateInstance(EOperTypes.OtStockTaking,
                cola, EPriceGroups.Retail, EPriceGroups.Retail, EPurchasePriceModes.Last, Sample.Helper));
            // An unknown operation type throws ArgumentOutOfRangeException from each of the three
            // overloads, the last of which also takes a lot method and null controls.
            Assert.Throws<ArgumentOutOfRangeException>(() => Line((EOperTypes)99, cola));
            Assert.Throws<ArgumentOutOfRangeException>(() => AxisOperationProductFactory.CreateInstance((EOperTypes)99,
                cola, EPriceGroups.Retail, EPriceGroups.Retail, EPurchasePriceModes.Last, Sample.Helper));
            Assert.Throws<ArgumentOutOfRangeException>(() => AxisOperationProductFactory.CreateInstance((EOperTypes)99,
                cola, EPriceGroups.Retail, EPriceGroups.Retail, ELotMethods.FIFO, null, EPurchasePriceModes.Last, Sample.Helper));
        }

        [Fact]
        public void Line_EditsUnderControlStates()
        {
            Sample.ResetStock();
            var cola = Sample.Cola(Sample.Helper);
            var line = Line(EOperTypes.OtSubtraction, cola, EControlStates.NoNegativeQty, EControlStates.NoNegativePrice);
            // A new sale line has quantity 1, the retail price 2.40 and the product group's 10%
            // discount.
            Assert.Equal((1m, 2.40m, 10m), (line.Qty, line.Price, line.Discount));

            // Each refused edit returns its error and leaves all three values as they were; the
            // 0–100 discount range holds for the additional discount too.
            Assert.Equal(EStateErrors.NegativeQty, line.UpdateQuantity(-1m).StateError);
            Assert.Equal(EStateErrors.NegativePrice, line.UpdatePrice(-1m).StateError);
            Assert.Equal(EStateErrors.InvalidDiscount, line.UpdateDiscount(101m).StateError);
            Assert.Equal(EStateErrors.InvalidDiscount, line.SetAdditionalDiscount(-1m).StateError);
            Assert.Equal((1m, 2.40m, 10m), (line.Qty, line.Price, line.Discount));
            Assert.True(line.UpdateDiscount(100m).IsSuccess);
            // Under NoNegativePrice a price of 0 still passes; only values below zero are refused.
            Assert.True(line.UpdatePrice(0m).IsSuccess);

            // A code that is not one of the product's own is refused; the product's box code sets
            // the price to 12 × 2.40 = 28.80.
            Assert.Equal(EStateErrors.NonExistingProductCode, line.UpdateProductCode(new AxisProductCode(0, "C7-6", "pack", 6m)).StateError);
            Assert.True(line.UpdateProductCode(Sample.Box(cola)).IsSuccess);
            Assert.Equal((28.80m, "C7-12"), (line.Price, line.ActiveProductCode.Code));

            line.UpdateStorageId(9);
            Assert.Equal(9u, line.StorageId);
            // Without NoNegativeQty a negative quantity is accepted.
            Assert.True(Line(EOperTypes.OtSubtraction, cola).UpdateQuantity(-1m).IsSuccess);
        }

        [Fact]
        public void Line_WeightBarcodeStartsAtZero()
        {
            Sample.ResetStock();
            // A 13-digit barcode starting with 2, read as Quantitive, starts the line at quantity
            // 0 instead of 1.
            var weighed = Line(EOperTypes.OtSubtraction, Sample.Cola(Sample.Helper, "2800123000004"));
            Assert.Equal((EBarcodeTypes.Quantitive, 0m), (weighed.BarcodeType, weighed.Qty));
            var line = Line(EOperTypes.OtSubtraction, Sample.Cola(Sample.Helper));
            Assert.Equal((EBarcodeTypes.Standard, 1m), (line.BarcodeType, line.Qty));
        }

        [Fact]
        public void Line_WithoutHelperWorksOutVATAndBalancePrice()
        {
            var stock = Sample.ResetStock();
            stock.Add(EItemTypes.Product, Sample.Lot(1m, 1.50m));
            // No helper here: amount 2.40 less 10% = 2.16, included VAT 2.16 × 20 / 120 = 0.36,
            // and BalanceVAT from the one lot at 1.50 is 1.50 × 20 / 120 = 0.25.
            var line = AxisOperationProductFactory.CreateInstance(EOperTypes.OtSubtraction, Sample.Cola(),
                EPriceGroups.Retail, EPriceGroups.Retail, EPurchasePriceModes.WeightedAverage, null);
            Assert.Equal((2.16m, 0.36m, 0.25m), (line.Amount, line.VAT, line.BalanceVAT));

            Sample.ResetStock();
            // With an empty stock and no helper to fall back on, the stock-taking line's balance
            // price and amount are both 0.
            var taking = AxisOperationProductFactory.CreateInstance(EOperTypes.OtStockTaking, Sample.Cola(),
                EPriceGroups.Retail, EPriceGroups.Retail, EPurchasePriceModes.Last, null);
            Assert.Equal((0m, 0m), (taking.BalancePrice, taking.Amount));
        }

        [Fact]
        public void Line_CloneHasNewIdAndSamePricing()
        {
            Sample.ResetStock();
            // The customer group Price2 gives 2.00; the clone keeps that price and the 10%
            // discount, so its amount is 2.00 × 0.90 = 1.80, but gets a new Id.
            var line = AxisOperationProductFactory.CreateInstance(EOperTypes.OtSubtraction, Sample.Cola(Sample.Helper),
                EPriceGroups.Price2, EPriceGroups.Retail, EPurchasePriceModes.Last, Sample.Helper);
            var clone = line.Clone();
            Assert.NotEqual(line.Id, clone.Id);
            Assert.Equal((2.00m, 10m, 1.80m), (clone.Price, clone.Discount, clone.Amount));
        }

        [Fact]
        public void Line_PurchaseCloneKeepsControlStates()
        {
            Sample.ResetStock();
            var clone = Line(EOperTypes.OtAddition, Sample.Cola(Sample.Helper), EControlStates.NoNegativeQty).Clone();
            Assert.Equal(EStateErrors.NegativeQty, clone.UpdateQuantity(-1m).StateError);
        }

        [Fact]
        public void Line_PriceGroupChangeKeepsLineClassPriceAndCodeMultiplier()
        {
            Sample.ResetStock();
            var purchase = Line(EOperTypes.OtAddition, Sample.Cola(Sample.Helper));
            // A purchase line keeps its purchase price 1.50 when the customer price group changes.
            purchase.UpdateCustomerPriceGroup(EPriceGroups.Price2);
            Assert.Equal(1.50m, purchase.Price);

            var cola = Sample.Cola(Sample.Helper);
            var sale = Line(EOperTypes.OtSubtraction, cola);
            // Prices follow the active code's multiplier: 12 × 2.40 = 28.80, then 12 × 2.20 =
            // 26.40 once the customer is on Price3.
            sale.UpdateProductCode(Sample.Box(cola));
            Assert.Equal(28.80m, sale.Price);
            sale.UpdateCustomerPriceGroup(EPriceGroups.Price3);
            Assert.Equal(26.40m, sale.Price);
            // The trade object's move to Price2 leaves the line at 26.40 while the customer stays
            // on Price3.
            sale.UpdateTradeObjectPriceGroup(EPriceGroups.Price2);
            Assert.Equal(26.40m, sale.Price);
        }
    }
}
