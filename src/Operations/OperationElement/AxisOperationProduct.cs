using AxisDomain.Enums;
using AxisDomain.Interfaces;
using AxisDomain.Nomenclatures;
using AxisDomain.States;
using Microinvest.CommonLibrary.Enums;
using Microinvest.CommonLibrary.Helpers.Validator;
using System;
using System.Collections.Generic;

namespace AxisDomain.Operations.OperationElement
{
    /// <summary>
    /// Axis operation product.
    /// </summary>
    public abstract class AxisOperationProduct : IAxisOperationProduct
    {
        #region Fields
        /// <summary>
        /// Can be null; the rounding in Price, Amount and CalculateDiscountAmount then falls back
        /// to Math.Round, and GetVATValue works out the VAT itself.
        /// </summary>
        protected readonly INomenclatureHelper nomenclatureHelper;
        /// <summary>
        /// The same shared stock as the operation's; BalanceQty and the weighted average price are
        /// read from it.
        /// </summary>
        protected readonly AxisStock stock;
        protected readonly IList<EControlStates> controlStates;
        protected readonly EPurchasePriceModes priceMode;

        protected AxisProduct product;
        protected EPriceGroups customerPriceGroup;
        protected EPriceGroups tradeObjectPriceGroup;

        private AxisProductCode activeProductCode;
        private decimal price;
        #endregion

        #region Abstract methods
        /// <summary>
        /// Clones an element.
        /// </summary>
        /// <returns>Clone of the element.</returns>
        public abstract IAxisOperationProduct Clone();
        #endregion

        #region Protected abstract methods
        /// <summary>
        /// Gets a base price of the product.
        /// </summary>
        /// <returns>Base price of the product.</returns>
        protected abstract decimal GetPrice();

        /// <summary>
        /// Gets a base discount of the operation product.
        /// </summary>
        /// <returns>Base discount.</returns>
        protected abstract decimal GetBaseDiscount();
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="AxisOperationProduct"/> class.
        /// </summary>
        /// <param name="product">Item.</param>
        /// <param name="customerPriceGroup">Customer price group.</param>
        /// <param name="tradeObjectPriceGroup">Trade price group.</param>
        /// <param name="priceMode">Price mode.</param>
        /// <param name="nomenclatureHelper">Nomenclature helper.</param>
        public AxisOperationProduct(
            AxisProduct product,
            EPriceGroups customerPriceGroup,
            EPriceGroups tradeObjectPriceGroup,
            EPurchasePriceModes priceMode,
            INomenclatureHelper nomenclatureHelper)
            : this(
                  product: product,
                  customerPriceGroup: customerPriceGroup,
                  tradeObjectPriceGroup: tradeObjectPriceGroup,
                  lotMethod: ELotMethods.FIFO,
                  controlStates: null,
                  priceMode: priceMode,
                  nomenclatureHelper: nomenclatureHelper)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AxisOperationProduct"/> class.
        /// </summary>
        /// <param name="product">Product.</param>
        /// <param name="customerPriceGroup">Customer price group.</param>
        /// <param name="tradeObjectPriceGroup">Trade price group.</param>
        /// <param name="priceMode">Price mode.</param>
        /// <param name="controlStates">Control states validation.</param>
        /// <param name="nomenclatureHelper">Nomenclature helper.</param>
        public AxisOperationProduct(
            AxisProduct product,
            EPriceGroups customerPriceGroup,
            EPriceGroups tradeObjectPriceGroup,
            EPurchasePriceModes priceMode,
            IList<EControlStates> controlStates,
            INomenclatureHelper nomenclatureHelper)
            : this(
                  product: product,
                  customerPriceGroup: customerPriceGroup,
                  tradeObjectPriceGroup: tradeObjectPriceGroup,
                  lotMethod: ELotMethods.FIFO,
                  controlStates: controlStates,
                  priceMode: priceMode,
                  nomenclatureHelper: nomenclatureHelper)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AxisOperationProduct"/> class.
        /// </summary>
        /// <param name="product">Product.</param>
        /// <param name="customerPriceGroup">Customer price group.</param>
        /// <param name="tradeObjectPriceGroup">Trade price group.</param>
        /// <param name="lotMethod">Lot method.</param>
        /// <param name="priceMode">Price mode.</param>
        /// <param name="controlStates">Control states validation.</param>
        /// <param name="nomenclatureHelper">Nomenclature helper.</param>
        public AxisOperationProduct(
            AxisProduct product,
            EPriceGroups customerPriceGroup,
            EPriceGroups tradeObjectPriceGroup,
            ELotMethods lotMethod,
            IList<EControlStates> controlStates,
            EPurchasePriceModes priceMode,
            INomenclatureHelper nomenclatureHelper)
        {
            // A new GUID for each line, so two lines for the same product stay distinct for
            // RemoveProduct.
            this.Id = Guid.NewGuid().ToString();

            this.customerPriceGroup = customerPriceGroup;
            this.tradeObjectPriceGroup = tradeObjectPriceGroup;

            this.controlStates = controlStates;
            this.priceMode = priceMode;
            this.nomenclatureHelper = nomenclatureHelper;

            // The control states are passed to this line's own stock as well as used in the
            // quantity and price checks.
            this.stock = AxisStock.CreateInstance(lotMethod, controlStates);

            // Runs last, because UpdateProduct uses the fields set above and calls the abstract
            // getters of derived classes.
            this.UpdateProduct(product);
        }

