using System.Collections.Generic;
using AxisDomain.Enums;
using AxisDomain.Interfaces;
using AxisDomain.States;
using Microinvest.CommonLibrary.Enums;

namespace AxisDomain.Operations
{
    /// <summary>
    /// Axis purchase.
    /// </summary>
    public class AxisPurchase : AxisOperation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AxisPurchase"/> class.
        /// </summary>
        /// <param name="domainMode">Domain mode.</param>
        /// <param name="lotMethod">LIFO/FIFO lot method.</param>
        /// <param name="controlStates">Control states.</param>
        /// <param name="priceMode">Price mode.</param>
        /// <param name="nomenclatureHelper">Nomenclature helper</param>
        public AxisPurchase(
            EDomainModes domainMode,
            ELotMethods lotMethod,
            IList<EControlStates> controlStates,
            EPurchasePriceModes priceMode,
            INomenclatureHelper nomenclatureHelper)
            : base(
                  operationType: EOperTypes.OtAddition,
                  operationSign: EOperationSigns.Positive,
                  domainMode: domainMode,
                  lotMethod: lotMethod,
                  controlStates: controlStates,
                  priceMode: priceMode,
                  nomenclatureHelper: nomenclatureHelper)
        {
        }
    }
}
