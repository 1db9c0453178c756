/*
 * Runs whole operations against a freshly reset shared stock: add products, check how each
 * operation kind prices its lines, perform, then read the resulting balance. The tests cover
 * purchase price modes, posting through product codes in base units, discount chaining for sales,
 * refunds and stock takings. They also cover repricing driven by a customer or trade object until
 * it is cleared or the operation is disposed, line removal and totals, the StockDataChanged event,
 * stock rollback on a failing line, and RefreshStockData.
 */
using System.Linq;
using AxisDomain.Enums;
using AxisDomain.Nomenclatures;
using AxisDomain.Operations;
using AxisDomain.States;
using Microinvest.CommonLibrary.Enums;
using Xunit;

namespace AxisDomain.Tests
{
    public class OperationTests
    {
        private const EItemTypes Product = EItemTypes.Product;

        /// <summary>
        /// Sales built here pass null control states; the one balance failure below comes from the
        /// control given to ResetStock.
        /// </summary>
        private static AxisSale Sale(EDomainModes mode = EDomainModes.WithStock) =>
            new AxisSale(mode, ELotMethods.FIFO, null, EPurchasePriceModes.Last, Sample.Helper);

        [Theory]
        [InlineData(EPurchasePriceModes.Last, 1.50)]
        [InlineData(EPurchasePriceModes.Average, 1.40)]
        [InlineData(EPurchasePriceModes.WeightedAverage, 16.00)]
        public void Purchase_PricesLinesByPriceMode(EPurchasePriceModes priceMode, double price)
        {
            // Lots of 2 at 10 and 3 at 20: Last and Average come from the helper (1.50, 1.40),
            // while WeightedAverage is (2 × 10 + 3 × 20) / 5 = 16.00; the line's discount is 0.
            var stock = Sample.ResetStock();
            stock.Add(Product, Sample.Lot(2m, 10m));
            stock.Add(Product, Sample.Lot(3m, 20m, day: 2));
            var purchase = new AxisPurchase(EDomainModes.WithStock, ELotMethods.FIFO, null, priceMode, Sample.Helper);
            purchase.AddProduct(Sample.Cola(Sample.Helper));
            Assert.Equal(((decimal)price, 0m), (purchase.ProductsList[0].Price, purchase.ProductsList[0].Discount));
        }

        [Fact]
        public void Purchase_PostsOneLotPerLineInBaseUnits()
        {
            var stock = Sample.ResetStock();
            var purchase = new AxisPurchase(EDomainModes.WithStock, ELotMethods.FIFO, null, EPurchasePriceModes.Last, Sample.Helper);
            var cola = Sample.Cola(Sample.Helper);
            purchase.AddProduct(cola);
            purchase.AddProduct(cola);
            purchase.ProductsList[0].UpdateQuantity(10m);
            // The second line uses the box code, priced 12 × 1.50 = 18.00; its one box posts as 12
            // base units, so the balance is 10 + 12 = 22 in two lots, one per line.
            Assert.True(purchase.ProductsList[1].UpdateProductCode(Sample.Box(cola)).IsSuccess);
            Assert.Equal(18.00m, purchase.ProductsList[1].Price);
            Assert.True(purchase.Perform().IsSuccess);
            Assert.Equal(22m, stock.GetBalanceQuantity(Sample.ColaId));
            Assert.Equal(2, stock[Sample.ColaId].Count);
        }

        [Fact]
        public void Sale_PricesByGroupsChainsDiscountsAndWritesOff()
        {
            var stock = Sample.ResetStock();
            stock.Add(Product, Sample.Lot(22m, 1.50m));
            var sale = Sale();
            sale.SetCustomer(Sample.Acme());
            sale.AddProduct(Sample.Cola(Sample.Helper));
            var line = sale.ProductsList[0];
            line.UpdateQuantity(4m);
            // Price2 gives 2.00; the product group's 10 and the customer group's 5 chain to 14.5;
            // the amount is 4 × 2.00 × 0.855 = 6.84, and VAT is that of one discounted unit, 1.71
            // × 20 / 120 = 0.285; the write-off leaves 22 − 4 = 18.
            Assert.Equal((2.00m, 14.5m, 6.84m, 0.285m), (line.Price, line.Discount, line.Amount, line.VAT));
            Assert.True(sale.Perform().IsSuccess);
            Assert.Equal(18m, stock.GetBalanceQuantity(Sample.ColaId));

            var counterSale = Sale();
            // With a trade object on Price3 and no customer, the line takes 2.20 and only the
            // product group's 10% discount.
            counterSale.SetTradeObject(new AxisTradeObject(1, "Shop", EPriceGroups.Price3));
            counterSale.AddProduct(Sample.Cola(Sample.Helper));
            Assert.Equal((2.20m, 10m), (counterSale.ProductsList[0].Price, counterSale.ProductsList[0].Discount));
        }

