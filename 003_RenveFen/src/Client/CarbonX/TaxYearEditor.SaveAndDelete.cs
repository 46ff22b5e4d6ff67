/*
 * Saves or deletes the tax year the editor holds through YearsClient, raising the editor's saving,
 * saved and deleted events so the owner can react.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using RenveFen.Client.UserControls.Generic;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Utilities;
using DeleteObjectResult = RenveFen.Data.DeleteObjectResult;

namespace RenveFen.Client.CarbonX
{
    // The save and delete handlers the designer wires (TaxYearEditor.Designer.cs); the Client copy of the
    // class held neither. Moved here from the older copy of the class (003_RenveFen/src/CarbonX/TaxYearEditor.LoadAndReferenceTableData.cs).
    public partial class TaxYearEditor
    {
        // ReSharper disable once InconsistentNaming
        private async void bbiSave_ItemClick(object sender, ItemClickEventArgs e)
        {
            // A false result from the saving handlers cancels the save before any call to the
            // server.
            if (!OnRaiseItemSaving(new ItemSavingEventArgs(Year)))
            {
                return;
            }

            // The saved event carries the year the server returned, not the edited Year object.
            var year = await YearsClient.AddOrUpdateItemAsync(Year);

            OnRaiseItemSaved(new ItemSavedEventArgs(year));
        }

        // ReSharper disable once InconsistentNaming
        private async void bbiDelete_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Nothing is sent unless the user confirms; No returns at once.
            if (XtraMessageBox.Show("Are you sure you want to delete this item?", "Delete?", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
            {
                return;
            }

            var result = await YearsClient.DeleteItemAsync(Year);

            switch (result)
            {
                case DeleteObjectResult.Success:
                    // Only a successful delete raises the deleted event; each other handled result
                    // only shows a message and leaves the editor as it is.
                    OnRaiseItemDeleted(new ItemDeletedEventArgs<YearDto>(Year, 0, false));
                    break;

                case DeleteObjectResult.Notfound:
                    XtraMessageBox.Show("Cannot delete year because item does not exist.");
                    break;

                case DeleteObjectResult.RelatedExists:
                    XtraMessageBox.Show("Cannot delete year because periods exist.");
                    break;

                case DeleteObjectResult.Failure:
                    XtraMessageBox.Show("Cannot delete year.");
                    break;

                default:
                    // Any result not handled above, such as Ok or NotFound, throws
                    // ArgumentOutOfRangeException.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
