namespace BrimerelFisher.Foundation.Auditing.AuditViewer
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    partial class PrintEntries
    {
        /// Required designer variable.
        ///
        private System.ComponentModel.IContainer components = null;

        /// Clean up any resources being used.
        
        /// true if managed resources should be disposed; otherwise, false.
        /// 
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// 
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintEntries));
            this.gbxOrientation = new System.Windows.Forms.GroupBox();
            this.rbtnPortrait = new System.Windows.Forms.RadioButton();
            this.rbtnLandscape = new System.Windows.Forms.RadioButton();
            this.gbxFontSize = new System.Windows.Forms.GroupBox();
            this.rbtnLarge = new System.Windows.Forms.RadioButton();
            this.rbtnMedium = new System.Windows.Forms.RadioButton();
            this.rbtnSmall = new System.Windows.Forms.RadioButton();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.docPrintEntries = new System.Drawing.Printing.PrintDocument();
            this.gbxOrientation.SuspendLayout();
            this.gbxFontSize.SuspendLayout();
            this.SuspendLayout();

            this.gbxOrientation.Controls.Add(this.rbtnPortrait);
            this.gbxOrientation.Controls.Add(this.rbtnLandscape);
            resources.ApplyResources(this.gbxOrientation, "gbxOrientation");
            this.gbxOrientation.Name = "gbxOrientation";
            this.gbxOrientation.TabStop = false;

            resources.ApplyResources(this.rbtnPortrait, "rbtnPortrait");
            this.rbtnPortrait.Name = "rbtnPortrait";
            this.rbtnPortrait.TabStop = true;
            this.rbtnPortrait.UseVisualStyleBackColor = true;

            resources.ApplyResources(this.rbtnLandscape, "rbtnLandscape");
            this.rbtnLandscape.Checked = true;
            this.rbtnLandscape.Name = "rbtnLandscape";
            this.rbtnLandscape.TabStop = true;
            this.rbtnLandscape.UseVisualStyleBackColor = true;

            this.gbxFontSize.Controls.Add(this.rbtnLarge);
            this.gbxFontSize.Controls.Add(this.rbtnMedium);
            this.gbxFontSize.Controls.Add(this.rbtnSmall);
            resources.ApplyResources(this.gbxFontSize, "gbxFontSize");
            this.gbxFontSize.Name = "gbxFontSize";
            this.gbxFontSize.TabStop = false;

            resources.ApplyResources(this.rbtnLarge, "rbtnLarge");
            this.rbtnLarge.Name = "rbtnLarge";
            this.rbtnLarge.TabStop = true;
            this.rbtnLarge.UseVisualStyleBackColor = true;

            resources.ApplyResources(this.rbtnMedium, "rbtnMedium");
            this.rbtnMedium.Name = "rbtnMedium";
            this.rbtnMedium.TabStop = true;
            this.rbtnMedium.UseVisualStyleBackColor = true;

            resources.ApplyResources(this.rbtnSmall, "rbtnSmall");
            this.rbtnSmall.Checked = true;
            this.rbtnSmall.Name = "rbtnSmall";
            this.rbtnSmall.TabStop = true;
            this.rbtnSmall.UseVisualStyleBackColor = true;

            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);

            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);

            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);

            this.docPrintEntries.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.docPrintEntries_PrintPage);

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.gbxFontSize);
            this.Controls.Add(this.gbxOrientation);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PrintEntries_KeyDown);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PrintEntries";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.gbxOrientation.ResumeLayout(false);
            this.gbxOrientation.PerformLayout();
            this.gbxFontSize.ResumeLayout(false);
            this.gbxFontSize.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox gbxOrientation;
        private System.Windows.Forms.GroupBox gbxFontSize;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.RadioButton rbtnPortrait;
        private System.Windows.Forms.RadioButton rbtnLandscape;
        private System.Windows.Forms.RadioButton rbtnLarge;
        private System.Windows.Forms.RadioButton rbtnMedium;
        private System.Windows.Forms.RadioButton rbtnSmall;
        private System.Drawing.Printing.PrintDocument docPrintEntries;
    }
}
