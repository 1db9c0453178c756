/*
 * Enumerates control levels; NoControl is first, hence the default value.
 */
namespace AxisDomain.States
{
    public enum EControlStates
    {
        NoControl,

        NoNegativeQty,

        NoNegativePrice,

        NoNegativeBalance
    }
}
