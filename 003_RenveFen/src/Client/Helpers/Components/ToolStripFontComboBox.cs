using System.Drawing.Text;
using System.Windows.Forms;

namespace RenveFen.Client.Helpers.Components
{
    /// <summary>
    /// Toolbar combo box listing the installed font family names, so SelectedItem can be set to a
    /// font name (the workbook toolbar shows the font of the selected range with it).
    /// </summary>
    public class ToolStripFontComboBox : ToolStripComboBox
    {
        #region Public constructors

        public ToolStripFontComboBox()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;

            using (InstalledFontCollection installedFonts = new InstalledFontCollection())
            {
                foreach (var family in installedFonts.Families)
                    Items.Add(family.Name);
            }
        }

        #endregion Public constructors
    }
}
