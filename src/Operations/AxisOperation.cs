/*
 * Holds an operation as a list of priced lines plus an optional customer and trade object, and
 * applies those lines to the process-wide stock. AddProduct builds each line through
 * AxisOperationProductFactory from the operation type. Setting the customer or trade object
 * reprices or rediscounts every existing line. So do their later price group or group discount
 * events, through the private helpers at the end. Perform writes the lines into the stock;
 * subclasses replace the base version, which adds one stock element per line. The caller then
 * keeps the result with SaveChanges or rolls it back with Restore, and in NoStock mode all three
 * do nothing. Stock changes come back out as the parameterless StockDataChanged event. Dispose
 * detaches the handlers attached to the customer, its group, the trade object and the stock.
 */
using System;
using System.Collections.Generic;
using AxisDomain.Enums;
using AxisDomain.Interfaces;
using AxisDomain.Nomenclatures;
using AxisDomain.Operations.OperationElement;
using AxisDomain.States;
using Microinvest.CommonLibrary.Enums;
using System.Linq;

namespace AxisDomain.Operations
{
    /// <summary>
    /// Axis operation.
    /// </summary>
    public abstract class AxisOperation : IDisposable, IAxisDomain
    {
        #region Fields
        /// <summary>
        /// The process's one shared stock; only the first CreateInstance call's lot method and
        /// control states take effect.
        /// </summary>
        protected readonly AxisStock stock;
        /// <summary>
        /// Decides whether Perform, SaveChanges and Restore touch the stock. In NoStock mode none
        /// of them does, and Perform still reports success.
        /// </summary>
        protected readonly EDomainModes domainMode;

        /// <summary>
        /// Lines in the order they were added; RemoveProduct(int) indexes into this order, and
        /// TotalAmount sums it, giving 0 for an empty list.
        /// </summary>
        private readonly List<IAxisOperationProduct> productsList;
        /// <summary>
        /// Passed, together with controlStates and priceMode, to every line that
        /// AddProduct(AxisProduct) builds, so those lines get the operation's lot method and
        /// checks.
        /// </summary>
        private readonly ELotMethods lotMethod;
        private readonly IList<EControlStates> controlStates;
        private readonly EPurchasePriceModes priceMode;
        /// <summary>
        /// Handed on to each line AddProduct builds; the operation itself never calls it.
        /// </summary>
        private readonly INomenclatureHelper nomenclatureHelper;
        #endregion

        #region Events
        /// <summary>
        /// Raised with no arguments whenever the stock raises its own StockDataChanged; the element
        /// and the action are not passed on.
        /// </summary>
        public event Action StockDataChanged;
        #endregion

        #region Init
        protected AxisOperation(
            EOperTypes operationType,
            EOperationSigns operationSign,
            EDomainModes domainMode,
            ELotMethods lotMethod,
            IList<EControlStates> controlStates,
            EPurchasePriceModes priceMode,
            INomenclatureHelper nomenclatureHelper)
        {
            this.stock = AxisStock.CreateInstance(lotMethod, controlStates);
            this.OperationType = operationType;
            this.OperationSign = operationSign;
            this.domainMode = domainMode;
            this.lotMethod = lotMethod;
            this.controlStates = controlStates;

            this.productsList = new List<IAxisOperationProduct>();

            this.priceMode = priceMode;
            this.nomenclatureHelper = nomenclatureHelper;

            // The stock now holds a reference to this operation through this handler. Dispose
            // removes it, and until then the operation stays reachable from the stock and keeps
            // raising StockDataChanged.
            this.stock.StockDataChanged += Stock_DataChanged;
        }
        #endregion
        /// <summary>
        /// Operation Type.
        /// </summary>
        public EOperTypes OperationType { get; private set; }

        /// <summary>
        /// Operation Sign.
        /// </summary>
        public EOperationSigns OperationSign { get; private set; }

        /// <summary>
        /// Customer.
        /// </summary>
        public AxisCompany Customer { get; private set; }

        /// <summary>
        /// TradeObject.
        /// </summary>
        public AxisTradeObject TradeObject { get; private set; }

        /// <summary>
        /// Product list.
        /// </summary>
        public IReadOnlyList<IAxisOperationProduct> ProductsList { get { return this.productsList; } }

        /// <summary>
        /// Total amount of the operation.
        /// </summary>
        public decimal TotalAmount { get { return this.productsList.Sum(p => p.Amount); } }

