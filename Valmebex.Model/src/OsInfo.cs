/*
 * Settable implementation of IOsInfo; its three strings stay null until assigned and are never
 * checked.
 */
namespace Valmebex.Model
{
    public class OsInfo : IOsInfo
    {
        #region IOsInfo Members

        public string Type { get; set; }
        public string Platform { get; set; }
        public string ServicePack { get; set; }

        #endregion
    }
}
