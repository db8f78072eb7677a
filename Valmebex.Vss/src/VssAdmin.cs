/*
 * Declares an internal class whose only member is an empty constructor.
 */
namespace Valmebex.Vss
{
    class VssAdmin
    {
        #region Constructors
        public VssAdmin()
        {
        }
        #endregion Constructors
    }
}
