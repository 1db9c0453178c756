/*
 * Exercises the stock container and its lot elements through xUnit facts: each test gets a stock
 * from Sample.ResetStock, fills it with lots from Sample.Lot, then checks balances, weighted
 * average prices, change events, write-offs under FIFO, LIFO and Choice, and how control states
 * refuse negative prices and balances. Elements are also checked on their own, both attached to a
 * stock and loose, covering equality, cloning, SaveChanges and Restore.
 */
using System.Collections.Generic;
using System.Linq;
using AxisDomain.Enums;
using AxisDomain.Nomenclatures;
using AxisDomain.States;
using Microinvest.CommonLibrary.Enums;
using Xunit;

namespace AxisDomain.Tests
{
    public class StockTests
    {
        private const EItemTypes Product = EItemTypes.Product;

        [Fact]
        public void Stock_AddChangeRemoveAndQueries()
        {
            var stock = Sample.ResetStock();
            var actions = new List<EStockActions>();
            stock.StockDataChanged += (element, action) => actions.Add(action);
            // first is kept so later asserts can show that ChangeQuantity and ChangePrice update
            // this same instance in place.
            var first = Sample.Lot(2m, 10m);
            Assert.True(stock.Add(Product, first).IsSuccess);
            stock.Add(EItemTypes.PackProduct, Sample.Lot(3m, 20m, day: 2));
            // The service lot is added successfully but is left out of the item's lots, so the
            // count stays 2 and the balance stays 5.
            Assert.True(stock.Add(EItemTypes.Service, Sample.Lot(100m, 1m)).IsSuccess);
            Assert.Equal(2, stock[Sample.ColaId].Count);
            Assert.Equal(5m, stock.GetBalanceQuantity(Sample.ColaId));
            // The weighted average is (2*10 + 3*20) / 5 = 80 / 5 = 16; an unknown item id yields 0
            // instead of failing.
            Assert.Equal(16m, stock.GetWeightedAveragePurchasePrice(Sample.ColaId));
            Assert.Equal(0m, stock.GetWeightedAveragePurchasePrice(99));

            Assert.True(stock.ChangeQuantity(Sample.Lot(4m, 10m)).IsSuccess);
            Assert.True(stock.ChangePrice(Sample.Lot(4m, 12m)).IsSuccess);
            Assert.Equal((4m, 12m), (first.Qty, first.Price));
            Assert.Same(first, Assert.Single(stock.GetUpdatedElements()));
            // After the changes, balance = 4 from the changed lot + 3 from the pack lot = 7.
            Assert.Equal(7m, stock.GetBalanceQuantity(Sample.ColaId));

            stock.Remove(Sample.Lot(4m, 12m));
            Assert.Equal(3m, stock.GetBalanceQuantity(Sample.ColaId));
            // Only the two stored lots raise ElementAdded; the service add raises nothing, so five
            // events arrive in total.
            Assert.Equal(new[] { EStockActions.ElementAdded, EStockActions.ElementAdded, EStockActions.ElementUpdated,
                EStockActions.ElementUpdated, EStockActions.ElementDeleted }, actions);
        }

        [Fact]
        public void Stock_RefreshNormalizeSaveRestoreClear()
        {
            var stock = Sample.ResetStock();
            var synced = Sample.Lot(2m, 10m);
            synced.UpdateId(5);
            stock.Add(Product, synced);
            stock.Add(Product, Sample.Lot(3m, 20m, day: 2));
            Assert.Equal(2, stock.GetNonSyncronizedElements().Count());
            stock.Refresh();
            // After Refresh, only the lot without an id (quantity 3) still counts as
            // non-synchronized.
            Assert.Equal(3m, Assert.Single(stock.GetNonSyncronizedElements()).Qty);

            stock.SaveChanges();
            synced.UpdateQuantity(-2m);
            Assert.Same(synced, Assert.Single(stock.GetAccountedElements()));
            // Bringing synced to 0 makes it accounted, and Normalize then drops it, leaving a
            // single lot.
            stock.Normalize();
            Assert.Empty(stock.GetAccountedElements());
            Assert.Single(stock[Sample.ColaId]);

            stock.Restore();
            // Restore returns to the state saved before the quantity change: 2 + 3 = 5.
            Assert.Equal(5m, stock.GetBalanceQuantity(Sample.ColaId));
            stock.Clear();
            Assert.Empty(stock[Sample.ColaId]);
        }

