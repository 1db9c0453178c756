/*
 * Sale line item that prices from the product's group prices by the customer and trade-object
 * groups. It takes its base discount from the product's nomenclature group.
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
	public class AxisSaleProduct : AxisOperationProduct
	{
		internal AxisSaleProduct(AxisProduct product, EPriceGroups customerPriceGroup,
			EPriceGroups tradeObjectPriceGroup, EPurchasePriceModes priceMode, INomenclatureHelper nomenclatureHelper)
			: base(product, customerPriceGroup, tradeObjectPriceGroup, priceMode, nomenclatureHelper)
		{ }

		internal AxisSaleProduct(AxisProduct product, EPriceGroups customerPriceGroup,
			EPriceGroups tradeObjectPriceGroup, EPurchasePriceModes priceMode, IList<EControlStates> controlStates,
			INomenclatureHelper nomenclatureHelper)
			: base(product, customerPriceGroup, tradeObjectPriceGroup, priceMode, controlStates, nomenclatureHelper)
		{ }

		internal AxisSaleProduct(AxisProduct product, EPriceGroups customerPriceGroup,
			EPriceGroups tradeObjectPriceGroup, ELotMethods lotMethod, IList<EControlStates> controlStates,
			EPurchasePriceModes priceMode, INomenclatureHelper nomenclatureHelper)
			: base(product, customerPriceGroup, tradeObjectPriceGroup, lotMethod, controlStates, priceMode,
				nomenclatureHelper)
		{ }

		public override IAxisOperationProduct Clone()
		{
			return new AxisSaleProduct(product.Clone(), customerPriceGroup, tradeObjectPriceGroup, priceMode, controlStates, nomenclatureHelper);
		}

		protected override decimal GetPrice()
		{
			// A customer on Price1 defers to the trade object's group. Any other customer group is
			// used directly.
			return product.GetPrice(customerPriceGroup, tradeObjectPriceGroup);
		}

		protected override decimal GetBaseDiscount()
		{
			// A product without a nomenclature group gets no discount. Otherwise the group's
			// discount is read on each call, so a later UpdateDiscount on the group takes effect
			// here.
			if (product.Group == null)
			{
				return decimal.Zero;
			}

			return product.Group.Discount;
		}
	}
}