        [Fact]
        public void Refund_ReturnsQuantityThatALaterSaleTakes()
        {
            var stock = Sample.ResetStock();
            stock.Add(Product, Sample.Lot(5m, 1.50m));
            var refund = new AxisRefund(EDomainModes.WithStock, ELotMethods.FIFO, null, EPurchasePriceModes.Last, Sample.Helper);
            refund.AddProduct(Sample.Cola(Sample.Helper));
            refund.ProductsList[0].UpdateQuantity(2m);
            // A refund line takes the retail price with no discount, so 2 × 2.40 = 4.80; the
            // returned 2 raise the balance from 5 to 7, all of which the next sale can take.
            Assert.Equal((2.40m, 0m, 4.80m), (refund.ProductsList[0].Price, refund.ProductsList[0].Discount, refund.TotalAmount));
            Assert.True(refund.Perform().IsSuccess);
            Assert.Equal(7m, stock.GetBalanceQuantity(Sample.ColaId));

            var sale = Sale();
            sale.AddProduct(Sample.Cola(Sample.Helper));
            sale.ProductsList[0].UpdateQuantity(7m);
            Assert.True(sale.Perform().IsSuccess);
            Assert.Equal(0m, stock.GetBalanceQuantity(Sample.ColaId));
        }

        [Fact]
        public void StockTaking_PostsTheDifferenceToTheCount()
        {
            var stock = Sample.ResetStock();
            stock.Add(Product, Sample.Lot(20m, 1.50m));
            var taking = new AxisStockTaking(EDomainModes.WithStock, ELotMethods.FIFO, null, EPurchasePriceModes.Last, Sample.Helper);
            taking.AddProduct(Sample.Cola(Sample.Helper));
            var line = taking.ProductsList[0];
            // A stock-taking line starts at the balance 20 with amount 0; counting 17 makes the
            // amount the difference at the balance price, (17 − 20) × 1.50 = −4.50.
            Assert.Equal((20m, 0m), (line.Qty, line.Amount));
            line.UpdateQuantity(17m);
            Assert.Equal((1.50m, -4.50m), (line.BalancePrice, line.Amount));
            Assert.True(taking.Perform().IsSuccess);
            Assert.Equal(17m, stock.GetBalanceQuantity(Sample.ColaId));

            var recount = new AxisStockTaking(EDomainModes.WithStock, ELotMethods.FIFO, null, EPurchasePriceModes.Last, Sample.Helper);
            recount.AddProduct(Sample.Cola(Sample.Helper));
            // The recount starts from the 17 the first taking left and posts up to 19.
            Assert.Equal(17m, recount.ProductsList[0].Qty);
            recount.ProductsList[0].UpdateQuantity(19m);
            Assert.True(recount.Perform().IsSuccess);
            Assert.Equal(19m, stock.GetBalanceQuantity(Sample.ColaId));
        }

        [Fact]
        public void StockTaking_ZeroBalancePriceFallsBackToLastPurchasePrice()
        {
            Sample.ResetStock();
            var taking = new AxisStockTaking(EDomainModes.WithStock, ELotMethods.FIFO, null, EPurchasePriceModes.WeightedAverage, Sample.Helper);
            taking.AddProduct(Sample.Cola(Sample.Helper));
            // With no lots the balance price would be 0, so the line falls back to the helper's
            // last purchase price 1.50.
            Assert.Equal(1.50m, taking.ProductsList[0].BalancePrice);
        }

