/*
 * Plain holder of one volume's IVolume values, where every property is settable text with no
 * checks, including Size and DiskName.
 */
namespace Valmebex.Model
{
    public class Volume : IVolume
    {
        #region IVolume Members

        public string Name { get; set; }
        public string Ltr { get; set; }
        public string Label { get; set; }
        public string Fs { get; set; }
        public string Type { get; set; }
        public string Size { get; set; }
        public string Status { get; set; }
        public string Info { get; set; }
        public string DiskName { get; set; }

        #endregion
    }
}
