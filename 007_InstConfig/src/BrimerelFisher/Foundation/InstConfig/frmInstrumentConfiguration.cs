using System;
using System.Drawing;
using System.Windows.Forms;
using BrimerelFisher.Foundation.Auditing.CommonUtil;
using BrimerelFisher.Foundation.Configuration;
using BrimerelFisher.Foundation.InstConfig.Classes;
using BrimerelFisher.Foundation.InstConfig.Properties;

namespace BrimerelFisher.Foundation.InstConfig
{
    /// <summary>
    /// The instruments and their devices: the installed devices are added to or removed from an
    /// instrument, instruments are created, renamed, described and deleted, one of them is the
    /// default (its devices are Xcalibur's current configuration), and a device's Configure opens
    /// the device's own configuration dialog on the instrument's settings of it.
    /// </summary>
    public partial class frmInstrumentConfiguration : Form
    {
        // Id of the About command appended to the system menu.
        private const int AboutId = 0x100;

        private readonly InstrumentCollection m_instruments;
        private readonly InterfacesToInstalledDevices m_devices;

        public frmInstrumentConfiguration()
        {
            InitializeComponent();

            m_instruments = new InstrumentCollection();
            m_devices = new InterfacesToInstalledDevices(new string[0]);

            // The installed devices, each with the image its configuration component gives
            foreach (DeviceConfigInfo device in XcaliburInfo.InstalledDevices)
            {
                DeviceConfig config = m_devices.Find(device.Name);
                imgDevices.Images.Add(device.Name, config != null ? config.ButtonImage : new Bitmap(70, 70));
                lvAvailable.Items.Add(new ListViewItem(DeviceText(device), device.Name) { Name = device.Name });
            }

            FillInstruments(m_instruments.DefaultInstrument);
        }

        /// <summary>
        /// Removes a device from Xcalibur's current configuration.
        /// </summary>
        public static void RemoveConfiguredDeviceKey(string deviceName)
        {
            ConfigInfo.RemoveDeviceFromXcaliburConfigRoot(deviceName);
        }

        internal InstrumentCollection Instruments
        {
            get { return m_instruments; }
        }

        internal Instrument SelectedInstrument
        {
            get { return cboInstrument.SelectedIndex < 0 ? null : m_instruments[cboInstrument.SelectedIndex]; }
        }

        /// <summary>
        /// Adds the installed devices to the selected instrument; a device it has is left.
        /// </summary>
        internal void AddDevices(string[] deviceNames)
        {
            Instrument instrument = SelectedInstrument;
            foreach (string deviceName in deviceNames)
            {
                if (!instrument.ContainsDevice(deviceName))
                {
                    instrument.AddDevice(deviceName, false);
                }
            }
            FillDevices();
        }

        internal void RemoveDevices(string[] deviceNames)
        {
            foreach (string deviceName in deviceNames)
            {
                SelectedInstrument.RemoveDevice(deviceName);
            }
            FillDevices();
        }

        internal Instrument CreateInstrument(string name, string description)
        {
            Instrument instrument = new Instrument(name, description);
            m_instruments.Add(instrument);
            FillInstruments(instrument);
            return instrument;
        }

        /// <summary>
        /// Renames and describes an instrument.
        /// </summary>
        internal void ModifyInstrument(Instrument instrument, string name, string description)
        {
            instrument.Name = name;
            instrument.Description = description;
            FillInstruments(instrument);
        }

        /// <summary>
        /// Deletes an instrument; when it was the default, the first one left is the default.
        /// </summary>
        internal void DeleteInstrument(Instrument instrument)
        {
            bool wasDefault = instrument == m_instruments.DefaultInstrument;
            m_instruments.Remove(instrument);
            if (wasDefault)
            {
                WriteCurrentConfig();
            }
            FillInstruments(m_instruments.DefaultInstrument);
        }

        /// <summary>
        /// Makes the instrument the default: its devices, with its settings of them, become
        /// Xcalibur's current configuration.
        /// </summary>
        internal void SetDefaultInstrument(Instrument instrument)
        {
            m_instruments.DefaultInstrument = instrument;
            WriteCurrentConfig();
            FillInstruments(instrument);
        }

        /// <summary>
        /// Opens the device's own configuration dialog on the selected instrument's settings of
        /// the device, and keeps what it sets with the instrument (and, for the default
        /// instrument, in the current configuration). Returns the dialog's result, 0 after OK.
        /// </summary>
        internal int ConfigureDevice(string deviceName)
        {
            Instrument instrument = SelectedInstrument;
            DeviceConfig config = m_devices.Find(deviceName);
            if (config == null)
            {
                return -1;
            }

            ConfigInfo.BackupDefaultDeviceSettings(instrument.Name, deviceName);
            int result = config.LaunchConfigDialog(this);
            if (result == 0)
            {
                ConfigInfo.SaveUIDeviceSettings(instrument.Name, deviceName);
                if (instrument == m_instruments.DefaultInstrument)
                {
                    ConfigInfo.CopyDevice2XcaliburConfigRoot(instrument.Name, deviceName);
                }
            }
            else
            {
                ConfigInfo.RestoreDefaultSettings(deviceName);
            }
            return result;
        }

        private void WriteCurrentConfig()
        {
            Instrument instrument = m_instruments.DefaultInstrument;
            ConfigInfo.RemoveAllDevicesFromXcaliburConfigRoot();
            if (instrument != null)
            {
                ConfigInfo.CopyInstrument2XcaliburDevicesRoot(instrument.Name, Array.ConvertAll(instrument.Devices, device => device.Name));
            }
        }

