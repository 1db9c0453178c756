/*
 * Holds a partner company's contact, tax, bank and pricing data with an undo snapshot. The
 * constructor records every scalar field in tmpState, and the Update methods change only the live
 * properties. SaveChanges copies the live values over the snapshot, and Restore copies them back.
 * The nomenclature group keeps its own snapshot, so SaveChanges and Restore forward to Group to
 * keep both in step. Only a price group change raises an event, and Clone builds an independent
 * copy with a cloned group.
 */
using System;
using System.Collections.Generic;

using Microinvest.CommonLibrary;
using Microinvest.CommonLibrary.Enums;

using AxisDomain.Interfaces;
using AxisDomain.States;

namespace AxisDomain.Nomenclatures
{
	public class AxisCompany : IAxisDomain
	{
		/// <summary>
		/// Last saved values keyed by property name. Group is not stored here because it is saved
		/// and restored through its own snapshot.
		/// </summary>
		private readonly IDictionary<string, object> tmpState;

		/// <summary>
		/// Defaults the price group to Price1.
		/// </summary>
		public AxisCompany(uint id, string name, string principal, string city, string address, string phone,
			string taxNumber, string vatNumber, string bankName, string bankBic, string iban, string discountCard,
			string email, AxisNomenclatureGroup group, EPartnerTypes companyType)
			: this(id, name, principal, city, address, phone, taxNumber, vatNumber, bankName, bankBic, iban,
				  discountCard, email, group, companyType, EPriceGroups.Price1)
		{ }

		public AxisCompany(uint id, string name, string principal, string city, string address, string phone,
			string taxNumber, string vatNumber, string bankName, string bankBic, string iban, string discountCard,
			string email, AxisNomenclatureGroup group, EPartnerTypes companyType, EPriceGroups priceGroup)
		{
			Id = id;
			Name = name;
			Principal = principal;
			City = city;
			Address = address;
			Phone = phone;
			TaxNumber = taxNumber;
			VATNumber = vatNumber;
			BankName = bankName;
			BankBIC = bankBic;
			IBAN = iban;
			DiscountCard = discountCard;
			Email = email;
			Group = group;
			CompanyType = companyType;
			PriceGroup = priceGroup;
			// The snapshot starts equal to the constructor arguments, so a Restore before any
			// SaveChanges returns to them.
			tmpState = new Dictionary<string, object>
			{
				{ nameof(Id), Id },
				{ nameof(Name), Name },
				{ nameof(Principal), Principal },
				{ nameof(City), City },
				{ nameof(Address), Address },
				{ nameof(Phone), Phone },
				{ nameof(TaxNumber), TaxNumber },
				{ nameof(VATNumber), VATNumber },
				{ nameof(BankName), BankName },
				{ nameof(BankBIC), BankBIC },
				{ nameof(IBAN), IBAN },
				{ nameof(DiscountCard), DiscountCard },
				{ nameof(Email), Email },
				{ nameof(CompanyType), CompanyType },
				{ nameof(PriceGroup), PriceGroup }
			};
	}
		public uint Id { get; private set; }

		public string Name { get; private set; }

		public string Principal { get; private set; }

		public string City { get; private set; }

		public string Address { get; private set; }

		public string Phone { get; private set; }

		public string TaxNumber { get; private set; }

		public string VATNumber { get; private set; }

		public string BankName { get; private set; }

		public string BankBIC { get; private set; }

		public string IBAN { get; private set; }

		public string DiscountCard { get; private set; }

		public string Email { get; private set; }

		public AxisNomenclatureGroup Group { get; private set; }

		public EPriceGroups PriceGroup { get; private set; }

		public EPartnerTypes CompanyType { get; private set; }

		/// <summary>
		/// Raised only by UpdatePriceGroup. The constructor and Restore set PriceGroup without
		/// raising it.
		/// </summary>
		public event Action<EPriceGroups> PriceGroupChanged;

		public void UpdateId(uint id)
		{
			Id = id;
		}

		public void UpdateName(string name)
		{
			Name = name;
		}

		public void UpdatePrincipal(string principal)
		{
			Principal = principal;
		}

		public void UpdateCity(string city)
		{
			City = city;
		}

		public void UpdateAddress(string address)
		{
			Address = address;
		}

