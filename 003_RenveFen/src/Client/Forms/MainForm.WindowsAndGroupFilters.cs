/*
 * Manages the main form's docked documents: it finds a document by screen id to reopen or close
 * it, tears everything down on exit, and reacts to document activation. On activation it tracks
 * the active workbook and pushes the calculation's data into the mapping manager flyout. It also
 * sends clipboard commands to the active workbook, re-sizes workbooks, and keeps group filter
 * combo boxes showing the same value. The activeWorkbook field is set on activation and read by
 * the edit functions. GroupFiltersLinked and CurrentGroupFilter are shared by the add, update and
 * remove group filter methods, so a workbook must register its combo before updates reach it and
 * should remove it when closing.
 */
using DevExpress.XtraBars.Docking2010.Views;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using RenveFen.Client.Helpers;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.UserControls.Calculations;
using RenveFen.Client.UserControls.Calculations.CarbonX;
using RenveFen.Client.UserControls.Calculations.Standard;
using DevExpress.XtraBars.Docking2010;
using RenveFen.Client.UserControls.Comments;
using WorkbookControl = RenveFen.Client.UserControls.Base.WorkbookControl;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Forms.Dialogs.Calculations;

using Serilog;
using RenveFen.Tracer.Serilog.Adapters;

using ComboBoxBridger = RenveFen.Client.Helpers.DevXControlHelper.ComboBoxBridger;



