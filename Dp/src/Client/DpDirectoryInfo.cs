/*
 * Carries a single directory name as a public field, with no behaviour.
 */
namespace Dp.Client 
{
    public class DpDirectoryInfo
    {
        public string Name;
    }
}
