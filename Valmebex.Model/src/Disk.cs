/*
 * Plain holder of one disk's IDisk values, where every property is settable with no checks and
 * Size and Free are text.
 */
namespace Valmebex.Model
{
    public class Disk : IDisk
    {
        #region IDisk Members

        public string Name { get; set; }
        public string Status { get; set; }
        public string Size { get; set; }
        public string Free { get; set; }
        public bool Dyn { get; set; }
        public bool Gpt { get; set; }
        public string Type { get; set; }

        #endregion
    }
}
