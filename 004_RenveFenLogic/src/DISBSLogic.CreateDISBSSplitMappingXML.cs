/*
 * Builds the data for the DISBS split-mapping screen of one view. It loads the view with its tax
 * period, year, company and mapping rows, finds the calculation for that tax period and its income
 * categories, and tries to take the edit lock. Income categories are then split into two lists:
 * "dsmil" holds each mapping item with the categories mapped to it, and "icil" holds the
 * categories left unmapped. Everything is packed under "d" and returned with an empty grid.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model.Entities;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
    public static partial class DISBSLogic
    {
        public static async Task<GridResult> CreateDISBSSplitMappingXML(Framework.Model.IRenveFenDbContext db, int viewId, Data.LockInfo lockInfo, string[] roles)
        {

            // Single throws if no view, or more than one view, has this viewId.
            var view = db.DISBSView.Include(x => x.DISBSHeader.TaxPeriod.TaxYear)
                                   .Include(x => x.DISBSHeader.Company)
                                   .Include(x => x.DISBSSplitMapping)
                                   .Include(x => x.DISBSSplitMappingItem)
                                   .Single(x => x.DISBSViewID == viewId);

            var calcHeader = await Framework.Model.DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, view.DISBSHeader.TaxPeriodID);
            var state = Framework.Model.DatabaseSelector.SelectCalculationState(db, calcHeader.CalculationStateId);
            var icItems = Framework.Model.FetchHelper.SelectIncomeCategoriesByCalculation(db, calcHeader.Id);

            var isEditable = false;
            // Item1 says whether this caller got the lock. Item2 is the lock whose creator is
            // looked up and shown, whether or not this caller got it.
            var tpl = await AccessLogic.TryGetLock(db, lockInfo);
            var lockAcquired = tpl.Item1;
            var activeLock = tpl.Item2;
            var user = await Framework.Model.DatabaseSelector.SelectUser(db, activeLock.CreatedByUserID);
            if (lockAcquired)
            {
                // The screen is editable only when the lock was taken and IsCalculationEditable
                // also agrees.
                isEditable = IsCalculationEditable(db, view.DISBSHeader.TaxPeriodID, roles);
            }

            var cl = new CalcType
            {
                Value = "Disclosure_IS_Split_Mapping",
                NumberFormat = await GlobalLogic.CreateNumberFormat(db),
                PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
                ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
            };
            var lckDetails = new Data.Lock
            {
                UserName = string.Format("{0} {1}", user.FirstName, user.LastName),
                LockInfo = (lockAcquired) ? string.Empty : await Global.LockLogic.GetLockInfo(db, activeLock),
                LockExpiry = Global.LockLogic.GetLockExpiry(activeLock)
            };
            var currentLock = InitHelper.CopyFrom(lckDetails, activeLock);
            var currentDetails = InitHelper.CopyFrom(new CurrentCalculation { StateName = state.StateName, Editable = isEditable }, calcHeader);
            var header = InitHelper.CopyFrom(new Data.TaxPeriod(), view.DISBSHeader.TaxPeriod);
            var year = InitHelper.CopyFrom(new Data.TaxYear(), view.DISBSHeader.TaxPeriod.TaxYear);
            var company = InitHelper.CopyFrom(new Data.Company(), view.DISBSHeader.Company);

            //mappings
            var incom = new List<CompanyIncomeCategory>(icItems);
            var mil = new XmlList("dsmil");

            foreach (var item in view.DISBSSplitMappingItem)
            {
                var map = new MapInfo { ID = item.DISBSSplitMappingItemID, Name = item.Description };
                var issml = new XmlList("mil");
                // An item with no mapping rows is still emitted, with an empty "mil" list.
                var mppng = view.DISBSSplitMapping.Where(x => x.DISBSSplitMappingItemID == item.DISBSSplitMappingItemID).ToList();
                if (mppng.Count > 0)
                {
                    foreach (var m in mppng)
                    {
                        // Each category is taken at most once across all items, because a matched
                        // category leaves incom. For example, with categories A, B and C, item 1
                        // mapping A and item 2 mapping A and B, item 1 gets A, item 2 gets only B,
                        // and "icil" gets C.
                        foreach (var ic in incom)
                        {
                            if (ic.CompanyIncomeCategoryID == m.CompanyIncomeCategoryID)
                            {
                                // Removing inside the foreach is followed at once by break, so the
                                // enumerator is never advanced over the changed list.
                                incom.Remove(ic);
                                // The child takes the mapping row's ID but the category's
                                // description.
                                var mInfo = new MapInfo { ID = m.DISBSSplitMappingID, Name = ic.CategoryDescription };
                                issml.Add(mInfo);
                                break;
                            }
                        }
                    }
                }
                map.Children.Add(issml);
                mil.Add(map);
            }

            var xml = new XmlList("icil");
            foreach (var ic in incom)
            {
                // Unmapped entries are keyed by category ID, unlike the mapped children, which use
                // mapping-row IDs.
                var icMap = new MapInfo { ID = ic.CompanyIncomeCategoryID, Name = ic.CategoryDescription };
                xml.Add(icMap);
            }

            var columns = new ColumnList();
            var rows = new RowList();
            var prnt = new PrintData();
            var stl = new RenveFenStyleList();
            var xmlData = new XmlList("d");
            xmlData.Add(cl);
            xmlData.Add(currentLock);
            xmlData.Add(currentDetails);
            xmlData.Add(header);
            xmlData.Add(year);
            xmlData.Add(company);
            xmlData.Add(xml);
            xmlData.Add(mil);
            // The grid parts are all empty, so the screen content lives only in xmlData.
            var grid = new Grid { PrintData = prnt, Styles = stl, Columns = columns, Rows = rows };
            var result = new GridResult(xmlData, grid);
            return result;

        }
    }
}
