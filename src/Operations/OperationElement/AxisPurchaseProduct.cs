/*
 * Purchase line item that takes its price from the base class's BalancePrice instead of the
 * product's price groups, and applies no base discount. The customer and trade-object groups are
 * still passed to the base and copied by Clone.
 */
using System.Collections.Generic;

using Microinvest.CommonLibrary;
using Microinvest.CommonLibrary.Enums;

using AxisDomain.Enums;
using AxisDomain.Interfaces;
using AxisDomain.Nomenclatures;
using AxisDomain.States;

namespace AxisDomain.Operations.OperationElement
{
	public class AxisPurchaseProduct : AxisOperationProduct
	{
		internal AxisPurchaseProduct(AxisProduct product, EPriceGroups customerPriceGroup,
			EPriceGroups tradeObjectPriceGroup, EPurchasePriceModes priceMode, INomenclatureHelper nomenclatureHelper)
			: base(product, customerPriceGroup, tradeObjectPriceGroup, priceMode, nomenclatureHelper)
		{ }

		internal AxisPurchaseProduct(AxisProduct product, EPriceGroups customerPriceGroup,
			EPriceGroups tradeObjectPriceGroup, EPurchasePriceModes priceMode, IList<EControlStates> controlStates,
			INomenclatureHelper nomenclatureHelper)
			: base(product, customerPriceGroup, tradeObjectPriceGroup, priceMode, controlStates, nomenclatureHelper)
		{ }

		internal AxisPurchaseProduct(AxisProduct product, EPriceGroups customerPriceGroup,
			EPriceGroups tradeObjectPriceGroup, ELotMethods lotMethod, IList<EControlStates> controlStates,
			EPurchasePriceModes priceMode, INomenclatureHelper nomenclatureHelper)
			: base(product, customerPriceGroup, tradeObjectPriceGroup, lotMethod, controlStates, priceMode,
				nomenclatureHelper)
		{ }

		protected override decimal GetPrice()
		{
			// Unlike the sale, refund and stock-taking items, the customer and trade-object price
			// groups play no part here.
			return BalancePrice;
		}
				
		protected override decimal GetBaseDiscount()
		{
			return decimal.Zero;
		}

		public override IAxisOperationProduct Clone()
		{
			// The item is rebuilt around AxisProduct.Clone, so the copy holds its own code entries
			// and its own cloned groups rather than this item's.
			return new AxisPurchaseProduct(product.Clone(), customerPriceGroup, tradeObjectPriceGroup, priceMode, controlStates, nomenclatureHelper);
		}
	}
}
