/*
 * Contract for one action entry: a key, display text, description and icon index.
 */
namespace Valmebex.Model
{
    public interface IAction
    {
        string DisplayName { get; set; }
        string Description { get; set; }
        int IconIndex { get; set; }
        string Key { get; set; }
    }
}
