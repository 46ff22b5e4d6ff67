using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;

namespace RenveFen.Logic.Calculations.Accrual.GLR
{
    public static partial class GeneralLedgerReconLogic
    {
        /// <summary>
        /// Builds the payload for the GL reconciliation mapping screen: existing mappings per GLR
        /// item, the still-unmapped DISBS and DDT items for the edit dropdowns, and an empty grid.
        /// Any missing header, period, year, company, state or lock user row will fault on the
        /// dereference that follows it.
        /// </summary>
        public static async Task<GridResult> CreateGLRMappingXML(IRenveFenDbContext db, int glrHeaderID, 
            int calcHeaderID, LockInfo lockInfo, string[] roles)
        {
            GLRHeader glrHeader = DatabaseSelector.SelectGLRHeader(db, glrHeaderID);              
            CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
            RenveFen.Framework.Model.Entities.TaxPeriod taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, calcHeader.TaxPeriodId);
            RenveFen.Framework.Model.Entities.TaxYear taxYear = DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);
            RenveFen.Framework.Model.Entities.Company company = await DatabaseSelector.SelectCompany(db, glrHeader.CompanyID);

            // Select the DDT and DISBS items to map
            Tuple<List<DISBSItem>, List<DDTItem>> disbsddtItems = await FetchHelper.SelectDISBSGLRItemsToMap(
                db, calcHeaderID, glrHeader.SplitDeferredTaxMappings);

            List<GLRItem> glrItems = DatabaseSelector.SelectGLRItems(db, glrHeaderID);
            List<GLRMapping> glrMappings = DatabaseSelector.SelectGLRMappings(db, glrHeaderID);
            CalculationState calcState = DatabaseSelector.SelectCalculationState(db, calcHeader.CalculationStateId);

            bool isEditable = false;

            bool hasEditLockExpired;
            Tuple<bool, RenveFen.Framework.Model.Entities.Lock> lockResult = await AccessLogic.TryGetLock(db, lockInfo);
            
            hasEditLockExpired = lockResult.Item1;
            RenveFen.Framework.Model.Entities.Lock editLock = lockResult.Item2;

            // The user is looked up from the returned lock even when it has expired, so editLock
            // must never be null here.
            RenveFen.Framework.Model.Entities.User lockUser = await DatabaseSelector.SelectUser(db, editLock.CreatedByUserID);

            // Editing is only considered when TryGetLock reports the lock as expired (Item1 true);
            // otherwise the page stays read-only and the current lock holder is shown.
            if (hasEditLockExpired)
            {
                isEditable = IsCalculationEditable(db, calcHeader.Id, roles);                   
            }
        
            CalcType calcTypeObj = new CalcType
                                    {
                                        Value = "GL_Recon_Mapping",
                                        NumberFormat = await GlobalLogic.CreateNumberFormat(db),
                                        PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
                                        ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
                                    };

            RenveFen.Data.Lock lockObj = new RenveFen.Data.Lock();
            lockObj.UserName = $"{lockUser.FirstName} {lockUser.LastName}";

