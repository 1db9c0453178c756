/*
 * Two modes for the domain: without stock and with stock.
 */
namespace AxisDomain.Enums
{
    public enum EDomainModes
    {
        NoStock,
        WithStock
    }
}
