namespace Valmebex.Forms
{
    partial class FormSendMail
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSendMail));
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.panel1 = new System.Windows.Forms.Panel();
            this.buttonRecipientLookupBcc = new System.Windows.Forms.Button();
            this.buttonSettings = new System.Windows.Forms.Button();
            this.buttonRecipientLookupCc = new System.Windows.Forms.Button();
            this.buttonFeedback = new System.Windows.Forms.Button();
            this.buttonRecipientLookupTo = new System.Windows.Forms.Button();
            this.buttonRemoveAttachment = new System.Windows.Forms.Button();
            this.buttonAddAttachment = new System.Windows.Forms.Button();
            this.buttonDone = new System.Windows.Forms.Button();
            this.buttonSend = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.listViewAttachments = new System.Windows.Forms.ListView();
            this.columnHeaderAttachment = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderMB = new System.Windows.Forms.ColumnHeader();
            this.richTextBoxBody = new System.Windows.Forms.RichTextBox();
            this.textBoxSubject = new System.Windows.Forms.TextBox();
            this.textBoxBcc = new System.Windows.Forms.TextBox();
            this.textBoxCc = new System.Windows.Forms.TextBox();
            this.textBoxTo = new System.Windows.Forms.TextBox();
            this.labelAttachments = new System.Windows.Forms.Label();
            this.labelSubject = new System.Windows.Forms.Label();
            this.labelBcc = new System.Windows.Forms.Label();
            this.labelCc = new System.Windows.Forms.Label();
            this.labelTo = new System.Windows.Forms.Label();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelAttachmentSize = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
            this.statusStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.toolStripStatusLabelAttachmentSize,
            this.toolStripProgressBar1});
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.buttonRecipientLookupBcc);
            this.panel1.Controls.Add(this.buttonSettings);
            this.panel1.Controls.Add(this.buttonRecipientLookupCc);
            this.panel1.Controls.Add(this.buttonFeedback);
            this.panel1.Controls.Add(this.buttonRecipientLookupTo);
            this.panel1.Controls.Add(this.buttonRemoveAttachment);
            this.panel1.Controls.Add(this.buttonAddAttachment);
            this.panel1.Controls.Add(this.buttonDone);
            this.panel1.Controls.Add(this.buttonSend);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // buttonRecipientLookupBcc
            // 
            resources.ApplyResources(this.buttonRecipientLookupBcc, "buttonRecipientLookupBcc");
            this.buttonRecipientLookupBcc.Name = "buttonRecipientLookupBcc";
            this.buttonRecipientLookupBcc.UseVisualStyleBackColor = true;
            // 
            // buttonSettings
            // 
            resources.ApplyResources(this.buttonSettings, "buttonSettings");
            this.buttonSettings.Name = "buttonSettings";
            this.buttonSettings.UseVisualStyleBackColor = true;
            this.buttonSettings.Click += new System.EventHandler(this.buttonSettings_Click);
            // 
            // buttonRecipientLookupCc
            // 
            resources.ApplyResources(this.buttonRecipientLookupCc, "buttonRecipientLookupCc");
            this.buttonRecipientLookupCc.Name = "buttonRecipientLookupCc";
            this.buttonRecipientLookupCc.UseVisualStyleBackColor = true;
            // 
            // buttonFeedback
            // 
            resources.ApplyResources(this.buttonFeedback, "buttonFeedback");
            this.buttonFeedback.Name = "buttonFeedback";
            this.buttonFeedback.UseVisualStyleBackColor = true;
            this.buttonFeedback.Click += new System.EventHandler(this.buttonFeedback_Click);
            // 
            // buttonRecipientLookupTo
            // 
            resources.ApplyResources(this.buttonRecipientLookupTo, "buttonRecipientLookupTo");
            this.buttonRecipientLookupTo.Name = "buttonRecipientLookupTo";
            this.buttonRecipientLookupTo.UseVisualStyleBackColor = true;
            // 
            // buttonRemoveAttachment
            // 
            resources.ApplyResources(this.buttonRemoveAttachment, "buttonRemoveAttachment");
            this.buttonRemoveAttachment.Name = "buttonRemoveAttachment";
            this.buttonRemoveAttachment.UseVisualStyleBackColor = true;
            this.buttonRemoveAttachment.Click += new System.EventHandler(this.buttonRemoveAttachment_Click);
            // 
            // buttonAddAttachment
            // 
            resources.ApplyResources(this.buttonAddAttachment, "buttonAddAttachment");
            this.buttonAddAttachment.Name = "buttonAddAttachment";
            this.buttonAddAttachment.UseVisualStyleBackColor = true;
            this.buttonAddAttachment.Click += new System.EventHandler(this.buttonAddAttachment_Click);
            // 
            // buttonDone
            // 
            resources.ApplyResources(this.buttonDone, "buttonDone");
            this.buttonDone.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonDone.Name = "buttonDone";
            this.buttonDone.UseVisualStyleBackColor = true;
            // 
            // buttonSend
            // 
            resources.ApplyResources(this.buttonSend, "buttonSend");
            this.buttonSend.Name = "buttonSend";
            this.buttonSend.UseVisualStyleBackColor = true;
            this.buttonSend.Click += new System.EventHandler(this.buttonSend_Click);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.listViewAttachments);
            this.panel2.Controls.Add(this.richTextBoxBody);
            this.panel2.Controls.Add(this.textBoxSubject);
            this.panel2.Controls.Add(this.textBoxBcc);
            this.panel2.Controls.Add(this.textBoxCc);
            this.panel2.Controls.Add(this.textBoxTo);
            this.panel2.Controls.Add(this.labelAttachments);
            this.panel2.Controls.Add(this.labelSubject);
            this.panel2.Controls.Add(this.labelBcc);
            this.panel2.Controls.Add(this.labelCc);
            this.panel2.Controls.Add(this.labelTo);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // listViewAttachments
            // 
            resources.ApplyResources(this.listViewAttachments, "listViewAttachments");
            this.listViewAttachments.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderAttachment,
            this.columnHeaderMB});
            this.listViewAttachments.Name = "listViewAttachments";
            this.listViewAttachments.UseCompatibleStateImageBehavior = false;
            this.listViewAttachments.SelectedIndexChanged += new System.EventHandler(this.listViewAttachments_SelectedIndexChanged);
            // 
            // columnHeaderAttachment
            // 
            resources.ApplyResources(this.columnHeaderAttachment, "columnHeaderAttachment");
            // 
            // columnHeaderMB
            // 
            resources.ApplyResources(this.columnHeaderMB, "columnHeaderMB");
            // 
            // richTextBoxBody
            // 
            resources.ApplyResources(this.richTextBoxBody, "richTextBoxBody");
            this.richTextBoxBody.Name = "richTextBoxBody";
            this.richTextBoxBody.TextChanged += new System.EventHandler(this.richTextBoxBody_TextChanged);
            // 
            // textBoxSubject
            // 
            resources.ApplyResources(this.textBoxSubject, "textBoxSubject");
            this.textBoxSubject.Name = "textBoxSubject";
            // 
            // textBoxBcc
            // 
            resources.ApplyResources(this.textBoxBcc, "textBoxBcc");
            this.textBoxBcc.Name = "textBoxBcc";
            // 
            // textBoxCc
            // 
            resources.ApplyResources(this.textBoxCc, "textBoxCc");
            this.textBoxCc.Name = "textBoxCc";
            // 
            // textBoxTo
            // 
            resources.ApplyResources(this.textBoxTo, "textBoxTo");
            this.textBoxTo.Name = "textBoxTo";
            this.textBoxTo.TextChanged += new System.EventHandler(this.textBoxTo_TextChanged);
            // 
            // labelAttachments
            // 
            resources.ApplyResources(this.labelAttachments, "labelAttachments");
            this.labelAttachments.Name = "labelAttachments";
            // 
            // labelSubject
            // 
            resources.ApplyResources(this.labelSubject, "labelSubject");
            this.labelSubject.Name = "labelSubject";
            // 
            // labelBcc
            // 
            resources.ApplyResources(this.labelBcc, "labelBcc");
            this.labelBcc.Name = "labelBcc";
            // 
            // labelCc
            // 
            resources.ApplyResources(this.labelCc, "labelCc");
            this.labelCc.Name = "labelCc";
            // 
            // labelTo
            // 
            resources.ApplyResources(this.labelTo, "labelTo");
            this.labelTo.Name = "labelTo";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            resources.ApplyResources(this.toolStripStatusLabel1, "toolStripStatusLabel1");
            // 
            // toolStripStatusLabelAttachmentSize
            // 
            this.toolStripStatusLabelAttachmentSize.Name = "toolStripStatusLabelAttachmentSize";
            resources.ApplyResources(this.toolStripStatusLabelAttachmentSize, "toolStripStatusLabelAttachmentSize");
            // 
            // toolStripProgressBar1
            // 
            this.toolStripProgressBar1.Name = "toolStripProgressBar1";
            resources.ApplyResources(this.toolStripProgressBar1, "toolStripProgressBar1");
            // 
            // FormSendMail
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.statusStrip1);
            this.Name = "FormSendMail";
            this.Load += new System.EventHandler(this.SendMail_Load);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button buttonFeedback;
        private System.Windows.Forms.Button buttonSend;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label labelTo;
        private System.Windows.Forms.Label labelSubject;
        private System.Windows.Forms.Label labelBcc;
        private System.Windows.Forms.Label labelCc;
        private System.Windows.Forms.Button buttonDone;
        private System.Windows.Forms.TextBox textBoxSubject;
        private System.Windows.Forms.TextBox textBoxBcc;
        private System.Windows.Forms.TextBox textBoxCc;
        private System.Windows.Forms.TextBox textBoxTo;
        private System.Windows.Forms.Label labelAttachments;
        private System.Windows.Forms.Button buttonRemoveAttachment;
        private System.Windows.Forms.Button buttonAddAttachment;
        private System.Windows.Forms.ListView listViewAttachments;
        private System.Windows.Forms.RichTextBox richTextBoxBody;
        private System.Windows.Forms.ColumnHeader columnHeaderAttachment;
        private System.Windows.Forms.ColumnHeader columnHeaderMB;
        private System.Windows.Forms.Button buttonRecipientLookupCc;
        private System.Windows.Forms.Button buttonRecipientLookupTo;
        private System.Windows.Forms.Button buttonRecipientLookupBcc;
        private System.Windows.Forms.Button buttonSettings;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelAttachmentSize;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar1;
    }
}
