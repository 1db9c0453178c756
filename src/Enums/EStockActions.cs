/*
 * Kinds of change reported by AxisStock's StockDataChanged event.
 */
namespace AxisDomain.Enums
{
    public enum EStockActions
    {
        ElementAdded,
        ElementUpdated,
        ElementDeleted
    }
}