        /// <summary>
        /// GUID of the element.
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Identifier in the storage.
        /// </summary>
        public uint StorageId { get; private set; }

        /// <summary>
        /// Identifier of the nomenclature product.
        /// </summary>
        public uint ProductId { get { return this.product.Id; } }

        /// <summary>
        /// Type of the product.
        /// </summary>
        public EItemTypes ProductType { get { return this.product.ProductType; } }

        /// <summary>
        /// Name of the product.
        /// </summary>
        public string ProductName { get { return this.product.Name; } }

        /// <summary>
        /// Code.
        /// </summary>
        public string Code { get { return this.product.GetCode().Code; } }

        /// <summary>
        /// Bar code.
        /// </summary>
        public string Barcode { get { return this.product.GetBarcode().Code; } }

        /// <summary>
        /// Barcode type.
        /// </summary>
        public EBarcodeTypes BarcodeType { get; private set; }

        /// <summary>
        /// Product active code.
        /// </summary>
        public AxisProductCode ActiveProductCode
        {
            get
            {
                return this.activeProductCode;
            }
            private set
            {
                this.activeProductCode = value;
                // BarcodeType is set only when a code is present; a null code leaves the previous
                // type, which GetBaseQty then reads.
                if (this.activeProductCode != null)
                {
                    BaseValidator.IsNotStandartBarcode(this.activeProductCode.Code, out EBarcodeTypes barcodeType);
                    this.BarcodeType = barcodeType;
                }
            }
        }

        /// <summary>
        /// All product codes.
        /// </summary>
        public IReadOnlyList<AxisProductCode> Codes { get { return this.product.Codes; } }

        /// <summary>
        /// Balance quantity.
        /// </summary>
        public decimal BalanceQty { get { return this.stock.GetBalanceQuantity(this.product.Id); } }

        /// <summary>
        /// Quantity.
        /// </summary>
        public decimal Qty { get; private set; }

        /// <summary>
        /// Balance price.
        /// </summary>
        public virtual decimal BalancePrice { get { return this.GetPurchasePrice(); } }

        /// <summary>
        /// Price.
        /// </summary>
        public decimal Price
        {
            get
            {
                if (this.nomenclatureHelper != null)
                {
                    // The raw price is stored and rounded only when read, so repeated updates do
                    // not build up rounding error.
                    return this.nomenclatureHelper.RoundPrice(this.price);
                }
                else
                {
                    // Without a helper, three decimals, with halves rounded away from zero: 1.2345
                    // reads as 1.235.
                    return Math.Round(this.price, 3, MidpointRounding.AwayFromZero);
                }
            }
            private set
            {
                this.price = value;
            }
        }

        /// <summary>
        /// Discount rate.
        /// </summary>
        public decimal Discount { get; private set; }

        /// <summary>
        /// Balance VAT.
        /// </summary>
        public decimal BalanceVAT { get { return this.GetVATValue(this.BalancePrice); } }

        /// <summary>
        /// VAT.
        /// </summary>
        public decimal VAT { get { return this.GetVATValue(this.CalculatePriceWithDiscount()); } }