        /// <summary>
        /// Set new customer.
        /// </summary>
        /// <param name="customer">Customer.</param>
        public void SetCustomer(AxisCompany customer)
        {
            // The handlers on the previous customer and its group are detached first, so a
            // replaced customer can no longer reprice or rediscount these lines.
            if (this.Customer != null)
            {
                this.Customer.PriceGroupChanged -= this.CustomerPriceGroupChanged;
                if (this.Customer.Group != null)
                {
                    this.Customer.Group.DiscountChanged -= this.CustomerDiscountChanged;
                }
            }

            this.Customer = customer;
            // Existing lines are repriced before the new handlers are attached, so the initial
            // update is not repeated by an event. Without a customer they go back to the Retail
            // price group, as AddProduct prices them.
            this.UpdateCustomerPriceGroup(this.Customer == null ? EPriceGroups.Retail : this.Customer.PriceGroup);
            // The group discount is combined with each line's base discount by
            // SetAdditionalDiscount; a manual discount set on a line is replaced. Without a
            // customer group only the base discount is left.
            this.SetAdditionalDiscount(this.Customer == null || this.Customer.Group == null ? decimal.Zero : this.Customer.Group.Discount);

            if (this.Customer != null)
            {
                this.Customer.PriceGroupChanged += this.CustomerPriceGroupChanged;
                if (this.Customer.Group != null)
                {
                    this.Customer.Group.DiscountChanged += this.CustomerDiscountChanged;
                }
            }
        }

        /// <summary>
        /// Set new trade object.
        /// </summary>
        /// <param name="tradeObject">Trade object.</param>
        public void SetTradeObject(AxisTradeObject tradeObject)
        {
            // Detaching the old trade object's handler first keeps it from repricing these lines
            // after it has been replaced.
            if (this.TradeObject != null)
            {
                this.TradeObject.PriceGroupChanged -= this.TradeObjectPriceGroupChanged;
            }

            this.TradeObject = tradeObject;
            // Without a trade object the lines go back to the Retail price group, as AddProduct
            // prices them.
            this.UpdateTradeObjectPriceGroup(this.TradeObject == null ? EPriceGroups.Retail : this.TradeObject.PriceGroup);

            if (this.TradeObject != null)
            {
                this.TradeObject.PriceGroupChanged += this.TradeObjectPriceGroupChanged;
            }
        }

        /// <summary>
        /// Add new product.
        /// </summary>
        /// <param name="product">Product.</param>
        public void AddProduct(AxisProduct product)
        {
            // Uses the factory overload whose order is lotMethod, controlStates, priceMode. The
            // line gets the current customer and trade object price groups, or Retail for
            // whichever is missing.
            IAxisOperationProduct newProduct = AxisOperationProductFactory.CreateInstance(
                this.OperationType,
                product,
                this.Customer == null ? EPriceGroups.Retail : this.Customer.PriceGroup,
                this.TradeObject == null ? EPriceGroups.Retail : this.TradeObject.PriceGroup,
                this.lotMethod,
                this.controlStates,
                priceMode,
                nomenclatureHelper);
            // The group discount is merged into the new line's base discount. With no group, the
            // line keeps the base discount its constructor set.
            if (this.Customer != null && this.Customer.Group != null)
            {
                newProduct.SetAdditionalDiscount(this.Customer.Group.Discount);
            }

            this.productsList.Add(newProduct);
        }

        /// <summary>
        /// Add new product.
        /// </summary>
        /// <param name="newProduct">New product.</param>
        public void AddProduct(IAxisOperationProduct newProduct)
        {
            // A line built elsewhere keeps the price groups it was created with. Only the customer
            // group discount is applied here, and it replaces any discount the line already had.
            if (this.Customer != null && this.Customer.Group != null)
            {
                newProduct.SetAdditionalDiscount(this.Customer.Group.Discount);
            }

            this.productsList.Add(newProduct);
        }

        /// <summary>
        /// Remove product.
        /// </summary>
        /// <param name="product">Product.</param>
        public void RemoveProduct(IAxisOperationProduct product)
        {
            // Lines are matched by their GUID Id, not by reference, so any line object carrying
            // the same Id removes the stored one. An unknown Id leaves the list unchanged.
            IAxisOperationProduct productToRemove = this.productsList.FirstOrDefault(p => p.Id == product.Id);
            if (productToRemove != null)
            {
                this.productsList.Remove(productToRemove);
            }
        }

        /// <summary>
        /// Remove product by index.
        /// </summary>
        /// <param name="recordIndex">Record index.</param>
        public void RemoveProduct(int recordIndex)
        {
            // Indexes out of range, including negative ones, are ignored instead of throwing.
            if (recordIndex > -1 && recordIndex < this.productsList.Count)
            {
                this.productsList.RemoveAt(recordIndex);
            }
        }

        /// <summary>
        /// Remove products.
        /// </summary>
        /// <param name="products">Products.</param>
        public void RemoveProduct(IEnumerable<IAxisOperationProduct> products)
        {
            // Copied first, so ProductsList itself can be passed while lines are removed from it.
            foreach (IAxisOperationProduct product in products.ToList())
            {
                this.RemoveProduct(product);
            }
        }

        /// <summary>
        /// Clear product list.
        /// </summary>
        public void ClearProductsList()
        {
            this.productsList.Clear();
        }

