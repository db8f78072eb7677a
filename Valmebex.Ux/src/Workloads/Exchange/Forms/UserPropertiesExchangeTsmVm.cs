namespace Valmebex.Ux.Workloads.Exchange.Forms
{
    using Valmebex.Ux.Parts.Forms;

    /// <summary>
    /// The TSMVM page of the Exchange property sheet, added only when the VMware data protection
    /// licence is installed and the node is not connected to the FCM server.
    /// </summary>
    public class UserPropertiesExchangeTsmVm : FcmPropertiesUserControl
    {
        public UserPropertiesExchangeTsmVm(FormProperties sheet)
            : base(sheet)
        {
        }
    }
}
