using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Migrations;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml;
using RenveFen.Data;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model;
using Z.EntityFramework.Plus;
using RenveFen.Utilities;
using MoreLinq;
using RenveFen.Tracer.Serilog.Adapters;
using AutoMapper;
using AutoMapper.Configuration;


namespace RenveFen.Logic
{
    public static partial class DTCLogic
    {
#if OTHER_VERSION // the copy built is DTCLogic.GetChangeXml.cs
        /// <summary>
        /// Gets the rate change XML.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="calcHeaderID">The calculation header identifier.</param>
        /// <param name="itemID">The item identifier.</param>
        /// <param name="currentYear">if set to <c>true</c> [current year].</param>
        /// <param name="rate">The rate.</param>
        /// <param name="lockInfo">The lock information.</param>
        /// <returns></returns>
        public static async Task<string> GetRateChangeXML(IRenveFenDbContext db, int calcHeaderID, long itemID, bool currentYear, decimal rate, LockInfo lockInfo, string[] roles)
        {
            // Both method handles point to this method, so the begin, end and exception traces all
            // name it.
            MethodBase technicalMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            MethodBase executingMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            long startTicks = Stopwatch.GetTimestamp();
            var parameters = new Dictionary<string, object>()
            {
                { "db", db },
                { "calcHeaderID", calcHeaderID },
                { "itemID", itemID },
                { "currentYear", currentYear },
                { "rate", rate },
                { "lockInfo", lockInfo },
                { "roles", roles },
            };
            try
            {
                logger.MethodTrace(technicalMethod, executingMethod, null, TraceType.MethodBegin, parameters);

                string xml = null;

                // The tax period is looked up but not used further in this method.
                var taxPeriod = db.TaxPeriod.Find(lockInfo.TaxPeriodID);

                var item = db.DTCItem
                    .Include(x => x.LinkedDTCItem)
                    .FirstOrDefault(x => x.CalculationHeaderID == calcHeaderID &&
                        x.CalculationItemID == itemID &&
                        !x.DateDeleted.HasValue);
                // When no live item matches the header and calculation item, nothing is saved and
                // the method returns null.
                if (item != null)
                {
                    if (currentYear)
                    {
                        // The incoming rate is a fraction and is stored as a percentage, so a rate
                        // of 0.25 is stored as 25.
                        item.CYTaxRate = rate * 100;
                        if (item.OpeningCA != null && item.OpeningCA != decimal.Zero)
                        {
                            // The position equals the opening CA times the stored percentage rate,
                            // divided by 100 to turn the percentage back into a fraction.
                            item.OpeningCurrDeferredTaxPosition = (item.OpeningCA * item.CYTaxRate.Value) / 100;
                        }
                        else
                        {
                            // A missing or zero opening CA is written back as zero, so a null
                            // opening CA never survives a current-year rate change.
                            item.OpeningCA = decimal.Zero;
                            item.OpeningCurrDeferredTaxPosition = decimal.Zero;
                        }

                        if (item.ClosingCA != null)
                        {
                            item.ClosingCurrDeferredTaxPosition = (item.ClosingCA * item.CYTaxRate.Value) / 100;
                        }
                        else
                        {
                            item.ClosingCurrDeferredTaxPosition = decimal.Zero;
                        }
                    }
                    else
                    {
                        item.LYTaxRate = rate * 100;

                        if (item.OpeningTB != null)
                        {
                            // Prior-year positions scale the tax basis by the rate stored as a
                            // percentage, so a TB of 1000 at a stored LYTaxRate of 25 gives a
                            // position of 250.
                            item.OpeningPriorDeferredTaxPosition = (item.LYTaxRate * item.OpeningTB.Value) / 100;
                        }
                        else
                        {
                            // Without a tax basis the prior-year position is cleared to null
                            // rather than zero, unlike the current-year branch, which writes zero.
                            item.OpeningPriorDeferredTaxPosition = null;
                        }
                        if (item.ClosingTB != null)
                        {
                            item.ClosingPriorDeferredTaxPosition = (item.LYTaxRate * item.ClosingTB.Value) / 100;
                        }
                        else
                        {
                            item.ClosingPriorDeferredTaxPosition = null;
                        }
                    }
                    // AddOrUpdate matches on the entity key, so the tracked item is saved as an
                    // update of its existing row.
                    db.DbSet<DTCItem>().AddOrUpdate(item);
                    await db.SaveChangesAsync();

                    // This passes eight arguments, so it calls a different overload of
                    // GetRateChangeXML and not this method again.
                    xml = await GetRateChangeXML(db, calcHeaderID, itemID, currentYear, rate, null, lockInfo, roles);
                }
                    // Return
                    return await Task.FromResult<string>(xml);
            }
            catch (Exception ex)
            {
                logger.MethodTrace(technicalMethod, executingMethod, null, TraceType.Exception, parameters, ex);
                throw ex;
            }
            finally
            {
                if (logger.IsDebugEnabled)
                {
                    // The elapsed time is the timestamp difference scaled by Stopwatch.Frequency.
                    // For example, 30,000 ticks at 10,000,000 per second gives 3 ms.
                    logger.MethodTrace(technicalMethod, executingMethod, null, TraceType.MethodEnd, parameters, null, (Stopwatch.GetTimestamp() - startTicks) * 1000 / Stopwatch.Frequency);
                }
            }
        }
#endif

#if OTHER_VERSION // the copy built is DTCLogic.CreateStatusChangeXML.cs; this one is of another model: DTCItem.CalculationHeaderID/DateDeleted/LinkedDTCItem, LockInfo.TaxPeriodID/CompanyID, GridResult.Data, db.CalculationHeader/DbSet/TaxGroup, XmlList.AddNode exist nowhere
        /// <summary>
        /// Creates the status change XML.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="calcHeaderID">The calculation header identifier.</param>
        /// <param name="itemID">The item identifier.</param>
        /// <param name="openingCA">The opening ca.</param>
        /// <param name="openingTB">The opening tb.</param>
        /// <param name="rate">The rate.</param>
        /// <param name="lockInfo">The lock information.</param>
        /// <returns></returns>
        internal static async Task<GridResult> CreateStatusChangeXML(IRenveFenDbContext db, int calcHeaderID, long itemID, decimal openingCA, decimal openingTB, decimal rate, LockInfo lockInfo, string[] roles)
        {
            MethodBase technicalMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            MethodBase executingMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            long startTicks = Stopwatch.GetTimestamp();
            var parameters = new Dictionary<string, object>()
            {
                { "db", db },
                { "calcHeaderID", calcHeaderID },
                { "itemID", itemID },
                { "openingCA", openingCA },
                { "openingTB", openingTB },
                { "rate", rate },
                { "lockInfo", lockInfo },
                { "roles", roles },
            };
            try
            {

                GridResult result = new GridResult();
                var taxPeriod = db.TaxPeriod.Find(lockInfo.TaxPeriodID);
                var calcItem = db.CalculationItem.Find(itemID);
                // Only common rates whose Rate equals the requested rate are kept; with no match,
                // no item is touched and an error message is returned instead.
                var commonRates = db.Database.SqlQuery<toolsCommonRateDisplay>(@"EXEC AT_GetCommonTaxRates @taxPeriodID", new SqlParameter("@taxPeriodID", taxPeriod.TaxPeriodID)).ToList<toolsCommonRateDisplay>().Where(x => x.Rate == rate).ToList();
                if (commonRates.Count() > 0)
                {
                    // This loop never calls save, so changes made here persist only if a later
                    // save on the same context writes them.
                    foreach (var i in db.DTCItem.Where(x => x.CalculationHeaderID == calcHeaderID &&
                        x.CalculationItemID == itemID &&
                        !x.DateDeleted.HasValue))
                    {
                        i.OpeningCA = openingCA;
                        i.OpeningTB = openingTB;
                        // The opening positions are worked out with the rates stored before this
                        // call, and only then are the rates replaced, so the new common rates show
                        // up only in later recalculations.
                        i.OpeningCurrDeferredTaxPosition = ((i.CYTaxRate == null ? 0 : i.CYTaxRate) * openingCA) / 100;
                        i.OpeningPriorDeferredTaxPosition = ((i.LYTaxRate == null ? 0 : i.LYTaxRate) * openingTB) / 100;
                        // The first matching common rate supplies both the current-year and the
                        // prior-year rate.
                        i.CYTaxRate = commonRates.FirstOrDefault().CYRate;
                        i.LYTaxRate = commonRates.FirstOrDefault().LYRate;

                        i.IsDeferredTax = false;
                        i.IsCurrentTax = false;
                        // The query already drops rows whose DateDeleted has a value, so this
                        // check passes for every row it returns.
                        if (i.DateDeleted == null || i.DateDeleted == DateTime.MinValue)
                        {
                            // A rate of zero marks the item as current tax; any other rate marks
                            // it as deferred tax. Exactly one of the two flags is set.
                            if (rate == 0)
                            {
                                i.IsCurrentTax = true;
                                i.IsDeferredTax = false;
                            }
                            else
                            {
                                i.IsCurrentTax = false;
                                i.IsDeferredTax = true;
                            }
                                    // Each matching item overwrites result.Data, so when several
                                    // items match only the last call's output is kept.
                                    result.Data = await GetStatusChangeXML(db, calcHeaderID, itemID, openingCA, openingTB, rate, null, lockInfo, roles);

                        }
                        else
                        {
                            result.Data = null;
                            result.ErrorMessage = "Unable to Update selected item is Deleted";
                        }
                    }

                }
                else
                {

                    result.Data = null;
                    result.ErrorMessage = "Unable to Update CY and LY tax rate based on selected item as there is no akward match";
                }

                return await Task.FromResult<GridResult>(result);
            }

            catch (Exception ex)
            {
                logger.MethodTrace(technicalMethod, executingMethod, null, TraceType.Exception, parameters, ex);
                throw ex;
            }
            finally
            {
                if (logger.IsDebugEnabled)
                {
                    logger.MethodTrace(technicalMethod, executingMethod, null, TraceType.MethodEnd, parameters, null, (Stopwatch.GetTimestamp() - startTicks) * 1000 / Stopwatch.Frequency);
                }
            }
        }
#endif

#if OTHER_VERSION // the copy built is DTCLogic.GetChangeXml.cs; this one is of another model: DTCItem.CalculationHeaderID/DateDeleted/LinkedDTCItem, LockInfo.TaxPeriodID/CompanyID, GridResult.Data, db.CalculationHeader/DbSet/TaxGroup, XmlList.AddNode exist nowhere
        public static async Task<string> GetStatusChangeXML(IRenveFenDbContext db, int calcHeaderID, long itemID, decimal openingCA, decimal openingTB, decimal rate, LockInfo lockInfo, string[] roles)
        {
            MethodBase technicalMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            MethodBase executingMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            long startTicks = Stopwatch.GetTimestamp();
            var parameters = new Dictionary<string, object>()
            {
                { "db", db },
                { "calcHeaderID", calcHeaderID },
                { "itemID", itemID },
                { "openingCA", openingCA },
                { "openingTB", openingTB },
                { "rate", rate },
                { "lockInfo", lockInfo },
                { "roles", roles },
            };
            try
            {

                string xml = null;
                var taxPeriod = db.TaxPeriod.Find(lockInfo.TaxPeriodID);
                var calcItem = db.CalculationItem.Find(itemID);
                // This is a deferred query, so every enumeration below reads the database again.
                var list = db.DTCItem.Where(x => x.CalculationHeaderID == calcHeaderID &&
                    x.CalculationItemID == itemID &&
                    !x.DateDeleted.HasValue);
                // The live item count chooses the path: a single item is updated in place, while
                // several items trigger the split that creates new calculation and deferred tax
                // rows.
                int take = list.Count();

                var commonRates = db.Database
                    .SqlQuery<toolsCommonRateDisplay>(@"EXEC AT_GetCommonTaxRates @taxPeriodID", new SqlParameter("@taxPeriodID", taxPeriod.TaxPeriodID))
                    .ToList<toolsCommonRateDisplay>()
                    .Where(x => x.Rate == rate)
                    .ToList();

                // The calculation header is looked up by the tax period ID, not by calcHeaderID.
                var calcHeader = db.CalculationHeader
                    .Find(taxPeriod.TaxPeriodID);

                // The custom type mapper is inserted at index 21 of AutoMapper's mapper list, so
                // it runs before the built-in mappers that follow that position. The list must
                // hold at least 21 entries, or the insert throws.
                var config = new MapperConfiguration(x => x.Mappers.Insert(21, new CustomTypeMapper().ToMappingFunc()));
                var mapper = config.CreateMapper();
                // When there are no live items or no common rate matches the requested rate,
                // nothing changes and null is returned.
                if (list.Any() && commonRates.Any())
                {
                    if (take == 1)
                    {

                        foreach (var i in list)
                        {
                           
                            i.OpeningCA = openingCA;
                            i.OpeningTB = openingTB;
                            // As in the create path, the opening positions use the rates stored
                            // before the call, and the rates are replaced right after.
                            i.OpeningCurrDeferredTaxPosition = ((i.CYTaxRate == null ? 0 : i.CYTaxRate) * openingCA) / 100;
                            i.OpeningPriorDeferredTaxPosition = ((i.LYTaxRate == null ? 0 : i.LYTaxRate) * openingTB) / 100;
                            i.CYTaxRate = commonRates.FirstOrDefault().CYRate;
                            i.LYTaxRate = commonRates.FirstOrDefault().LYRate;
                            i.IsDeferredTax = false;
                            i.IsCurrentTax = false;
                            if (i.DateDeleted == null || i.DateDeleted == DateTime.MinValue)
                            {
                                if (rate == 0)
                                {
                                    i.IsCurrentTax = true;
                                    i.IsDeferredTax = false;
                                }
                                else
                                {
                                    i.IsCurrentTax = false;
                                    i.IsDeferredTax = true;
                                }
                            }
                            else {
                                Logs("Data deleted found" + (i.DateDeleted == null) + "---" + (i.DateDeleted == DateTime.MinValue));
                            }
                        }

                        Logs("update query" );
                        // The item changes are saved first, on their own, so a failure in the
                        // header save that follows cannot undo them.
                        db.SaveChanges();

                        calcHeader.HasChangedSinceTransfer = true;
                        calcHeader.HasChangedSinceCalculation = true;
                        db.DbSet<CalculationHeader>().AddOrUpdate(calcHeader);

                        // Any failure while saving the header flags is swallowed, and the XML is
                        // still built.
                        try
                        {
                            await db.SaveChangesAsync();
                        }
                        catch
                        {
                        }
                      
                        // This call passes nine arguments, so it goes to a different overload and
                        // not back into this method.
                        xml = await GetStatusChangeXML(db, calcHeaderID, itemID, openingCA, openingTB, rate, null, lockInfo, roles);
                        
                        return await Task.FromResult<string>(xml);
                    }
                    else
                    {
                        int dtCount = 0;
                        var dtIDs = new List<string>();

                        foreach (var item in list)
                        {
                            // An item with no linked deferred tax item adds an empty string,
                            // because Convert.ToString turns a null long into "".
                            dtIDs.Add(Convert.ToString(item.LinkedDTCItemID));
                        }

                        // dtCount ends up as the index of the last unlinked entry in this list.
                        // That index is then used as an ID in the lookups below.
                        for (var aa = 0; aa < dtIDs.Count; aa++)
                        {
                            if (dtIDs[aa] == "" || dtIDs[aa] == null)
                            {
                                dtCount = aa;
                                // take is set to 1 here, but the count check just below can raise
                                // it again.
                                take = 1;
                            }
                        }

                        var dtItem = db.DTCItem.Find(dtCount);
                        var dtIDCount = db.DTCItem.Where(oo => oo.CalculationItemID == dtCount).Count();
                        if (dtIDCount > 0)
                        {
                            // Each existing row tied to dtCount adds one more pass of the split
                            // loop. For example, 2 such rows give take = 3, so the loop runs for i
                            // = 2 and i = 3.
                            take = dtIDCount + 1;
                        }

                        var ocbItem = db.DTCOpeningBalance.Find(calcItem.CalculationItemID);

                        // A calculation item with no DAVC item is looked up with ID 0.
                        var davcItem = db.DAVC_Item.Find(calcItem.DAVC_ItemID == null ? 0 : calcItem.DAVC_ItemID.Value);

                        CalculationItem calcItems = null;

                        int calcItemValue = 0;

                        CalculationItem newItem1 = null;

                        long newItemVal1 = 0;

                        // The loop starts at 2 because the original item counts as the first
                        // share. Each later pass creates one more calculation item and one more
                        // deferred tax item.
                        for (int i = 2; i <= take; i++)
                        {
                            var davcingItem = new DAVC_Item();
                            if (davcItem != null)
                            {
                                davcingItem = mapper.Map<DAVC_Item>(Clone<DAVC_Item>(davcItem));
                                if (davcItem != null)
                                {

                                    // New rows are written through a separate short-lived context
                                    // so they get their database IDs at once, without committing
                                    // the pending changes on db.
                                    using (IRenveFenDbContext dbc = new RenveFenDbContext())
                                    {
                                        dbc.DAVC_Item.Add(davcingItem);
                                        dbc.SaveChanges();
                                        // davcItem is replaced by the copy it just saved, so the
                                        // next pass clones from that copy.
                                        davcItem = dbc.DAVC_Item.FirstOrDefault(x => x.ID == davcingItem.ID);
                                    }

                                }
                            }
                            var dtgItem = mapper.Map<DTCItem>(Clone<DTCItem>(dtItem));

                            calcItems = db.CalculationItem.Find(dtCount);
                            calcItemValue = calcItems.Sequence;
                            if (dtItem.DTCItemID == dtCount)
                            {
                                ocbItem.CalculationItemID = dtCount;
                            }

                            // A new calculation item is placed just after the source item in
                            // sequence and created in calculation group 10.
                            newItem1 = new CalculationItem()
                            {
                                DAVC_ItemID = davcingItem.ID,
                                CalculationGroupID = 10,
                                LinkedCalculationItemID = null,
                                Sequence = calcItemValue + 1,
                                ForTemplate = true,
                                CreatedByUserID = lockInfo.UserID,
                                DateCreated = DateTime.Now,
                                ModifiedByUserID = lockInfo.UserID,
                                DateModified = DateTime.Now,
                            };
                            newItem1 = mapper.Map<CalculationItem>(Clone<CalculationItem>(newItem1));
                            using (IRenveFenDbContext dbc = new RenveFenDbContext())
                            {
                                dbc.CalculationItem.Add(newItem1);
                                dbc.SaveChanges();
                                var calculationItems = newItem1;
                                newItemVal1 = calculationItems.CalculationItemID;
                            }

                            dtgItem.CalculationItemID = newItemVal1;
                            // Setting the key to zero makes the cloned item count as a new row
                            // rather than a copy of the source.
                            dtgItem.DTCItemID = 0;
                            dtgItem.ModifiedByUserID = lockInfo.UserID;
                            dtgItem.DateModified = DateTime.Now;
                            var xYear = openingCA;
                            // Each pass removes another half of the opening CA. For example, with
                            // an opening CA of 100, pass i = 2 takes away 50 and leaves 50, and
                            // pass i = 3 takes away 100 and leaves 0.
                            var minusVal = xYear / 2 * (i - 1);

                            // The halving applies only to a positive opening CA. A zero or
                            // negative value is copied unchanged.
                            if (xYear > 0)
                            {
                                dtgItem.OpeningCA = xYear - minusVal;
                            }
                            else
                            {
                                dtgItem.OpeningCA = openingCA;
                            }

                            dtgItem.OpeningTB = openingTB;
                            // These positions use the full openingCA, not the reduced share
                            // assigned just above.
                            dtgItem.OpeningCurrDeferredTaxPosition = ((dtgItem.CYTaxRate == null ? 0 : dtgItem.CYTaxRate) * openingCA) / 100;
                            dtgItem.OpeningPriorDeferredTaxPosition = ((dtgItem.LYTaxRate == null ? 0 : dtgItem.LYTaxRate) * openingTB) / 100;
                            dtgItem.CYTaxRate = commonRates.FirstOrDefault().CYRate;
                            dtgItem.LYTaxRate = commonRates.FirstOrDefault().LYRate;
                            dtgItem.IsDeferredTax = false;
                            dtgItem.IsCurrentTax = false;
                            if (dtItem.DateDeleted == null || dtItem.DateDeleted == DateTime.MinValue)
                            {
                                if (rate == 0)
                                {
                                    dtgItem.IsCurrentTax = true;
                                    dtgItem.IsDeferredTax = false;
                                }
                                else
                                {
                                    dtgItem.IsCurrentTax = false;
                                    dtgItem.IsDeferredTax = true;
                                }
                            }
                            using (IRenveFenDbContext dbc = new RenveFenDbContext())
                            {
                                dbc.DTCItem.Add(dtgItem);
                                dbc.SaveChanges();
                            }

                            // The copied opening balance gets its TB set but is never attached to
                            // db, so the save that follows does not write it. Any save error is
                            // swallowed.
                            if (ocbItem != null)
                            {
                                var check = mapper.Map<DTCOpeningBalance>(Clone<DTCOpeningBalance>(ocbItem));
                                check.OpeningTB = xYear;

                                try
                                {
                                    await db.SaveChangesAsync();
                                }
                                catch
                                {
                                }
                            }

                            // When the source item is linked, its linked item is split the same
                            // way, so both sides of the link keep a matching share.
                            if (dtItem.LinkedDTCItemID > 0)
                            {
                                var dtlowItems = db.DTCItem.Find(dtItem.LinkedDTCItemID);
                                var cllowItems = db.CalculationItem.Find(dtlowItems.CalculationItemID);
                                var davlowgItems = db.DAVC_Item.Find(cllowItems.DAVC_ItemID);
                                var ocblowItem = db.DTCOpeningBalance.FirstOrDefault(rr => cllowItems.CalculationItemID == rr.CalculationItemID);
                                var currentrowItem = dtlowItems.OpeningCA;
                                var linkdowItem = new DTCItem();
                                if (currentrowItem > 0)
                                {
                                    // The linked side loses the same amount, minusVal, as the
                                    // source side. A non-positive linked CA falls back to a full
                                    // copy of the source item.
                                    linkdowItem.OpeningCA = currentrowItem - minusVal;
                                }
                                else
                                {
                                    linkdowItem = mapper.Map<DTCItem>(Clone<DTCItem>(dtItem));
                                }
                                var linkedItem = mapper.Map<DTCItem>(Clone<DTCItem>(dtItem));
                                if (linkedItem != null)
                                {
                                    var davittAdc = new DAVC_Item();
                                    if (davlowgItems != null)
                                    {
                                        davittAdc = mapper.Map<DAVC_Item>(Clone<DAVC_Item>(davlowgItems));
                                    }
                                    using (IRenveFenDbContext dbc = new RenveFenDbContext())
                                    {
                                        dbc.DAVC_Item.Add(davittAdc);
                                        dbc.SaveChanges();
                                        davittAdc = dbc.DAVC_Item.FirstOrDefault(x => x.ID == davittAdc.ID);
                                    }

                                    long savedCalculationItemID = 0;
                                    var newItem = new CalculationItem();
                                    if (cllowItems != null)
                                    {
                                        // The new item's key is set to the linked item's deferred
                                        // tax ID and it is placed in calculation group 23. After
                                        // the mapping and insert below, savedCalculationItemID holds whatever key
                                        // the saved entity carries.
                                        newItem = new CalculationItem
                                        {
                                            CalculationItemID = dtlowItems.DTCItemID,
                                            CalculationGroupID = 23,
                                            DisplayText = dtItem.DisplayText,
                                            LinkedCalculationItemID = null,
                                            Sequence = cllowItems.Sequence + 1,
                                            DAVC_ItemID = davittAdc.ID,
                                            ForTemplate = true,
                                            CreatedByUserID = lockInfo.UserID,
                                            DateCreated = DateTime.Now,
                                            ModifiedByUserID = lockInfo.UserID,
                                            DateModified = DateTime.Now,
                                        };
                                    }
                                    else
                                    {
                                        // When the linked calculation item is missing, the source
                                        // item's ID and the original calculation item's sequence
                                        // are used instead.
                                        newItem = new CalculationItem
                                        {
                                            CalculationItemID = dtItem.DTCItemID,
                                            CalculationGroupID = 23,
                                            DisplayText = dtItem.DisplayText,
                                            LinkedCalculationItemID = null,
                                            Sequence = calcItem.Sequence,
                                            DAVC_ItemID = davittAdc.ID,
                                            ForTemplate = true,
                                            CreatedByUserID = lockInfo.UserID,
                                            DateCreated = DateTime.Now,
                                            ModifiedByUserID = lockInfo.UserID,
                                            DateModified = DateTime.Now,
                                        };
                                    }

                                    newItem = mapper.Map<CalculationItem>(Clone<CalculationItem>(newItem));
                                    using (IRenveFenDbContext dbc = new RenveFenDbContext())
                                    {
                                        dbc.CalculationItem.Add(newItem);
                                        dbc.SaveChanges();
                                        var calculationItems = newItem;
                                        savedCalculationItemID = calculationItems.CalculationItemID;
                                    }
                                    linkedItem.CalculationItemID = savedCalculationItemID;
                                    linkedItem.DTCItemID = 0;
                                    linkedItem.ModifiedByUserID = lockInfo.UserID;
                                    linkedItem.DateModified = DateTime.Now;
                                    linkedItem.OpeningCA = linkdowItem.OpeningCA;
                                    // These positions are worked out from the cloned item's old
                                    // rates before the common rates replace them.
                                    linkedItem.OpeningCurrDeferredTaxPosition = ((linkedItem.CYTaxRate == null ? 0 : linkedItem.CYTaxRate) * linkedItem.OpeningCA) / 100;
                                    linkedItem.OpeningPriorDeferredTaxPosition = ((linkedItem.LYTaxRate == null ? 0 : linkedItem.LYTaxRate) * linkedItem.OpeningTB) / 100;
                                    linkedItem.CYTaxRate = commonRates.FirstOrDefault().CYRate;
                                    linkedItem.LYTaxRate = commonRates.FirstOrDefault().LYRate;
                                    linkedItem.IsDeferredTax = false;
                                    linkedItem.IsCurrentTax = false;
                                    // The new linked item points at the same linked deferred tax
                                    // item as the source, so it joins that item's group of links.
                                    linkedItem.LinkedDTCItemID = dtlowItems.DTCItemID;
                                    if (rate == 0)
                                    {
                                        linkedItem.IsCurrentTax = true;
                                        linkedItem.IsDeferredTax = false;
                                    }
                                    else
                                    {
                                        linkedItem.IsCurrentTax = false;
                                        linkedItem.IsDeferredTax = true;
                                    }

                                    // The new linked item is saved only when the linked
                                    // calculation item has an opening balance. Its siblings
                                    // sharing the same link are upserted along with it.
                                    if (ocblowItem != null)
                                    {
                                        var comp = db.DTCItem.Where(n => n.LinkedDTCItemID == dtItem.LinkedDTCItemID).ToList();
                                        comp.Add(linkedItem);
                                        db.DbSet<DTCItem>().AddOrUpdate(comp.ToArray());
                                        await db.SaveChangesAsync();
                                        
                                        DTCOpeningBalance newOCB = new DTCOpeningBalance
                                        {
                                            CalculationItemID = savedCalculationItemID,
                                            CreatedByUserID = lockInfo.UserID,
                                            Code = ocblowItem.Code,
                                            DateCreated = DateTime.Now,
                                            DateModified = DateTime.Now,
                                            Description = ocblowItem.Description,
                                            ModifiedByUserID = lockInfo.UserID,
                                            OpeningTD = ocblowItem.OpeningTD,
                                            ID = 0,

                                        };

                                        if (linkedItem.LinkedDTCItemID != 0)
                                        {
                                            // The opening balance copy is added to db, so this
                                            // save inserts it. Errors are only written to the log.
                                            var check2 = mapper.Map<DTCOpeningBalance>(Clone<DTCOpeningBalance>(newOCB));
                                            db.DTCOpeningBalance.Add(check2);

                                            try
                                            {
                                                await db.SaveChangesAsync();
                                            }
                                            catch (Exception ex)
                                            {
                                                Logs("Error" + ex);
                                            }
                                        }
                                    }

                                    // Both change flags are set on the tracked header, but they
                                    // are written only if a later save on db runs.
                                    calcHeader.HasChangedSinceTransfer = true;
                                    calcHeader.HasChangedSinceCalculation = true;

                                    // This call uses the nine-argument overload and passes the
                                    // calculation item ID. Each pass overwrites xml, so only the
                                    // last one is returned.
                                    xml = await GetStatusChangeXML(db, calcHeaderID, itemID, openingCA, openingTB, rate, null, lockInfo, roles);
                                    Debug.WriteLine(xml);
                                }
                            }
                            
                        }
                    }

                }

                // Return
                return await Task.FromResult<string>(xml);
            }
            catch (Exception ex)
            {
                logger.MethodTrace(technicalMethod, executingMethod, null, TraceType.Exception, parameters, ex);
                string errorMessage = "Error " + DateTime.Now;
                // A database update failure that wraps a SqlException is logged with the SQL error
                // details. Any other failure is logged with the full exception text. Either way,
                // the exception is rethrown.
                if (ex is DbUpdateException dbUpdateException && dbUpdateException.InnerException is SqlException sqlException)
                {
                    errorMessage = "Database Error: " + sqlException.Message + "\n";
                    errorMessage += GetSqlErrorDetails(sqlException);
                }
                else
                {
                    errorMessage += "\n" + ex;
                }
                Logs("Error" + errorMessage);
                // "throw ex" resets the stack trace to this frame. The traced exception above
                // keeps the original.
                throw ex;
            }
            finally
            {
                if (logger.IsDebugEnabled)
                {
                    logger.MethodTrace(technicalMethod, executingMethod, null, TraceType.MethodEnd, parameters, null, (Stopwatch.GetTimestamp() - startTicks) * 1000 / Stopwatch.Frequency);
                }
            }
        }
#endif

#if OTHER_VERSION // the copy built is DTCLogic.CreateDTMappingXML.cs
        /// <summary>
        /// Creates the dt mapping XML.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="taxPeriodID">The tax period identifier.</param>
        /// <param name="lockInfo">The lock information.</param>
        /// <returns></returns>
        internal static async Task<GridResult> CreateDTMappingXML(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo, string[] roles)
        {
            MethodBase technicalMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            MethodBase executingMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            long startTicks = Stopwatch.GetTimestamp();
            var parameters = new Dictionary<string, object>()
            {
                { "db", db },
                { "taxPeriodID", taxPeriodID },
                { "lockInfo", lockInfo },
                { "roles", roles },
            };
            try
            {
                GridResult result = new GridResult();
                result.Data = await GetDTMappingXML(db, taxPeriodID, lockInfo, roles);

                // Return
                return await Task.FromResult<GridResult>(result);
            }
            catch (Exception ex)
            {
                logger.MethodTrace(technicalMethod, executingMethod, null, TraceType.Exception, parameters, ex);
                throw ex;
            }
            finally
            {
                if (logger.IsDebugEnabled)
                {
                    logger.MethodTrace(technicalMethod, executingMethod, null, TraceType.MethodEnd, parameters, null, (Stopwatch.GetTimestamp() - startTicks) * 1000 / Stopwatch.Frequency);
                }
            }
        }
#endif

#if OTHER_VERSION // the copy built is DTCLogic.GetGridXml.cs
        /// <summary>
        /// Gets the dt mapping XML.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="taxPeriodID">The tax period identifier.</param>
        /// <param name="lockInfo">The lock information.</param>
        /// <returns></returns>
        public static async Task<string> GetDTMappingXML(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo, string[] roles)
        {
            MethodBase technicalMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            MethodBase executingMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            long startTicks = Stopwatch.GetTimestamp();
            var parameters = new Dictionary<string, object>()
            {
                { "db", db },
                { "taxPeriodID", taxPeriodID },
                { "lockInfo", lockInfo },
                { "roles", roles },
            };
            try
            {
                string xml = null;
                // The count that CreateTables returns through its out parameter is thrown away.
                XmlList tables = CreateTables(db, taxPeriodID, out int _, false, lockInfo, roles);
                if (tables.ErrorMessage != null)
                {
                    // Any error that CreateTables reports is turned into an exception, so callers
                    // never receive partial XML.
                    throw new Exception(tables.ErrorMessage);
                }

                // Each table document is fixed up on its own thread. This relies on no two tables
                // sharing an XmlDocument.
                Parallel.ForEach(tables, xd =>
                {
                    FixNullStrings(xd.DocumentElement);
                    FixNullStrings(xd.DocumentElement);
                });

                xml = tables.OuterXml;

                // Return
                return await Task.FromResult<string>(xml);
            }
            catch (Exception ex)
            {
                logger.MethodTrace(technicalMethod, executingMethod, null, TraceType.Exception, parameters, ex);
                throw ex;
            }
            finally
            {
                if (logger.IsDebugEnabled)
                {
                    logger.MethodTrace(technicalMethod, executingMethod, null, TraceType.MethodEnd, parameters, null, (Stopwatch.GetTimestamp() - startTicks) * 1000 / Stopwatch.Frequency);
                }
            }
        }
#endif
        
#if OTHER_VERSION // the copy built is DTCLogic.GetGridXml.cs; this one is of another model: DTCItem.CalculationHeaderID/DateDeleted/LinkedDTCItem, LockInfo.TaxPeriodID/CompanyID, GridResult.Data, db.CalculationHeader/DbSet/TaxGroup, XmlList.AddNode exist nowhere
        /// <summary>
        /// Gets the dt XML.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="taxPeriodId">The tax period identifier.</param>
        /// <param name="forceRecalculate">if set to <c>true</c> [force recalculate].</param>
        /// <param name="showFunctionalCurrency">if set to <c>true</c> [show functional currency].</param>
        /// <param name="lockInfo">The lock information.</param>
        /// <returns></returns>
        public static async Task<string> GetDTXML(IRenveFenDbContext db, int taxPeriodId, bool forceRecalculate, bool showFunctionalCurrency, LockInfo lockInfo, string[] roles)
        {
            MethodBase technicalMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            MethodBase executingMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            long startTicks = Stopwatch.GetTimestamp();
            var parameters = new Dictionary<string, object>()
            {
                { "db", db },
                { "taxPeriodId", taxPeriodId },
                { "forceRecalculate", forceRecalculate },
                { "showFunctionalCurrency", showFunctionalCurrency },
                { "lockInfo", lockInfo },
                { "roles", roles },
            };
            try
            {
                // Declarations
                string xml = null;

                // The config check asks whether any rule for the DTCItem ClosingJournalValue
                // column is switched on. If one is, the data is recalculated even when
                // forceRecalculate is false.
                int recalculationResult;
                //Calculation config
                bool calculate = CalculationLogic.ApplyConfigRules(db, taxPeriodId, lockInfo.CompanyID)
                    .Where(x => x.BaseTableName == "DTCItem" &&
                    x.Column == "ClosingJournalValue" && x.Value)
                    .Any();

                if (calculate || forceRecalculate)
                {
                    // Recalc DT Items
                    recalculationResult = await CalculationLogic.RecalculateDT(db, taxPeriodId, lockInfo, "DTC", roles);

                    // A negative result means the user is not allowed to calculate, and zero means
                    // the calculation failed. Either case throws before any XML is built.
                    if (recalculationResult < 0)
                    {
                        //User not allowed to calculate
                        throw new Exception("You are not authorized to calculate.");
                    }
                    else if (recalculationResult == 0)
                    {
                        //Calculation failed. Probably no template
                        throw new Exception("Calculation failed. Default journal not set in calculation output.");
                    }

                }

                // This call takes five arguments, so it goes to the overload that builds the XML
                // without recalculating.
                xml = await GetDTXML(db, taxPeriodId, showFunctionalCurrency, lockInfo, roles);

                // Return
                return await Task.FromResult<string>(xml);
            }
            catch (Exception ex)
            {
                logger.MethodTrace(technicalMethod, executingMethod, null, TraceType.Exception, parameters, ex);
                throw ex;
            }
            finally
            {
                if (logger.IsDebugEnabled)
                {
                    logger.MethodTrace(technicalMethod, executingMethod, null, TraceType.MethodEnd, parameters, null, (Stopwatch.GetTimestamp() - startTicks) * 1000 / Stopwatch.Frequency);
                }
            }
        }
#endif

#if OTHER_VERSION // the copy built is DTCLogic.CreateLinkXML.cs
        /// <summary>
        /// Creates the link XML.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="calcHeaderId">The calculation header identifier.</param>
        /// <param name="calculationGroupId">The calculation group identifier.</param>
        /// <returns></returns>
        internal static async Task<XmlList> CreateLinkXML(IRenveFenDbContext db, int calcHeaderId, int calculationGroupId)
        {
            MethodBase technicalMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            MethodBase executingMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            long startTicks = Stopwatch.GetTimestamp();
            var parameters = new Dictionary<string, object>()
            {
                { "db", db },
                { "calcHeaderId", calcHeaderId },
                { "calculationGroupId", calculationGroupId },
            };
            try
            {

                XmlList nodes = new XmlList();

                //Linkable items must be on the same tab and have the same bucket/group. Only the sub-total can be on another tab
                List<int?> taxGroups = db.TaxGroup.Where(x => x.NoCompany == true).Select(i => (int?)i.CalculationGroupID).ToList();
                var items = db.CalculationItem.Where(x => x.CalculationHeaderID == calcHeaderId && x.CalculationGroupID == calculationGroupId).OrderBy(e => e.Sequence).ToList();
                // Only top-level items of the group, those with no linked calculation item, can be
                // a link target for sub-totals.
                var itemsLinked = items.Where(x => x.LinkedCalculationItemID == null).Select(i => (long?)i.CalculationItemID).ToList();

                // An item is offered if it is in the requested group and is not both a no-company
                // group item and a top-level item. Items from no-company groups are also offered
                // when they link to a top-level item of this group. This is how sub-totals from
                // another tab get in.
                var calItems = db.CalculationItem
                        .Where(x => x.CalculationHeaderID == calcHeaderId &&
                        (
                        (
                        !(taxGroups.Contains(x.CalculationGroupID) && itemsLinked.Contains(x.CalculationItemID))
                        && x.CalculationGroupID == calculationGroupId
                        )
                        || (
                        taxGroups.Contains(x.CalculationGroupID) && itemsLinked.Contains(x.LinkedCalculationItemID)
                        )
                        ))
                        .ToArray();

                foreach (var i in calItems)
                {
                    XmlNode outerNode = nodes.AddNode();
                    // noCompany tells the client whether the option comes from a no-company tax
                    // group.
                    outerNode.Attributes.Append(nodes.TaxPeriod.CreateAttributeWithValue("noCompany", taxGroups.Contains(i.CalculationGroupID).ToString()));
                    outerNode.Attributes.Append(nodes.TaxPeriod.CreateAttributeWithValue("name", i.DisplayText));
                    outerNode.Attributes.Append(nodes.TaxPeriod.CreateAttributeWithValue("value", i.CalculationItemID.ToString()));
                }

                // Return
                return await Task.FromResult<XmlList>(nodes);
            }
            catch (Exception ex)
            {
                logger.MethodTrace(technicalMethod, executingMethod, null, TraceType.Exception, parameters, ex);
                throw ex;
            }
            finally
            {
                if (logger.IsDebugEnabled)
                {
                    logger.MethodTrace(technicalMethod, executingMethod, null, TraceType.MethodEnd, parameters, null, (Stopwatch.GetTimestamp() - startTicks) * 1000 / Stopwatch.Frequency);
                }
            }
        }
#endif

#if OTHER_VERSION // the copy built is DTCLogic.GetGridXml.cs
        /// <summary>
        /// Gets the link XML.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="calcHeaderId">The calculation header identifier.</param>
        /// <param name="calculationGroupId">The calculation group identifier.</param>
        /// <returns></returns>
        public static async Task<string> GetLinkXML(IRenveFenDbContext db, int calcHeaderId, int calculationGroupId)
        {
            MethodBase technicalMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            MethodBase executingMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            long startTicks = Stopwatch.GetTimestamp();
            var parameters = new Dictionary<string, object>()
            {
                { "db", db },
                { "calcHeaderId", calcHeaderId },
                { "calculationGroupId", calculationGroupId },
            };
            try
            {
                string xml = null;

                xml = (await CreateLinkXML(db, calcHeaderId, calculationGroupId)).OuterXml;

                // Return
                return await Task.FromResult<string>(xml);
            }
            catch (Exception ex)
            {
                logger.MethodTrace(technicalMethod, executingMethod, null, TraceType.Exception, parameters, ex);
                throw ex;
            }
            finally
            {
                if (logger.IsDebugEnabled)
                {
                    logger.MethodTrace(technicalMethod, executingMethod, null, TraceType.MethodEnd, parameters, null, (Stopwatch.GetTimestamp() - startTicks) * 1000 / Stopwatch.Frequency);
                }
            }
        }
#endif

#if OTHER_VERSION // the copy built is DTCLogic.GetGridXml.cs; this one is of another model: DTCItem.CalculationHeaderID/DateDeleted/LinkedDTCItem, LockInfo.TaxPeriodID/CompanyID, GridResult.Data, db.CalculationHeader/DbSet/TaxGroup, XmlList.AddNode exist nowhere
        /// <summary>
        /// Creates the dt XML.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="taxPeriodId">The tax period identifier.</param>
        /// <param name="showFunctionalCurrency">if set to <c>true</c> [show functional currency].</param>
        /// <param name="lockInfo">The lock information.</param>
        /// <returns></returns>
        internal static async Task<GridResult> CreateDTXML(IRenveFenDbContext db, int taxPeriodId, bool showFunctionalCurrency, LockInfo lockInfo, string[] roles)
        {
            MethodBase technicalMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            MethodBase executingMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            long startTicks = Stopwatch.GetTimestamp();
            var parameters = new Dictionary<string, object>()
            {
                { "db", db },
                { "taxPeriodId", taxPeriodId },
                { "showFunctionalCurrency", showFunctionalCurrency },
                { "lockInfo", lockInfo },
                { "roles", roles },
            };
            try
            {
                // The period and header are loaded but not used. The grid is built for the
                // taxPeriodId argument, not for the lock's period.
                TaxPeriod taxPeriod = db.TaxPeriod.Find(lockInfo.TaxPeriodID);
                var calcHeader = db.CalculationHeader.Find(taxPeriod.ID);
                GridResult result = new GridResult();
                // forceRecalculate is false, so recalculation happens only when a config rule asks
                // for it.
                result.Data = await GetDTXML(db, taxPeriodId, false, showFunctionalCurrency, lockInfo, roles);
                return await Task.FromResult<GridResult>(result);
            }
            catch (Exception ex)
            {
                logger.MethodTrace(technicalMethod, executingMethod, null, TraceType.Exception, parameters, ex);
                throw ex;
            }
            finally
            {
                if (logger.IsDebugEnabled)
                {
                    logger.MethodTrace(technicalMethod, executingMethod, null, TraceType.MethodEnd, parameters, null, (Stopwatch.GetTimestamp() - startTicks) * 1000 / Stopwatch.Frequency);
                }
            }
        }
#endif

        /// <summary>
        /// All methods here share one logger. The end of each call, with its time in milliseconds,
        /// is traced only when debug logging is on.
        /// </summary>
#if OTHER_VERSION // the field built is in DTCLogic.Logger.cs
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(DTCLogic));
#endif

    }
}
