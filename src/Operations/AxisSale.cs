using AxisDomain.Enums;
using AxisDomain.Interfaces;
using AxisDomain.Operations.OperationElement;
using AxisDomain.States;
using Microinvest.CommonLibrary.Enums;
using System.Collections.Generic;

namespace AxisDomain.Operations
{
    /// <summary>
    /// Axis sale.
    /// </summary>
    public class AxisSale : AxisOperation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AxisSale"/> class.
        /// </summary>
        /// <param name="domainMode">Domain mode.</param>
        /// <param name="lotMethod">LIFO/FIFO lot method.</param>
        /// <param name="controlStates">Control states.</param>
        /// <param name="priceMode">Price mode.</param>
        /// <param name="nomenclatureHelper">Nomenclature helper</param>
        public AxisSale(
            EDomainModes domainMode,
            ELotMethods lotMethod,
            IList<EControlStates> controlStates,
            EPurchasePriceModes priceMode,
            INomenclatureHelper nomenclatureHelper)
            : base(
                  operationType: EOperTypes.OtSubtraction,
                  operationSign: (EOperationSigns)(-1), // If it's EOperationSigns.Remove ambigious constants error occurs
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
            // A sale writes off stock instead of adding a lot, so it overrides the base Perform.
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
                            // The quantity written off is in base units: the line quantity times
                            // the active code's multiplier.
                            result = this.stock.WriteOffQuantity(
                                itemType: product.ProductType,
                                productId: product.ProductId,
                                storageId: product.StorageId,
                                qtyGap: product.Qty * product.ActiveProductCode.Multiplier);

                            if (!result.IsSuccess)
                            {
                                // A failed write-off rolls back the earlier lines of this call
                                // before returning the failing state.
                                this.stock.Restore();
                                return result;
                            }
                        }
                        break;
                    }
            }

            // An empty list, or NoStock mode, returns success with no change to the stock.
            return new AxisState(isSuccess: true, stateError: EStateErrors.NoError);
        }
    }
}
