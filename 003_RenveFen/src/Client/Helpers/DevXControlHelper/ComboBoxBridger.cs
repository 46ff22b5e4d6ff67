using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;
using System;
using System.Linq;

namespace RenveFen.Client.Helpers.DevXControlHelper
{
    /// <summary>
    /// Wraps either a WinForms ToolStripComboBox or a DevExpress BarEditItem so callers can read
    /// and set selection and text without knowing which one they hold.
    /// </summary>
    public class ComboBoxBridger
    {
        /// <summary>
        /// Any other object passed in leaves ComboBoxType at its default, WinToolStripCombo, so
        /// later casts to ToolStripComboBox will throw.
        /// </summary>
        public enum ComboBoxTypes { WinToolStripCombo
                                  , DevXBarItem
                                  }

        //Variables
        public ComboBoxTypes ComboBoxType;

        public object ComboBoxObject;
        

        /// <summary>
        /// Constructor above the WinForms/DevX combo box objects, to internally store the 
        /// combo box + its type
        /// </summary>
        /// <param name="comboBox"></param>
        public ComboBoxBridger(object comboBox)
        {
            //Store the object
            ComboBoxObject = comboBox;

            //Check it
            if (comboBox is System.Windows.Forms.ToolStripComboBox)
                ComboBoxType = ComboBoxTypes.WinToolStripCombo;
            // The two checks are exclusive, because no object is both a ToolStripComboBox and a
            // BarEditItem.
            if (comboBox is BarEditItem)
                ComboBoxType = ComboBoxTypes.DevXBarItem;
        }

        /// <summary>
        /// Gets the combobox object with correct casting
        /// </summary>
        public T GetComboBox<T>()
        {
            // Convert.ChangeType needs IConvertible unless T is already the object's type. For
            // these controls, ask for their exact type or a base of it.
            return (T)Convert.ChangeType(ComboBoxObject, typeof(T));
        }

        /// <summary>
        /// Set the internal combo box's index
        /// </summary>
        /// <param name="index"></param>
        public void SetSelectedIndex(int index)
        {
            //All types
            if (ComboBoxType == ComboBoxTypes.WinToolStripCombo)
                ((System.Windows.Forms.ToolStripComboBox)ComboBoxObject).SelectedIndex = index;
            // This uses the ComboBoxHelper extension, which matches items by position in
            // RepositoryItemComboBox.Items.
            if (ComboBoxType == ComboBoxTypes.DevXBarItem)
                ((BarEditItem)ComboBoxObject).SetSelectedIndex(index);
        }

        /// <summary>
        /// Gets the selected index from the current combobox
        /// </summary>
        public int GetSelectedIndex()
        {
            //All types
            if (ComboBoxType == ComboBoxTypes.WinToolStripCombo)
                return ((System.Windows.Forms.ToolStripComboBox)ComboBoxObject).SelectedIndex;
            // Returns -1 when EditValue matches no item by reference, including an item typed into
            // the box.
            if (ComboBoxType == ComboBoxTypes.DevXBarItem)
                return ((BarEditItem)ComboBoxObject).GetSelectedIndex();

            //Default return -1
            return -1;
        }

        /// <summary>
        /// Sets the textt on the specified combobox object - DevEx / WinForms
        /// </summary>
        /// <param name="text"></param>
        public void SetTextValue(string text)
        {
            //Handles according to the text box type
            if (ComboBoxType == ComboBoxTypes.WinToolStripCombo)
                ((System.Windows.Forms.ToolStripComboBox)ComboBoxObject).Text = text;

            //Set for devx
            if (ComboBoxType == ComboBoxTypes.DevXBarItem)
            {
                // Edit must be a RepositoryItemComboBox, or the cast below throws.
                BarEditItem comboBoxBarItem = ((BarEditItem)ComboBoxObject);

                foreach (object item in ((RepositoryItemComboBox)comboBoxBarItem.Edit).Items)
                {
                    // Matching is on display text, so with duplicate texts the first item wins. If
                    // nothing matches, EditValue is left as it was.
                    if (comboBoxBarItem.Edit.GetDisplayText(item) == text)
                    {
                        comboBoxBarItem.EditValue = item;
                        break;
                    }
                }
                
                
            }
        }

        /// <summary>
        /// Shortcut over GetText and SetTextValue, with the same rules for each control type.
        /// </summary>
        public string Text
        {
            get
            {
                //Return the text value
                return GetText();
            }
            set
            {

                //Handles according to the text box typel
                SetTextValue(value);
            }
        }


        /// <summary>
        /// Returns text according to the specified combobox type
        /// </summary>
        public String GetText()
        {
            //Defaults
            String strText = "";

            //Handles according to the text box type
            if (ComboBoxType == ComboBoxTypes.WinToolStripCombo)
                strText = ((System.Windows.Forms.ToolStripComboBox)ComboBoxObject).Text;

            //Get for devx
            if (ComboBoxType == ComboBoxTypes.DevXBarItem)
            {
                BarEditItem comboBoxBarItem = ((BarEditItem)ComboBoxObject);

                // For DevExpress this is the display text of EditValue, which can differ from the
                // stored item's ToString.
                strText = comboBoxBarItem.Edit.GetDisplayText(comboBoxBarItem.EditValue);
            }

            //Return
            return strText;
        }
    }
}
