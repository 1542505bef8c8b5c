// Stand-in for an instrument driver's configuration component (ConfigUIProgId, a COM object with
// IComponentConfigInterface on Windows): a dialog that edits the values of the device's Settings.
// The device is the installed one whose ConfigUIProgId is this class's ProgID.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

namespace InstrumentStandIn
{
    [ProgId("StandIn.InstrumentConfig")]
    public class StandInConfig
    {
        private const int S_OK = 0;

        private const int S_FALSE = 1;

        /// <summary>
        /// Shows the device's settings, one row a value; OK writes them back (a number stays a
        /// number, any other value is a string, a cleared name removes it). S_OK after OK,
        /// S_FALSE after Cancel.
        /// </summary>
        public int LaunchConfigDialog(IntPtr hParent)
        {
            var progId = (ProgIdAttribute)Attribute.GetCustomAttribute(GetType(), typeof(ProgIdAttribute));
            string device = StandInInstrument.FindDevice(progId.Value, "ConfigUIProgId") ?? progId.Value;
            using (RegistryKey settings = Registry.LocalMachine.CreateSubKey(string.Format(CultureInfo.InvariantCulture, StandInInstrument.SettingsKey, device)))
            using (var form = new Form { Text = device + " settings", Width = 420, Height = 320, StartPosition = FormStartPosition.CenterParent })
            {
                var grid = new DataGridView { Dock = DockStyle.Fill };
                grid.Columns.Add("Name", "Name");
                grid.Columns.Add("Value", "Value");
                foreach (string name in settings.GetValueNames())
                {
                    grid.Rows.Add(name, Convert.ToString(settings.GetValue(name), CultureInfo.InvariantCulture));
                }
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.AddRange(new Control[] { grid, ok });
                form.AcceptButton = ok;
                if (form.ShowDialog(Control.FromHandle(hParent)) != DialogResult.OK)
                {
                    return S_FALSE;
                }
                var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (DataGridViewRow row in grid.Rows.Cast<DataGridViewRow>().Where(row => !string.IsNullOrEmpty(row.Cells[0].Value as string)))
                {
                    values[(string)row.Cells[0].Value] = Convert.ToString(row.Cells[1].Value, CultureInfo.InvariantCulture) ?? string.Empty;
                }
                foreach (string name in settings.GetValueNames().Where(name => !values.ContainsKey(name)))
                {
                    settings.DeleteValue(name);
                }
                foreach (KeyValuePair<string, string> value in values)
                {
                    int number;
                    settings.SetValue(value.Key, settings.GetValue(value.Key) is int && int.TryParse(value.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number)
                        ? (object)number : value.Value);
                }
                return S_OK;
            }
        }

        /// <summary>
        /// No image list: the configuration program shows a blank button.
        /// </summary>
        public IntPtr GetButtonImage()
        {
            return IntPtr.Zero;
        }
    }

    [ProgId("StandIn.AutosamplerConfig")]
    public class StandInAutosamplerConfig : StandInConfig
    {
    }
}
