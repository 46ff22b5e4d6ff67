/*
 * Gives each of four calculation control types a DevXMenuCreator built from the control and its
 * child ToolStrip keyed "tsMain", stored in the control's devXMenuCreator; other controls are left
 * unchanged.
 */
using System.Windows.Forms;

namespace RenveFen.Client.Helpers.DevXControlHelper
{
    public static class DevXMenuReplacerUtils
    {
        public static void ReplaceWinformMenus(Control control)
        {
            // Type patterns never match null, so a null control falls through with no change.
            switch (control)
            {
                case UserControls.Calculations.Standard.CTCControl ctcControl:
                    // The key lookup or the "as" cast yields null when "tsMain" is missing or not
                    // a ToolStrip, and that null is passed on.
                    ctcControl.devXMenuCreator = new DevXMenuCreator(ctcControl, ctcControl.Controls["tsMain"] as ToolStrip);
                    break;
                case UserControls.Calculations.Standard.DDTControl ddtControl:
                    ddtControl.devXMenuCreator = new DevXMenuCreator(ddtControl, ddtControl.Controls["tsMain"] as ToolStrip);
                    break;
                case UserControls.Calculations.Standard.DISBSControl disbsControl:
                    disbsControl.devXMenuCreator = new DevXMenuCreator(disbsControl, disbsControl.Controls["tsMain"] as ToolStrip);
                    break;
                case UserControls.Calculations.Standard.DTCControl dtcControl:
                    dtcControl.devXMenuCreator = new DevXMenuCreator(dtcControl, dtcControl.Controls["tsMain"] as ToolStrip);
                    break;
            }
        }
    }
}
