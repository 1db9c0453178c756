/*
 * Holds an in-memory ledger of incoming and outgoing stock elements per item through a single
 * shared instance, and writes sales off against open lots in FIFO or LIFO order. Add,
 * ChangeQuantity, ChangePrice, Remove and WriteOffQuantity change the list and report each change
 * through StockDataChanged. The balance and price queries read the same list and count only
 * elements that are not yet accounted. The control states given at creation are checked during
 * write-off and handed to every element that Add accepts. SaveChanges snapshots clones of the
 * list, Restore puts them back, and Normalize drops accounted elements.
 */
using Microinvest.CommonLibrary.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AxisDomain.Nomenclatures
{
    public class AxisStock : Interfaces.IAxisDomain
    {
        #region - Private fields -
        /// <summary>
        /// Created on the first CreateInstance call; the constructor is private, so this is the
        /// only way to get an instance.
        /// </summary>
        private static AxisStock _instance;
        /// <summary>
        /// Live ledger read and changed by every public method; the elements here are the same
        /// objects returned by the indexer and the Get methods.
        /// </summary>
        private readonly IList<AxisStockElement> stock;
        /// <summary>
        /// Snapshot of cloned elements, filled by SaveChanges and copied back by Restore; it stays
        /// empty until the first SaveChanges.
        /// </summary>
        private readonly IList<AxisStockElement> tmpStock;
        private readonly Enums.ELotMethods lotMethod;
        /// <summary>
        /// Controls such as NoNegativeBalance, checked in WriteOffQuantity and given to each
        /// element that Add accepts.
        /// </summary>
        private readonly IList<States.EControlStates> controlStates;
        #endregion // - Private fields -

        #region - Constructor/Init -
        /// <summary>
        /// AxisStock's Private Constructor
        /// </summary>
        private AxisStock(Enums.ELotMethods lotMethod, IList<States.EControlStates> controlStates)
        {
            stock = new List<AxisStockElement>();
            tmpStock = new List<AxisStockElement>();
            this.lotMethod = lotMethod;
            // A null list becomes an empty one, so later Contains checks and element validation
            // receive a list rather than null.
            if (controlStates == null)
            {
                controlStates = new List<States.EControlStates>();
            }
            this.controlStates = controlStates;
        } 
        #endregion // - Constructor/Init -

        #region - Properties -
        /// <summary>
        /// Возвращает список элементов остатка для указанного itemid
        /// </summary>
        /// <param name="itemId">идентификатор ТМЦ</param>
        /// <returns>список</returns>
        public IList<AxisStockElement> this[uint itemId]
        {
            get
            {
                // ToList gives the caller a separate list, so adding to it or removing from it
                // leaves the ledger alone, although the elements themselves are shared.
                return stock.Where(s => s.ItemId == itemId).ToList();
            }
        } 
        #endregion // - Properties -

        #region - Events -
        /// <summary>
        /// Raised after Add, after quantity and price changes, after Remove, and for each lot or
        /// sale a write-off touches; Clear, Normalize, Refresh and Restore change the ledger
        /// without raising it.
        /// </summary>
        public event Action<AxisStockElement, Enums.EStockActions> StockDataChanged;
        #endregion // - Events -

        #region - Public methods -

        /// <summary>
        /// Создает новый объект AxisStock если он не был создан ранее
        /// </summary>
        public static AxisStock CreateInstance(Enums.ELotMethods lotMethod, IList<States.EControlStates> controlStates)
        {
            // The arguments are used only on the first call; later calls return the existing
            // instance with its original lot method and control states.
            return _instance ?? (_instance = new AxisStock(lotMethod, controlStates));
        }

        /// <summary>
        /// Добавляет новый элемент в список остатка
        /// </summary>
        /// <param name="itemType">тип ТМЦ</param>
        /// <param name="element">элемент</param>
        public States.AxisState Add(EItemTypes itemType, AxisStockElement element)
        {
            // Null elements and elements for item types that hold no stock are skipped but
            // reported as success, so callers need not filter them.
            if (element is null || !IsStockingItemType(itemType)) 
            {
                return new States.AxisState(isSuccess: true);
            }

            // A failed validation is returned as is; in that case the element gets no control
            // states, is not added and no event is raised.
            States.AxisState state = element.Validate(controlStates);

            if (!state.IsSuccess)
            {
                return state;
            }

            element.SetControlStates(controlStates);
            stock.Add(element);
            StockDataChanged?.Invoke(element, Enums.EStockActions.ElementAdded);

            return state;
        }

        /// <summary>
        /// Изменяет количество указанного элемента, если присутствует в списке
        /// </summary>
        /// <param name="element">элемент</param>
        public States.AxisState ChangeQuantity(AxisStockElement element)
        {
            if (element is null)
            {
                return new States.AxisState(isSuccess: true);
            }

            // The match uses every key field except Qty, the value being changed, so an element
            // whose price or time differs is not found.
            var stockEl = stock.FirstOrDefault(e =>
            e.Id == element.Id &&
            e.OperationType == element.OperationType &&
            e.ItemId == element.ItemId &&
            e.DateTime == element.DateTime &&
            e.Price == element.Price);

            if (stockEl is null)
            {
                // An element that is not found is not treated as an error.
                return new States.AxisState(isSuccess: true);
            }

            // The difference between the wanted and the current quantity is passed; for example,
            // wanting 7 over a stored 10 passes -3.
            var state = stockEl.UpdateQuantity(element.Qty - stockEl.Qty);

            if (state.IsSuccess)
            {
                StockDataChanged?.Invoke(stockEl, Enums.EStockActions.ElementUpdated);
            }

            return state;
        }

        /// <summary>
        /// Изменяет цену указанного элемента, если присутствует в списке
        /// </summary>
        /// <param name="element">элемент</param>
        public States.AxisState ChangePrice(AxisStockElement element)
        {
            if (element is null)
            {
                return new States.AxisState(isSuccess: true);
            }

            // Mirrors ChangeQuantity, but matches on Qty and leaves Price, the value being
            // changed, out of the key.
            AxisStockElement stockEl = stock.FirstOrDefault(e =>
            e.Id == element.Id &&
            e.OperationType == element.OperationType &&
            e.ItemId == element.ItemId &&
            e.DateTime == element.DateTime &&
            e.Qty == element.Qty);

            if (stockEl is null)
            {
                return new States.AxisState(isSuccess: true);
            }

            var state = stockEl.UpdatePrice(element.Price);

            if (state.IsSuccess)
            {
                StockDataChanged?.Invoke(stockEl, Enums.EStockActions.ElementUpdated);
            }

            return state;
        }

        /// <summary>
        /// Удаляет указанный элемент из списка остатка
        /// </summary>
        /// <param name="element">элемент</param>
        public void Remove(AxisStockElement element)
        {
            if (element is null)
            {
                return;
            }

            // Only an element equal by == to one in the ledger is removed; otherwise the call
            // returns without raising an event.
            AxisStockElement stockEl = stock.FirstOrDefault(e => e == element);

            if (stockEl is null)
            {
                return;
            }

            stock.Remove(stockEl);
            StockDataChanged?.Invoke(stockEl, Enums.EStockActions.ElementDeleted);
        }

        /// <summary>
        /// Списывает указанное количество актуального ТМЦ, если позволяет остаток
        /// </summary>
        /// <param name="itemType">тип ТМЦ</param>
        /// <param name="productId">идентификатор ТМЦ</param>
        /// <param name="storageId">идентификатор склада</param>
        /// <param name="qtyGap">количество для списания</param>
        public States.AxisState WriteOffQuantity(EItemTypes itemType, uint productId, uint storageId, decimal qtyGap)
        {
            if (!IsStockingItemType(itemType))
            {
                return new States.AxisState(isSuccess: true);
            }

            // Open lots are the product's unaccounted incoming elements plus its positive reverse
            // outcomings.
            var balances = stock.Where(el =>
            el.ItemId == productId &&
            ((el.OperationType == EOperTypes.Incoming) ||
            (el.OperationType == EOperTypes.ReverseOutcoming && el.Qty > 0)) &&
            !el.IsAccounted);

            if (balances is null)
            {
                return new States.AxisState(isSuccess: true);
            }

            IList<AxisStockElement> sortedDomainBalances;
            // Choice and any other method fall to the default and are treated like FIFO, oldest
            // lot first.
            switch (lotMethod)
            {
                case Enums.ELotMethods.FIFO:
                    sortedDomainBalances = balances.OrderBy(el => el.DateTime).ToList();
                    break;
                case Enums.ELotMethods.LIFO:
                    sortedDomainBalances = balances.OrderByDescending(el => el.DateTime).ToList();
                    break;
                default:
                    sortedDomainBalances = balances.OrderBy(el => el.DateTime).ToList();
                    break;
            }

            // Open sales are unaccounted outcomings and negative reverse outcomings;
            // MarkAsAccounted later takes them oldest first.
            var sales = stock.Where(s =>
            ((s.OperationType == EOperTypes.Outcoming) ||
            (s.OperationType == EOperTypes.ReverseOutcoming && s.Qty < 0)) &&
            !s.IsAccounted &&
            s.ItemId == productId);

            // Local list; the requested quantity is appended to it as a zero-price sale, so it
            // counts in the totals below but never enters the ledger.
            IList<AxisStockElement> sortedDomainSales = new List<AxisStockElement>();
            if (sales != null)
            {
                sortedDomainSales = sales.OrderBy(s => s.DateTime).ToList();
            }

            //додавання можливих непочрахованих реалізацій у загальний результат розрахунку
            sortedDomainSales.Add(new AxisStockElement(storageId, EOperTypes.Outcoming, DateTime.Now, productId, qtyGap, 0));

            //контроль від'ємного залишку 
            if (controlStates.Contains(States.EControlStates.NoNegativeBalance))
            {
                // The open sales, the new quantity among them, must not exceed the open lots.
                if (sortedDomainSales.Sum(el => el.Qty) > sortedDomainBalances.Sum(el => el.Qty))
                {
                    // For example, open lots of 5 and 10 against sales of 4 and 12 give 16 over
                    // 15, so nothing is written off.
                    return new States.AxisState(false, States.EStateErrors.NegativeBalance);
                }
            }

            // Lots are sorted again in descending order of operation type; LINQ ordering is
            // stable, so lots of the same type keep the FIFO or LIFO order chosen above.
            foreach (var balance in sortedDomainBalances.OrderByDescending(oper => oper.OperationType))
            {
                // Recomputed for each lot because MarkAsAccounted reduces or removes the sales
                // covered by the previous lot.
                decimal sum = sortedDomainSales.Sum(s => Math.Abs(s.Qty));
                // For example, a lot of 2 against open sales totalling 3 is drained and leaves
                // qtyGap at 1 for the next lot, while a lot of 5 against 3 goes to the else
                // branch.
                if (balance.Qty <= sum)
                {
                    // Sales quantity still uncovered after this lot.
                    qtyGap = sum - balance.Qty;
                    MarkAsAccounted(ref sortedDomainSales, balance.Qty);
                    // The lot is zeroed only after the sales it covers are marked; its own
                    // quantity is passed negated.
                    balance.UpdateQuantity(-balance.Qty);
                    StockDataChanged?.Invoke(balance, Enums.EStockActions.ElementUpdated);
                }
                else
                {
                    // This lot covers what remains, so the remaining qtyGap is written as a new
                    // outcoming at this lot's price; Add validates it and raises ElementAdded, and
                    // the lot's own quantity is not reduced here.
                    AxisStockElement element = new AxisStockElement(
                                                                0,
                                                                EOperTypes.Outcoming,
                                                                DateTime.Now,
                                                                productId,
                                                                qtyGap,
                                                                balance.Price);
                    element.UpdateId(storageId);
                    Add(itemType, element);
                    qtyGap = 0;
                }

                if (qtyGap <= 0)
                {
                    break;
                }
            }

            // A remainder is left when there are no open lots or all of them were drained; it is
            // stored with a negated quantity, priced at the first lot in lot order, or at 0 when
            // there are no lots.
            if (qtyGap != 0)
            {
                AxisStockElement element = new AxisStockElement(
                                                                0,
                                                                EOperTypes.Outcoming,
                                                                DateTime.Now,
                                                                productId,
                                                                -qtyGap,
                                                                sortedDomainBalances != null && sortedDomainBalances.Count > 0 ? sortedDomainBalances.First().Price : 0);
                element.UpdateId(storageId);
                Add(itemType, element);
            }

            return new States.AxisState(isSuccess: true);
        }

        /// <summary>
        /// Возвращает взвешенную среднюю цену приобретения указанного ТМЦ
        /// </summary>
        /// <param name="itemId">идентификатор ТМЦ</param>
        public decimal GetWeightedAveragePurchasePrice(uint itemId)
        {
            // Only unaccounted incoming elements count; reverse outcomings are left out.
            var purchases = stock.Where(el => el.ItemId == itemId && el.OperationType == EOperTypes.Incoming && !el.IsAccounted);

            if (purchases != null)
            {
                decimal totalQty = purchases.Sum(el => el.Qty);
                decimal totalSum = purchases.Sum(el => el.Qty * el.Price);

                // For example, 2 at 10 and 3 at 20 give 80 / 5 = 16; with no matching purchases
                // the total quantity is zero and 0 is returned.
                if (totalQty != 0)
                {
                    return totalSum / totalQty;
                }
            }

            return 0;
        }

        /// <summary>
        /// Возвращает остаток ТМЦ на складе
        /// </summary>
        /// <param name="productId">идентификатор ТМЦ</param>
        public decimal GetBalanceQuantity(uint productId)
        {
            var balances = stock.Where(s => s.ItemId == productId && !s.IsAccounted);

            if (balances != null)
            {
                // Absolute quantities are signed by operation type, while reverse outcomings keep
                // their own sign; incoming 10, outcoming 3 and reverse outcoming -2 give 10 - 3 -
                // 2 = 5, and types that OperationSign maps to 0 add nothing.
                return balances.Sum(s => ((s.OperationType == EOperTypes.ReverseOutcoming ? s.Qty : Math.Abs(s.Qty)) * OperationSign(s.OperationType)));
            }

            return 0;
        }

        /// <summary>
        /// Возвращает коллекцию элементов с измеными парамерами
        /// </summary>
        public IEnumerable<AxisStockElement> GetUpdatedElements()
        {
            // The flags are only read here; this method clears none of them.
            return stock.Where(el => el.IsPriceChanged || el.IsQtyChanged);
        }

        /// <summary>
        /// Возвращает элементы, которые не были синхронизированы
        /// </summary>
        public IEnumerable<AxisStockElement> GetNonSyncronizedElements()
        {
            // This includes elements with Id 0, which Refresh never marks as synchronized.
            return stock.Where(e => !e.IsSyncronized);
        }

        /// <summary>
        /// Возвращает коллекцию учтенных элементов
        /// </summary>
        public IEnumerable<AxisStockElement> GetAccountedElements()
        {
            return stock.Where(e => e.IsAccounted);
        }

        /// <summary>
        /// Удаляет элементы остатка, которые были учтены
        /// </summary>
        public void Normalize()
        {
            var accountedElements = GetAccountedElements();
            if (accountedElements is null)
            {
                return;
            }

            // The query is deferred and runs again on each ElementAt against the shrinking ledger,
            // so removal starts at the last match and works backwards; removing a later match does
            // not shift the positions of earlier ones.
            for (int i = accountedElements.Count() - 1; i >= 0; i--)
            {
                this.stock.Remove(accountedElements.ElementAt(i));
            }
        }

        /// <summary>
        /// Снимает флаг "Не синхронизирован" для элементов остатка
        /// </summary>
        public void Refresh()
        {
            // Elements with Id 0 are left unsynchronized.
            var nonSyncrElements = stock.Where(s => s.IsSyncronized == false && s.Id != 0);
            foreach (var element in nonSyncrElements)
            {
                element.UpdateIsSyncronizedIndicator(true);
            }
        }

        /// <summary>
        /// Полностью очищает список остатка
        /// </summary>
        public void Clear()
        {
            // Only the live ledger is emptied; the snapshot survives, so Restore can bring the
            // elements back, and no event is raised.
            stock.Clear();
        }
        #endregion // - Public methods -

        #region - Private Methods -
        /// <summary>
        /// Reverse surplus counts as incoming; any type not listed returns 0 and so drops out of
        /// GetBalanceQuantity.
        /// </summary>
        private int OperationSign(EOperTypes operType)
        {
            switch (operType)
            {
                case EOperTypes.Outcoming: return -1;
                case EOperTypes.Incoming:
                case EOperTypes.ReverseOutcoming:
                case EOperTypes.ReverseSurplus: return 1;
                default: return 0;
            }
        }

        /// <summary>
        /// Spreads qty over the open sales, starting with the oldest.
        /// </summary>
        private void MarkAsAccounted(ref IList<AxisStockElement> sales, decimal qty)
        {
            for (int i = 0; i < sales.Count; i++)
            {
                decimal saleQty = Math.Abs(sales[i].Qty);
                decimal coveredQty = Math.Min(Math.Abs(qty), saleQty);
                // Reverse outcomings and negative outcomings have the covered amount added and
                // other sales have it subtracted, so each moves toward zero.
                sales[i].UpdateQuantity(sales[i].OperationType == EOperTypes.ReverseOutcoming || (sales[i].OperationType == EOperTypes.Outcoming && sales[i].Qty < 0) ? coveredQty : -coveredQty);
                // qty drops by the whole sale even when only part of it was covered; qty 2 against
                // a sale of 3 covers 2 and leaves qty at -1, which ends the loop.
                qty -= saleQty;
                StockDataChanged?.Invoke(sales[i], Enums.EStockActions.ElementUpdated);
                if (sales[i].IsAccounted)
                {
                    // Removing a sale shifts the next one into this index, so i is stepped back to
                    // visit it.
                    sales.Remove(sales[i]);
                    i--;
                }
                if (qty <= 0)
                    break;
            }
        }

        public void SaveChanges()
        {
            // Each element is cloned, so later changes to live elements do not reach the snapshot.
            tmpStock.Clear();
            foreach (var el in this.stock)
            {
                tmpStock.Add(el.Clone());
            }
        }

        public void Restore()
        {
            // Clones again, so the snapshot stays unchanged and Restore can be repeated; before
            // any SaveChanges the snapshot is empty and this empties the ledger. No events are
            // raised.
            this.stock.Clear();
            foreach (var el in tmpStock)
            {
                this.stock.Add(el.Clone());
            }
        }

        /// <summary>
        /// Only Product and PackProduct hold stock; every other item type, listed or not, returns
        /// false.
        /// </summary>
        private bool IsStockingItemType(EItemTypes itemType)
        {
            switch (itemType)
            {
                case EItemTypes.Product:
                case EItemTypes.PackProduct:
                    return true;
                case EItemTypes.Service:
                case EItemTypes.Notebook:
                case EItemTypes.Dish:
                case EItemTypes.DishSet:
                case EItemTypes.Note:
                    return false;
                default:
                    return false;
            } 
        } 
        #endregion  // - Private Methods -
    }
}
