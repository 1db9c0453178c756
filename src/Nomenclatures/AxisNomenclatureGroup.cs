/*
 * Holds a nomenclature group's id, path, name and percentage discount with an undo snapshot.
 * SaveChanges records the live values in tmpState, and Restore reads them back.
 */
using System;
using System.Collections.Generic;

using AxisDomain.Interfaces;
using AxisDomain.States;

namespace AxisDomain.Nomenclatures
{
	public class AxisNomenclatureGroup : IAxisDomain
	{
		private readonly IDictionary<string, object> tmpState;

		public AxisNomenclatureGroup(uint id, string path, string name, decimal discount)
		{
			Id = id;
			Path = path;
			Name = name;
			Discount = discount;
			tmpState = new Dictionary<string, object>
			{
				{ nameof(Id), Id },
				{ nameof(Path), Path },
				{ nameof(Name), Name },
				{ nameof(Discount), Discount }
			};
		}

		public uint Id { get; private set; }

		public string Path { get; private set; }

		public string Name { get; private set; }

		public decimal Discount { get; private set; }

		public event Action<AxisNomenclatureGroup> DiscountChanged;

		public void UpdateId(uint id)
		{
			Id = id;
		}

		public void UpdatePath(string path)
		{
			Path = path;
		}

		public void UpdateName(string name)
		{
			Name = name;
		}

		public AxisState UpdateDiscount(decimal discount)
		{
			// Accepts 0 to 100 inclusive. For example, 100 is stored and DiscountChanged fires
			// with this group. A value of 100.01 or -1 leaves Discount unchanged, raises nothing
			// and returns InvalidDiscount.
			if (discount >= decimal.Zero && discount <= 100)
			{
				Discount = discount;
				DiscountChanged?.Invoke(this);
				return new AxisState(true, EStateErrors.NoError);
			}

			return new AxisState(false, EStateErrors.InvalidDiscount);
		}

		public void SaveChanges()
		{
			tmpState[nameof(Id)] = Id;
			tmpState[nameof(Path)] = Path;
			tmpState[nameof(Name)] = Name;
			tmpState[nameof(Discount)] = Discount;
		}

		public void Restore()
		{
			Id = uint.Parse(tmpState[nameof(Id)].ToString());
			Path = tmpState[nameof(Path)].ToString();
			Name = tmpState[nameof(Name)].ToString();
			// Restore assigns Discount directly, so neither the range check nor DiscountChanged
			// applies.
			Discount = decimal.Parse(tmpState[nameof(Discount)].ToString());
		}

		public AxisNomenclatureGroup Clone()
		{
			return new AxisNomenclatureGroup(Id, Path, Name, Discount);
		}
	}
}
