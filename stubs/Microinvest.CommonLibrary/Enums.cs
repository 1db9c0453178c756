// Stand-in for the outside library Microinvest.CommonLibrary, which cannot be had: only the enum
// members that AxisDomain calls, worked out from its callers.
namespace Microinvest.CommonLibrary.Enums
{
    /// <summary>
    /// Price groups; First and Retail are other names of Price1.
    /// </summary>
    public enum EPriceGroups
    {
        None,
        Price1,
        Price2,
        Price3,
        Price4,
        Price5,
        Price6,
        Price7,
        Price8,
        Price9,
        First = Price1,
        Retail = Price1
    }

    /// <summary>
    /// Kinds of stock movement; each document type is the movement that it posts.
    /// </summary>
    public enum EOperTypes
    {
        Incoming,
        Outcoming,
        ReverseOutcoming,
        ReverseSurplus,
        OtAddition = Incoming,
        OtSubtraction = Outcoming,
        OtStockTaking = ReverseOutcoming,
        otRefundFromCustomer = ReverseSurplus
    }

    public enum EItemTypes
    {
        Product,
        PackProduct,
        Service,
        Notebook,
        Dish,
        DishSet,
        Note
    }

    public enum EOperationSigns
    {
        Positive = 1
    }

    public enum EPartnerTypes
    {
        Customer
    }

    public enum EBarcodeTypes
    {
        Standard,
        Quantitive
    }
}
