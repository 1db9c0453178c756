/*
 * Stock taking: Perform adds to the stock only the difference between each line's counted quantity
 * and the product's current stock balance. Lines that match the balance are skipped. Everything
 * else comes from AxisOperation.
 */
using AxisDomain.Enums;
using AxisDomain.Interfaces;
using AxisDomain.Nomenclatures;
using AxisDomain.Operations.OperationElement;
using AxisDomain.States;
using Microinvest.CommonLibrary.Enums;
using System;
using System.Collections.Generic;

namespace AxisDomain.Operations
{
    /// <summary>
    /// Axis stock taking.
    /// </summary>
    public class AxisStockTaking : AxisOperation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AxisStockTaking"/> class.
        /// </summary>
        /// <param name="domainMode">Domain mode.</param>
        /// <param name="lotMethod">LIFO/FIFO lot method.</param>
        /// <param name="controlStates">Control states.</param>
        /// <param name="priceMode">Price mode.</param>
        /// <param name="nomenclatureHelper">Nomenclature helper</param>
        public AxisStockTaking(
            EDomainModes domainMode,
            ELotMethods lotMethod,
            IList<EControlStates> controlStates,
            EPurchasePriceModes priceMode,
            INomenclatureHelper nomenclatureHelper)
            : base(
                  operationType: EOperTypes.OtStockTaking,
                  operationSign: EOperationSigns.Positive,
                  domainMode: domainMode,
                  lotMethod: lotMethod,
                  controlStates: controlStates,
                  priceMode: priceMode,
                  nomenclatureHelper: nomenclatureHelper)
        {
        }

        /// <summary>
        /// Performs the operation on the shared stock.
        /// </summary>
        /// <returns>A state of the operation.</returns>
        public override AxisState Perform()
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
                        foreach (IAxisOperationProduct product in this.ProductsList)
                        {
                            AxisState result;
                            // Counted quantity minus the product's current stock balance. Counting
                            // 8 where 10 are on balance gives -2; counting 12 gives +2.
                            decimal inventoryQty = product.Qty - product.BalanceQty;

                            // A line whose count equals the balance adds nothing, so no
                            // zero-quantity element reaches the stock.
                            if (inventoryQty != 0.0M)
                            {
                                // The difference is scaled by the active code's multiplier and
                                // priced at BalancePrice. A shortfall such as -2 is added as a
                                // negative element, not written off.
                                AxisStockElement stockInput = new AxisStockElement(
                                    id: default(uint),
                                    operType: this.OperationType,
                                    lotDate: DateTime.Now,
                                    productId: product.ProductId,
                                    quantity: inventoryQty * product.ActiveProductCode.Multiplier,
                                    price: product.BalancePrice);
                                // The id starts as the uint default and is replaced by the line's
                                // StorageId before the element is added.
                                stockInput.UpdateId(product.StorageId);
                                result = this.stock.Add(product.ProductType, stockInput);

                                // The first failure restores the stock and returns at once, so
                                // later lines are not processed.
                                if (!result.IsSuccess)
                                {
                                    this.stock.Restore();
                                    return result;
                                }
                            }
                        }
                        break;
                    }
            }

            // Also returned in NoStock mode, when the list is empty, and when every count matched
            // its balance.
            return new AxisState(isSuccess: true, stateError: EStateErrors.NoError);
        }
    }
}