            // Lock details are shown only while someone else's lock is still active; an expired
            // lock gets an empty string.
            lockObj.LockInfo = hasEditLockExpired ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, editLock);

            lockObj.LockExpiry = LockLogic.GetLockExpiry(editLock);

            
            
            // Copy Info
            //------------------------------------------------------------------
            RenveFen.Data.Lock lockDataObj = InitHelper.CopyFrom(lockObj, editLock);
                        
            CurrentCalculation calcDataObj = InitHelper.CopyFrom(new CurrentCalculation
            {
                StateName = calcState.StateName, Editable = isEditable
            }, 
                calcHeader);

            RenveFen.Data.TaxPeriod taxPeriodDataObj = InitHelper.CopyFrom(new RenveFen.Data.TaxPeriod(), taxPeriod);

            RenveFen.Data.TaxYear taxYearDataObj = InitHelper.CopyFrom(new RenveFen.Data.TaxYear(), taxYear);

            RenveFen.Data.Company companyDataObj = InitHelper.CopyFrom(new RenveFen.Data.Company(), company);

            // Copies are taken so the Remove calls below leave the fetched tuple lists intact.
            List<DISBSItem> disbsItems = new List<DISBSItem>(disbsddtItems.Item1);

            List<DDTItem> ddtItems = new List<DDTItem>(disbsddtItems.Item2);

            XmlList glrMappingXml = new XmlList("glrl");

            // Process the glr items and include the mappings
            foreach (GLRItem glrItem in glrItems)
            {
                GLRInfo glrDataObj = InitHelper.CopyFrom(new GLRInfo(), glrItem);

                XmlList glrMapping = new XmlList("mil");

                List<GLRMapping> newGLRMappings = EnumerableFilter.FilterByGLRItem(glrMappings, glrItem.GLRItemID);

                if (newGLRMappings.Count > 0)
                {
                    // Remove the mapped disbs and ddt items from the remaining items
                    foreach (GLRMapping glrMappingObj in newGLRMappings)
                    {
                        // Each mapping consumes at most one DISBS item, and that item is taken out
                        // of disbsItems so it cannot appear again under a later GLR item or in the
                        // dropdown list.
                        foreach (DISBSItem disbsObj in disbsItems)
                        {
                            if (disbsObj.DISBSItemID == glrMappingObj.DISBSItemID)
                            {
                                // Removing from the list being iterated is only valid because of
                                // the break below; continuing the loop after Remove would throw on
                                // the next enumeration step.
                                disbsItems.Remove(disbsObj);

                                string displayText = $"{disbsObj.CalculationGroup.DisplayText} - " +
                                                     $"{disbsObj.CalculationItem.DisplayText}";

                                MapInfo mapObj = new MapInfo
                                {
                                    ID = glrMappingObj.GLRMappingID,
                                    Name = displayText + "##=##disbs"
                                };

                                glrMapping.Add(mapObj);

                                break;
                            }
                        }

                        // Runs for every mapping, not only when no DISBS match was found, so a
                        // mapping that carries both a DISBS and a DDT item yields two entries
                        // under the same GLR item, both with the mapping's ID.
                        foreach (DDTItem ddtObj in ddtItems)
                        {
                            if (ddtObj.DDTItemID == glrMappingObj.DDTItemID)
                            {
                                ddtItems.Remove(ddtObj);
                                
                                string displayText = $"{ddtObj.CalculationGroup.DisplayText} - " +
                                                     $"{ddtObj.CalculationItem.DisplayText}";

                                MapInfo mapObj = new MapInfo
                                {
                                    ID = glrMappingObj.GLRMappingID,
                                    Name = displayText + "##=##ddt"
                                };

                                glrMapping.Add(mapObj);

                                break;
                            }
                        }
                    }
                }

                // The "mil" list is always attached, empty when the GLR item has no mappings, so
                // every GLR item carries a children node.
                glrDataObj.Children.Add(glrMapping);

                glrMappingXml.Add(glrDataObj);
            }

            // Create a mapping name for the remaining disbs and ddt items so we can load the
            // data into the edit dropdowns
            XmlList disbsXml = new XmlList("disbsil");

            // Whatever survived the removal above is offered in the dropdowns, keyed by the DISBS
            // item ID.
            foreach (DISBSItem disbsObj in disbsItems)
            {
                string displayText = $"{disbsObj.CalculationGroup.DisplayText} - " +
                                     $"{disbsObj.CalculationItem.DisplayText}";

                MapInfo mapObj = new MapInfo
                {
                    ID = disbsObj.DISBSItemID,
                    Name = displayText + "##=##disbs"
                };

                disbsXml.Add(mapObj);
            }

            XmlList ddtXml = new XmlList("ddtil");

            foreach (DDTItem ddtObj in ddtItems)
            {
                string displayText = $"{ddtObj.CalculationGroup.DisplayText} - " +
                         $"{ddtObj.CalculationItem.DisplayText}";

                MapInfo mapObj = new MapInfo
                {
                    ID = ddtObj.DDTItemID,
                    Name = displayText + "##=##ddt"
                };

                ddtXml.Add(mapObj);
            }

            // The columns, rows, styles and print data are left empty; the screen's content
            // travels entirely in the data list.
            var columns = new ColumnList();

            var rows = new RowList();

            var printData = new PrintData();

            var renveFenStyles = new RenveFenStyleList();
                            
            // The order of entries in "d" fixes the order of the sections in the output.
            XmlList data = new XmlList("d")
                                {
                                    calcTypeObj,
                                    lockDataObj,
                                    calcDataObj,
                                    taxPeriodDataObj,
                                    taxYearDataObj,
                                    companyDataObj,
                                    disbsXml,
                                    ddtXml,
                                    glrMappingXml                                        
                                };

            var grid = new Grid
            {
                PrintData = printData,
                Styles = renveFenStyles,
                Columns = columns,
                Rows = rows
            };
        
            var gridResult = new GridResult(data, grid);

            return gridResult;
        }
    }
}
