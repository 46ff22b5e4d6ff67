using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;
using DevExpress.Internal;
using DevExpress.Pdf;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views.Widget;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.DXErrorProvider.ErrorInfo;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using MoreLinq;
using RenveFen.Client.Forms;
using RenveFen.Client.Properties;
using RenveFen.Client.UserControls;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.WebApiClient;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Data.Objects;
using RenveFen.Tracer.Serilog;
using RenveFen.Utilities;
using RenveFen.Utilities.Extensions;
using RenveFen.Utilities.PDFReports;

namespace RenveFen.Client.CarbonX
{
    public partial class CarbonxManagerControl : DevExpress.XtraEditors.XtraUserControl, RenveFen.Client.UserControls.Base.IDocumentControl
    {
        /// <summary>
        /// This is a generic method that is called to create an item in the tree list UI
        /// </summary>
        /// <typeparam name="T">The type of item we are creating in the tree list</typeparam>
        /// <typeparam name="TParent">The type of item for the parent of where we are are adding this item</typeparam>
        /// <param name="setParentId">The method used to set the parent Id of the item that we are creating</param>
        /// <param name="editMethod">The method that will be run after we create our new object to add it to the tree list and start editing</param>
        /// <param name="initNewObject">This is a method that will be run after the object is created to initialize it </param>
        private void CreateItem<T, TParent>(Action<T, int> setParentId, Action<T, TreeListNode> editMethod, Action<T> initNewObject = null) where T : DtoBase, new ()  where TParent : DtoBase
        {
            var newItem = new T();
            // This runs before the parent id is set, so initialisation cannot overwrite the parent
            // link.
            initNewObject?.Invoke(newItem);
            var itemNode = treeList.FocusedNode;
            // The focused node must carry TParent data. The true argument is passed so a missing
            // tag is not silently ignored.
            var parentData = GetTagData<TParent>(itemNode, true);
            // The parent id is set before editing starts, so the edit method always receives an
            // item that is already linked to the focused parent.
            setParentId(newItem, parentData.Id);
            editMethod(newItem, itemNode);
        }

#if RENVEFEN_OTHER_VERSION // another version of this member; the built one is in CarbonxManagerControl.DivisionAndTreeHandlers.cs (it fits the CarbonX v2 clients)
        /// <summary>
        /// This method will perform a delete of the currently selected node.  Regardless of the level of the node in the tree, if the node is selected then we will perform the action
        /// </summary>
        /// <param name="sender">Button Click Event Object</param>
        private async void bbiDeleteTaxYear_ItemClick(object sender, ItemClickEventArgs e)
        {
            await DeleteItem();
        }
#endif

#if RENVEFEN_OTHER_VERSION // another version of this member; the built one is in CarbonxManagerControl.DivisionAndTreeHandlers.cs (it fits the CarbonX v2 clients)
        /// <summary>
        /// This method will perform a refresh of the currently selected node(s).  If no node is selected then we will refresh all the data in the tree
        /// </summary>
        /// <param name="sender">Button Click Event Object NOT USED</param>
        private async void bbiRefreshTree_ItemClick(object sender, ItemClickEventArgs e)
        {
            await RefreshAll();
        }
#endif

        /// <summary>
        /// This method indicates whether the screen can bring itself to the front and get focus.  In this case this method will check the match list to see if it requests the CarbonX manager window type.
        /// If the requested window type matches then we can bring the window to the front
        /// </summary>
        /// <param name="matchList">This is the match list of key used to identify the type of or unique identifier for a screen</param>
        /// <returns>If the match list requests the CarbonX manager then this is true</returns>
        public bool CanBringToFront(Dictionary<String, String> matchList)
        {
            /// Check to see if the match list is populated and contains the RequestedWindowType
            if (matchList != null &&  matchList.ContainsKey("RequestedWindowType"))
            {
                /// If the user control is requesting a CarbonxManager then we can bring this to the front as this object is only inside the tab if we created it
                return matchList["RequestedWindowType"] == "CarbonXManager";           
            }
            /// othewise we don't meet the criteria
            return false;
        }

