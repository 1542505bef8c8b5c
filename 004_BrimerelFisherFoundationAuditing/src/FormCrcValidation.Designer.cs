using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using BrimerelFisher.Foundation.Auditing.CommonUtil;
using BrimerelFisher.Foundation.Auditing.FinSSClientLibrary;
using Microsoft.Win32;

namespace BrimerelFisher.Foundation.Auditing.CRCValidation
{
	partial class FormCrcValidation
	{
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrimerelFisher.Foundation.Auditing.CRCValidation.FormCrcValidation));
            this.gbxCheckResults = new System.Windows.Forms.GroupBox();
            this.lstView = new System.Windows.Forms.ListView();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.txtFilesCRCsDiffer = new System.Windows.Forms.TextBox();
            this.lblCRCsDiffer = new System.Windows.Forms.Label();
            this.txtFilesCRCsMatch = new System.Windows.Forms.TextBox();
            this.lblCRCMatch = new System.Windows.Forms.Label();
            this.txtFilesnotinDisc = new System.Windows.Forms.TextBox();
            this.lblNotInDosc = new System.Windows.Forms.Label();
            this.txtFilesnotinDatabase = new System.Windows.Forms.TextBox();
            this.lblNotinDatabase = new System.Windows.Forms.Label();
            this.txtFileTested = new System.Windows.Forms.TextBox();
            this.lblfilesTested = new System.Windows.Forms.Label();
            this.btnCheck = new System.Windows.Forms.Button();
            this.btnPrint = new System.Windows.Forms.Button();
            this.btnExit = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.printDialog1 = new System.Windows.Forms.PrintDialog();
            this.printDocument1 = new System.Drawing.Printing.PrintDocument();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rbtnfileMatchingFilter = new System.Windows.Forms.RadioButton();
            this.lstDatabaseFilter = new System.Windows.Forms.ListBox();
            this.btnEditFilters = new System.Windows.Forms.Button();
            this.lblDatabaseFilter = new System.Windows.Forms.Label();
            this.gbxfilesmatchingpattern = new System.Windows.Forms.GroupBox();
            this.cbxSubFolder = new System.Windows.Forms.CheckBox();
            this.lblfileName = new System.Windows.Forms.Label();
            this.cmbCBSourceType = new System.Windows.Forms.ComboBox();
            this.rbtnFilesMatchingPattern = new System.Windows.Forms.RadioButton();
            this.btnSourceBrowse = new System.Windows.Forms.Button();
            this.lblFilePath = new System.Windows.Forms.Label();
            this.cmbCBSourceFolder = new System.Windows.Forms.ComboBox();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.panel1 = new System.Windows.Forms.Panel();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.toolTip2 = new System.Windows.Forms.ToolTip(this.components);
            this.gbxCheckResults.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.gbxfilesmatchingpattern.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbxCheckResults
            // 
            this.gbxCheckResults.Controls.Add(this.lstView);
            this.gbxCheckResults.Controls.Add(this.txtFilesCRCsDiffer);
            this.gbxCheckResults.Controls.Add(this.lblCRCsDiffer);
            this.gbxCheckResults.Controls.Add(this.txtFilesCRCsMatch);
            this.gbxCheckResults.Controls.Add(this.lblCRCMatch);
            this.gbxCheckResults.Controls.Add(this.txtFilesnotinDisc);
            this.gbxCheckResults.Controls.Add(this.lblNotInDosc);
            this.gbxCheckResults.Controls.Add(this.txtFilesnotinDatabase);
            this.gbxCheckResults.Controls.Add(this.lblNotinDatabase);
            this.gbxCheckResults.Controls.Add(this.txtFileTested);
            this.gbxCheckResults.Controls.Add(this.lblfilesTested);
            resources.ApplyResources(this.gbxCheckResults, "gbxCheckResults");
            this.gbxCheckResults.Name = "gbxCheckResults";
            this.gbxCheckResults.TabStop = false;
            // 
            // lstView
            // 
            this.lstView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader2,
            this.columnHeader1,
            this.columnHeader3});
            resources.ApplyResources(this.lstView, "lstView");
            this.lstView.Name = "lstView";
            this.toolTip1.SetToolTip(this.lstView, resources.GetString("lstView.ToolTip"));
            this.lstView.UseCompatibleStateImageBehavior = false;
            this.lstView.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader3
            // 
            resources.ApplyResources(this.columnHeader3, "columnHeader3");
            // 
            // txtFilesCRCsDiffer
            // 
            resources.ApplyResources(this.txtFilesCRCsDiffer, "txtFilesCRCsDiffer");
            this.txtFilesCRCsDiffer.Name = "txtFilesCRCsDiffer";
            // 
            // lblCRCsDiffer
            // 
            resources.ApplyResources(this.lblCRCsDiffer, "lblCRCsDiffer");
            this.lblCRCsDiffer.Name = "lblCRCsDiffer";
            // 
            // txtFilesCRCsMatch
            // 
            resources.ApplyResources(this.txtFilesCRCsMatch, "txtFilesCRCsMatch");
            this.txtFilesCRCsMatch.Name = "txtFilesCRCsMatch";
            // 
            // lblCRCMatch
            // 
            resources.ApplyResources(this.lblCRCMatch, "lblCRCMatch");
            this.lblCRCMatch.Name = "lblCRCMatch";
            // 
            // txtFilesnotinDisc
            // 
            resources.ApplyResources(this.txtFilesnotinDisc, "txtFilesnotinDisc");
            this.txtFilesnotinDisc.Name = "txtFilesnotinDisc";
            // 
            // lblNotInDosc
            // 
            resources.ApplyResources(this.lblNotInDosc, "lblNotInDosc");
            this.lblNotInDosc.Name = "lblNotInDosc";
            // 
            // txtFilesnotinDatabase
            // 
            resources.ApplyResources(this.txtFilesnotinDatabase, "txtFilesnotinDatabase");
            this.txtFilesnotinDatabase.Name = "txtFilesnotinDatabase";
            // 
            // lblNotinDatabase
            // 
            resources.ApplyResources(this.lblNotinDatabase, "lblNotinDatabase");
            this.lblNotinDatabase.Name = "lblNotinDatabase";
            // 
            // txtFileTested
            // 
            resources.ApplyResources(this.txtFileTested, "txtFileTested");
            this.txtFileTested.Name = "txtFileTested";
            // 
            // lblfilesTested
            // 
            resources.ApplyResources(this.lblfilesTested, "lblfilesTested");
            this.lblfilesTested.Name = "lblfilesTested";
            // 
            // btnCheck
            // 
            resources.ApplyResources(this.btnCheck, "btnCheck");
            this.btnCheck.Name = "btnCheck";
            this.toolTip2.SetToolTip(this.btnCheck, resources.GetString("btnCheck.ToolTip"));
            this.btnCheck.UseVisualStyleBackColor = true;
            this.btnCheck.Click += new System.EventHandler(this.btnCheck_Click);
            this.btnCheck.EnabledChanged += new System.EventHandler(this.btnCheck_EnabledChanged);
            // 
            // btnPrint
            // 
            resources.ApplyResources(this.btnPrint, "btnPrint");
            this.btnPrint.Name = "btnPrint";
            this.toolTip2.SetToolTip(this.btnPrint, resources.GetString("btnPrint.ToolTip"));
            this.btnPrint.UseVisualStyleBackColor = true;
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            // 
            // btnExit
            // 
            resources.ApplyResources(this.btnExit, "btnExit");
            this.btnExit.Name = "btnExit";
            this.toolTip2.SetToolTip(this.btnExit, resources.GetString("btnExit.ToolTip"));
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.btnHelp.Name = "btnHelp";
            this.toolTip2.SetToolTip(this.btnHelp, resources.GetString("btnHelp.ToolTip"));
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // folderBrowserDialog1
            // 
            this.folderBrowserDialog1.ShowNewFolderButton = false;
            // 
            // printDialog1
            // 
            this.printDialog1.Document = this.printDocument1;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.rbtnfileMatchingFilter);
            this.groupBox1.Controls.Add(this.lstDatabaseFilter);
            this.groupBox1.Controls.Add(this.btnEditFilters);
            this.groupBox1.Controls.Add(this.lblDatabaseFilter);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // rbtnfileMatchingFilter
            // 
            resources.ApplyResources(this.rbtnfileMatchingFilter, "rbtnfileMatchingFilter");
            this.rbtnfileMatchingFilter.Name = "rbtnfileMatchingFilter";
            this.rbtnfileMatchingFilter.UseVisualStyleBackColor = true;
            this.rbtnfileMatchingFilter.Click += new System.EventHandler(this.rbtnfileMatchingFilter_Click);
            // 
            // lstDatabaseFilter
            // 
            this.lstDatabaseFilter.FormattingEnabled = true;
            resources.ApplyResources(this.lstDatabaseFilter, "lstDatabaseFilter");
            this.lstDatabaseFilter.Name = "lstDatabaseFilter";
            // 
            // btnEditFilters
            // 
            resources.ApplyResources(this.btnEditFilters, "btnEditFilters");
            this.btnEditFilters.Name = "btnEditFilters";
            this.toolTip2.SetToolTip(this.btnEditFilters, resources.GetString("btnEditFilters.ToolTip"));
            this.btnEditFilters.UseVisualStyleBackColor = true;
            this.btnEditFilters.Click += new System.EventHandler(this.btnEditFilters_Click);
            // 
            // lblDatabaseFilter
            // 
            resources.ApplyResources(this.lblDatabaseFilter, "lblDatabaseFilter");
            this.lblDatabaseFilter.Name = "lblDatabaseFilter";
            // 
            // gbxfilesmatchingpattern
            // 
            this.gbxfilesmatchingpattern.Controls.Add(this.cbxSubFolder);
            this.gbxfilesmatchingpattern.Controls.Add(this.lblfileName);
            this.gbxfilesmatchingpattern.Controls.Add(this.cmbCBSourceType);
            this.gbxfilesmatchingpattern.Controls.Add(this.rbtnFilesMatchingPattern);
            this.gbxfilesmatchingpattern.Controls.Add(this.btnSourceBrowse);
            this.gbxfilesmatchingpattern.Controls.Add(this.lblFilePath);
            this.gbxfilesmatchingpattern.Controls.Add(this.cmbCBSourceFolder);
            resources.ApplyResources(this.gbxfilesmatchingpattern, "gbxfilesmatchingpattern");
            this.gbxfilesmatchingpattern.Name = "gbxfilesmatchingpattern";
            this.gbxfilesmatchingpattern.TabStop = false;
            this.toolTip1.SetToolTip(this.gbxfilesmatchingpattern, resources.GetString("gbxfilesmatchingpattern.ToolTip"));
            // 
            // cbxSubFolder
            // 
            resources.ApplyResources(this.cbxSubFolder, "cbxSubFolder");
            this.cbxSubFolder.Name = "cbxSubFolder";
            this.cbxSubFolder.UseVisualStyleBackColor = true;
            this.cbxSubFolder.Click += new System.EventHandler(this.cbxSubFolder_Click);
            // 
            // lblfileName
            // 
            resources.ApplyResources(this.lblfileName, "lblfileName");
            this.lblfileName.Name = "lblfileName";
            // 
            // cmbCBSourceType
            // 
            this.cmbCBSourceType.FormattingEnabled = true;
            this.cmbCBSourceType.Items.AddRange(new object[] {
            resources.GetString("cmbCBSourceType.Items"),
            resources.GetString("cmbCBSourceType.Items1"),
            resources.GetString("cmbCBSourceType.Items2"),
            resources.GetString("cmbCBSourceType.Items3"),
            resources.GetString("cmbCBSourceType.Items4"),
            resources.GetString("cmbCBSourceType.Items5"),
            resources.GetString("cmbCBSourceType.Items6")});
            resources.ApplyResources(this.cmbCBSourceType, "cmbCBSourceType");
            this.cmbCBSourceType.Name = "cmbCBSourceType";
            this.toolTip2.SetToolTip(this.cmbCBSourceType, resources.GetString("cmbCBSourceType.ToolTip"));
            this.toolTip1.SetToolTip(this.cmbCBSourceType, resources.GetString("cmbCBSourceType.ToolTip1"));
            // 
            // rbtnFilesMatchingPattern
            // 
            resources.ApplyResources(this.rbtnFilesMatchingPattern, "rbtnFilesMatchingPattern");
            this.rbtnFilesMatchingPattern.Checked = true;
            this.rbtnFilesMatchingPattern.Name = "rbtnFilesMatchingPattern";
            this.rbtnFilesMatchingPattern.TabStop = true;
            this.rbtnFilesMatchingPattern.UseVisualStyleBackColor = true;
            this.rbtnFilesMatchingPattern.Click += new System.EventHandler(this.rbtnFilesMatchingPattern_Click_1);
            // 
            // btnSourceBrowse
            // 
            resources.ApplyResources(this.btnSourceBrowse, "btnSourceBrowse");
            this.btnSourceBrowse.Name = "btnSourceBrowse";
            this.toolTip1.SetToolTip(this.btnSourceBrowse, resources.GetString("btnSourceBrowse.ToolTip"));
            this.toolTip2.SetToolTip(this.btnSourceBrowse, resources.GetString("btnSourceBrowse.ToolTip1"));
            this.btnSourceBrowse.UseVisualStyleBackColor = true;
            this.btnSourceBrowse.Click += new System.EventHandler(this.btnSourceBrowse_Click);
            // 
            // lblFilePath
            // 
            resources.ApplyResources(this.lblFilePath, "lblFilePath");
            this.lblFilePath.Name = "lblFilePath";
            // 
            // cmbCBSourceFolder
            // 
            this.cmbCBSourceFolder.FormattingEnabled = true;
            resources.ApplyResources(this.cmbCBSourceFolder, "cmbCBSourceFolder");
            this.cmbCBSourceFolder.Name = "cmbCBSourceFolder";
            this.toolTip2.SetToolTip(this.cmbCBSourceFolder, resources.GetString("cmbCBSourceFolder.ToolTip"));
            this.toolTip1.SetToolTip(this.cmbCBSourceFolder, resources.GetString("cmbCBSourceFolder.ToolTip1"));
            this.cmbCBSourceFolder.DropDown += new System.EventHandler(this.cmbCBSourceFolder_DropDown);
            // 
            // splitter1
            // 
            resources.ApplyResources(this.splitter1, "splitter1");
            this.splitter1.Name = "splitter1";
            this.splitter1.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.splitter1);
            this.panel1.Controls.Add(this.gbxfilesmatchingpattern);
            this.panel1.Controls.Add(this.groupBox1);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // FormCrcValidation
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.btnPrint);
            this.Controls.Add(this.btnCheck);
            this.Controls.Add(this.gbxCheckResults);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormCrcValidation";
            this.Load += new System.EventHandler(this.frmCrcValidation_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormCrcValidation_FormClosing);
            this.gbxCheckResults.ResumeLayout(false);
            this.gbxCheckResults.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.gbxfilesmatchingpattern.ResumeLayout(false);
            this.gbxfilesmatchingpattern.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

		#endregion

		private System.Windows.Forms.GroupBox gbxCheckResults;
		private System.Windows.Forms.TextBox txtFileTested;
		private System.Windows.Forms.Label lblfilesTested;
		private System.Windows.Forms.TextBox txtFilesnotinDisc;
		private System.Windows.Forms.Label lblNotInDosc;
		private System.Windows.Forms.TextBox txtFilesnotinDatabase;
		private System.Windows.Forms.Label lblNotinDatabase;
		private System.Windows.Forms.Label lblCRCMatch;
		private System.Windows.Forms.TextBox txtFilesCRCsDiffer;
		private System.Windows.Forms.Label lblCRCsDiffer;
		private System.Windows.Forms.TextBox txtFilesCRCsMatch;
		private System.Windows.Forms.Button btnCheck;
		private System.Windows.Forms.Button btnPrint;
		private System.Windows.Forms.Button btnExit;
		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.ListView lstView;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
		private System.Windows.Forms.PrintDialog printDialog1;
		private System.Drawing.Printing.PrintDocument printDocument1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton rbtnfileMatchingFilter;
		private System.Windows.Forms.ListBox lstDatabaseFilter;
		private System.Windows.Forms.Button btnEditFilters;
		private System.Windows.Forms.Label lblDatabaseFilter;
		private System.Windows.Forms.GroupBox gbxfilesmatchingpattern;
		private System.Windows.Forms.CheckBox cbxSubFolder;
		private System.Windows.Forms.Label lblfileName;
		private System.Windows.Forms.ComboBox cmbCBSourceType;
		private System.Windows.Forms.RadioButton rbtnFilesMatchingPattern;
		private System.Windows.Forms.Button btnSourceBrowse;
		private System.Windows.Forms.Label lblFilePath;
		private System.Windows.Forms.ComboBox cmbCBSourceFolder;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ToolTip toolTip2;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader3;
	}
}