        /// <summary>
        /// Amount.
        /// </summary>
        public virtual decimal Amount
        {
            get
            {
                // The discount is taken from the unrounded line amount and rounded separately,
                // then the remainder is rounded again.
                decimal amount = this.CalculateAmount() - this.CalculateDiscountAmount();
                if (this.nomenclatureHelper != null)
                {
                    return this.nomenclatureHelper.RoundAmount(amount);
                }
                else
                {
                    // For example, price 2.345 x 3 = 7.035 with 10% discount: the discount is
                    // round(7.04 x 0.10) = 0.70, the amount is round(6.335) = 6.34.
                    return Math.Round(amount, 2, MidpointRounding.AwayFromZero);
                }
            }
        }

        /// <summary>
        /// Update storage id.
        /// </summary>
        /// <param name="newId">New id.</param>
        public void UpdateStorageId(uint newId)
        {
            this.StorageId = newId;
        }

        /// <summary>
        /// Update product.
        /// </summary>
        /// <param name="product">Product.</param>
        public void UpdateProduct(AxisProduct product)
        {
            this.product = product;
            // The active code is reset to the barcode before the price and quantity are taken,
            // since GetBaseQty depends on its barcode type.
            this.ActiveProductCode = product.GetBarcode();
            // This price is not multiplied by the code multiplier, whereas UpdateProductCode
            // multiplies it.
            this.Price = this.GetPrice();
            this.Discount = this.GetBaseDiscount();
            this.Qty = this.GetBaseQty();
        }

        /// <summary>
        /// Update product code.
        /// </summary>
        /// <param name="productCode">Product code.</param>
        /// <returns>A state of product code updating result.</returns>
        public AxisState UpdateProductCode(AxisProductCode productCode)
        {
            foreach (AxisProductCode code in this.product.Codes)
            {
                // Compared with AxisProductCode's ==, so an equal copy of a code also matches.
                if (code == productCode)
                {
                    this.ActiveProductCode = code;
                    // The price per unit of the chosen code is the base price times its
                    // multiplier: 1.50 with multiplier 12 gives 18.00.
                    this.Price = this.GetPrice() * this.ActiveProductCode.Multiplier;
                    return new AxisState(isSuccess: true, stateError: EStateErrors.NoError);
                }
            }

            return new AxisState(isSuccess: false, stateError: EStateErrors.NonExistingProductCode);
        }

        /// <summary>
        /// Update quantity.
        /// </summary>
        /// <param name="newQty">New quantity.</param>
        /// <returns>A state of quantity updating result.</returns>
        public AxisState UpdateQuantity(decimal newQty)
        {
            // Without control states, negative quantities are accepted.
            if (this.controlStates != null)
            {
                if (this.controlStates.Contains(EControlStates.NoNegativeQty))
                {
                    if (newQty < 0)
                    {
                        return new AxisState(isSuccess: false, stateError: EStateErrors.NegativeQty);
                    }
                }
            }

            this.Qty = newQty;
            return new AxisState(isSuccess: true, stateError: EStateErrors.NoError);
        }

        /// <summary>
        /// Update price.
        /// </summary>
        /// <param name="price">Price.</param>
        /// <returns>A state of price updating result.</returns>
        public AxisState UpdatePrice(decimal price)
        {
            // Negative prices are rejected only when NoNegativePrice is among the control states.
            if (this.controlStates != null)
            {
                if (this.controlStates.Contains(EControlStates.NoNegativePrice))
                {
                    if (price < 0)
                    {
                        return new AxisState(isSuccess: false, stateError: EStateErrors.NegativePrice);
                    }
                }
            }

            this.Price = price;
            return new AxisState(isSuccess: true, stateError: EStateErrors.NoError);
        }

        /// <summary>
        /// Updates the price with the new one.
        /// </summary>
        /// <param name="priceGroup">New Price Group.</param>
        public void UpdateCustomerPriceGroup(EPriceGroups priceGroup)
        {
            this.customerPriceGroup = priceGroup;
            // The line class prices the active code for both groups together, so a change on
            // either side replaces any manually set price.
            this.Price = this.GetPrice() * this.ActiveProductCode.Multiplier;
        }

        /// <summary>
        /// Updates the price with the new one.
        /// </summary>
        /// <param name="priceGroup">New Price Group.</param>
        public void UpdateTradeObjectPriceGroup(EPriceGroups priceGroup)
        {
            this.tradeObjectPriceGroup = priceGroup;
            this.Price = this.GetPrice() * this.ActiveProductCode.Multiplier;
        }

