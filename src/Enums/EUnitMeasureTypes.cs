/*
 * Marks a unit of measure as the main one or an additional one.
 */
namespace AxisDomain.Enums
{
    public enum EUnitMeasureTypes
    {
        MainUnitMeasure,
        AdditionalUnitMeasure
    }
}