namespace RenveFen.Client.Forms
{
    public partial class MainForm : DevExpress.XtraEditors.XtraForm
    {
        #region QuickOpen
        /// Switch to an existing calculation/document
        public void InvokeQuickOpen(Dictionary<string, string> matchList)
        {
            try
            {
                // matchList must hold a "calcID" entry in Guid form; a missing key or bad format
                // throws, and Program.HandleError handles it instead of the caller.
                var resultFromCarbonTax = _FindDocument(doc => _MatchScreenByID(doc, new Guid(matchList["calcID"])));
                if (resultFromCarbonTax != null)
                {
                    // The matched control is first tried as a CarbonTaxControl and otherwise
                    // treated as a CTCControl; either way AutoOpenDoc is called with a null sender
                    // and empty args.
                    var caller = resultFromCarbonTax.Control as CarbonTaxControl;
                    if (caller != null)
                        caller.AutoOpenDoc(null, EventArgs.Empty);
                    else
                    {
                        var callerCTC = resultFromCarbonTax.Control as CTCControl;
                        callerCTC.AutoOpenDoc(null, EventArgs.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        /// <summary>
        /// Shared predicate for quick open and close by id: a document matches only if its control
        /// is a RefreshControl whose ScreenId equals id, so other kinds of documents never match.
        /// </summary>
        private bool _MatchScreenByID(BaseDocument document, Guid id)
        {
            var result = false;
            var rControl = document.Control as RefreshControl;
            if (rControl != null)
                result = (rControl.ScreenId == id);
            return result;
        }
        #endregion
        #region CloseWindowByID
        ///  Close document by screen id
        internal void CloseWindowByID(Guid id)
        {
            try
            {
                // When no document matches, nothing is closed; errors are handled here rather than
                // passed to the caller.
                var resultFromCarbonTax = _FindDocument(doc => _MatchScreenByID(doc, id));
                if (resultFromCarbonTax != null)
                    tvMain.Controller.Close(resultFromCarbonTax);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        #endregion
        #region CloseAllWindows

        ///  Closes all documents and hosts
        ///  used before app exit
        internal void CloseAllWindows()
        {
            try
            {
                // close the flyout first. (that's why it's here).                 
                CalculationMappingManager.DestroyMappingWindowAndFlyout();
                // Comment UIs are destroyed after the mapping window and flyout but before the
                // documents are closed; unlike quick open, exceptions in this teardown are
                // rethrown to the exit path.
                CommentsController.DestroyAllCommentUIs();
                tvMain.Controller.CloseAllDocumentsAndHosts();
                taskPanel.Close();
            }
            catch (Exception e)
            {
                throw;
            }
        }
        #endregion

        private void docuMan_DocumentActivate(object sender, DevExpress.XtraBars.Docking2010.Views.DocumentEventArgs e)
        {
            try
            {
                if ((e.Document) != null)
                {
                    // The workbook is recognised by the control's Name string, not its type, so
                    // the edit functions below act only on a control named exactly
                    // "WorkbookControl".
                    if (e.Document.Control.Name == "WorkbookControl")
                    {
                        activeWorkbook = (WorkbookControl)(e.Document.Control);
                    }
                    else
                    {
                        activeWorkbook = null;
                    }
                    // This inner try has an empty catch, so any failure while refreshing or
                    // updating the mapping manager is swallowed; activeWorkbook has already been
                    // set by then, so activation itself still succeeds.
                    try
                    {
                        if (e.Document.Control is RefreshControl)
                        {
                            var document = (RefreshControl)(e.Document.Control);
                            if (document != null)
                            {
                                document.RefreshControl_GotFocus();
                            }

                            string obj_name = document.Title;
                            CommentsController.ActivateControl(e.Document.Control);

                            // When the dictionary holds "WorksheetMappings", the code also reads
                            // "CurrentCalculation", "Company", "Workbook", "TaxPeriod" and
                            // "CalcOptions" through the indexer; a missing key throws after the
                            // caption at the next step has been set, and the empty catch leaves
                            // the flyout not switched.
                            var localdata_dict = document.GetLocalDataDictionary();
                            var selectMapWindow = CalculationMappingManager.GetMapSelectorWindow();

                            if (localdata_dict != null)
                            {
                                if (localdata_dict.ContainsKey("WorksheetMappings"))
                                {
                                    var mappingList = localdata_dict["WorksheetMappings"] as List<Data.WorksheetMapping>;
                                    var currentCalc = localdata_dict["CurrentCalculation"] as Data.CurrentCalculation;

                                    string str_caption = "Mapping Manager:";
                                    CalculationMappingManager.SetMappingManagerCaption(str_caption, obj_name);
                                    int currentCompanyId = (localdata_dict["Company"] as Data.Company).ID;
                                    _ = (localdata_dict["Workbook"] as Data.Workbook).ID;
                                    int currentPeriodId = (localdata_dict["TaxPeriod"] as Data.TaxPeriod).ID;
                                    int currentCalcId = currentCalc.ID;

                                    object calcOptions = localdata_dict["CalcOptions"];
                                    // The viewing control is set before the flyout switches, so
                                    // the mapping manager is bound to this document when
                                    // SwitchToCalculation receives its company, period,
                                    // calculation ids, mapping list and lock info.
                                    CalculationMappingManager.SetViewingControl(document);
                                    MapManagerFlyoutController.SwitchToCalculation(currentCompanyId, document.CalculationID,currentPeriodId, currentCalcId, document.CalculationID, document.CalculationType, mappingList, str_caption, document.GetLockInfo(), calcOptions);

                                    // The map selector window is enabled only for a calculation
                                    // that has worksheet mappings; the two fallback branches below
                                    // disable it and show "(No mapping options)".
                                    if (selectMapWindow != null)
                                    {
                                        selectMapWindow.Enabled = true;
                                    }
                                }
                                else
                                {
                                    if (selectMapWindow != null)
                                    {
                                        selectMapWindow.Enabled = false;
                                    }
                                    CalculationMappingManager.SetMappingManagerCaption("Mapping Manager:", "(No mapping options)");
                                }
                            }
                            else
                            {
                                if (selectMapWindow != null)
                                {
                                    selectMapWindow.Enabled = false;
                                }
                                CalculationMappingManager.SetMappingManagerCaption("Mapping Manager:", "(No mapping options)");
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // With no document active, activeWorkbook is cleared, so copy, cut and paste
                    // do nothing.
                    activeWorkbook = null;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #region Group Filters
        public void RefreshWorkbookSize()
        {
            try
            {
                // Calls DoActiveSheetTap on every document whose control is named
                // "WorkbookControl"; it runs after a resize ends and whenever a document is added.
                foreach (BaseDocument doc in tvMain.Documents)
                {
                    if (doc.Control.Name == "WorkbookControl")
                    {
                        (doc.Control as WorkbookControl).DoActiveSheetTap();
                    }
                }

            }
            catch (Exception e)
            {
                throw;
            }
        }

        #region edit functions
        public void ActiveWorkbookCopy()
        {
            try
            {
                // Each edit function is a no-op while no workbook is active, as set by
                // docuMan_DocumentActivate.
                if (activeWorkbook != null)
                {
                    activeWorkbook.ClipboardCopy();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public void ActiveWorkbookPaste()
        {
            try
            {
                if (activeWorkbook != null)
                {
                    activeWorkbook.ClipboardPaste();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public void ActiveWorkbookCut()
        {
            try
            {
                if (activeWorkbook != null)
                {
                    activeWorkbook.ClipboardCut();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion

        #region Group Filters



        // Called from WorkbookControl whenever it gets the group filter ribbon/menu-bar 
        //  set focus. This routine updates the saved copy of the current group filter 
        //  selection, supports linking multipl selection controls so they always show 
        //  the same value, and supports linking so that the same filter will be shown 
        //  when switching between documents. 
        public void UpdateGroupFilters(object comboBoxObj)
        {
            try
            {
                // The caller's combo is found by reference to the wrapped object; an object never
                // passed to AddLinkedGroupFilter is ignored.
                ComboBoxBridger combo = GroupFiltersLinked.FirstOrDefault((item) => { return (item.ComboBoxObject == comboBoxObj); });
                if (combo == null)
                    return;

                // If the text already equals the saved filter, nothing is done; if copying text
                // into a linked combo leads back here, this check ends the round.
                if (CurrentGroupFilter == combo.Text)
                    return;   

                // Example: a workbook picks "East" while the saved filter is "West";
                // CurrentGroupFilter becomes "East", and the loop then gives registered wrappers
                // the text "East", so documents opened or switched to later show the same filter.
                CurrentGroupFilter = combo.Text;

                foreach (ComboBoxBridger linked_item in GroupFiltersLinked)
                {
                    if (linked_item != null)
                    {
                        if ((combo != linked_item.ComboBoxObject) && (linked_item != null))
                            linked_item.Text = combo.Text;  // hides wrapper detail -- always copies back to ribbon/menubar object.
                    }
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        // Add a newly opened workbookcontrol to the synchronization list, so that it too switches the 
        //  chosen group filter.
        public void AddLinkedGroupFilter(object comboBoxObj)
        {
            try
            {
                if (comboBoxObj != null)
                {
                    // Null is ignored, but the same object added twice gets two wrappers, since
                    // there is no duplicate check.
                    ComboBoxBridger finder = new ComboBoxBridger(comboBoxObj);
                    GroupFiltersLinked.Add(finder);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        // Remove a closing workbookcontrol to the synchronization list.
        // note this routine tolerates wrapping missing,
        // so a single remove can be executed regardless of the number of wrappers added before in the flow.
        public void RemoveLinkedGroupFilter(object comboBoxObj)
        {
            try
            {
                // re-search and destroy
                ComboBoxBridger finder = GroupFiltersLinked.FirstOrDefault((item) => { return (item.ComboBoxObject == comboBoxObj); });
                // Only the first matching wrapper is removed, so an object added twice needs two
                // removals before it stops being synchronised.
                if(finder != null)
                    GroupFiltersLinked.Remove(finder);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #endregion
        #endregion

        #region resizing
        private void MainForm_ResizeEnd(object sender, EventArgs e)
        {
            try
            {
                // After the user finishes resizing the form, every workbook re-runs its sheet tap
                // so it fits the new size.
                RefreshWorkbookSize();
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        private void tvMain_DocumentAdded(object sender, DocumentEventArgs e)
        {
            try
            {
                // A newly added document triggers the same refresh of all workbooks, including
                // ones that were already open.
                RefreshWorkbookSize();
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion
    }
}
