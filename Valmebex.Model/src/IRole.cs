/*
 * Contract for a role that carries only a name string.
 */
namespace Valmebex.Model
{
    public interface IRole
    {
        string Name { get; set; }
    }
}
