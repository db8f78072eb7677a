/*
 * Base user control for MMC snap-in views that adds a helper to show an OK/Cancel message box
 * through the snap-in's console, along with the standard designer setup and disposal of the
 * components container.
 */
using System.Runtime.CompilerServices;
using System;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using Valmebex.Diagnostics.Tracing;

namespace Valmebex.Ux.Parts.BaseClasses {
    public class FmUserControl : UserControl {
        private System.ComponentModel.IContainer components;
        public FmUserControl() {
            this.InitializeComponent();
        }
        /// <summary>
        /// Reaches the console by casting the FormView to View and following
        /// ScopeNode.SnapIn.Console, so fv must already belong to a scope node. The console's
        /// dialog result is returned, and any exception is traced and rethrown rather than
        /// swallowed.
        /// </summary>
        public System.Windows.Forms.DialogResult ShowMessageBox(Microsoft.ManagementConsole.FormView fv, string caption, string text) {
            System.Windows.Forms.DialogResult rc = System.Windows.Forms.DialogResult.OK;
            try {
                MessageBoxParameters p = new MessageBoxParameters();
                p.Caption = caption;
                p.Buttons = System.Windows.Forms.MessageBoxButtons.OKCancel;
                p.Text = text;
                rc = ((Microsoft.ManagementConsole.View)fv).ScopeNode.SnapIn.Console.ShowDialog(p);
            }
            catch (System.Exception ex) {
                Tm.TraceException(Tm.TraceFm, ex);
                throw;
            }
            return rc;
        }
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FmUserControl));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "FmUserControl";
            this.ResumeLayout(false);
        }
    }
}
