/*
 * Loads the data provider tree when the control opens, and drives tax year editing and tree item
 * deletion. EditYear fills in dates for a new year from the provider's latest year, adds its node,
 * then shows a TaxYearEditor whose save reloads the tree. DeleteNodeItem asks the user to confirm,
 * runs a supplied delete operation and shows a message for each failure result, reloading the tree
 * only on success.
 */
#region Using Directives

using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;

using AutoMapper;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

using RenveFen.Client.UserControls.Base;
using RenveFen.Client.UserControls.Generic;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Tracer.Serilog.Adapters;
using DeleteObjectResult = RenveFen.Data.DeleteObjectResult;

#endregion

namespace RenveFen.Client.CarbonX
{
   public partial class CarbonxManagerControl : XtraUserControl, IDocumentControl
   {
      #region Event Handlers

      private async void CarbonxManagerControl_Load(object sender, EventArgs e)
      {
         await LoadDataProvidersAsync(false);

         // The providers node is expanded only when loading produced children, while the reference
         // tables node is always expanded.
         if (_dataProvidersNode.HasChildren)
         {
            _dataProvidersNode.Expand();
         }

         _referenceTablesNode.Expand();
      }

      #endregion Event Handlers

      #region Methods
      private async void EditYear(YearDto yearDto, TreeListNode parentNode)
      {
         var title = "Edit Tax Year...";

         // An Id of 0 marks a year that has not been saved yet. Its dates become the last returned
         // year's dates plus one year, so a last year starting 1 April of year N gives a start of
         // 1 April of N+1. With no years returned, the incoming dates are kept.
         if (yearDto.Id == 0)
         {
            var lastYear = (await _yearsClient.GetItemsAsync(yearDto.DataProviderId))?.LastOrDefault();
            if (lastYear is not null)
            {
               yearDto.StartDate = lastYear.StartDate.AddYears(1);
               yearDto.EndDate = lastYear.EndDate.AddYears(1);
            }

            title = "New Tax Year...";

            CreateOrUpdateYearNode(yearDto, parentNode);
         }

         var taxYearEditor = new TaxYearEditor
         {
            YearsClient = _yearsClient,
            ReferenceTableClient = _referenceTableClient,
            Year = yearDto,
            Text = title
         };

         // Set up and save event handlers
         taxYearEditor.ItemSaving += (o, args) => OnAddorUpdateSavingBegin();
         // After a save, the tree is reloaded before the same editor is passed to ChangeControl
         // again.
         taxYearEditor.ItemSaved += async (o, args) =>
         {
            await LoadDataProvidersAsync(false);
            ChangeControl(taxYearEditor);
         };
         taxYearEditor.ItemDeleted += (o, args) => OnDelete(args);

         ChangeControl(taxYearEditor);
      }

      private async Task<DeleteObjectResult?> DeleteNodeItem(Func<Task<DeleteObjectResult>> serviceDelete)
      {
         // If the user answers No, which is the default button, null is returned and the service
         // is never called.
         if (XtraMessageBox.Show("Are you sure you want to delete this item?", "Delete item...", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.No)
         {
            return null;
         }

         DeleteObjectResult taskResult = await serviceDelete();

         switch (taskResult)
         {
            case DeleteObjectResult.Ok:
               // Focus moves up to the parent because the deleted item's node does not survive the
               // reload below.
               treeList.FocusedNode = treeList.FocusedNode.ParentNode;
               // Reload so node data provider list is updated
               await LoadDataProvidersAsync(false);

               break;
            case DeleteObjectResult.NotFound:
               await XtraMessageBox.ShowAsync("The item to delete could not be found.  Please refresh the tree and try again.");
               break;
            case DeleteObjectResult.InUse:
               await XtraMessageBox.ShowAsync("The item could not be deleted because it is still used by other objects.  Please ensure other relevant objects have been removed first.");
               break;
            case DeleteObjectResult.Error:
               await XtraMessageBox.ShowAsync("The item could not be deleted for an unknown reason.  Please check and try again.");
               break;
            // Any result other than the four handled values throws.
            default:
               throw new ArgumentOutOfRangeException();
         }

         // Failure results are returned as well, after their message has been shown.
         return taskResult;
      }

      #endregion Methods
   }
}
