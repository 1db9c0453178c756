/*
 * Trade object with an id, a name and a price group that keeps a copy of these values in a
 * dictionary. The constructor seeds the copy, SaveChanges overwrites it with the current values
 * and Restore reads them back. Changing the price group through UpdatePriceGroup raises
 * PriceGroupChanged.
 */
using Microinvest.CommonLibrary.Enums;
using System;
using System.Collections.Generic;

namespace AxisDomain.Nomenclatures
{
    public class AxisTradeObject : Interfaces.IAxisDomain
    {
        /// <summary>
        /// The price group defaults to First.
        /// </summary>
        public AxisTradeObject(uint id, string name) : this(id, name, EPriceGroups.First)
        {
        }

        public AxisTradeObject(uint id, string name, EPriceGroups priceGroup)
        {
            this.Id = id;
            this.Name = name;
            this.PriceGroup = priceGroup;

            this.tmpState = new Dictionary<string, object>
            {
                {"Id", Id },
                {"Name", Name},
                {"PriceGroup", PriceGroup }
            };
        }

        public uint Id { get; private set; }
        public string Name { get; private set; }
        public EPriceGroups PriceGroup { get; private set; }

        public event Action<EPriceGroups> PriceGroupChanged;

        public void UpdateId(uint id)
        {
            this.Id = id;
        }

        public void UpdateName(string name)
        {
            this.Name = name;
        }

        public void UpdatePriceGroup(EPriceGroups priceGroup)
        {
            this.PriceGroup = priceGroup;
            PriceGroupChanged?.Invoke(priceGroup);
        }

        /// <summary>
        /// Public, so outside code can read or change the saved values that Restore uses.
        /// </summary>
        public readonly IDictionary<string, object> tmpState;
        public void SaveChanges()
        {
            tmpState["Id"] = Id;
            tmpState["Name"] = Name;
            tmpState["PriceGroup"] = PriceGroup;
        }

        public void Restore()
        {
            // Id goes through its string form and back, the price group is unboxed from the stored
            // enum, and PriceGroupChanged is not raised here.
            Id = uint.Parse(tmpState["Id"].ToString());
            Name = tmpState["Name"].ToString();
            PriceGroup = (EPriceGroups)tmpState["PriceGroup"];
        }
    }
}
