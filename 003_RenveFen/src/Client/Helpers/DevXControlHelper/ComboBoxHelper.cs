using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;
using System;
using System.Linq;

namespace RenveFen.Client.Helpers.DevXControlHelper
{
    /// <summary>
    /// Gives a BarEditItem index-based selection like a standard combo box when its editor is a
    /// RepositoryItemComboBox. Other editors are ignored.
    /// </summary>
    public static class ComboBoxHelper
    {
        /// <summary>
        /// Set the selected index from the source bar edit item object - along the lines of a com tc box
        /// </summary>
        /// <param name="baredititem"></param>
        /// <param name="index"></param>
        public static void SetSelectedIndex(this BarEditItem baredititem, int index)
        {
            //Get the combobox object
            RepositoryItemComboBox comboBox = baredititem.Edit as RepositoryItemComboBox;

            //Check
            if (comboBox != null)
            {
                //Get the combobox item
                Object reqItem = comboBox.Items[index];

                //In here, we can set the index onto a bar edit item
                if (reqItem != null)
                    baredititem.EditValue = reqItem;
                
            }
        }

        /// <summary>
        /// Returns the selected index from the specified combo item box
        /// </summary>
        /// <param name="baredititem"></param>
        public static int GetSelectedIndex(this BarEditItem baredititem)
        {
            //Defaults
            int iReturn = -1;

            //Get the combobox items
            RepositoryItemComboBox comboBox = baredititem.Edit as RepositoryItemComboBox;

            //Check
            if (comboBox != null)
            {
                //Run through, to check
                for (int i = 0; i < comboBox.Items.Count; i++)
                {
                    //Item
                    Object item = comboBox.Items[i];

                    //Check
                    if (item != null && baredititem.EditValue == item)
                    {
                        //THis is it
                        iReturn = i;
                        // EditValue is compared by reference, so an equal but separate object,
                        // such as a boxed value or a copied string, is not found and -1 is
                        // returned.
                        break;
                    }
                }
            }

            //Return
            return iReturn;
        }


    }
}
