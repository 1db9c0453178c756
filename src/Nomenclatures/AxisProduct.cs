/*
 * Models a product whose identifiers live in a list of code entries and whose prices are held per
 * price group, with undo support. The constructor creates two main-unit entries, one for the code
 * and one for the barcode, and sets only Price1 from the price argument. Additional-unit entries
 * are added later through AddCode. SaveChanges records the scalars, the main-unit code values, all
 * group prices and clones of the additional entries, and cascades to the VAT and nomenclature
 * groups; Restore writes them all back. Prices are stored raw and rounded only when read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microinvest.CommonLibrary;
using Microinvest.CommonLibrary.Enums;

using AxisDomain.Enums;
using AxisDomain.Interfaces;

namespace AxisDomain.Nomenclatures
{
	public class AxisProduct : IAxisDomain
	{
		private readonly IDictionary<string, object> tmpState;
		private readonly INomenclatureHelper nomenclatureHelper;
		/// <summary>
		/// Keyed by the ten groups from None to Price9. Reads use the indexer, so the group asked
		/// for must be present.
		/// </summary>
		private readonly IDictionary<EPriceGroups, decimal> prices;
		private readonly List<AxisProductCode> codes;
		/// <summary>
		/// Clones of the additional-unit entries taken at the last SaveChanges. It is empty until
		/// the first save, so a Restore before that removes every additional entry.
		/// </summary>
		private readonly IList<AxisProductCode> tmpCodes;

		public AxisProduct(uint id, string name, string code, string barcode, string measure, decimal price,
			AxisVATGroup vatGroup, AxisNomenclatureGroup group, EItemTypes itemType)
			: this(id, name, code, barcode, measure, price, vatGroup, group, itemType, null)
		{ }

		public AxisProduct(uint id, string name, string code, string barcode, string measure, decimal price,
			AxisVATGroup vatGroup, AxisNomenclatureGroup group, EItemTypes itemType, INomenclatureHelper nomenclatureHelper)
		{
			Id = id;
			Name = name;
			// Both entries start with id 0 and factor 1 and share the one measure.
			codes = new List<AxisProductCode>
			{
				new AxisProductCode(0, code, EProductIdentifiers.Code, measure, 1.0m, EUnitMeasureTypes.MainUnitMeasure),
				new AxisProductCode(0, barcode, EProductIdentifiers.Barcode, measure, 1.0m, EUnitMeasureTypes.MainUnitMeasure)
			};
			VATGroup = vatGroup;
			Group = group;
			ProductType = itemType;
			this.nomenclatureHelper = nomenclatureHelper;
			prices = new Dictionary<EPriceGroups, decimal>
			{
				{ EPriceGroups.None, decimal.Zero },
				{ EPriceGroups.Price1, price },
				{ EPriceGroups.Price2, decimal.Zero },
				{ EPriceGroups.Price3, decimal.Zero },
				{ EPriceGroups.Price4, decimal.Zero },
				{ EPriceGroups.Price5, decimal.Zero },
				{ EPriceGroups.Price6, decimal.Zero },
				{ EPriceGroups.Price7, decimal.Zero },
				{ EPriceGroups.Price8, decimal.Zero },
				{ EPriceGroups.Price9, decimal.Zero }
			};
			// Code, barcode and measure are snapshotted under literal keys because they live in
			// the code entries, not in properties. Price keys are enum names such as "Price1".
			tmpState = new Dictionary<string, object>
			{
				{ nameof(Id), Id },
				{ nameof(Name), Name },
				{ "Code", code },
				{ "Barcode", barcode },
				{ "Measure", measure },
				{ nameof(ProductType), ProductType }
			};
			foreach (var groupPrice in prices)
			{
				tmpState.Add(groupPrice.Key.ToString(), groupPrice.Value);
			}
			tmpCodes = new List<AxisProductCode>();
		}

		public uint Id { get; private set; }

		public string Name { get; private set; }

		public IReadOnlyList<AxisProductCode> Codes => codes;

		public AxisVATGroup VATGroup { get; private set; }

		public AxisNomenclatureGroup Group { get; private set; }

		public EItemTypes ProductType { get; private set; }

		public void UpdateId(uint id)
		{
			Id = id;
		}

		public void UpdateName(string name)
		{
			Name = name;
		}

		public AxisProductCode GetCode()
		{
			return codes
				.FirstOrDefault(c => c.ProductIdentifier == EProductIdentifiers.Code &&
					c.UnitMeasureType == EUnitMeasureTypes.MainUnitMeasure);
		}

		public void UpdateCode(string code)
		{
			var axisCode = codes
				.FirstOrDefault(c => c.ProductIdentifier == EProductIdentifiers.Code &&
					c.UnitMeasureType == EUnitMeasureTypes.MainUnitMeasure);
			if (axisCode != null)
			{
				axisCode.UpdateCode(code);
			}
		}

		public AxisProductCode GetBarcode()
		{
			return codes
				.FirstOrDefault(c => c.ProductIdentifier == EProductIdentifiers.Barcode &&
					c.UnitMeasureType == EUnitMeasureTypes.MainUnitMeasure);
		}

		public void UpdateBarcode(string barcode)
		{
			var axisCode = codes
				.FirstOrDefault(c => c.ProductIdentifier == EProductIdentifiers.Barcode &&
					c.UnitMeasureType == EUnitMeasureTypes.MainUnitMeasure);
			if (axisCode != null)
			{
				axisCode.UpdateCode(barcode);
			}
		}

		public IEnumerable<AxisProductCode> GetAdditionalCodes()
		{
			return codes.Where(c => c.UnitMeasureType == EUnitMeasureTypes.AdditionalUnitMeasure);
		}

		public void AddCode(AxisProductCode newCode)
		{
			codes.Add(newCode);
		}

		public void RemoveCode(AxisProductCode code)
		{
			AxisProductCode sameCode;
			// Entries with a positive id are matched by id, so a different instance with the same
			// id is removed. Entries with id 0 are matched with ==.
			if (code.Id > 0)
			{
				sameCode = codes.FirstOrDefault(c => c.Id == code.Id);
			}
			else
			{
				sameCode = codes.FirstOrDefault(c => c == code);
			}
			if (sameCode != null)
			{
				codes.Remove(sameCode);
			}
		}

		public string GetMeasure()
		{
			// UpdateMeasure gives every main-unit entry the same measure, so the first one stands
			// for all of them.
			var mainCode = codes.Where(c => c.UnitMeasureType == EUnitMeasureTypes.MainUnitMeasure);
			if (mainCode != null && mainCode.Count() > 0)
			{
				return mainCode.First().Measure;
			}
			else
			{
				return string.Empty;
			}
		}

		public void UpdateMeasure(string measure)
		{
			// Updates every main-unit entry, so the code and the barcode stay on one measure.
			// Additional entries keep their own measure.
			var mainCodes = codes.Where(c => c.UnitMeasureType == EUnitMeasureTypes.MainUnitMeasure);
			if (mainCodes != null)
			{
				foreach (var mainCode in mainCodes)
				{
					mainCode.UpdateMeasure(measure);
				}
			}
		}

		public decimal GetPrice()
		{
			return RoundPrice(prices[EPriceGroups.Price1]);
		}

		public decimal GetPrice(EPriceGroups priceGroup)
		{
			return RoundPrice(prices[priceGroup]);
		}

		public decimal GetPrice(EPriceGroups partnerGroup, EPriceGroups tradeObjectGroup)
		{
			// A partner on Price1 defers to the trade object's group, while any other partner
			// group is used directly. For example, (Price1, Price3) reads Price3, while (Price2,
			// Price3) reads Price2.
			if (partnerGroup == EPriceGroups.Price1)
			{
				return RoundPrice(prices[tradeObjectGroup]);
			}

			return RoundPrice(prices[partnerGroup]);
		}

		public void UpdatePrice(decimal price)
		{
			// Stores the value unrounded. Rounding happens in RoundPrice on each read.
			prices[EPriceGroups.Price1] = price;
		}

		public void UpdatePrice(decimal price, EPriceGroups priceGroup)
		{
			prices[priceGroup] = price;
		}

		public void UpdateProductType(EItemTypes itemType)
		{
			ProductType = itemType;
		}

		public void SaveChanges()
		{
			tmpState[nameof(Id)] = Id;
			tmpState[nameof(Name)] = Name;
			tmpState["Code"] = GetCode().Code;
			tmpState["Barcode"] = GetBarcode().Code;
			tmpState["Measure"] = GetMeasure();
			tmpState[nameof(ProductType)] = ProductType;
			foreach (var groupPrice in prices)
			{
				tmpState[groupPrice.Key.ToString()] = groupPrice.Value;
			}
			Group.SaveChanges();
			VATGroup.SaveChanges();
			// Cleared and refilled with clones, so later edits to the live entries don't alter the
			// saved copies.
			tmpCodes.Clear();
			var additionalCodes = codes.Where(c => c.UnitMeasureType == EUnitMeasureTypes.AdditionalUnitMeasure);
			if (additionalCodes != null)
			{
				foreach (var additionalCode in additionalCodes)
				{
					tmpCodes.Add(additionalCode.Clone());
				}
			}
		}

		public void Restore()
		{
			Id = uint.Parse(tmpState[nameof(Id)].ToString());
			Name = tmpState[nameof(Name)].ToString();
			UpdateCode(tmpState["Code"].ToString());
			UpdateBarcode(tmpState["Barcode"].ToString());
			UpdateMeasure(tmpState["Measure"].ToString());
			ProductType = (EItemTypes)tmpState[nameof(ProductType)];
			// Copied first, because UpdatePrice writes back into prices.
			foreach (var groupPrice in prices.ToList())
			{
				UpdatePrice(decimal.Parse(tmpState[groupPrice.Key.ToString()].ToString()), groupPrice.Key);
			}
			Group.Restore();
			VATGroup.Restore();
			// ToArray materialises the matches first, because removing from codes while
			// enumerating a lazy Where over it would throw.
			var codesForRemoving = codes.Where(c => c.UnitMeasureType == EUnitMeasureTypes.AdditionalUnitMeasure).ToArray();
			if (codesForRemoving != null)
			{
				foreach (var code in codesForRemoving)
				{
					codes.Remove(code);
				}
			}
			foreach (var newCode in tmpCodes)
			{
				// Cloned again so tmpCodes stays untouched and a second Restore yields the same
				// entries.
				codes.Add(newCode.Clone());
			}
		}

		public AxisProduct Clone()
		{
			// GetPrice() passes the rounded Price1. The loop below then overwrites every group,
			// Price1 included, with the raw stored values.
			var newProduct = new AxisProduct(Id, Name, GetCode().Code, GetBarcode().Code, GetMeasure(), GetPrice(), VATGroup?.Clone(),
				Group?.Clone(), ProductType, nomenclatureHelper);
			foreach (var additionalCode in GetAdditionalCodes())
			{
				newProduct.AddCode(additionalCode.Clone());
			}
			foreach (var groupPrice in prices)
			{
				newProduct.UpdatePrice(groupPrice.Value, groupPrice.Key);
			}

			// The clone's own snapshot is built only from the constructor arguments. Its prices
			// other than Price1 and its additional entries are therefore absent from that snapshot
			// until SaveChanges runs on the clone.
			return newProduct;
		}

		private decimal RoundPrice(decimal price)
		{
			if (nomenclatureHelper != null)
			{
				return nomenclatureHelper.RoundPrice(price);
			}

			// Without a helper, rounds to three decimals with halves away from zero. For example,
			// 1.2345 becomes 1.235 and -1.2345 becomes -1.235.
			return Math.Round(price, 3, MidpointRounding.AwayFromZero);
		}
	}
}
