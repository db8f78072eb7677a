/*
 * Numbers snapshot kinds, with zero reserved for None as the default.
 */
namespace Dp.Common
{
    public enum TaskId3
    {
        None = 0,
        NonPersistentSnapshot = 1,
        PersistentSnapshot = 2,
        ResyncSnapshot = 3
    }
}
