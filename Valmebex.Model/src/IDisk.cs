/*
 * Contract describing one disk, with size and free space as strings and Dyn and Gpt as boolean
 * flags.
 */
namespace Valmebex.Model
{
    public interface IDisk
    {
        string Name { get; set; }
        string Status { get; set; }
        string Size { get; set; }
        string Free { get; set; }
        bool Dyn { get; set; }
        bool Gpt { get; set; }
        string Type { get; set; }
    }
}
