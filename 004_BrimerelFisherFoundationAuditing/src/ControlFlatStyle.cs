/*
 * Walks every descendant of a control depth-first and switches each ButtonBase (buttons, check
 * boxes, radio buttons), group box and label to FlatStyle.System. Other controls are left as they
 * are, but their children are still visited.
 */
using System.Windows.Forms;

namespace BrimerelFisher.Foundation.Auditing.CRCValidation
{
    class ControlFlatStyle
    {
        private ControlFlatStyle() { }

        public static void SetFlatStyleSystem(Control parent)
        {
            foreach (Control subControl in parent.Controls)
            {
                ButtonBase button = subControl as ButtonBase;
                GroupBox gb = subControl as GroupBox;
                Label label = subControl as Label;

                if (null != button)
                    button.FlatStyle = FlatStyle.System;
                else if (null != gb)
                    gb.FlatStyle = FlatStyle.System;
                else if (null != label)
                    label.FlatStyle = FlatStyle.System;

                SetFlatStyleSystem(subControl);
            }
        }
    }
}
