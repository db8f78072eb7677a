/*
 * Settable implementation of IRole that holds a single Name string.
 */
namespace Valmebex.Model
{
    public class Role : IRole
    {
        public string Name { get; set; }
    }
}
