namespace Valmebex.Ux.Workloads.Common.Forms {
    partial class UserCommonRestoreObjectTotals {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing ) {
            if ( disposing && ( components != null ) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( UserCommonRestoreObjectTotals ) );
            this.labelSkippedValue = new System.Windows.Forms.Label();
            this.workloadTaskStatusBindingSource = new System.Windows.Forms.BindingSource( this.components );
            this.labelSkipped = new System.Windows.Forms.Label();
            this.labelFailedValue = new System.Windows.Forms.Label();
            this.labelFailed = new System.Windows.Forms.Label();
            this.labelRestoredValue = new System.Windows.Forms.Label();
            this.labelRestored = new System.Windows.Forms.Label();
            this.labelInspectedValue = new System.Windows.Forms.Label();
            this.labelInspected = new System.Windows.Forms.Label();
            this.labelRequestedValue = new System.Windows.Forms.Label();
            this.labelRequested = new System.Windows.Forms.Label();
            this.labelHeading = new System.Windows.Forms.Label();
            this.labelMailboxesValue = new System.Windows.Forms.Label();
            this.labelMailboxes = new System.Windows.Forms.Label();
            this.labelMailboxesRestoredValue = new System.Windows.Forms.Label();
            this.labelMailboxesRestored = new System.Windows.Forms.Label();
            ( (System.ComponentModel.ISupportInitialize)( this.workloadTaskStatusBindingSource ) ).BeginInit();
            this.SuspendLayout();
            // 
            // labelSkippedValue
            // 
            this.labelSkippedValue.AutoEllipsis = true;
            this.labelSkippedValue.DataBindings.Add( new System.Windows.Forms.Binding( "Text", this.workloadTaskStatusBindingSource, "Skipped", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation, null, "N0" ) );
            resources.ApplyResources( this.labelSkippedValue, "labelSkippedValue" );
            this.labelSkippedValue.Name = "labelSkippedValue";
            // 
            // workloadTaskStatusBindingSource
            // 
            this.workloadTaskStatusBindingSource.DataSource = typeof( Valmebex.Tasks.WorkloadTaskStatus );
            // 
            // labelSkipped
            // 
            resources.ApplyResources( this.labelSkipped, "labelSkipped" );
            this.labelSkipped.Name = "labelSkipped";
            // 
            // labelFailedValue
            // 
            this.labelFailedValue.AutoEllipsis = true;
            this.labelFailedValue.DataBindings.Add( new System.Windows.Forms.Binding( "Text", this.workloadTaskStatusBindingSource, "Failed", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation, null, "N0" ) );
            resources.ApplyResources( this.labelFailedValue, "labelFailedValue" );
            this.labelFailedValue.Name = "labelFailedValue";
            // 
            // labelFailed
            // 
            resources.ApplyResources( this.labelFailed, "labelFailed" );
            this.labelFailed.Name = "labelFailed";
            // 
            // labelRestoredValue
            // 
            this.labelRestoredValue.AutoEllipsis = true;
            this.labelRestoredValue.DataBindings.Add( new System.Windows.Forms.Binding( "Text", this.workloadTaskStatusBindingSource, "Completed", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation, null, "N0" ) );
            resources.ApplyResources( this.labelRestoredValue, "labelRestoredValue" );
            this.labelRestoredValue.Name = "labelRestoredValue";
            // 
            // labelRestored
            // 
            resources.ApplyResources( this.labelRestored, "labelRestored" );
            this.labelRestored.Name = "labelRestored";
            // 
            // labelInspectedValue
            // 
            this.labelInspectedValue.AutoEllipsis = true;
            this.labelInspectedValue.DataBindings.Add( new System.Windows.Forms.Binding( "Text", this.workloadTaskStatusBindingSource, "Inspected", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation, null, "N0" ) );
            resources.ApplyResources( this.labelInspectedValue, "labelInspectedValue" );
            this.labelInspectedValue.Name = "labelInspectedValue";
            // 
            // labelInspected
            // 
            resources.ApplyResources( this.labelInspected, "labelInspected" );
            this.labelInspected.Name = "labelInspected";
            // 
            // labelRequestedValue
            // 
            this.labelRequestedValue.AutoEllipsis = true;
            this.labelRequestedValue.DataBindings.Add( new System.Windows.Forms.Binding( "Text", this.workloadTaskStatusBindingSource, "Attempted", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation, null, "N0" ) );
            resources.ApplyResources( this.labelRequestedValue, "labelRequestedValue" );
            this.labelRequestedValue.Name = "labelRequestedValue";
            // 
            // labelRequested
            // 
            resources.ApplyResources( this.labelRequested, "labelRequested" );
            this.labelRequested.Name = "labelRequested";
            // 
            // labelHeading
            // 
            resources.ApplyResources( this.labelHeading, "labelHeading" );
            this.labelHeading.Name = "labelHeading";
            // 
            // labelMailboxesValue
            // 
            this.labelMailboxesValue.AutoEllipsis = true;
            this.labelMailboxesValue.DataBindings.Add( new System.Windows.Forms.Binding( "Text", this.workloadTaskStatusBindingSource, "TotalMailboxesRequested", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation, null, "N0" ) );
            resources.ApplyResources( this.labelMailboxesValue, "labelMailboxesValue" );
            this.labelMailboxesValue.Name = "labelMailboxesValue";
            // 
            // labelMailboxes
            // 
            resources.ApplyResources( this.labelMailboxes, "labelMailboxes" );
            this.labelMailboxes.Name = "labelMailboxes";
            // 
            // labelMailboxesRestoredValue
            // 
            this.labelMailboxesRestoredValue.AutoEllipsis = true;
            this.labelMailboxesRestoredValue.DataBindings.Add( new System.Windows.Forms.Binding( "Text", this.workloadTaskStatusBindingSource, "TotalMailboxesRestored", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation, null, "N0" ) );
            resources.ApplyResources( this.labelMailboxesRestoredValue, "labelMailboxesRestoredValue" );
            this.labelMailboxesRestoredValue.Name = "labelMailboxesRestoredValue";
            // 
            // labelMailboxesRestored
            // 
            resources.ApplyResources( this.labelMailboxesRestored, "labelMailboxesRestored" );
            this.labelMailboxesRestored.Name = "labelMailboxesRestored";
            // 
            // UserCommonRestoreObjectTotals
            // 
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add( this.labelMailboxesRestoredValue );
            this.Controls.Add( this.labelMailboxesRestored );
            this.Controls.Add( this.labelMailboxesValue );
            this.Controls.Add( this.labelMailboxes );
            this.Controls.Add( this.labelHeading );
            this.Controls.Add( this.labelSkippedValue );
            this.Controls.Add( this.labelSkipped );
            this.Controls.Add( this.labelFailedValue );
            this.Controls.Add( this.labelFailed );
            this.Controls.Add( this.labelRestoredValue );
            this.Controls.Add( this.labelRestored );
            this.Controls.Add( this.labelInspectedValue );
            this.Controls.Add( this.labelInspected );
            this.Controls.Add( this.labelRequestedValue );
            this.Controls.Add( this.labelRequested );
            this.Name = "UserCommonRestoreObjectTotals";
            this.Load += new System.EventHandler( this.UserCommonRestoreObjectTotals_Load );
            ( (System.ComponentModel.ISupportInitialize)( this.workloadTaskStatusBindingSource ) ).EndInit();
            this.ResumeLayout( false );
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label labelSkippedValue;
        private System.Windows.Forms.Label labelSkipped;
        private System.Windows.Forms.Label labelFailedValue;
        private System.Windows.Forms.Label labelFailed;
        private System.Windows.Forms.Label labelRestoredValue;
        private System.Windows.Forms.Label labelRestored;
        private System.Windows.Forms.Label labelInspectedValue;
        private System.Windows.Forms.Label labelInspected;
        private System.Windows.Forms.Label labelRequestedValue;
        private System.Windows.Forms.Label labelRequested;
        private System.Windows.Forms.Label labelHeading;
        private System.Windows.Forms.BindingSource workloadTaskStatusBindingSource;
        private System.Windows.Forms.Label labelMailboxesValue;
        private System.Windows.Forms.Label labelMailboxes;
        private System.Windows.Forms.Label labelMailboxesRestoredValue;
        private System.Windows.Forms.Label labelMailboxesRestored;
    }
}