        /// <summary>
        /// Update discount.
        /// </summary>
        /// <param name="discount">Discount.</param>
        /// <returns>Operation state.</returns>
        public AxisState UpdateDiscount(decimal discount)
        {
            // The discount is a percentage in the range 0 to 100, bounds included.
            if (discount < 0.0M || discount > 100.0M)
            {
                return new AxisState(isSuccess: false, stateError: EStateErrors.InvalidDiscount);
            }

            this.Discount = discount;
            return new AxisState(isSuccess: true, stateError: EStateErrors.NoError);
        }

        /// <summary>
        /// Sets the additional discount.
        /// </summary>
        /// <param name="discount">Discount.</param>
        /// <returns>Operation state.</returns>
        public AxisState SetAdditionalDiscount(decimal discount)
        {
            if (discount < 0.0M || discount > 100.0M)
            {
                return new AxisState(isSuccess: false, stateError: EStateErrors.InvalidDiscount);
            }

            // Discounts are chained, not added: 10% additional on a 20% base gives 1 - 0.9 x 0.8 =
            // 28%.
            this.Discount = (1 - (1 - discount / 100) * (1 - this.GetBaseDiscount() / 100)) * 100;
            return new AxisState(isSuccess: true, stateError: EStateErrors.NoError);
        }

        #region Protected methods
        protected virtual decimal GetBaseQty()
        {
            // A quantitive barcode starts the line at 0 so the quantity is entered later; any
            // other code starts at 1.
            switch (this.BarcodeType)
            {
                case EBarcodeTypes.Quantitive:
                    {
                        return 0.0M;
                    }
                default:
                    {
                        return 1.0M;
                    }
            }
        }
        #endregion

        #region Private methods
        private decimal GetPurchasePrice()
        {
            switch (this.priceMode)
            {
                // The Last and Average modes need the helper; without it they fall through to 0.
                case EPurchasePriceModes.Last:
                    {
                        if (this.nomenclatureHelper != null)
                        {
                            return this.nomenclatureHelper.GetLastPurchasePrice(this.product.Id);
                        }

                        break;
                    }
                case EPurchasePriceModes.Average:
                    {
                        if (this.nomenclatureHelper != null)
                        {
                            return this.nomenclatureHelper.GetAveragePurchasePrice(this.product.Id);
                        }

                        break;
                    }
                case EPurchasePriceModes.WeightedAverage:
                    {
                        if (this.nomenclatureHelper != null)
                        {
                            // The weighted average comes from this line's own stock, rounded only
                            // when a helper is present.
                            return this.nomenclatureHelper.RoundPrice(this.stock.GetWeightedAveragePurchasePrice(this.product.Id));
                        }
                        else
                        {
                            return this.stock.GetWeightedAveragePurchasePrice(this.product.Id);
                        }
                    }
                default:
                    {
                        return 0.0M;
                    }
            }

            return 0.0M;
        }

        private decimal CalculateAmount()
        {
            return this.Price * this.Qty;
        }

        private decimal CalculateDiscountAmount()
        {
            decimal amount = this.CalculateAmount();
            if (this.nomenclatureHelper != null)
            {
                // The amount is rounded before the percentage is applied, and the discount is
                // rounded once more.
                return this.nomenclatureHelper.RoundAmount(this.nomenclatureHelper.RoundAmount(amount) * this.Discount / 100);
            }
            else
            {
                return Math.Round(Math.Round(amount, 2, MidpointRounding.AwayFromZero) * this.Discount / 100, 2, MidpointRounding.AwayFromZero);
            }
        }

        private decimal CalculatePriceWithDiscount()
        {
            // A zero quantity divides by 1 instead, so VAT is computed on the discounted amount
            // without a divide-by-zero.
            return (this.CalculateAmount() - this.CalculateDiscountAmount()) / (this.Qty == 0.0M ? 1.0M : this.Qty);
        }

        private decimal GetVATValue(decimal price)
        {
            decimal vatPercent = this.product.VATGroup.VATValue;
            if (this.nomenclatureHelper != null)
            {
                return this.nomenclatureHelper.GetVATValue(price, vatPercent, true);
            }
            else
            {
                // The VAT included in the price, rounded like the price: 2.40 at 20% holds 0.40.
                return Math.Round(price * vatPercent / (100 + vatPercent), 3, MidpointRounding.AwayFromZero);
            }
        }
        #endregion
    }
}
