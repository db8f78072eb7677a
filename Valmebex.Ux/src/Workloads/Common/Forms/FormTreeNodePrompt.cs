namespace Valmebex.Ux.Workloads.Common.Forms {
    using System;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using Valmebex.Ux.Workloads.Common.Objects;

    /// <summary>
    /// Used to show the tree node prompt form.
    /// </summary>
    public partial class FormTreeNodePrompt : Form {
        /// <summary>
        /// When used, will stores the group of tree nodes that is being updated.
        /// </summary>
        public List<TvRootNode> TreeNodes { get; set; }

        /// <summary>
        /// Returns the selected group name.
        /// </summary>
        public string SelectedValue {
            get {
                // ValueMember names the string property, so this cast holds. It is null when
                // nothing is selected or TreeNodes was never set.
                return (string)comboBoxTreeNodes.SelectedValue;
            }
        }

        /// <summary>
        /// Default ctor.
        /// </summary>
        public FormTreeNodePrompt() {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets called to pre-load the form with the current values.
        /// </summary>
        /// <param name="sender">Standard handler signature.</param>
        /// <param name="e">Standard handler signature.</param>
        private void FormTreeNodePrompt_Load( object sender, EventArgs e ) {
            List<TreeNodeItem> items = new List<TreeNodeItem>();

            // TreeNodes is read once, on Load, so it must be set before the form is shown. A null
            // list leaves the combo box empty.
            if ( this.TreeNodes != null ) {
                foreach ( TvRootNode item in this.TreeNodes ) {
                    // Display text and returned value are both the group name, so duplicate names
                    // show up as separate but identical entries.
                    items.Add( new TreeNodeItem() {
                        DisplayMember = item.GroupName,
                        DisplayValueMember = item.GroupName
                    } );
                }

                comboBoxTreeNodes.DataSource = new BindingSource {
                    DataSource = items
                };

                // Both names must match public properties of TreeNodeItem. Renaming those
                // properties quietly breaks the binding.
                comboBoxTreeNodes.DisplayMember = "DisplayMember";
                comboBoxTreeNodes.ValueMember = "DisplayValueMember";
            }
        }

        /// <summary>
        /// Used to create the string value anatomy for a combo box item.
        /// </summary>
        private class TreeNodeItem {
            /// <summary>
            /// The friendly-name value.
            /// </summary>
            public string DisplayMember { get; set; }

            /// <summary>
            /// The value that will be used in communication with the caller.
            /// </summary>
            public string DisplayValueMember { get; set; }
        }
    }
}
