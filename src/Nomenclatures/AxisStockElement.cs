using AxisDomain.Interfaces;
using AxisDomain.States;
using Microinvest.CommonLibrary.Enums;
using System;
using System.Collections.Generic;

namespace AxisDomain.Nomenclatures
{
    /// <summary>
    /// A single stock movement with quantity and price. Updates are checked against the control
    /// states set on it, and flags record whether quantity or price changed. The fields can be
    /// snapshotted and restored like AxisProductCode.
    /// </summary>
    public class AxisStockElement : IAxisDomain
    {
        private readonly IDictionary<string, object> tmpState;
        private IList<EControlStates> controlStates;

        #region Constructors

        /// <summary>
        /// Updates the id field and creates a new state.
        /// </summary>
        public AxisStockElement(uint id, EOperTypes operType, DateTime lotDate,
            uint productId, decimal quantity, decimal price)
        {
            // The control list starts empty, so updates apply no checks until SetControlStates is
            // called.
            this.controlStates = new List<EControlStates>();

            Id = id;
            OperationType = operType;
            DateTime = lotDate;
            ItemId = productId;
            Qty = quantity;
            Price = price;
            // A zero id marks the element as not synchronized. Any other id marks it as
            // synchronized.
            IsSyncronized = id != 0;

            // Only these six fields are snapshotted. The change flags, IsAccounted, IsSyncronized
            // and the control states are not part of it.
            this.tmpState = new Dictionary<string, object> {
                { nameof(Id), Id },
                { nameof(OperationType), OperationType },
                { nameof(DateTime), DateTime },
                { nameof(ItemId), ItemId },
                { nameof(Qty), Qty },
                { nameof(Price), Price }
            };
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the identifier.
        /// It should be manual updated after create a new domain object out
        /// of the domain provider.
        /// </summary>
        /// <value>The identifier.</value>
        public uint Id { get; private set; }

        /// <summary>
        /// Gets the type of the operation that affects the stock.
        /// </summary>
        /// <value>The type of the operation.</value>
        public EOperTypes OperationType { get; private set; }

        /// <summary>
        /// Gets the moment of the stock change.
        /// </summary>
        /// <value>The date time.</value>
        public DateTime DateTime { get; private set; }

        /// <summary>
        /// Gets the item identifier.
        /// </summary>
        /// <value>The item identifier.</value>
        public uint ItemId { get; private set; }

        /// <summary>
        /// Gets the qty.
        /// </summary>
        /// <value>The qty.</value>
        public decimal Qty { get; private set; }

        /// <summary>
        /// Gets the price.
        /// </summary>
        /// <value>The price.</value>
        public decimal Price { get; private set; }

        /// <summary>
        /// Gets a value indicating whether [is qty changed].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is qty changed]; otherwise, <c>false</c>.
        /// </value>
        public bool IsQtyChanged { get; private set; }

        /// <summary>
        /// Gets a value indicating whether [is price changed].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is price changed]; otherwise, <c>false</c>.
        /// </value>
        public bool IsPriceChanged { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is accounted,
        /// that is, whether the quantity has reached zero after the last update.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is accounted; otherwise, <c>false</c>.
        /// </value>
        public bool IsAccounted { get; private set; }

        internal bool IsSyncronized { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Updates the database identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        public void UpdateId(uint id)
        {
            Id = id;
        }

        /// <summary>
        /// Updates the qty.
        /// </summary>
        /// <param name="gap">The quantity change.</param>
        public AxisState UpdateQuantity(decimal gap)
        {
            // The resulting balance is checked, not the gap. For example, with Qty 5 a gap of -7
            // gives -2 and is rejected, while a gap of -5 gives 0 and is accepted. On rejection,
            // Qty and the flags stay as they were.
            if (this.controlStates.Contains(EControlStates.NoNegativeBalance)
                && Qty + gap < decimal.Zero)
            {
                return new AxisState(false, EStateErrors.NegativeBalance);
            }

            Qty += gap;
            IsQtyChanged = true;
            // This is recomputed on every accepted update, so it turns false again if a later gap
            // moves Qty away from zero.
            IsAccounted = Qty == decimal.Zero;
            return new AxisState(true, EStateErrors.NoError);
        }

        /// <summary>
        /// Updates the price.
        /// </summary>
        /// <param name="newPrice">The new price.</param>
        public AxisState UpdatePrice(decimal newPrice)
        {
            // Only the new price is checked. Zero is accepted. A rejected price leaves Price and
            // IsPriceChanged untouched.
            if (this.controlStates.Contains(EControlStates.NoNegativePrice) && newPrice < decimal.Zero)
            {
                return new AxisState(false, EStateErrors.NegativePrice);
            }

            Price = newPrice;
            IsPriceChanged = true;
            return new AxisState(true, EStateErrors.NoError);
        }
        #endregion

        #region IAxisDomain methods
        /// <summary>
        /// Saves the changes.
        /// </summary>
        public void SaveChanges()
        {
            tmpState[nameof(Id)] = Id;
            tmpState[nameof(OperationType)] = OperationType;
            tmpState[nameof(DateTime)] = DateTime;
            tmpState[nameof(ItemId)] = ItemId;
            tmpState[nameof(Qty)] = Qty;
            tmpState[nameof(Price)] = Price;
        }

        /// <summary>
        /// Restores the changes to default.
        /// </summary>
        public void Restore()
        {
            // Restore does not reset IsQtyChanged or IsPriceChanged, so they can still report
            // changes that were rolled back; IsAccounted follows the restored quantity.
            Id = uint.Parse(tmpState[nameof(Id)].ToString());
            OperationType = (EOperTypes)tmpState[nameof(OperationType)];
            DateTime = (DateTime)tmpState[nameof(DateTime)];
            ItemId = uint.Parse(tmpState[nameof(ItemId)].ToString());
            Qty = decimal.Parse(tmpState[nameof(Qty)].ToString());
            IsAccounted = Qty == decimal.Zero;
            Price = decimal.Parse(tmpState[nameof(Price)].ToString());
        }

        #endregion

        #region Validation methods

        /// <summary>
        /// Determines whether the current state of the domain object is valid or not.
        /// </summary>
        /// <param name="controlStates">The type of controls that should be applied on this stock element.</param>
        /// <returns>
        /// True, if the state is valid, False, if there is validation error.
        /// </returns>
        public AxisState Validate(IList<EControlStates> controlStates)
        {
            // A null argument falls back to this element's own control list. An empty list makes
            // every state valid. The stored values are checked, so values set before the controls
            // applied are caught here.
            if (controlStates == null)
                controlStates = this.controlStates;

            if (controlStates.Contains(EControlStates.NoNegativeBalance) && Qty < decimal.Zero)
                return new AxisState(false, EStateErrors.NegativeBalance);

            if (controlStates.Contains(EControlStates.NoNegativePrice) && Price < decimal.Zero)
                return new AxisState(false, EStateErrors.NegativePrice);

            return new AxisState(true, EStateErrors.NoError);
        }

        /// <summary>
        /// Updates the is syncronized indicator.
        /// It is internal field thus it can be updated only by a
        /// repository.
        /// </summary>
        /// <param name="value">The value.</param>
        internal void UpdateIsSyncronizedIndicator(bool value)
        {
            IsSyncronized = value;
        }

        /// <summary>
        /// Sets the control states.
        /// </summary>
        /// <param name="controlStates">The control states.</param>
        internal void SetControlStates(IList<EControlStates> controlStates)
        {
            // Null is replaced with an empty list so that later Contains calls always have a list.
            // The given list is kept by reference, so changes the caller makes to it afterwards
            // alter the checks.
            if (controlStates == null)
                controlStates = new List<EControlStates>();

            this.controlStates = controlStates;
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
            if (element != null)
            {
                AxisStockElement stockElement = element as AxisStockElement;

                if (stockElement != null)
                {
                    return this == stockElement;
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
            // Built from the fields that == compares, so equal elements hash alike.
            return Id.GetHashCode() ^ OperationType.GetHashCode() ^ DateTime.GetHashCode()
                ^ ItemId.GetHashCode() ^ Price.GetHashCode() ^ Qty.GetHashCode();
        }
        #endregion

        #region Self methods

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public AxisStockElement Clone()
        {
            var clone = new AxisStockElement(Id, OperationType, DateTime, ItemId, Qty, Price);
            // The clone shares the same control list instance. Its IsSyncronized comes from Id
            // through the constructor rather than being copied, and its change flags start false.
            clone.SetControlStates(this.controlStates);
            return clone;
        }

        #endregion

        #region Operators

        /// <summary>
        /// Performs an equality comparing between the spicified stock elements.
        /// </summary>
        /// <param name="element1">The element1.</param>
        /// <param name="element2">The element2.</param>
        /// <returns></returns>
        public static bool operator ==(AxisStockElement element1, AxisStockElement element2)
        {
            // The static object.Equals is used for the null checks, because comparing with == here
            // would call this operator again.
            if (!Equals(element1, null) && !Equals(element2, null))
            {
                // The change flags, IsAccounted, IsSyncronized and the control states are not
                // compared.
                return element1.Id == element2.Id
                    && element1.OperationType == element2.OperationType
                    && element1.DateTime == element2.DateTime
                    && element1.ItemId == element2.ItemId
                    && element1.Price == element2.Price
                    && element1.Qty == element2.Qty;
            }

            // Reached when at least one side is null. The result is true only when both are null.
            return object.Equals(element1, element2);
        }

        /// <summary>
        /// Performs an inequality comparing between the spicified stock elements.
        /// </summary>
        /// <param name="element1">The element1.</param>
        /// <param name="element2">The element2.</param>
        /// <returns></returns>
        public static bool operator !=(AxisStockElement element1, AxisStockElement element2)
        {
            return !(element1 == element2);
        }

        #endregion
    }
}
