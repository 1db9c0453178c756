/*
 * VAT group with an id, a name, a code and a value that keeps a dictionary copy of these values.
 * The constructor seeds the copy, SaveChanges refreshes it and Restore reads it back. Clone builds
 * a new group from the current values.
 */
using System.Collections.Generic;

namespace AxisDomain.Nomenclatures
{
    /// <summary>
    /// Группа НДС
    /// </summary>
    public class AxisVATGroup : Interfaces.IAxisDomain
    {
        public AxisVATGroup(uint id, string name, string code, decimal vatValue)
        {
            Id = id;
            Name = name;
            Code = code;
            VATValue = vatValue;

            tmpState = new Dictionary<string, object>
            {
                {"Id", Id },
                {"Name", Name},
                {"Code", Code },
                {"VATValue", VATValue}
            };
        }

        public uint Id { get; private set; }

        public string Name { get; private set; }

        public string Code { get; private set; }

        public decimal VATValue { get; private set; }

        public void UpdateId(uint id)
        {
            Id = id;
        }

        public void UpdateName(string name)
        {
            Name = name;
        }

        public void UpdateCode(string code)
        {
            Code = code;
        }

        public void UpdateValue(decimal value)
        {
            VATValue = value;
        }

        /// <summary>
        /// Holds boxed values; Restore reads them back through their string forms and parses the
        /// numbers.
        /// </summary>
        private readonly IDictionary<string, object> tmpState;

        public void SaveChanges()
        {
            tmpState["Id"] = this.Id;
            tmpState["Name"] = this.Name;
            tmpState["Code"] = this.Code;
            tmpState["VATValue"] = this.VATValue;
        }

        public void Restore()
        {
            this.Id = uint.Parse(tmpState["Id"].ToString());
            this.Name = tmpState["Name"].ToString();
            this.Code = tmpState["Code"].ToString();
            // The VAT value is written and parsed back as a string using the current culture's
            // number format on both sides.
            this.VATValue = decimal.Parse(tmpState["VATValue"].ToString());
        }

        /// <summary>
        /// The copy's snapshot starts from the current values, not from this group's last
        /// SaveChanges.
        /// </summary>
        public AxisVATGroup Clone()
        {
            return new AxisVATGroup(Id, Name, Code, VATValue);
        }
    }
}
