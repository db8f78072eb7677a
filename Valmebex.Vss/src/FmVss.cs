/*
 * Holds one provider list and reloads it on every read of VssProviders.
 */
namespace Valmebex.Vss
{
    public class FmVss
    {
        public VssProviderList VssProviders
        {
            get
            {
                // The list is refilled in place, so a reference kept from an earlier read changes
                // too.
                RefreshVssProviders();
                return _vssProviders;
            }
        }

        private VssProviderList _vssProviders = new VssProviderList();

        #region Constructors
        public FmVss()
        {
        }
        #endregion Constructors

        private void RefreshVssProviders()
        {
            _vssProviders.GetProviders();
        }
    }
}
