/*
 * Three purchase price modes: last, average and weighted average.
 */
namespace AxisDomain.Enums
{
    public enum EPurchasePriceModes
    {
        Last,
        Average,
        WeightedAverage
    }
}
