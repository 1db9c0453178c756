/*
 * Lot orders used by AxisStock: FIFO takes the oldest lot first, LIFO the newest, and Choice is
 * handled like FIFO.
 */
namespace AxisDomain.Enums
{
    public enum ELotMethods
    {
        FIFO,
        LIFO,
        Choice
    }
}
