namespace BrimerelFisher.Foundation.InstConfig
{
    partial class frmInstrumentConfiguration
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.imgDevices = new System.Windows.Forms.ImageList(this.components);
            this.lblInstrument = new System.Windows.Forms.Label();
            this.cboInstrument = new System.Windows.Forms.ComboBox();
            this.lblDescription = new System.Windows.Forms.Label();
            this.btnNew = new System.Windows.Forms.Button();
            this.btnModify = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnDefault = new System.Windows.Forms.Button();
            this.grpAvailable = new System.Windows.Forms.GroupBox();
            this.lvAvailable = new System.Windows.Forms.ListView();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.grpInstrument = new System.Windows.Forms.GroupBox();
            this.lvInstrument = new System.Windows.Forms.ListView();
            this.btnConfigure = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.grpAvailable.SuspendLayout();
            this.grpInstrument.SuspendLayout();
            this.SuspendLayout();
            //
            // imgDevices
            //
            this.imgDevices.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imgDevices.ImageSize = new System.Drawing.Size(48, 48);
            //
            // lblInstrument
            //
            this.lblInstrument.AutoSize = true;
            this.lblInstrument.Location = new System.Drawing.Point(12, 15);
            this.lblInstrument.Text = global::BrimerelFisher.Foundation.InstConfig.Properties.Resources.InstrumentLabel;
            //
            // cboInstrument
            //
            this.cboInstrument.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboInstrument.Location = new System.Drawing.Point(90, 12);
            this.cboInstrument.Size = new System.Drawing.Size(260, 21);
            this.cboInstrument.SelectedIndexChanged += new System.EventHandler(this.cboInstrument_SelectedIndexChanged);
            //
            // lblDescription
            //
            this.lblDescription.AutoEllipsis = true;
            this.lblDescription.Location = new System.Drawing.Point(90, 40);
            this.lblDescription.Size = new System.Drawing.Size(580, 18);
            //
            // btnNew
            //
            this.btnNew.Location = new System.Drawing.Point(360, 10);
            this.btnNew.Size = new System.Drawing.Size(75, 25);
            this.btnNew.Text = "&New...";
            this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
            //
            // btnModify
            //
            this.btnModify.Location = new System.Drawing.Point(440, 10);
            this.btnModify.Size = new System.Drawing.Size(75, 25);
            this.btnModify.Text = "&Modify...";
            this.btnModify.Click += new System.EventHandler(this.btnModify_Click);
            //
            // btnDelete
            //
            this.btnDelete.Location = new System.Drawing.Point(520, 10);
            this.btnDelete.Size = new System.Drawing.Size(75, 25);
            this.btnDelete.Text = "&Delete";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            //
            // btnDefault
            //
            this.btnDefault.Location = new System.Drawing.Point(600, 10);
            this.btnDefault.Size = new System.Drawing.Size(100, 25);
            this.btnDefault.Text = "Set as De&fault";
            this.btnDefault.Click += new System.EventHandler(this.btnDefault_Click);
            //
            // grpAvailable
            //
            this.grpAvailable.Controls.Add(this.lvAvailable);
            this.grpAvailable.Location = new System.Drawing.Point(12, 66);
            this.grpAvailable.Size = new System.Drawing.Size(300, 320);
            this.grpAvailable.Text = "Available Devices";
            //
            // lvAvailable
            //
            this.lvAvailable.Location = new System.Drawing.Point(8, 20);
            this.lvAvailable.Size = new System.Drawing.Size(284, 292);
            this.lvAvailable.HideSelection = false;
            this.lvAvailable.LargeImageList = this.imgDevices;
            this.lvAvailable.SelectedIndexChanged += new System.EventHandler(this.list_SelectedIndexChanged);
            this.lvAvailable.DoubleClick += new System.EventHandler(this.btnAdd_Click);
            //
            // btnAdd
            //
            this.btnAdd.Location = new System.Drawing.Point(320, 180);
            this.btnAdd.Size = new System.Drawing.Size(80, 25);
            this.btnAdd.Text = "&Add >>";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            //
            // btnRemove
            //
            this.btnRemove.Location = new System.Drawing.Point(320, 215);
            this.btnRemove.Size = new System.Drawing.Size(80, 25);
            this.btnRemove.Text = "<< &Remove";
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            //
            // grpInstrument
            //
            this.grpInstrument.Controls.Add(this.lvInstrument);
            this.grpInstrument.Location = new System.Drawing.Point(408, 66);
            this.grpInstrument.Size = new System.Drawing.Size(300, 320);
            this.grpInstrument.Text = "Instrument Devices";
            //
            // lvInstrument
            //
            this.lvInstrument.Location = new System.Drawing.Point(8, 20);
            this.lvInstrument.Size = new System.Drawing.Size(284, 292);
            this.lvInstrument.HideSelection = false;
            this.lvInstrument.LargeImageList = this.imgDevices;
            this.lvInstrument.SelectedIndexChanged += new System.EventHandler(this.list_SelectedIndexChanged);
            this.lvInstrument.DoubleClick += new System.EventHandler(this.btnConfigure_Click);
            //
            // btnConfigure
            //
            this.btnConfigure.Image = global::BrimerelFisher.Foundation.InstConfig.Properties.Resources.xconfig;
            this.btnConfigure.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnConfigure.Location = new System.Drawing.Point(408, 396);
            this.btnConfigure.Size = new System.Drawing.Size(110, 36);
            this.btnConfigure.Text = "&Configure...";
            this.btnConfigure.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnConfigure.Click += new System.EventHandler(this.btnConfigure_Click);
            //
            // btnOk
            //
            this.btnOk.Location = new System.Drawing.Point(628, 402);
            this.btnOk.Size = new System.Drawing.Size(80, 25);
            this.btnOk.Text = global::BrimerelFisher.Foundation.InstConfig.Properties.Resources.ButtonOk;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            //
            // frmInstrumentConfiguration
            //
            this.ClientSize = new System.Drawing.Size(720, 442);
            this.Controls.Add(this.lblInstrument);
            this.Controls.Add(this.cboInstrument);
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.btnNew);
            this.Controls.Add(this.btnModify);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnDefault);
            this.Controls.Add(this.grpAvailable);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.grpInstrument);
            this.Controls.Add(this.btnConfigure);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = global::BrimerelFisher.Foundation.InstConfig.Properties.Resources.MainTitle;
            this.Load += new System.EventHandler(this.frmInstrumentConfiguration_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmInstrumentConfiguration_FormClosed);
            this.grpAvailable.ResumeLayout(false);
            this.grpInstrument.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ImageList imgDevices;
        private System.Windows.Forms.Label lblInstrument;
        private System.Windows.Forms.ComboBox cboInstrument;
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.Button btnNew;
        private System.Windows.Forms.Button btnModify;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Button btnDefault;
        private System.Windows.Forms.GroupBox grpAvailable;
        private System.Windows.Forms.ListView lvAvailable;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.GroupBox grpInstrument;
        private System.Windows.Forms.ListView lvInstrument;
        private System.Windows.Forms.Button btnConfigure;
        private System.Windows.Forms.Button btnOk;
    }
}
