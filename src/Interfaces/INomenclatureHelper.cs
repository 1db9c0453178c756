/*
 * Declares price and amount rounding, last and average purchase price lookup by item id, and VAT
 * value computation.
 */
namespace AxisDomain.Interfaces
{
    public interface INomenclatureHelper
    {
        decimal RoundPrice(decimal price);

        decimal RoundAmount(decimal amount);

        decimal GetLastPurchasePrice(uint itemId);

        decimal GetAveragePurchasePrice(uint itemId);

        decimal GetVATValue(
            decimal price,
            decimal vatPercent,
            bool isVATIncluded);
    }
}
