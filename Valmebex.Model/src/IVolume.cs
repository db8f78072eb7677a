/*
 * Contract describing one volume through nine string members, size included, with no numeric or
 * boolean fields.
 */
namespace Valmebex.Model
{
    public interface IVolume
    {
        string Name { get; set; }
        string Ltr { get; set; }
        string Label { get; set; }
        string Fs { get; set; }
        string Type { get; set; }
        string Size { get; set; }
        string Status { get; set; }
        string Info { get; set; }
        string DiskName { get; set; }
    }
}
