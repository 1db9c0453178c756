/*
 * Two ways to identify a product: by code or by barcode.
 */
namespace AxisDomain.Enums
{
    public enum EProductIdentifiers
    {
        Code,
        Barcode
    }
}
