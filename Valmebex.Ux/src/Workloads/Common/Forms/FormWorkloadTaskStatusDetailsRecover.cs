/*
 * Detail section that FormWorkloadTaskStatusDetails adds hidden below its window whenever the type
 * isn't "Protect".
 */
using System.Windows.Forms;

namespace Valmebex.Ux.Workloads.Common.Forms
{
    public partial class FormWorkloadTaskStatusDetailsRecover : UserControl
    {
        #region Constructor
        
        public FormWorkloadTaskStatusDetailsRecover()
        {
            // Builds both group boxes and their bindings.
            InitializeComponent();
        }
        
        #endregion
    }
}