        /// <summary>
        /// Performs the operation on the shared stock.
        /// </summary>
        /// <returns>A state of the operation.</returns>
        public virtual AxisState Perform()
        {
            switch (this.domainMode)
            {
                case EDomainModes.NoStock:
                    {
                        // Perform without stock.
                        break;
                    }
                case EDomainModes.WithStock:
                    {
                        // Perform with stock.

                        // Fills the stock with the new data.
                        foreach (IAxisOperationProduct product in this.ProductsList)
                        {
                            AxisState result;

                            // The id starts as 0 and is replaced by the line's StorageId. Quantity
                            // is in base units: 3 of a code with Multiplier 12 enter the stock as
                            // 36, valued at the line's BalancePrice.
                            AxisStockElement stockInput = new AxisStockElement(
                                id: 0,
                                operType: this.OperationType,
                                lotDate: DateTime.Now,
                                productId: product.ProductId,
                                quantity: product.Qty * product.ActiveProductCode.Multiplier,
                                price: product.BalancePrice);
                            stockInput.UpdateId(product.StorageId);
                            // The product type is passed to the stock separately from the element.
                            result = this.stock.Add(product.ProductType, stockInput);

                            // The first failure ends the loop: the stock is restored and that
                            // failing state is returned, so no later line is added.
                            if (!result.IsSuccess)
                            {
                                this.stock.Restore();
                                return result;
                            }
                        }
                        break;
                    }
            }

            // Also reached in NoStock mode and for an empty list, so success alone does not mean
            // the stock changed.
            return new AxisState(isSuccess: true, stateError: EStateErrors.NoError);
        }

        /// <summary>
        /// Saves changes.
        /// </summary>
        public void SaveChanges()
        {
            switch (this.domainMode)
            {
                case EDomainModes.NoStock:
                    {
                        break;
                    }
                case EDomainModes.WithStock:
                    {
                        this.stock.SaveChanges();
                        break;
                    }
            }
        }

        /// <summary>
        /// Restore changes.
        /// </summary>
        public void Restore()
        {
            switch (this.domainMode)
            {
                case EDomainModes.NoStock:
                    {
                        break;
                    }
                case EDomainModes.WithStock:
                    {
                        this.stock.Restore();
                        break;
                    }
            }
        }

        /// <summary>
        /// These readers and RefreshStockData do not check domainMode, unlike Perform, SaveChanges
        /// and Restore; they query the stock in either mode.
        /// </summary>
        public IEnumerable<AxisStockElement> GetNonSyncronizedStockElements()
        {
            return this.stock.GetNonSyncronizedElements();
        }

        public IEnumerable<AxisStockElement> GetAccountedStockElements()
        {
            return this.stock.GetAccountedElements();
        }

        public void RefreshStockData()
        {
            this.stock.Refresh();
            this.stock.Normalize();
        }

        #region Dispose method
        /// <summary>
        /// The stock is shared with other operations and lines, so it is not disposed here; only
        /// this instance's handlers are removed.
        /// </summary>
        public void Dispose()
        {
            if (this.Customer != null)
            {
                this.Customer.PriceGroupChanged -= this.CustomerPriceGroupChanged;
                if (this.Customer.Group != null)
                {
                    this.Customer.Group.DiscountChanged -= this.CustomerDiscountChanged;
                }
            }

            if (this.TradeObject != null)
            {
                this.TradeObject.PriceGroupChanged -= this.TradeObjectPriceGroupChanged;
            }

            this.stock.StockDataChanged -= this.Stock_DataChanged;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Raised by the customer's group. The new group discount is combined with each line's base
        /// discount, as SetCustomer does.
        /// </summary>
        private void CustomerDiscountChanged(AxisNomenclatureGroup customerGroup)
        {
            this.SetAdditionalDiscount(customerGroup.Discount);
        }

        private void CustomerPriceGroupChanged(EPriceGroups priceGroup)
        {
            this.UpdateCustomerPriceGroup(priceGroup);
        }

        private void TradeObjectPriceGroupChanged(EPriceGroups priceGroup)
        {
            this.UpdateTradeObjectPriceGroup(priceGroup);
        }

        /// <summary>
        /// Each line reprices its active code for the new group, which overwrites any price set
        /// earlier with UpdatePrice.
        /// </summary>
        private void UpdateCustomerPriceGroup(EPriceGroups priceGroup)
        {
            foreach (IAxisOperationProduct product in this.ProductsList)
            {
                product.UpdateCustomerPriceGroup(priceGroup);
            }
        }

        private void UpdateTradeObjectPriceGroup(EPriceGroups priceGroup)
        {
            foreach (IAxisOperationProduct product in this.ProductsList)
            {
                product.UpdateTradeObjectPriceGroup(priceGroup);
            }
        }

        /// <summary>
        /// Each line rejects a discount outside 0 to 100 and keeps its old discount. The states
        /// returned here are not checked, so such a value changes nothing, silently.
        /// </summary>
        private void SetAdditionalDiscount(decimal discount)
        {
            foreach (IAxisOperationProduct product in this.productsList)
            {
                product.SetAdditionalDiscount(discount);
            }
        }

        /// <summary>
        /// Subscribers to StockDataChanged only learn that something changed, not which element or
        /// which action.
        /// </summary>
        private void Stock_DataChanged(AxisStockElement newElement, EStockActions stockAction)
        {
            this.StockDataChanged?.Invoke();
        }
        #endregion
    }
}
