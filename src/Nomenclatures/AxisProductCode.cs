using AxisDomain.Enums;
using AxisDomain.Interfaces;
using AxisDomain.States;
using System;
using System.Collections.Generic;

namespace AxisDomain.Nomenclatures
{
	/// <summary>
	/// Holds one product code with its unit measure and multiplier. It also keeps a snapshot of its
	/// fields: SaveChanges copies the current values into it, and Restore copies them back.
	/// </summary>
	public class AxisProductCode : IAxisDomain
	{
		private readonly IDictionary<string, object> tmpState;

		#region Constructors

		/// <summary>
		/// Updates the id field and creates a new state.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="code">The code.</param>
		/// <param name="measure">The measure.</param>
		/// <param name="multiplier">The multiplier.</param>
		public AxisProductCode(uint id, string code, string measure, decimal multiplier) 
			: this(id, code, EProductIdentifiers.Code, measure, multiplier, EUnitMeasureTypes.AdditionalUnitMeasure)
		{
		}

		/// <summary>
		/// Updates the id field and creates a new state.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <param name="code">The code.</param>
		/// <param name="productIdentifier">The product identifier.</param>
		/// <param name="measure">The measure.</param>
		/// <param name="multiplier">The multiplier.</param>
		public AxisProductCode(uint id, string code, EProductIdentifiers productIdentifier, string measure, decimal multiplier)
			: this(id, code, productIdentifier, measure, multiplier, EUnitMeasureTypes.AdditionalUnitMeasure)
		{
		}