        [Fact]
        public void Stock_ControlStatesRefuseLotsAndChanges()
        {
            var stock = Sample.ResetStock(ELotMethods.FIFO, EControlStates.NoNegativePrice, EControlStates.NoNegativeBalance);
            Assert.Equal(EStateErrors.NegativePrice, stock.Add(Product, Sample.Lot(1m, -1m)).StateError);
            Assert.Equal(EStateErrors.NegativeBalance, stock.Add(Product, Sample.Lot(-1m, 1m)).StateError);
            // Refused adds leave nothing behind in the stock.
            Assert.Empty(stock[Sample.ColaId]);

            var lot = Sample.Lot(2m, 10m);
            stock.Add(Product, lot);
            // The handlers are attached after the add, so raised counts only the changes that
            // follow.
            int raised = 0;
            stock.StockDataChanged += (element, action) => raised++;
            AxisStockElement changed = null;
            stock.StockDataChanged += (element, action) => changed = element;
            Assert.True(stock.ChangePrice(Sample.Lot(2m, 11m)).IsSuccess);
            Assert.Same(lot, changed);
            // A direct UpdatePrice on the element raises no stock event, which is why raised stays
            // 1 at the end.
            lot.UpdatePrice(10m);
            Assert.Equal(EStateErrors.NegativeBalance, stock.ChangeQuantity(Sample.Lot(-1m, 10m)).StateError);
            Assert.Equal(EStateErrors.NegativePrice, stock.ChangePrice(Sample.Lot(2m, -1m)).StateError);
            // No lot matches price 99, yet the call still reports success and leaves lot at 2 and
            // 10.
            Assert.True(stock.ChangeQuantity(Sample.Lot(5m, 99m)).IsSuccess);
            Assert.Equal((2m, 10m, 1), (lot.Qty, lot.Price, raised));
        }

        [Theory]
        [InlineData(ELotMethods.FIFO, 2)]
        [InlineData(ELotMethods.LIFO, 7)]
        [InlineData(ELotMethods.Choice, 2)]
        public void WriteOff_UsesLotsInOrder(ELotMethods lotMethod, int booked)
        {
            var stock = Sample.ResetStock(lotMethod);
            stock.Add(Product, Sample.Lot(5m, 1.00m, day: 1));
            stock.Add(Product, Sample.Lot(10m, 2.00m, day: 2));
            // 7 is written off from 5 at 1.00 (day 1) and 10 at 2.00 (day 2); the balance ends at
            // 15 - 7 = 8 under every method.
            Assert.True(stock.WriteOffQuantity(Product, Sample.ColaId, 0, 7m).IsSuccess);
            var sale = Assert.Single(stock[Sample.ColaId], e => e.OperationType == EOperTypes.Outcoming);
            // The expected outgoing quantity at 2.00 is 2 for FIFO and Choice (7 less the 5 in the
            // day-1 lot) and 7 for LIFO.
            Assert.Equal(((decimal)booked, 2.00m), (sale.Qty, sale.Price));
            Assert.Equal(8m, stock.GetBalanceQuantity(Sample.ColaId));
        }

