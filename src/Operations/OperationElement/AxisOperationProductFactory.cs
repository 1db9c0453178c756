/*
 * Chooses the concrete line class for an operation type. OtAddition, OtSubtraction,
 * otRefundFromCustomer and OtStockTaking each get their own product class, and any other type
 * throws ArgumentOutOfRangeException. The three overloads differ in what configuration they pass
 * on: nothing extra, control states, or lot method plus control states. Each overload forwards its
 * arguments unchanged to the matching constructor and returns the new line.
 * AxisOperation.AddProduct uses the fullest overload.
 */
using AxisDomain.Enums;
using AxisDomain.Interfaces;
using AxisDomain.Nomenclatures;
using AxisDomain.States;
using Microinvest.CommonLibrary.Enums;
using System;
using System.Collections.Generic;

namespace AxisDomain.Operations.OperationElement
{
    /// <summary>
    /// Axis operation product factory.
    /// </summary>
    public static class AxisOperationProductFactory
    {
        /// <summary>
        /// Creates a proper instance of the <see cref="IAxisOperationProduct"/> implementation.
        /// </summary>
        /// <param name="operType">Operation type.</param>
        /// <param name="product">Product.</param>
        /// <param name="customerPriceGroup">Customer price group.</param>
        /// <param name="tradeObjectPriceGroup">Trade price group.</param>
        /// <param name="priceMode">Price mode.</param>
        /// <param name="nomenclatureHelper">Nomenclature helper.</param>
        /// <returns>Operation product implementation.</returns>
        public static IAxisOperationProduct CreateInstance(
            EOperTypes operType,
            AxisProduct product,
            EPriceGroups customerPriceGroup,
            EPriceGroups tradeObjectPriceGroup,
            EPurchasePriceModes priceMode,
            INomenclatureHelper nomenclatureHelper)
        {
            // Lot method and control states are not passed, so the created line uses whatever its
            // class's constructor supplies for them.
            switch (operType)
            {
                // A new operation type needs a case in all three switches, or the overload missing
                // it throws for that type.
                case EOperTypes.OtAddition:
                    {
                        return new AxisPurchaseProduct(product, customerPriceGroup, tradeObjectPriceGroup, priceMode, nomenclatureHelper);
                    }
                case EOperTypes.OtSubtraction:
                    {
                        return new AxisSaleProduct(product, customerPriceGroup, tradeObjectPriceGroup, priceMode, nomenclatureHelper);
                    }
                case EOperTypes.otRefundFromCustomer:
                    {
                        return new AxisRefundProduct(product, customerPriceGroup, tradeObjectPriceGroup, priceMode, nomenclatureHelper);
                    }
                case EOperTypes.OtStockTaking:
                    {
                        return new AxisStockTakingProduct(product, customerPriceGroup, tradeObjectPriceGroup, priceMode, nomenclatureHelper);
                    }
                default:
                    {
                        // Fails here instead of returning a line of the wrong class, for example
                        // when an operation subclass uses a type without a case.
                        throw new ArgumentOutOfRangeException(nameof(operType));
                    }
            }
        }

        /// <summary>
        /// Creates a proper instance of the <see cref="IAxisOperationProduct"/> implementation.
        /// </summary>
        /// <param name="operType">Operation type.</param>
        /// <param name="product">Product.</param>
        /// <param name="customerPriceGroup">Customer price group.</param>
        /// <param name="tradeObjectPriceGroup">Trade price group.</param>
        /// <param name="priceMode">Price mode.</param>
        /// <param name="controlStates">Control states.</param>
        /// <param name="nomenclatureHelper">Nomenclature helper.</param>
        /// <returns>Operation product implementation.</returns>
        public static IAxisOperationProduct CreateInstance(
            EOperTypes operType,
            AxisProduct product,
            EPriceGroups customerPriceGroup,
            EPriceGroups tradeObjectPriceGroup,
            EPurchasePriceModes priceMode,
            IList<EControlStates> controlStates,
            INomenclatureHelper nomenclatureHelper)
        {
            // Watch the parameter order: priceMode comes before controlStates here, while the
            // fullest overload takes controlStates before priceMode. The arguments are forwarded
            // in the same order they arrive.
            switch (operType)
            {
                case EOperTypes.OtAddition:
                    {
                        return new AxisPurchaseProduct(product, customerPriceGroup, tradeObjectPriceGroup, priceMode, controlStates, nomenclatureHelper);
                    }
                case EOperTypes.OtSubtraction:
                    {
                        return new AxisSaleProduct(product, customerPriceGroup, tradeObjectPriceGroup, priceMode, controlStates, nomenclatureHelper);
                    }
                case EOperTypes.otRefundFromCustomer:
                    {
                        return new AxisRefundProduct(product, customerPriceGroup, tradeObjectPriceGroup, priceMode, controlStates, nomenclatureHelper);
                    }
                case EOperTypes.OtStockTaking:
                    {
                        return new AxisStockTakingProduct(product, customerPriceGroup, tradeObjectPriceGroup, priceMode, controlStates, nomenclatureHelper);
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException(nameof(operType));
                    }
            }
        }

        /// <summary>
        /// Creates a proper instance of the <see cref="IAxisOperationProduct"/> implementation.
        /// </summary>
        /// <param name="operType">Operation type.</param>
        /// <param name="product">Product.</param>
        /// <param name="customerPriceGroup">Customer price group.</param>
        /// <param name="tradeObjectPriceGroup">Trade price group.</param>
        /// <param name="lotMethod">Lot method.</param>
        /// <param name="priceMode">Price mode.</param>
        /// <param name="controlStates">Control states.</param>
        /// <param name="nomenclatureHelper">Nomenclature helper.</param>
        /// <returns>Operation product implementation.</returns>
        public static IAxisOperationProduct CreateInstance(
            EOperTypes operType,
            AxisProduct product,
            EPriceGroups customerPriceGroup,
            EPriceGroups tradeObjectPriceGroup,
            ELotMethods lotMethod,
            IList<EControlStates> controlStates,
            EPurchasePriceModes priceMode,
            INomenclatureHelper nomenclatureHelper)
        {
            switch (operType)
            {
                // Each case matches the type fixed by an operation subclass: AxisPurchase uses
                // OtAddition, AxisSale OtSubtraction, AxisRefund otRefundFromCustomer and
                // AxisStockTaking OtStockTaking.
                case EOperTypes.OtAddition:
                    {
                        // Lot method and control states reach the line here, so its UpdateQuantity
                        // and UpdatePrice checks follow the operation's control states.
                        return new AxisPurchaseProduct(product, customerPriceGroup, tradeObjectPriceGroup, lotMethod, controlStates, priceMode, nomenclatureHelper);
                    }
                case EOperTypes.OtSubtraction:
                    {
                        return new AxisSaleProduct(product, customerPriceGroup, tradeObjectPriceGroup, lotMethod, controlStates, priceMode, nomenclatureHelper);
                    }
                case EOperTypes.otRefundFromCustomer:
                    {
                        return new AxisRefundProduct(product, customerPriceGroup, tradeObjectPriceGroup, lotMethod, controlStates, priceMode, nomenclatureHelper);
                    }
                case EOperTypes.OtStockTaking:
                    {
                        return new AxisStockTakingProduct(product, customerPriceGroup, tradeObjectPriceGroup, lotMethod, controlStates, priceMode, nomenclatureHelper);
                    }
                default:
                    {
                        // Reached by any operation type outside the four cases, through
                        // AxisOperation.AddProduct as well as by direct calls.
                        throw new ArgumentOutOfRangeException(nameof(operType));
                    }
            }
        }
    }
}
