/*
 * Refund line item that prices from the product's group prices using the customer and trade-object
 * groups. It applies no base discount, even when the product's nomenclature group has one.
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
	public class AxisRefundProduct : AxisOperationProduct
	{
		internal AxisRefundProduct(AxisProduct product, EPriceGroups customerPriceGroup,
			EPriceGroups tradeObjectPriceGroup, EPurchasePriceModes priceMode, INomenclatureHelper nomenclatureHelper)
			: base(product, customerPriceGroup, tradeObjectPriceGroup, priceMode, nomenclatureHelper)
		{ }

		internal AxisRefundProduct(AxisProduct product, EPriceGroups customerPriceGroup,
			EPriceGroups tradeObjectPriceGroup, EPurchasePriceModes priceMode, IList<EControlStates> controlStates,
			INomenclatureHelper nomenclatureHelper)
			: base(product, customerPriceGroup, tradeObjectPriceGroup, priceMode, controlStates, nomenclatureHelper)
		{ }

		internal AxisRefundProduct(AxisProduct product, EPriceGroups customerPriceGroup,
			EPriceGroups tradeObjectPriceGroup, ELotMethods lotMethod, IList<EControlStates> controlStates,
			EPurchasePriceModes priceMode, INomenclatureHelper nomenclatureHelper)
			: base(product, customerPriceGroup, tradeObjectPriceGroup, lotMethod, controlStates, priceMode,
				nomenclatureHelper)
		{ }

		protected override decimal GetPrice()
		{
			// Follows AxisProduct's rule: a customer on Price1 takes the trade object's group
			// price, and any other customer takes its own group's price. The product then rounds
			// the result.
			return product.GetPrice(customerPriceGroup, tradeObjectPriceGroup);
		}

		protected override decimal GetBaseDiscount()
		{
			return decimal.Zero;
		}

		public override IAxisOperationProduct Clone()
		{
			// Rebuilt around a cloned product, so edits to the copy's product leave this item's
			// product unchanged.
			return new AxisRefundProduct(product.Clone(), customerPriceGroup, tradeObjectPriceGroup, priceMode, controlStates, nomenclatureHelper);
		}
	}
}