        [Fact]
        public void Operation_CustomerAndTradeObjectRepriceLinesWhileSet()
        {
            Sample.ResetStock();
            var sale = Sale();
            sale.AddProduct(Sample.Cola(Sample.Helper));
            var line = sale.ProductsList[0];
            // No customer or trade object yet: retail 2.40 and the group's 10%.
            Assert.Equal((2.40m, 10m), (line.Price, line.Discount));

            var shop = new AxisTradeObject(1, "Shop", EPriceGroups.Price2);
            sale.SetTradeObject(shop);
            // Setting the trade object reprices to its Price2, and its later move to Price3
            // reprices again to 2.20 with no call on the sale.
            Assert.Equal(2.00m, line.Price);
            shop.UpdatePriceGroup(EPriceGroups.Price3);
            Assert.Equal(2.20m, line.Price);

            var acme = Sample.Acme();
            sale.SetCustomer(acme);
            // The customer's Price2 takes over from the trade object's Price3 and adds its group's
            // 5%; moving the customer to Price1 lets Price3 decide again, 2.20, and a group
            // discount of 20 chains to 100 × (1 − 0.90 × 0.80) = 28.
            Assert.Equal((2.00m, 14.5m), (line.Price, line.Discount));
            acme.UpdatePriceGroup(EPriceGroups.Price1);
            Assert.Equal(2.20m, line.Price);
            acme.Group.UpdateDiscount(20m);
            Assert.Equal(28m, line.Discount);

            // After Dispose none of these changes reach the line, which keeps 2.20 and 28.
            sale.Dispose();
            acme.UpdatePriceGroup(EPriceGroups.Price2);
            acme.Group.UpdateDiscount(0m);
            shop.UpdatePriceGroup(EPriceGroups.Price1);
            Assert.Equal((2.20m, 28m), (line.Price, line.Discount));
        }

        [Fact]
        public void Operation_ReplacedOrClearedCustomerAndTradeObjectNoLongerPrice()
        {
            Sample.ResetStock();
            var sale = Sale();
            var acme = Sample.Acme();
            sale.SetCustomer(acme);
            sale.AddProduct(Sample.Cola(Sample.Helper));
            // Clearing the customer puts the line back on retail pricing and keeps the old
            // customer's later changes from reaching it; clearing the trade object does the same.
            sale.SetCustomer(null);
            acme.UpdatePriceGroup(EPriceGroups.Price3);
            acme.Group.UpdateDiscount(50m);
            Assert.Equal((2.40m, 10m), (sale.ProductsList[0].Price, sale.ProductsList[0].Discount));
            sale.SetTradeObject(new AxisTradeObject(1, "Shop", EPriceGroups.Price3));
            sale.SetTradeObject(null);
            Assert.Equal(2.40m, sale.ProductsList[0].Price);

            // A customer built with a null group prices by its Price2 but adds no discount;
            // replacing the first customer with it reprices the existing line, a newly added one
            // and a clone alike.
            var groupless = new AxisCompany(2, "Solo", "", "", "", "", "", "", "", "", "", "", "", null,
                EPartnerTypes.Customer, EPriceGroups.Price2);
            sale.SetCustomer(acme);
            sale.SetCustomer(groupless);
            sale.AddProduct(Sample.Cola(Sample.Helper));
            sale.AddProduct(sale.ProductsList[0].Clone());
            Assert.All(sale.ProductsList, line => Assert.Equal((2.00m, 10m), (line.Price, line.Discount)));
        }

        [Fact]
        public void Operation_RemovesLinesAndTotals()
        {
            Sample.ResetStock();
            var sale = Sale(EDomainModes.NoStock);
            for (int i = 0; i < 4; i++)
            {
                sale.AddProduct(Sample.Cola(Sample.Helper));
            }
            // In NoStock mode each of four one-piece lines costs 2.40 less 10% = 2.16, and
            // TotalAmount sums them to 8.64.
            Assert.Equal(8.64m, sale.TotalAmount);

            var first = sale.ProductsList[0];
            // A clone is not matched in the list, and indexes 4 and −1 are out of range, so none
            // of these three calls removes anything.
            sale.RemoveProduct(first.Clone());
            sale.RemoveProduct(4);
            sale.RemoveProduct(-1);
            Assert.Equal(4, sale.ProductsList.Count);
            sale.RemoveProduct(first);
            sale.RemoveProduct(0);
            Assert.Equal(2, sale.ProductsList.Count);
            // The list overloads remove each given line; passing ProductsList itself empties the
            // operation.
            sale.RemoveProduct(sale.ProductsList.Take(1).ToList());
            Assert.Single(sale.ProductsList);
            sale.AddProduct(Sample.Cola(Sample.Helper));
            sale.RemoveProduct(sale.ProductsList);
            Assert.Empty(sale.ProductsList);
            sale.AddProduct(Sample.Cola(Sample.Helper));
            sale.ClearProductsList();
            Assert.Empty(sale.ProductsList);
        }

