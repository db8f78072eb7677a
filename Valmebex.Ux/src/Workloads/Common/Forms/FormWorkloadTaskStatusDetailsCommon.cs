/*
 * Labels bound to a public BindingSource; FormWorkloadTaskStatusDetails always adds this control
 * to its window.
 */
using System.Windows.Forms;

namespace Valmebex.Ux.Workloads.Common.Forms
{
    public partial class FormWorkloadTaskStatusDetailsCommon : UserControl
    {
        #region Constructor

        public FormWorkloadTaskStatusDetailsCommon()
        {
            // Creates the panel, labels and bindings.
            InitializeComponent();
        }

        #endregion
    }
}
