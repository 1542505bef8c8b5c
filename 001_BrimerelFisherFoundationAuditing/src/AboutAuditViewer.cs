namespace BrimerelFisher.Foundation.Auditing.AuditViewer
{
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;

    /// <summary>
    /// The about dialog: the program's name and version.
    /// </summary>
    public class AboutAuditViewer : Form
    {
        public AboutAuditViewer()
        {
            Label name = new Label { Text = Properties.Resources.AppName, Font = new Font(Font.FontFamily, 12, FontStyle.Bold), Location = new Point(16, 16), Size = new Size(290, 24) };
            Label version = new Label { Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version, Location = new Point(16, 48), Size = new Size(290, 20) };
            Button btnOk = new Button { Text = Properties.Resources.btnOk, DialogResult = DialogResult.OK, Location = new Point(226, 80), Size = new Size(80, 26) };
            Controls.AddRange(new Control[] { name, version, btnOk });
            AcceptButton = btnOk;
            CancelButton = btnOk;
            ClientSize = new Size(320, 118);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Properties.Resources.abtToolStripMenu.Replace("&", string.Empty);
        }
    }
}