        private static string DeviceText(DeviceInfo device)
        {
            return string.IsNullOrEmpty(device.Description) ? device.Name : device.Description;
        }

        private void FillInstruments(Instrument selected)
        {
            cboInstrument.Items.Clear();
            for (int index = 0; index < m_instruments.Count; index++)
            {
                Instrument instrument = m_instruments[index];
                cboInstrument.Items.Add(instrument == m_instruments.DefaultInstrument ? instrument.Name + " (default)" : instrument.Name);
            }
            cboInstrument.SelectedIndex = selected != null ? m_instruments.IndexOf(selected) : m_instruments.Count > 0 ? 0 : -1;
            FillDevices();
        }

        private void FillDevices()
        {
            Instrument instrument = SelectedInstrument;
            lvInstrument.Items.Clear();
            lblDescription.Text = instrument != null ? instrument.Description : string.Empty;
            if (instrument != null)
            {
                foreach (DeviceInfo device in instrument.Devices)
                {
                    lvInstrument.Items.Add(new ListViewItem(DeviceText(device), device.Name) { Name = device.Name });
                }
            }
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            Instrument instrument = SelectedInstrument;
            btnModify.Enabled = instrument != null;
            btnDelete.Enabled = instrument != null && m_instruments.Count > 1;
            btnDefault.Enabled = instrument != null && instrument != m_instruments.DefaultInstrument;
            btnAdd.Enabled = instrument != null && lvAvailable.SelectedItems.Count > 0;
            btnRemove.Enabled = lvInstrument.SelectedItems.Count > 0;
            btnConfigure.Enabled = lvInstrument.SelectedItems.Count == 1 && m_devices.Find(lvInstrument.SelectedItems[0].Name) != null;
        }

        private static string[] SelectedNames(ListView list)
        {
            string[] names = new string[list.SelectedItems.Count];
            for (int index = 0; index < names.Length; index++)
            {
                names[index] = list.SelectedItems[index].Name;
            }
            return names;
        }

        /// <summary>
        /// Asks for an instrument's name and description; a name is needed, and another
        /// instrument may not have it.
        /// </summary>
        private bool EditInstrument(string title, Instrument instrument, ref string name, ref string description)
        {
            using (Form dialog = new Form())
            {
                Label lblName = new Label { Text = Resources.NewInstName, Location = new Point(12, 12), AutoSize = true };
                TextBox txtName = new TextBox { Text = name, Location = new Point(12, 32), Width = 376 };
                Label lblHint = new Label { Text = Resources.NewInstDescription, Location = new Point(12, 62), Size = new Size(376, 32) };
                TextBox txtDescription = new TextBox { Text = description, Location = new Point(12, 96), Width = 376 };
                Button ok = new Button { Text = Resources.ButtonOk, Location = new Point(232, 132) };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(313, 132) };
                ok.Click += delegate
                {
                    string newName = txtName.Text.Trim();
                    if (newName.Length == 0)
                    {
                        MessageBox.Show(dialog, Resources.ErrNoInstName, title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                    else if ((instrument == null || newName != instrument.Name) && m_instruments.Contains(newName))
                    {
                        MessageBox.Show(dialog, Resources.ErrInstNameExists, title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                    else
                    {
                        dialog.DialogResult = DialogResult.OK;
                    }
                };
                dialog.Text = title;
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.MinimizeBox = dialog.MaximizeBox = dialog.ShowInTaskbar = false;
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.ClientSize = new Size(400, 168);
                dialog.Controls.AddRange(new Control[] { lblName, txtName, lblHint, txtDescription, ok, cancel });
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return false;
                }
                name = txtName.Text.Trim();
                description = txtDescription.Text;
                return true;
            }
        }

        private void frmInstrumentConfiguration_Load(object sender, EventArgs e)
        {
            SystemMenu systemMenu = SystemMenu.FromForm(this);
            systemMenu.AppendSeparator();
            systemMenu.AppendMenu(AboutId, Resources.AboutText);
        }

        private void frmInstrumentConfiguration_FormClosed(object sender, FormClosedEventArgs e)
        {
            m_devices.Dispose();
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == (int)WindowMessage.FlagSysCommand && m.WParam.ToInt32() == AboutId)
            {
                MessageBox.Show(this, Resources.MainTitle + "\nVersion " + Application.ProductVersion + "\n\n" + Resources.CopyRight,
                    Resources.MainTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            base.WndProc(ref m);
        }

        private void cboInstrument_SelectedIndexChanged(object sender, EventArgs e)
        {
            FillDevices();
        }

        private void list_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        private void btnNew_Click(object sender, EventArgs e)
        {
            string name = string.Empty, description = string.Empty;
            if (EditInstrument(Resources.CreateInst, null, ref name, ref description))
            {
                CreateInstrument(name, description);
            }
        }

        private void btnModify_Click(object sender, EventArgs e)
        {
            Instrument instrument = SelectedInstrument;
            string name = instrument.Name, description = instrument.Description;
            if (EditInstrument(Resources.ModifyInst, instrument, ref name, ref description))
            {
                ModifyInstrument(instrument, name, description);
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            DeleteInstrument(SelectedInstrument);
        }

        private void btnDefault_Click(object sender, EventArgs e)
        {
            SetDefaultInstrument(SelectedInstrument);
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            AddDevices(SelectedNames(lvAvailable));
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            RemoveDevices(SelectedNames(lvInstrument));
        }

        private void btnConfigure_Click(object sender, EventArgs e)
        {
            if (btnConfigure.Enabled)
            {
                ConfigureDevice(lvInstrument.SelectedItems[0].Name);
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