        [Fact]
        public void WriteOff_RefusesOversellUnderNoNegativeBalanceOnly()
        {
            var stock = Sample.ResetStock(ELotMethods.FIFO, EControlStates.NoNegativeBalance);
            stock.Add(Product, Sample.Lot(10m, 1m));
            // Writing off 11 against a balance of 10 is refused and adds no outgoing element.
            Assert.Equal(EStateErrors.NegativeBalance, stock.WriteOffQuantity(Product, Sample.ColaId, 0, 11m).StateError);
            Assert.Single(stock[Sample.ColaId]);
            Assert.Equal(10m, stock.GetBalanceQuantity(Sample.ColaId));
            Assert.True(stock.WriteOffQuantity(Product, Sample.ColaId, 0, 6m).IsSuccess);
            Assert.Equal(4m, stock.GetBalanceQuantity(Sample.ColaId));

            stock = Sample.ResetStock();
            stock.Add(Product, Sample.Lot(10m, 1m));
            // A write-off for a service succeeds but leaves the product balance at 10.
            Assert.True(stock.WriteOffQuantity(EItemTypes.Service, Sample.ColaId, 0, 15m).IsSuccess);
            Assert.Equal(10m, stock.GetBalanceQuantity(Sample.ColaId));
            Assert.True(stock.WriteOffQuantity(Product, Sample.ColaId, 0, 15m).IsSuccess);
            // Without NoNegativeBalance, overselling is allowed: 10 - 15 = -5.
            Assert.Equal(-5m, stock.GetBalanceQuantity(Sample.ColaId));
        }

        [Fact]
        public void Element_UpdatesUnderItsStocksControls()
        {
            var controls = new[] { EControlStates.NoNegativeBalance, EControlStates.NoNegativePrice };
            var stock = Sample.ResetStock(ELotMethods.FIFO, controls);
            var lot = Sample.Lot(5m, 1.5m);
            var loose = Sample.Lot(5m, 1.5m);
            stock.Add(Product, lot);
            // Equality and hashing match an element with the same quantity and price, clones
            // included.
            Assert.True(lot == loose && lot.Equals(loose.Clone()));
            Assert.Contains(loose.Clone(), new HashSet<AxisStockElement> { lot });

            // Once attached, the lot follows the stock's controls: 5 - 7 would be negative, so the
            // update is refused.
            Assert.Equal(EStateErrors.NegativeBalance, lot.UpdateQuantity(-7m).StateError);
            Assert.Equal(EStateErrors.NegativePrice, lot.UpdatePrice(-1m).StateError);
            // Refused updates leave quantity, price and IsQtyChanged unchanged.
            Assert.Equal((5m, 1.5m, false), (lot.Qty, lot.Price, lot.IsQtyChanged));
            Assert.True(lot.UpdateQuantity(-5m).IsSuccess);
            Assert.True(lot.IsAccounted && lot.IsQtyChanged);
            // A clone keeps the controls, so going from 0 to -1 is refused.
            Assert.Equal(EStateErrors.NegativeBalance, lot.Clone().UpdateQuantity(-1m).StateError);
            Assert.True(lot != loose);

            // loose belongs to no stock, so a negative price goes through; Validate applies only
            // the controls it is passed.
            Assert.True(loose.UpdatePrice(-1m).IsSuccess);
            Assert.True(loose.Validate(null).IsSuccess);
            Assert.Equal(EStateErrors.NegativePrice, loose.Validate(controls).StateError);

            loose.SaveChanges();
            loose.UpdateQuantity(3m);
            loose.UpdatePrice(2m);
            loose.Restore();
            // Restore goes back to the values from SaveChanges, discarding the later quantity and
            // price.
            Assert.Equal((5m, -1m), (loose.Qty, loose.Price));
        }

        [Fact]
        public void Element_RestoreBringsBackIsAccounted()
        {
            var stock = Sample.ResetStock();
            var lot = Sample.Lot(5m, 1.5m);
            stock.Add(Product, lot);
            lot.SaveChanges();
            lot.UpdateQuantity(-5m);
            lot.Restore();
            // Restore also clears IsAccounted, so Normalize keeps the lot and the balance stays 5.
            Assert.Equal((5m, false), (lot.Qty, lot.IsAccounted));
            stock.Normalize();
            Assert.Equal(5m, stock.GetBalanceQuantity(Sample.ColaId));
        }
    }
}
