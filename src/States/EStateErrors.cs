/*
 * Enumerates state error kinds; NoError is first, so default(EStateErrors) equals NoError.
 */
namespace AxisDomain.States
{
    public enum EStateErrors
    {
        NoError,

        NegativeQty,

        NegativePrice,

        NegativeBalance,

        InvalidDiscount,

        InvalidMultiplier,

        NonExistingProductCode
    }
}
