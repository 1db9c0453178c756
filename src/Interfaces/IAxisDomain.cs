/*
 * Snapshot contract: SaveChanges records the current state and Restore returns the object to it.
 */
namespace AxisDomain.Interfaces
{
    public interface IAxisDomain
    {
        void SaveChanges();
        void Restore();
    }
}