        /// <summary>
        /// This is the title of the Tab Page that will contain the user control
        /// </summary>
        public String Title
        {
            get
            {
                return"CarbonX Manager";
            }
        }

        /// <summary>
        /// This method is called after the tab control is placed in focus
        /// </summary>
        public void DocumentControlActivated()
        {
        }

        /// <summary>
        /// The unique identifier of this module 
        /// </summary>
        public Guid ScreenId
        {
            get
            {
                // This is the same identifier on every access.
                return _screenId;
            }
        }

        private void DA180Selection_EditValueChanged(object sender, EventArgs e)
        {
            // Whitespace or an empty selection counts as no selection, which matches the guard at
            // the start of the DA180 click handler.
            if (!string.IsNullOrWhiteSpace(DA180Selection.EditValue?.ToString()))
            {
                barButtonViewPDFSample.Enabled = true;
            }
            else
            {
                barButtonViewPDFSample.Enabled = false;
            }
        }

        private void DisableDA180IfThereAreOutDatedReferenceTableValues(YearDto yearDto)
        {
            // Both the sample button and the form selector are turned off if values are out of
            // date or missing. The hint text below is set only for the out-of-date case, so
            // missing values alone disable the controls with an empty hint.
            barButtonViewPDFSample.Enabled = !yearDto.HasOutOfDateValues && !yearDto.HasNullReferenceValues;
            DA180Selection.Enabled = !yearDto.HasOutOfDateValues && !yearDto.HasNullReferenceValues;
            var outOfDateMessage = $"Disabled because there are outdated or missing reference table values for {yearDto.StartDate.Year}. Please update your selection first";
            if (yearDto.HasOutOfDateValues)
            {
                barButtonViewPDFSample.Hint = outOfDateMessage ?? "";
                DA180Selection.Hint = outOfDateMessage;
            }
            else
            {
                barButtonViewPDFSample.Hint = "";
                DA180Selection.Hint = "";
            }
        }