		/// <summary>
		/// Updates the id field and creates a new state.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <param name="code">The code.</param>
		/// <param name="productIdentifier">The product identifier.</param>
		/// <param name="measure">The measure.</param>
		/// <param name="multiplier">The multiplier.</param>
		/// <param name="unitMeasureType">Type of the unit measure.</param>
		internal AxisProductCode(uint id, string code, EProductIdentifiers productIdentifier, string measure, decimal multiplier, EUnitMeasureTypes unitMeasureType)
		{
			Id = id;
			Code = code;
			ProductIdentifier = productIdentifier;
			Measure = measure;
			Multiplier = multiplier;
			UnitMeasureType = unitMeasureType;

			// The snapshot is taken here, so calling Restore before any SaveChanges returns to the
			// constructor values.
			this.tmpState = new Dictionary<string, object> {
				{ nameof(Id), Id },
				{ nameof(Code), Code },
				{ nameof(ProductIdentifier), ProductIdentifier },
				{ nameof(Measure), Measure },
				{ nameof(Multiplier), Multiplier },
				{ nameof(UnitMeasureType), UnitMeasureType }
			};
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the id.
		/// It should be manually updated after manually creating it, like an additional unit measure.
		/// </summary>
		/// <value>
		/// The id.
		/// </value>
		public uint Id { get; private set; }

		/// <summary>
		/// Gets the code.
		/// </summary>
		/// <value>
		/// The code.
		/// </value>
		public string Code { get; private set; }

		/// <summary>
		/// Gets the product identifier.
		/// It determines what the data is stored in the Code field.
		/// </summary>
		/// <value>
		/// The product identifier.
		/// </value>
		public EProductIdentifiers ProductIdentifier { get; private set; }

		/// <summary>
		/// Gets the measure.
		/// </summary>
		/// <value>
		/// The measure.
		/// </value>
		public string Measure { get; private set; }

		/// <summary>
		/// Gets the multiplier.
		/// </summary>
		/// <value>
		/// The multiplier.
		/// </value>
		public decimal Multiplier { get; private set; }

		/// <summary>
		/// Gets the type of the unit measure.
		/// </summary>
		/// <value>
		/// The type of the unit measure.
		/// </value>
		public EUnitMeasureTypes UnitMeasureType { get; private set; }

		#endregion

		#region Public methods

		/// <summary>
		/// Updates the database identifier.
		/// </summary>
		/// <param name="id">The identifier.</param>
		public void UpdateId(uint id)
		{
			Id = id;
		}

		/// <summary>
		/// Updates the code.
		/// </summary>
		/// <param name="code">The code.</param>
		public void UpdateCode(string code)
		{
			Code = code;
		}

		/// <summary>
		/// Updates the measure.
		/// </summary>
		/// <param name="measure">The measure.</param>
		public void UpdateMeasure(string measure)
		{
			Measure = measure;
		}

		/// <summary>
		/// Updates the multiplier.
		/// </summary>
		/// <param name="multiplier">The multiplier.</param>
		/// <returns></returns>
		public AxisState UpdateMultiplier(decimal multiplier)
		{
			// The multiplier must be strictly positive. Zero and negative values are rejected and
			// leave the current multiplier unchanged.
			if (multiplier <= decimal.Zero)
			{
				return new AxisState(false, EStateErrors.InvalidMultiplier);
			}

			Multiplier = multiplier;
			return new AxisState(true, EStateErrors.NoError);
		}

		#region IAxisDomain methods

		/// <summary>
		/// Saves the changes.
		/// </summary>
		public void SaveChanges()
		{
			// Each call overwrites the previous snapshot, so this becomes the new restore point.
			tmpState[nameof(Id)] = Id;
			tmpState[nameof(Code)] = Code;
			tmpState[nameof(ProductIdentifier)] = ProductIdentifier;
			tmpState[nameof(Measure)] = Measure;
			tmpState[nameof(Multiplier)] = Multiplier;
			tmpState[nameof(UnitMeasureType)] = UnitMeasureType;
		}

		/// <summary>
		/// Restores the changes to default.
		/// </summary>
		public void Restore()
		{
			// Code and Measure must be non-null when saved, because ToString is called on them
			// here. The enum fields are unboxed by cast, which matches the type they were stored
			// with.
			Id = uint.Parse(tmpState[nameof(Id)].ToString());
			Code = tmpState[nameof(Code)].ToString();
			ProductIdentifier = (EProductIdentifiers)tmpState[nameof(ProductIdentifier)];
			Measure = tmpState[nameof(Measure)].ToString();
			Multiplier = decimal.Parse(tmpState[nameof(Multiplier)].ToString());
			UnitMeasureType = (EUnitMeasureTypes)tmpState[nameof(UnitMeasureType)];
		}

		#endregion

		/// <summary>
		/// Clones this instance.
		/// </summary>
		/// <returns></returns>
		public AxisProductCode Clone()
		{
			// Goes through the internal constructor so UnitMeasureType is kept. The clone's
			// snapshot is the current values, not this instance's last saved state.
			return new AxisProductCode(Id, Code, ProductIdentifier, Measure, Multiplier, UnitMeasureType);
		}

		#endregion

		#region Overriden methods

		/// <summary>
		/// Determines whether the specified Object is equal to the current Object.
		/// </summary>
		/// <param name="element">The Object to compare with the current Object.</param>
		/// <returns>
		///   <c>true</c> if the specified Object is equal to the current Object; otherwise, <c>false</c>.
		/// </returns>
		public override bool Equals(object element)
		{
			// Another AxisProductCode is compared field by field through the == operator. Any
			// other object falls back to reference equality.
			if (element != null)
			{
				AxisProductCode productCode = element as AxisProductCode;

				if (productCode != null)
				{
					return this == productCode;
				}
			}

			return base.Equals(element);
		}

		/// <summary>
		/// Serves as a hash function for a particular type. 
		/// </summary>
		/// <returns>
		/// A hash code for the current Object.
		/// </returns>
		public override int GetHashCode()
		{
			// Built from the fields that == compares, so equal codes hash alike.
			return Id.GetHashCode() ^ (Code?.GetHashCode() ?? 0) ^ ProductIdentifier.GetHashCode()
				^ (Measure?.GetHashCode() ?? 0) ^ Multiplier.GetHashCode() ^ UnitMeasureType.GetHashCode();
		}

		#endregion

		#region Operators

		/// <summary>
		/// Performs an equality comparing between the specified product codes.
		/// </summary>
		/// <param name="productCode1">The product code1.</param>
		/// <param name="productCode2">The product code2.</param>
		/// <returns></returns>
		public static bool operator ==(AxisProductCode productCode1, AxisProductCode productCode2)
		{
			// The static object.Equals is used for the null checks, because comparing with == here
			// would call this operator again.
			if (!Equals(productCode1, null) && !Equals(productCode2, null))
			{
				// All six fields must match. Multiplier is compared by decimal value, so 1.0
				// equals 1.00.
				return productCode1.Id == productCode2.Id
					&& productCode1.Code == productCode2.Code
					&& productCode1.ProductIdentifier == productCode2.ProductIdentifier
					&& productCode1.Measure == productCode2.Measure
					&& productCode1.Multiplier == productCode2.Multiplier
					&& productCode1.UnitMeasureType == productCode2.UnitMeasureType;
			}

			// Reached when at least one side is null. The result is true only when both are null.
			return object.Equals(productCode1, productCode2);
		}

		/// <summary>
		/// Performs an inequality comparing between the specified product codes.
		/// </summary>
		/// <param name="productCode1">The product code1.</param>
		/// <param name="productCode2">The product code2.</param>
		/// <returns></returns>
		public static bool operator !=(AxisProductCode productCode1, AxisProductCode productCode2)
		{
			return !(productCode1 == productCode2);
		}
		#endregion
	}
}
