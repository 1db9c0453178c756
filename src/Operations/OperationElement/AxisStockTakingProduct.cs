/*
 * Stock-taking line item whose quantity starts at the book balance and whose amount is the value
 * of the counted difference. Each constructor sets the quantity to BalanceQty after the base
 * constructor runs, and GetBaseQty also reports BalanceQty. Amount multiplies the surplus or
 * shortage by BalancePrice, which falls back to the helper's last purchase price when it is zero.
 */
using System;
using System.Collections.Generic;

using Microinvest.CommonLibrary;
using Microinvest.CommonLibrary.Enums;

using AxisDomain.Enums;
using AxisDomain.Interfaces;
using AxisDomain.Nomenclatures;
using AxisDomain.States;

namespace AxisDomain.Operations.OperationElement
{
	public class AxisStockTakingProduct : AxisOperationProduct
	{
		internal AxisStockTakingProduct(AxisProduct product, EPriceGroups customerPriceGroup,
			EPriceGroups tradeObjectPriceGroup, EPurchasePriceModes priceMode, INomenclatureHelper nomenclatureHelper)
			: base(product, customerPriceGroup, tradeObjectPriceGroup, priceMode, nomenclatureHelper)
		{
			// Starting from the balance makes the initial difference zero, so Amount is zero until
			// a counted quantity is entered.
			UpdateQuantity(BalanceQty);
		}

		internal AxisStockTakingProduct(AxisProduct product, EPriceGroups customerPriceGroup,
			EPriceGroups tradeObjectPriceGroup, EPurchasePriceModes priceMode, IList<EControlStates> controlStates,
			INomenclatureHelper nomenclatureHelper)
			: base(product, customerPriceGroup, tradeObjectPriceGroup, priceMode, controlStates, nomenclatureHelper)
		{
			UpdateQuantity(BalanceQty);
		}

		internal AxisStockTakingProduct(AxisProduct product, EPriceGroups customerPriceGroup,
			EPriceGroups tradeObjectPriceGroup, ELotMethods lotMethod, IList<EControlStates> controlStates,
			EPurchasePriceModes priceMode, INomenclatureHelper nomenclatureHelper)
			: base(product, customerPriceGroup, tradeObjectPriceGroup, lotMethod, controlStates, priceMode,
				nomenclatureHelper)
		{
			UpdateQuantity(BalanceQty);
		}

		protected override decimal GetPrice()
		{
			return product.GetPrice(customerPriceGroup, tradeObjectPriceGroup);
		}

		protected override decimal GetBaseDiscount()
		{
			return decimal.Zero;
		}

		protected override decimal GetBaseQty()
		{
			return BalanceQty;
		}

		public override decimal BalancePrice
		{
			get
			{
				var balancePrice = base.BalancePrice;
				// A zero balance price falls back to the helper's last purchase price, so items with
				// no priced stock still get a value; without a helper it stays zero.
				if (balancePrice == decimal.Zero && nomenclatureHelper != null)
				{
					balancePrice = nomenclatureHelper.GetLastPurchasePrice(ProductId);
				}

				return balancePrice;
			}
		}

		public override decimal Amount
		{
			get
			{
				// Positive for a surplus and negative for a shortage. For example, Qty 7,
				// BalanceQty 10 and BalancePrice 1.255 give -3.765, which the fallback rounds to
				// -3.77.
				var amount = (Qty - BalanceQty) * BalancePrice;
				if (nomenclatureHelper != null)
				{
					return nomenclatureHelper.RoundAmount(amount);
				}
				else
				{
					// The fallback rounds to two decimals with halves away from zero.
					return Math.Round(amount, 2, MidpointRounding.AwayFromZero);
				}
			}
		}

		public override IAxisOperationProduct Clone()
		{
			return new AxisStockTakingProduct(product.Clone(), customerPriceGroup, tradeObjectPriceGroup, priceMode, controlStates, nomenclatureHelper);
		}
	}
}
