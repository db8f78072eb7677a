namespace Valmebex.Ux.Workloads.SQL.Forms
{
    using Parts.Forms;

    /// <summary>
    /// The TSMVM page of the SQL property sheet, added only when the VMware data protection
    /// licence is installed and the node is not connected to the FCM server.
    /// </summary>
    public class UserPropertiesTsmVm : FcmPropertiesUserControl
    {
        public UserPropertiesTsmVm(FormProperties sheet)
            : base(sheet)
        {
        }
    }
}
