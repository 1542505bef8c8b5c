using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace BrimerelFisher.Foundation.Auditing.CommonUtil
{
    /// <summary>
    /// A form's system menu, to which a program appends its own commands; choosing one sends the
    /// form WM_SYSCOMMAND with the command's id, as the window manager does for the standard ones.
    /// Mono's windows have no menu of the window manager's to append to, so the menu is the form's
    /// own: Alt+Space or a right click on the form opens it.
    /// </summary>
    public class SystemMenu
    {
        private const int WM_SYSCOMMAND = 0x0112;
        private static readonly MethodInfo windowProcedure = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
        private readonly Form form;
        private readonly ContextMenu menu = new ContextMenu();

        private SystemMenu(Form form)
        {
            this.form = form;
            menu.MenuItems.Add("&Close\tAlt+F4", delegate { form.Close(); });
            form.ContextMenu = menu;
            form.KeyPreview = true;
            form.KeyDown += delegate(object sender, KeyEventArgs e)
            {
                if (e.Alt && e.KeyCode == Keys.Space)
                {
                    menu.Show(form, new Point(0, 0));
                    e.Handled = true;
                }
            };
        }

        /// <summary>
        /// The system menu of a form; a form without a control box has none.
        /// </summary>
        public static SystemMenu FromForm(Form form)
        {
            if (form == null || !form.ControlBox)
            {
                throw new NoSystemMenuException("The window has no system menu.", null);
            }
            return new SystemMenu(form);
        }

        public void AppendSeparator()
        {
            menu.MenuItems.Add("-");
        }

        /// <summary>
        /// Appends a command; choosing it sends WM_SYSCOMMAND with the id to the form.
        /// </summary>
        public void AppendMenu(int id, string text)
        {
            menu.MenuItems.Add(text, delegate
            {
                Message message = Message.Create(form.Handle, WM_SYSCOMMAND, new IntPtr(id), IntPtr.Zero);
                windowProcedure.Invoke(form, new object[] { message });
            });
        }
    }

    /// <summary>
    /// A window has no system menu, or a program could not set itself up around it.
    /// </summary>
    [Serializable]
    public class NoSystemMenuException : Exception
    {
        public NoSystemMenuException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