        private void barButtonDA180_ItemClick(object sender, ItemClickEventArgs e)
        {
            string format = DA180Selection.EditValue?.ToString();
            if (string.IsNullOrWhiteSpace(format)) { return; }

            // Parts that do not parse as a DA180FormNames value are dropped without a message.
            // Valid parts keep their order, and that order sets the page order of the merged PDF.
            List<DA180FormNames> chosenFormNames = new List<DA180FormNames> ();
            foreach ( string formString in format.Split(',') )
            {
                if ( Enum.TryParse ( formString, out DA180FormNames formEnum ) )
                {
                    chosenFormNames.Add ( formEnum );
                }
            }

            Forms.PDFViewer.PDFViewer pdfViewer = new Forms.PDFViewer.PDFViewer () ;
            MemoryStream pdfData = new MemoryStream () ;

            // The data provider is read from the first selected node, and is left null when no
            // node is selected. GetTagData is called
            // with true, which is passed even when a year node is selected.
            DataProviderDto dataProviderData = treeList.Selection.Count > 0 ? GetTagData<DataProviderDto>(treeList.Selection[0], true) : null;//use this to obtain the company name
            YearDto yearData = null ;
            int dataProviderId = -1 ;
            DateTime endDate = DateTime.MinValue ;
            // Starts as DateTime.MinValue.Year, which is 1. It is replaced only when a year node
            // is found below.
            int taxYear = endDate.Year ;

            // Level 0 is the data provider level. Only a deeper node can carry a YearDto, so a
            // root selection leaves yearData null and the method returns below.
            if ( ( treeList.Selection.Count > 0 ) && ( treeList.Selection[0].Level > 0 ) )
            {
                dataProviderId = dataProviderData.Id ;
                if ( TryGetTagData<YearDto> ( treeList.Selection[0], out yearData , throwExceptionIfMissing : false ) )
                {
                    // The tax year is taken from the end date, not the start date. For example, an
                    // end date of 31 March 2024 gives a tax year of 2024.
                    endDate = yearData.EndDate ;//this is also the year in CarbonX - Tax Year -
                    taxYear = endDate.Year ;
                }
            }

            //If we didn't manage to find the year then there is nothing to show
            if ( yearData is null )
            {
                return;
            }

            //Get the data from the server
            List<CarbonCalculation> webApiResult = new List<CarbonCalculation>();

            try
            {
                var pageTask = _periodsClient.GetCarbonCalculationsYearToDateAsync ( dataProviderId , taxYear );
                // This blocks the UI thread until the server answers, because the click handler is
                // not async. Any failure of the call, whether network or server, ends in the same
                // calculation-error message.
                var pageAwaiter = pageTask.GetAwaiter();

                webApiResult = pageAwaiter.GetResult().ToList();
            }
            catch ( Exception ex )
            {
                DevExpress.XtraEditors.XtraMessageBox.Show("There was an error in the CarbonX calculation, please check the calculation for any Error messages");
                return;
            }


            // A single calculation with errors stops the whole export, and the message names only
            // the first company with errors.
            if ( webApiResult.Any( x => x.HasErrors ) )
            {
                DevExpress.XtraEditors.XtraMessageBox.Show($"There was an error in the CarbonX calculation for {webApiResult.First(x => x.HasErrors).CompanyName}, please check the calculation for any Error messages");
                return;
            }

            // The header fields come from the first calculation only. If the server returned an
            // empty list, there is nothing to show.
            if ( webApiResult.Count == 0 )
            {
                return;
            }
            List<Tuple<string, string>> fieldDataHeaderList = GenerateFieldDataHeader ( webApiResult.First() , dataProviderData ) ;
            // Every DA180FormNames value that can be parsed from the selection must have an entry
            // here. A parsed value with no entry throws KeyNotFoundException in the loop below.
            Dictionary<DA180FormNames, Func<List<CarbonCalculation>, List<Tuple<string, string>>, CalculationLabel, byte[]>> carbonNewFormCreators = new ()
                    {
                        {DA180FormNames.DA180, GetDA180 },
                        {DA180FormNames.DA180_01A1, GetDA180_01A1},
                        {DA180FormNames.DA180_01B2, GetDA180_01B2},
                        {DA180FormNames.DA180_02, GetDA180_02},
                    };

            using ( PdfDocumentProcessor finalDocumentProcessor = new PdfDocumentProcessor () )
            {
                // The merged document is written into pdfData. The stream has to stay open after
                // the processor is disposed, because the viewer and the copy menu read it later.
                finalDocumentProcessor.CreateEmptyDocument ( pdfData );
                foreach ( DA180FormNames selectedForm in chosenFormNames )
                {
                    // The result list is not changed inside this loop, so this check stops the
                    // loop only when the server returned no calculations at all.
                    if ( webApiResult.Count == 0 )
                    {
                        break ;
                    }
                    // Each form creator returns the bytes of a complete PDF, and these are
                    // appended in turn to the end of the final document.
                    using ( MemoryStream cachePDF = new MemoryStream ( carbonNewFormCreators [ selectedForm ] ( webApiResult , fieldDataHeaderList , yearData.CarbonTaxOutputChoice ) ) )
                    {
                        finalDocumentProcessor.AppendDocument ( cachePDF ) ;
                    }
                }
            }

            pdfViewer.SetFile ( pdfData ) ;

            // The copy menu is given the same pdfData stream, so the stream must not be disposed
            // until the modal dialog has closed.
            PDFCopyMenuHandler copyMenu = new PDFCopyMenuHandler((IWin32Window)pdfViewer, pdfViewer.GetPdfViewer, pdfData);
            pdfViewer.ShowDialog ();
            // This runs only after ShowDialog returns, once the viewer no longer needs the stream.
            pdfData.Dispose () ;
            pdfViewer.Dispose () ;
        }
    }
}