		public void UpdatePhone(string phone)
		{
			Phone = phone;
		}

		/// <summary>
		/// Assigns without any check and always reports NoError. The other AxisState-returning
		/// updates in this class do the same.
		/// </summary>
		public AxisState UpdateTaxNumber(string taxNumber)
		{
			TaxNumber = taxNumber;
			return new AxisState(true, EStateErrors.NoError);
		}

		public AxisState UpdateVATNumber(string vatNumber)
		{
			VATNumber = vatNumber;
			return new AxisState(true, EStateErrors.NoError);
		}

		public void UpdateBankName(string bankName)
		{
			BankName = bankName;
		}

		public AxisState UpdateBankBic(string bic)
		{
			BankBIC = bic;
			return new AxisState(true, EStateErrors.NoError);
		}

		public AxisState UpdateIBAN(string iban)
		{
			IBAN = iban;
			return new AxisState(true, EStateErrors.NoError);
		}

		public void UpdateDiscountCard(string discountCard)
		{
			DiscountCard = discountCard;
		}

		public AxisState UpdateEmail(string email)
		{
			Email = email;
			return new AxisState(true, EStateErrors.NoError);
		}

		public void UpdateCompanyType(EPartnerTypes type)
		{
			CompanyType = type;
		}

		public void UpdatePriceGroup(EPriceGroups priceGroup)
		{
			PriceGroup = priceGroup;
			// Subscribers get the new group after the property is already set, and they get it
			// even when the value did not change.
			PriceGroupChanged?.Invoke(priceGroup);
		}

		public void SaveChanges()
		{
			tmpState[nameof(Id)] = Id;
			tmpState[nameof(Name)] = Name;
			tmpState[nameof(Principal)] = Principal;
			tmpState[nameof(City)] = City;
			tmpState[nameof(Address)] = Address;
			tmpState[nameof(Phone)] = Phone;
			tmpState[nameof(TaxNumber)] = TaxNumber;
			tmpState[nameof(VATNumber)] = VATNumber;
			tmpState[nameof(BankName)] = BankName;
			tmpState[nameof(BankBIC)] = BankBIC;
			tmpState[nameof(IBAN)] = IBAN;
			tmpState[nameof(DiscountCard)] = DiscountCard;
			tmpState[nameof(Email)] = Email;
			tmpState[nameof(CompanyType)] = CompanyType;
			tmpState[nameof(PriceGroup)] = PriceGroup;
			// Cascades so the company and its group are saved together. A later Restore then
			// returns both to the same point.
			Group.SaveChanges();
		}

		public void Restore()
		{
			// Id is held boxed, so it is recovered by parsing its text.
			Id = uint.Parse(tmpState[nameof(Id)].ToString());
			Name = tmpState[nameof(Name)].ToString();
			Principal = tmpState[nameof(Principal)].ToString();
			City = tmpState[nameof(City)].ToString();
			Address = tmpState[nameof(Address)].ToString();
			Phone = tmpState[nameof(Phone)].ToString();
			TaxNumber = tmpState[nameof(TaxNumber)].ToString();
			VATNumber = tmpState[nameof(VATNumber)].ToString();
			BankName = tmpState[nameof(BankName)].ToString();
			BankBIC = tmpState[nameof(BankBIC)].ToString();
			IBAN = tmpState[nameof(IBAN)].ToString();
			DiscountCard = tmpState[nameof(DiscountCard)].ToString();
			Email = tmpState[nameof(Email)].ToString();
			// The enums were stored as their own boxed enum types, so a direct unboxing cast
			// recovers them.
			CompanyType = (EPartnerTypes)tmpState[nameof(CompanyType)];
			PriceGroup = (EPriceGroups)tmpState[nameof(PriceGroup)];
			// Properties are assigned directly here, so PriceGroupChanged is not raised even when
			// the price group moves back to a different value.
			Group.Restore();
		}

		public AxisCompany Clone()
		{
			// The copy's snapshot is built from the current values, not from this instance's saved
			// ones. The copy also starts with no PriceGroupChanged subscribers.
			return new AxisCompany(Id, Name, Principal, City, Address, Phone, TaxNumber, VATNumber, BankName, BankBIC,
				IBAN, DiscountCard, Email, Group.Clone(), CompanyType, PriceGroup);
		}
	}
}