        [Fact]
        public void Operation_NoStockPostsNothing_WithStockRaisesStockDataChanged()
        {
            var stock = Sample.ResetStock();
            var idle = new AxisPurchase(EDomainModes.NoStock, ELotMethods.FIFO, null, EPurchasePriceModes.Last, Sample.Helper);
            var purchase = new AxisPurchase(EDomainModes.WithStock, ELotMethods.FIFO, null, EPurchasePriceModes.Last, Sample.Helper);
            int raised = 0;
            // The handler sits on the NoStock purchase, whose own Perform posts nothing and raises
            // nothing; it fires once when the WithStock purchase performs, and not again after the
            // idle purchase is disposed.
            idle.StockDataChanged += () => raised++;
            idle.AddProduct(Sample.Cola(Sample.Helper));
            Assert.True(idle.Perform().IsSuccess);
            Assert.Equal((0m, 0), (stock.GetBalanceQuantity(Sample.ColaId), raised));

            purchase.AddProduct(Sample.Cola(Sample.Helper));
            Assert.True(purchase.Perform().IsSuccess);
            Assert.Equal(1, raised);
            idle.Dispose();
            Assert.True(purchase.Perform().IsSuccess);
            // Performing the same purchase twice posts its one piece twice, so the balance is 2.
            Assert.Equal((2m, 1), (stock.GetBalanceQuantity(Sample.ColaId), raised));
        }

        [Fact]
        public void Perform_FailingLaterLineRestoresSavedStock()
        {
            // Only this test gives the stock NoNegativeBalance.
            var stock = Sample.ResetStock(ELotMethods.FIFO, EControlStates.NoNegativeBalance);
            stock.Add(Product, Sample.Lot(10m, 1.50m));
            stock.Add(Product, Sample.Lot(1m, 1.50m, itemId: 8));
            var sale = Sale();
            sale.SaveChanges();
            sale.AddProduct(Sample.Cola(Sample.Helper));
            sale.ProductsList[0].UpdateQuantity(4m);
            var other = Sample.Cola(Sample.Helper);
            other.UpdateId(8);
            sale.AddProduct(other);
            sale.ProductsList[1].UpdateQuantity(5m);
            // The first line would take 4 of 10 Cola, the second 5 of item 8, which holds 1;
            // Perform fails with NegativeBalance and both balances read as they were before it.
            Assert.Equal(EStateErrors.NegativeBalance, sale.Perform().StateError);
            Assert.Equal((10m, 1m), (stock.GetBalanceQuantity(Sample.ColaId), stock.GetBalanceQuantity(8)));
        }

        [Fact]
        public void RefreshStockData_SynchronizesElementsWithIdAndDropsAccounted()
        {
            var stock = Sample.ResetStock();
            var purchase = new AxisPurchase(EDomainModes.WithStock, ELotMethods.FIFO, null, EPurchasePriceModes.Last, Sample.Helper);
            // The three lines get storage ids 5, 6 and 7 % 7 = 0; after Perform all three of the
            // purchase's stock elements count as non-synchronized.
            for (uint storageId = 5; storageId < 8; storageId++)
            {
                purchase.AddProduct(Sample.Cola(Sample.Helper));
                purchase.ProductsList.Last().UpdateStorageId(storageId % 7);
            }
            purchase.Perform();
            Assert.Equal(3, purchase.GetNonSyncronizedStockElements().Count());

            var sale = Sale();
            sale.AddProduct(Sample.Cola(Sample.Helper));
            sale.Perform();
            // The one-piece sale has a single accounted element, with Id 5.
            Assert.Equal(5u, Assert.Single(sale.GetAccountedStockElements()).Id);

            // RefreshStockData empties the accounted elements and leaves one non-synchronized
            // element with Id 0, while the balance stays 3 − 1 = 2.
            sale.RefreshStockData();
            Assert.Empty(sale.GetAccountedStockElements());
            Assert.Equal(0u, Assert.Single(sale.GetNonSyncronizedStockElements()).Id);
            Assert.Equal(2m, stock.GetBalanceQuantity(Sample.ColaId));
        }
    }
}
