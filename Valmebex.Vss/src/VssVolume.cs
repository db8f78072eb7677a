/*
 * Pairs a volume's name with its path, both as settable strings.
 */
namespace Valmebex.Vss
{
    public class VssVolume
    {
        public string VolumeName { get; set; }
        public string VolumePath { get; set; }
    }
}
