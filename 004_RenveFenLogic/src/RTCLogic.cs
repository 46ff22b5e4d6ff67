using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using RenveFen.Framework;
using RenveFen.Data;
using RenveFen.Framework.Model.Entities;
using System.Data.SqlClient;
using RenveFen.Framework.Model;
using RenveFen.Utilities;
using System.Reflection;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
using RTCHeader = RenveFen.Framework.Model.Entities.RTCHeader;

namespace RenveFen.Logic
{
    /// <summary>
    /// Provides logic for RTC operations .
    /// </summary>
    public static partial class RTCLogic
    {
        #region Methods
#if OTHER_VERSION // another copy of this member is built from RTCLogic.CellAndRefinedCreditUpdates.cs
        /// <summary>
        /// Updates a Column 8, Value cell in the grid.
        /// </summary>
        /// <param name="db">The RenveFenDbContext object.</param>
        /// <returns>True if success; false otherwise.</returns>
        public static async Task<bool> UpdateCellValue(
            IRenveFenDbContext db
            , List<XmlDataGridMultiplePaste> cellValues
            , LockInfo lockInfo)
        {
            // Anything added to select statement must also be added to update
            var itemIDs = cellValues.Select(c =>
                        c.CalculationItemID
                    ).ToList();
            var items = await db.RTCItem
                .Where(rtci =>
                    itemIDs.Contains(rtci.RTCItemID))
                .ToListAsync();

            var rtcTitles = new List<string>(new string[]
            {
                RTCLogic.RTCTitleItemValue
                , RTCLogic.RTCTitleCIC
                , RTCLogic.RTCTitleTRCCredMalaysia
            });

            return await Task.Run(() =>
            {
                foreach (var cellValue in cellValues)
                {
                    var item = items.Where(rtci => rtci.RTCItemID == cellValue.CalculationItemID).Single();
                    if (rtcTitles.Contains(item.Title))
                    {
                        var newValue = Convert.ToDecimal(cellValue.NewValue);
                        UpdateCellValuePassthrough(db, item, newValue, lockInfo);
                    }
                }
                return true;
            });
        }
#endif

        private static void UpdateCellValuePassthrough(
            IRenveFenDbContext db
            , RTCItem item
            , decimal newValue
            , LockInfo lockInfo)
        {
            if (newValue == item.CalculationValue)
            {
                // Value unchanged ignore
                return;
            }
            // Log change
            LogLogic.LogChange(
                db.TransactionID
                , item.RTCItemID
                , lockInfo.UserID
                , item
                , i => { i.CalculationValue = newValue; }
            );
        }

#if OTHER_VERSION // another copy of this member is built from RTCLogic.CellAndRefinedCreditUpdates.cs
        /// <summary>
        /// Updates the Credit Transfer cell in the grid.
        /// </summary>
        /// <param name="db">The RenveFenDbContext object.</param>
        /// <returns>True if success; false otherwise.</returns>
        public static async Task<bool> UpdateTransitionalCreditRefined
            (IRenveFenDbContext db
            , List<XmlDataGridMultiplePaste> cellValues
            , LockInfo lockInfo)
        {
            // There should never be multiple headers for the same tax period, but if there are just
            // get the last one, and that's why First() is used.
            if (new SqlParameter("@taxPeriodID", cellValues.First().TaxPeriodID).TryInputParam(out SqlParameter taxPeriodIDParam) == false)
            {
                var ex = new ParameterException("UpdateTransitionalCreditRDABalanceRefined query failed on @taxPeriodID param.");
                db.TransactionRequestResult.InternalComments +=
                ToolMethods.BuildExceptionMessage(
                    ex,
                    new List<string> {
                    ToolMethods.BuildParameterStringMessage("@taxPeriodID", cellValues.First().TaxPeriodID)
                    },
                    new List<string> {
                    }
                    );
                throw ex;
            }

            var rtcHeaders = await db.RTCHeader
                .SqlQueryEx("QueryAllForTaxPeriod", false, taxPeriodIDParam)
                .OrderBy(rtch => rtch.RTCHeaderID)
                .ToListAsync();
            if (rtcHeaders.Count <= 0)
            {
                var ex = new ParameterException("Failed to get RTC header champion (Manufacturer).");
                db.TransactionRequestResult.InternalComments += ToolMethods.BuildExceptionMessage(ex);
                throw ex;
            }
            var rtcHeader = rtcHeaders[0];


            return await Task.Run(() =>
            {
                var newValue = Convert.ToDecimal(cellValues.First().NewValue);
                return UpdateTransitionalCreditRefinedPassthrough(db, rtcHeader, newValue, lockInfo);
            });
        }
#endif

        private static bool UpdateTransitionalCreditRefinedPassthrough
            (IRenveFenDbContext db
            , RTCHeader rtcHeader
            , decimal newValue
            , LockInfo lockInfo)
        {
            if (((ModifiedFieldsBaseObject)rtcHeader).CreatedByUserID == 0)
            {
                // Header has not been added yet
                return false;
            }

            if (newValue == rtcHeader.TransitionalCreditRefined)
            {
                // Value unchanged ignore
                return true;
            }

            // Log change
            LogLogic.LogChange(
                db.TransactionID
                , rtcHeader.RTCHeaderID
                , lockInfo.UserID
                , rtcHeader
                , r => { r.TransitionalCreditRefined = newValue; });

            return true;
        }

#if OTHER_VERSION // another copy of this member is built from RTCLogic.UnrefinedCreditAndDetach.cs
        /// <summary>
        /// Updates the Credit Transfer cell in the grid.
        /// </summary>
        /// <param name="db">The RenveFenDbContext object.</param>
        /// <returns>True if success; false otherwise.</returns>
        public static async Task<bool> UpdateTransitionalCreditUnrefined
            (IRenveFenDbContext db
            , List<XmlDataGridMultiplePaste> cellValues
            , LockInfo lockInfo)
        {
            // There should never be multiple headers for the same tax period, but if there are just
            // get the last one, and that's why First() is used.
            if (new SqlParameter("@taxPeriodID", cellValues.First().TaxPeriodID).TryInputParam(out SqlParameter taxPeriodIDParam) == false)
            {
                var ex = new ParameterException("UpdateTransitionalCreditRDABalanceUnrefined query failed on @taxPeriodID param.");
                db.TransactionRequestResult.InternalComments +=
                ToolMethods.BuildExceptionMessage(
                    ex,
                    new List<string> {
                    ToolMethods.BuildParameterStringMessage("@taxPeriodID", cellValues.First().TaxPeriodID)
                    },
                    new List<string> {
                    }
                    );
                throw ex;
            }
            var rtcHeaders = await db.RTCHeader
                .SqlQueryEx("QueryAllForTaxPeriod", false, taxPeriodIDParam)
                .OrderBy(rtch => rtch.RTCHeaderID)
                .ToListAsync();
            if (rtcHeaders.Count <= 0)
            {
                var ex = new ParameterException("Failed to get RTC header champion (Manufacturer).");
                db.TransactionRequestResult.InternalComments += ToolMethods.BuildExceptionMessage(ex);
                throw ex;
            }
            var rtcHeader = rtcHeaders[0];


            return await Task.Run(() =>
            {
                var newValue = Convert.ToDecimal(cellValues.First().NewValue);
                return UpdateTransitionalCreditUnrefinedPassthrough(db, rtcHeader, newValue, lockInfo);
            });
        }
#endif

        private static bool UpdateTransitionalCreditUnrefinedPassthrough
            (IRenveFenDbContext db
            , RTCHeader rtcHeader
            , decimal newValue
            , LockInfo lockInfo)
        {
            if (((ModifiedFieldsBaseObject)rtcHeader).CreatedByUserID == 0)
            {
                // Header has not been added yet
                return false;
            }

            if (newValue == rtcHeader.TransitionalCreditUnrefined)
            {
                // Value unchanged ignore
                return true;
            }

            // Log change
            LogLogic.LogChange(
                db.TransactionID
                , rtcHeader.RTCHeaderID
                , lockInfo.UserID
                , rtcHeader
                , r => { r.TransitionalCreditUnrefined = newValue; }
            );

            return true;
        }

#if OTHER_VERSION // the copy built is RTCLogic.UpdateCalculationGroup.cs (this one is another program: SqlQueryEx, ToolMethods, db.TransactionRequestResult declared nowhere)
        /// <summary>
        /// Updates a Calculation column only.
        /// </summary>
        /// <param name="db">The RenveFenDbContext object.</param>
        public static async Task UpdateCalculationGroup
            (IRenveFenDbContext db
            , List<XmlDataGridMultiplePaste> cellValues
            , LockInfo lockInfo)
        {
            // There should never be multiple headers for the same tax period, but if there
            // are just get the last one, and that's why First() is used.
            if (new SqlParameter("@taxPeriodID", cellValues.First().TaxPeriodID).TryInputParam(out SqlParameter taxPeriodIDParam) == false)
            {
                var ex = new ParameterException("UpdateCalculationGroup query failed on @taxPeriodID param.");
                db.TransactionRequestResult.InternalComments +=
                    ToolMethods.BuildExceptionMessage(
                        ex,
                        new List<string> {
                            ToolMethods.BuildParameterStringMessage("@taxPeriodID", cellValues.First().TaxPeriodID)
                        },
                        new List<string> {
                        }
                    );
                throw ex;
            }
            var rtcHeaders = await db.RTCHeader.SqlQueryEx("QueryAllForTaxPeriod", false, taxPeriodIDParam)
                .OrderBy(rtch => rtch.RTCHeaderID).ToListAsync();
            if (rtcHeaders.Count <= 0)
            {
                var ex = new Exception("Failed to get RTC header champion (Manufacturer).");
                db.TransactionRequestResult.InternalComments += ToolMethods.BuildExceptionMessage(ex);
                throw ex;
            }
            var rtcHeader = rtcHeaders[0];

            await Task.Run(() =>
            {
                //For each RTC Item that was not a Total or a Grand Total, check the New and Old CIC value and changed in the database    
                // For incomes, they are not saved with the rest of the data. Therefore the variance, used to saved in database, need to calculate on the server side.
                var rtcTitles = new List<string>(
                    new string[] {
                        RTCLogic.RTCTitleCIC,
                        RTCLogic.RTCTitleTRCCredMalaysia,
                    });
                foreach (var cellValue in cellValues.Where(v =>
                            rtcTitles.Contains(v.CalculationTitle)))
                {
                    if (rtcHeader.IsConfirmedFinal == true) { continue; }
                    var throughput = ToolMethods.NullableDecimalEqual(cellValue.NewValue, null) ? 0 : Convert.ToDecimal(cellValue.NewValue);
                    if (!ToolMethods.NullableDecimalEqual(cellValue.NewValue, cellValue.OldValue))
                    {
                        switch (cellValue.CalculationTitle)
                        {
                            case RTCTitleCIC:
                                {
                                    var royaltiesCICSplit = GetRoyaltyCICSplit(db.CompanyIncomeCategory.Where(cic => cic.TaxableIncome == true).ToList<CompanyIncomeCategory>());
                                    foreach (var kvp in royaltiesCICSplit)
                                    {
                                        var categoryIDs = kvp.Value.Select(v => v.CompanyIncomeCategoryID);
                                        var rtcCICs = db.CalculationItem.Where(v => categoryIDs.Contains(v.InputCompanyIncomeCategoryID) && v.RTCHeaderID == rtcHeader.RTCHeaderID).ToList();
                                        foreach (var cic in rtcCICs)
                                        {
                                            var calculationItemID = cic.RTCItemID;
                                            if (cic != null)
                                            {
                                                cic.CalculationValue = throughput;
                                                // Log change
                                                LogLogic.LogChange(
                                                    db.TransactionID
                                                    , cic.RTCItemID
                                                    , lockInfo.UserID
                                                    , cic
                                                    , i =>
                                                    {
                                                        i.CalculationValue = throughput;
                                                    }
                                                );
                                            }
                                            else
                                            {
                                                Exception ex = new Exception("CalculationItem is null [calculationItemID=" + calculationItemID + "]");
                                                db.TransactionRequestResult.InternalComments += ToolMethods.BuildExceptionMessage(ex);
                                                throw ex;
                                            }
                                        }
                                    }
                                    break;
                                }
                            case RTCTitleTRCCredMalaysia:
                                {
                                    var rtcCICs = db.CalculationItem.Where(v => v.InputCompanyIncomeCategoryID == null && v.RTCHeaderID == rtcHeader.RTCHeaderID).ToList();
                                    foreach (var cic in rtcCICs)
                                    {
                                        cic.CalculationValue = throughput;
                                        // Log change
                                        LogLogic.LogChange(
                                            db.TransactionID
                                            , cic.RTCItemID
                                            , lockInfo.UserID
                                            , cic
                                            , i =>
                                            {
                                                i.CalculationValue = throughput;
                                            }
                                        );
                                    }
                                    break;
                                }
                        }

                    }
                }
            });
        }
#endif

#if OTHER_VERSION // another version (CalculationItem.RTCItemID, LogDeletedDependency exist nowhere); the copy built is RTCLogic.UnrefinedCreditAndDetach.cs
        /// <summary>
        /// Removes the calculation item from the data model.
        /// </summary>
        /// <param name="db">The RenveFenDbContext object.</param>
        /// <param name="rtcHeaderID">The id of the rtc header.</param>
        /// <param name="calculationItemID">The int id of the CalculationItem.</param>
        /// <param name="lockInfo">The LockInfo object.</param>
        private static async Task<long> _detachCalculationItem(IRenveFenDbContext db, int rtcHeaderID,
            long calculationItemID, LockInfo lockInfo)
        {
            var sourceOff = await db.CalculationItem.Where(ci => ci.RTCItemID == calculationItemID).SingleOrDefaultAsync() as CalculationItem;

            // We need to save the related categories before we delete the item, because
            // we lose all the data on it afterwards.
            CompanyIncomeCategory inputCompanyIncomeCategory = new CompanyIncomeCategory();
            IncomeCategory inputIncomeCategory = new IncomeCategory();
            if (sourceOff.InputCompanyIncomeCategory != null)
            {
                inputCompanyIncomeCategory = sourceOff.InputCompanyIncomeCategory;
            }
            if (sourceOff.InputIncomeCategory != null)
            {
                inputIncomeCategory = sourceOff.InputIncomeCategory;
            }

            // Log first
            LogLogic.LogDelete(
                db.TransactionID
                , sourceOff.RTCItemID
                , lockInfo.UserID
                , sourceOff
            );

            // Do the delete
            db.CalculationItem.Remove(sourceOff);
            await db.SaveChangesAsync();

            // Log related item IDs
            LogDeletedDependency(
                db
                , "InputCompanyIncomeCategoryID"
                , inputCompanyIncomeCategory == null ? null : inputCompanyIncomeCategory
                , inputCompanyIncomeCategory == null ? (long?)null : sourceOff.RTCItemID
                , sourceOff.RTCItemID
                , lockInfo
            );

            LogDeletedDependency(
                db
                , "InputIncomeCategoryID"
                , inputIncomeCategory == null ? null : inputIncomeCategory
                , inputIncomeCategory == null ? (long?)null : sourceOff.RTCItemID
                , sourceOff.RTCItemID
                , lockInfo
            );

            return sourceOff.RTCItemID;
        }
#endif


#if OTHER_VERSION // another copy of this member is built from RTCLogic.CellAndRefinedCreditUpdates.cs
        /// <summary>
        /// Removes the selected calculation item from the data model in the edit section.
        /// </summary>
        /// <param name="db">The RenveFenDbContext object.</param>
        /// <returns>A list of strings to indicate whether or not this method was successful.</returns>
        public static async Task<List<string>> UpdateCalculationItem(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues,
            LockInfo lockInfo)
        {
            // There should never be multiple headers for the same tax period, but if there are just
            // get the last one, and that's why First() is used.
            if (new SqlParameter("@taxPeriodID", cellValues.First().TaxPeriodID).TryInputParam(out SqlParameter taxPeriodIDParam) == false)
            {
                var ex = new ParameterException("UpdateCalculationGroup query failed on @taxPeriodID param.");
                db.TransactionRequestResult.InternalComments +=
                    ToolMethods.BuildExceptionMessage(
                        ex,
                        new List<string> {
                            ToolMethods.BuildParameterStringMessage("@taxPeriodID", cellValues.First().TaxPeriodID)
                        },
                        new List<string> {
                        }
                    );
                throw ex;
            }
            var rtcHeaders = await db.RTCHeader.SqlQueryEx("QueryAllForTaxPeriod", false, taxPeriodIDParam)
                .OrderBy(rtch => rtch.RTCHeaderID).ToListAsync();
            if (rtcHeaders.Count <= 0)
            {
                var ex = new Exception("Failed to get RTC header champion (Manufacturer).");
                db.TransactionRequestResult.InternalComments += ToolMethods.BuildExceptionMessage(ex);
                throw ex;
            }
            var rtcHeader = rtcHeaders[0];

            return await Task.Run(async () =>
            {
                var currentTaxPeriodID = cellValues.First().TaxPeriodID;
                var currentTaxPeriod = await db.TaxPeriod.Where(tp => tp.TaxPeriodID == currentTaxPeriodID).SingleAsync();
                var deletedItems = new List<string>();
                var resultItemIDs = new List<string>();

                foreach (var cellValue in cellValues)
                {
                    //ClearResult cleared the value to "" string, if it's "" here we are deleting that CI
                    if (cellValue.NewValue != null && cellValue.NewValue != "")
                    {
                        var calculationItemID = cellValue.CalculationItemID;

                        // Get the calculation item
                        var calculationItem =
                            await db.CalculationItem
                            .SqlQuery("QuerySingleForClone"
                                , SqlParamFactory.Simple("rtcHeaderID", rtcHeader.RTCHeaderID)
                                , SqlParamFactory.Simple("calculationItemID", calculationItemID)
                            ).SingleAsync();

                        var attributeList = ToolMethods.GetPropertyList(cellValue.CalculationTitle);


                        //Update the new Clone's values
                        foreach (var key in cellValue.PropertyValues.Keys)
                        {
                            PropertyInfo propInfo = calculationItem.GetType().GetProperty(key);

                            //Typecast the Date property to a string
                            if (propInfo.PropertyType == typeof(System.DateTime?) && cellValue.PropertyValues[key] != null)
                            {
                                string str = cellValue.PropertyValues[key];
                                DateTime theDate;

                                if (str.Length == 8)
                                {
                                    DateTime.TryParseExact(str, "yyyyMMdd",
                                        System.Globalization.CultureInfo.InvariantCulture,
                                        System.Globalization.DateTimeStyles.None, out theDate);
                                    propInfo.SetValue(calculationItem,
                                        // For some reason, the DateTime is being created with hrs/mins/secs/etc
                                        // set with the current time. This uses the date part only.
                                        new DateTime(theDate.Year, theDate.Month, theDate.Day), null);
                                }
                                else
                                {
                                    throw new Exception("Issue parsing date string");
                                }
                            }
                            //"Special handling" code
                            else if (key.Contains("BackgroundColor"))
                            {
                                //Ignore Background Colors for +Add Calc Item's not using either Tariff Codes or Classification
                                if (cellValue.BooleanFlags.ContainsKey("UseTariffCode") && cellValue.BooleanFlags["UseTariffCode"] == true &&
                                    (cellValue.PropertyValues["Description"] == null || cellValue.PropertyValues["Description"] == ""))
                                {
                                    continue;
                                }
                                if (cellValue.BooleanFlags.ContainsKey("UseClassification") && cellValue.BooleanFlags["UseClassification"] == true &&
                                    (cellValue.PropertyValues["ClassificationCodeDesc"] == null || cellValue.PropertyValues["ClassificationCodeDesc"] == ""))
                                {
                                    continue;
                                }
                                //Special Handling for RTCItemBackgroundColor
                                if (key == "RTCItemBackgroundColor")
                                {
                                    calculationItem.RTCItemBackgroundColor = cellValue.PropertyValues[key];
                                }
                                //Special Handling for RTCInputBackgroundColor
                                else if (key == "RTCInputBackgroundColor")
                                {
                                    calculationItem.RTCInputBackgroundColor = cellValue.PropertyValues[key];
                                }
                            }
                            else if (propInfo.PropertyType == typeof(decimal?))
                            {
                                if (attributeList.Contains(ToolMethods.RTCAttribute.HideZero))
                                {
                                    //Save any 0 value as null if Hide Zero is checked on the column.
                                    calculationItem.GetType().GetProperty(key).SetValue(calculationItem,
                                        ToolMethods.GetNullDecimal(cellValue.PropertyValues[key]));
                                }
                                else
                                {
                                    //Otherwise save the value as normal
                                    calculationItem.GetType().GetProperty(key).SetValue(calculationItem,
                                        ToolMethods.ZeroIfNull(cellValue.PropertyValues[key]));
                                }
                            }
                            else
                            {
                                calculationItem.GetType().GetProperty(key).SetValue(calculationItem, cellValue.PropertyValues[key]);
                            }
                        }

                        //Update the TaxPeriodID. This is sometimes zero when we create a new entry. This fixes that.
                        calculationItem.TaxPeriodID = cellValue.TaxPeriodID;

                        //Update tariff code's description if it changed
                        if (cellValue.PropertyValues.ContainsKey("Description"))
                        {
                            if (calculationItem.TariffCodeID != null)
                            {
                                bool descriptionChanged = false;
                                var tariffCode = await db.TariffCode.Where(tc => tc.TariffCodeID == calculationItem.TariffCodeID && tc.EffectiveTaxPeriodID <= currentTaxPeriod.TaxPeriodID).LastOrDefaultAsync();
                                if (tariffCode.Description != cellValue.PropertyValues["Description"])
                                {
                                    descriptionChanged = true;
                                }
                                tariffCode.Description = cellValue.PropertyValues["Description"];

                                if (descriptionChanged == true)
                                {
                                    // Log change
                                    LogLogic.LogChange(
                                        db.TransactionID
                                        , tariffCode.TariffCodeID
                                        , lockInfo.UserID
                                        , tariffCode
                                        , i =>
                                        {
                                            tariffCode.Description = cellValue.PropertyValues["Description"];
                                        }
                                    );
                                }
                            }
                        }
                        //Update classification code's description if it changed
                        if (cellValue.PropertyValues.ContainsKey("ClassificationCodeDesc"))
                        {
                            if (calculationItem.ClassificationCodeID != null)
                            {
                                bool descriptionChanged = false;
                                var classificationCode = await db.ClassificationCode.Where(cc => cc.ClassificationCodeID == calculationItem.ClassificationCodeID && cc.EffectiveTaxPeriodID <= currentTaxPeriod.TaxPeriodID).LastOrDefaultAsync();
                                if (classificationCode.Description != cellValue.PropertyValues["ClassificationCodeDesc"])
                                {
                                    descriptionChanged = true;
                                }
                                classificationCode.Description = cellValue.PropertyValues["ClassificationCodeDesc"];

                                if (descriptionChanged == true)
                                {
                                    // Log change
                                    LogLogic.LogChange(
                                            db.TransactionID
                                            , classificationCode.ClassificationCodeID
                                            , lockInfo.UserID
                                            , classificationCode
                                            , i =>
                                            {
                                                classificationCode.Description = cellValue.PropertyValues["ClassificationCodeDesc"];
                                            }
                                        );
                                }
                            }
                        }
                        //Save the item to database
                        await db.SaveChangesAsync();

                        //Detach the item so that future items are properly created.
                        db.Detach(calculationItem);
                        resultItemIDs.Add(calculationItem.RTCItemID.ToString());
                    }
                    else
                    {
                        // Get the calculation item
                        var calculationItem =
                            await db.CalculationItem
                                .SqlQuery("QuerySingleForClone"
                                    , SqlParamFactory.Simple("rtcHeaderID", rtcHeader.RTCHeaderID)
                                    , SqlParamFactory.Simple("calculationItemID", cellValue.CalculationItemID)
                                ).SingleOrDefaultAsync();

                        if (calculationItem == null ||
                            calculationItem.InputCompanyIncomeCategory != null ||
                            calculationItem.InputIncomeLevySetting != null)
                        {
                            if (cellValue.AddCalcItem == true)
                            {
                                continue;
                            }
                            //Skipping operations as we don't need to do anything
                        }
                        else
                        {
                            if (cellValue.AddCalcItem == true)
                            {
                                continue;
                            }

                            var titleData = RTCTemplateData.AllItemTitles.First(d => d.Title == cellValue.CalculationTitle);
                            if (titleData.AttributeList.Contains(RTCLogic.RTCAttribute.Input))
                            {
                                deletedItems.Add(cellValue.CalculationTitle);
                            }

                        }
                    }
                }
                //Drop any items that were cleared.
                await DeleteItems(await db.Transaction.SingleOrDefaultDefaultIfEmptyAsync(), db, cellValues.First().TaxPeriodID,
                    deletedItems, lockInfo);

                return resultItemIDs.Count > 0 ? resultItemIDs : null;
            });
        }
#endif

#if OTHER_VERSION // another copy of this member is built from RTCLogic.AddItems.cs
        /// <summary>
        /// Creates items for an RTCHeader
        /// </summary>
        /// <param name="db">The RenveFenDbContext object.</param>
        /// <param name="taxPeriodID">The integer id of the Tax Period.</param>
        /// <param name="calculationGroupID">CalculationGroup ID.</param>
        /// <param name="itemTitle">The string item title.</param>
        /// <param name="itemCount">The number of items to be inserted.</param>
        /// <param name="lockInfo">The LockInfo object.</param>
        /// <returns>Writes new items to the database.</returns>
        public static async Task AddItems(IRenveFenDbContext db, int taxPeriodID, int calculationGroupID, string itemTitle, int itemCount, LockInfo lockInfo)
        {
            // Get the transportation header (should be only one)
            SqlParameter taxPeriodIDParam;
            if (new SqlParameter("@taxPeriodID", taxPeriodID).TryInputParam(out taxPeriodIDParam) == false)
            {
                var ex = new ParameterException("AddItems query failed on @taxPeriodID param.");
                db.TransactionRequestResult.InternalComments +=
                    ToolMethods.BuildExceptionMessage(ex, new List<string>
                    {
                        ToolMethods.BuildParameterStringMessage("@taxPeriodID", taxPeriodID)
                    });
                throw ex;
            }

            var rtcHeaders = await db.RTCHeader.SqlQueryEx("QueryAllForTaxPeriod", false, taxPeriodIDParam)
                .OrderBy(rtch => rtch.RTCHeaderID).ToListAsync();
            if (rtcHeaders.Count <= 0)
            {
                var ex = new Exception("Failed to get RTC header champion (Manufacturer).");
                db.TransactionRequestResult.InternalComments += ToolMethods.BuildExceptionMessage(ex);
                throw ex;
            }
            var rtcHeader = rtcHeaders[0];

            await Task.Run(async () =>
            {
                // Loop and add items
                for (var i = 1; i <= itemCount; i++)
                {
                    // Create a new item
                    CalculationItem ci = new CalculationItem();
                    ci.UpdateIsPendingDataClear();
                    ci.TaxPeriodID = taxPeriodID;
                    ci.CalculationGroupID = calculationGroupID;
                    ci.Title = itemTitle;
                    ci.Title = $"{ci.Title}, Input {i + 1}";
                    ci.RTCUIOrderNo = 1;
                    ci.RTCHeader = rtcHeader;
                    db.CalculationItem.Add(ci);
                    await db.SaveChangesAsync();

                    // Log the creation
                    LogLogic.LogCreate(
                        db.TransactionID
                        , ci.RTCItemID
                        , lockInfo.UserID
                    );
                }
            });
        }
#endif

#if OTHER_VERSION // another copy of this member is built from RTCLogic.GetRTCXMLAndDeleteItems.cs
        /// <summary>
        /// Deletes items of an RTCHeader
        /// </summary>
        /// <param name="db">The RenveFenDbContext object.</param>
        /// <param name="taxPeriodID">The integer id of the Tax Period.</param>
        /// <param name="calculationItemIDs">Ids of the calculation items to be deleted.</param>
        /// <param name="lockInfo">The LockInfo object.</param>
        /// <returns>Deletes the items from the database.</returns>
        public static async Task DeleteItems(IRenveFenDbContext db, int taxPeriodID, List<long> calculationItemIDs,
            LockInfo lockInfo)
        {
            // Get the transportation header (should be only one)
            SqlParameter taxPeriodIDParam;
            if (new SqlParameter("@taxPeriodID", taxPeriodID).TryInputParam(out taxPeriodIDParam) == false)
            {
                var ex = new ParameterException("DeleteItems query failed on @taxPeriodID param.");
                db.TransactionRequestResult.InternalComments +=
                    ToolMethods.BuildExceptionMessage(
                        ex,
                        new List<string> {
                            ToolMethods.BuildParameterStringMessage("@taxPeriodID", taxPeriodID)
                        },
                        new List<string> {
                        }
                    );
                throw ex;
            }
            var rtcHeaders = await db.RTCHeader.SqlQueryEx("QueryAllForTaxPeriod", false, taxPeriodIDParam)
                .OrderBy(rtch => rtch.RTCHeaderID).ToListAsync();
            if (rtcHeaders.Count <= 0)
            {
                var ex = new Exception("Failed to get RTC header champion (Manufacturer).");
                db.TransactionRequestResult.InternalComments += ToolMethods.BuildExceptionMessage(ex);
                throw ex;
            }
            var rtcHeader = rtcHeaders[0];

            await Task.Run(async () =>
            {
                // Loop and delete items
                foreach (var calculationItemID in calculationItemIDs)
                {
                    await _detachCalculationItem(db, rtcHeader.RTCHeaderID, calculationItemID,
                        lockInfo);

                }
            });
        }
#endif

#if OTHER_VERSION // another copy of this member is meant to be built from RTCLogic.MoveItemUp.cs (listed out: CalculationFormulaLogic.CalculateFormula exists nowhere)
        /// <summary>
        /// Moves the row up in the grid.
        /// </summary>
        /// <param name="db">The RenveFenDbContext object.</param>
        /// <param name="taxPeriodID">The integer id of the Tax Period.</param>
        /// <param name="calculationItemID">Id of the calculation item to move up.</param>
        /// <param name="lockInfo">The LockInfo object.</param>
        /// <returns>Writes new items to the database.</returns>
        public static async Task MoveItemUp(IRenveFenDbContext db, int taxPeriodID, long calculationItemID,
            LockInfo lockInfo)
        {
            // Get the transportation header (should be only one)
            SqlParameter taxPeriodIDParam;
            if (new SqlParameter("@taxPeriodID", taxPeriodID).TryInputParam(out taxPeriodIDParam) == false)
            {
                var ex = new ParameterException("MoveItemUp query failed on @taxPeriodID param.");
                db.TransactionRequestResult.InternalComments +=
                    ToolMethods.BuildExceptionMessage(
                        ex,
                        new List<string> {
                            ToolMethods.BuildParameterStringMessage("@taxPeriodID", taxPeriodID)
                        },
                        new List<string> {
                        }
                    );
                throw ex;
            }

            var rtcHeaders = await db.RTCHeader.SqlQueryEx("QueryAllForTaxPeriod", false, taxPeriodIDParam)
                .OrderBy(rtch => rtch.RTCHeaderID).ToListAsync();
            if (rtcHeaders.Count <= 0)
            {
                var ex = new Exception("Failed to get RTC header champion (Manufacturer).");
                db.TransactionRequestResult.InternalComments += ToolMethods.BuildExceptionMessage(ex);
                throw ex;
            }
            var rtcHeader = rtcHeaders[0];

            await Task.Run(async () =>
            {
                // Get the calculation item
                var calculationItem =
                    await db.CalculationItem
                        .SqlQuery("QuerySingleForClone"
                            , SqlParamFactory.Simple("rtcHeaderID", rtcHeader.RTCHeaderID)
                            , SqlParamFactory.Simple("calculationItemID", calculationItemID)
                        ).SingleAsync();
                var calculationGroupID = calculationItem.CalculationGroupID;

                // Update the change
                UIOrderUp(db, calculationItem, rtcHeader.RTCHeaderID);

                // Save changes
                await db.SaveChangesAsync();

                // Reorder all the calculation group items based on UIOrder
                var calculationItems = await db.CalculationItem
                    .SqlQuery("QueryAllForClone"
                        , SqlParamFactory.Simple("rtcHeaderID", rtcHeader.RTCHeaderID)
                    )
                    .Where(ci => ci.CalculationGroupID == calculationGroupID)
                    .OrderBy(ci => ci.RTCUIOrderNo)
                    .ToListAsync();
                for (var i = 0; i < calculationItems.Count; i++)
                {
                    // Get the calculation item
                    var calculationItemReorder = calculationItems[i];
                    var newValue = i + 1;
                    if (calculationItemReorder.RTCUIOrderNo != newValue)
                    {
                        // Log the change
                        LogLogic.LogChange(
                            db.TransactionID
                            , calculationItemReorder.RTCItemID
                            , lockInfo.UserID
                            , calculationItemReorder
                            , (o) => { o.RTCUIOrderNo = newValue; }
                        );

                        // Update the change
                        calculationItemReorder.RTCUIOrderNo = newValue;

                        // Save changes
                        await db.SaveChangesAsync();
                    }
                }
            });
        }
#endif

#if OTHER_VERSION // another copy of this member is built from RTCLogic.MoveItemDown.cs
        /// <summary>
        /// Moves the row down in the grid.
        /// </summary>
        /// <param name="db">The RenveFenDbContext object.</param>
        /// <param name="taxPeriodID">The integer id of the Tax Period.</param>
        /// <param name="calculationItemID">Id of the calculation item to move down.</param>
        /// <param name="lockInfo">The LockInfo object.</param>
        /// <returns>Writes new items to the database.</returns>
        public static async Task MoveItemDown(IRenveFenDbContext db, int taxPeriodID, long calculationItemID,
            LockInfo lockInfo)
        {
            // Get the transportation header (should be only one)
            SqlParameter taxPeriodIDParam;
            if (new SqlParameter("@taxPeriodID", taxPeriodID).TryInputParam(out taxPeriodIDParam) == false)
            {
                var ex = new ParameterException("MoveItemDown query failed on @taxPeriodID param.");
                db.TransactionRequestResult.InternalComments +=
                    ToolMethods.BuildExceptionMessage(
                        ex,
                        new List<string> {
                            ToolMethods.BuildParameterStringMessage("@taxPeriodID", taxPeriodID)
                        },
                        new List<string> {
                        }
                    );
                throw ex;
            }

            var rtcHeaders = await db.RTCHeader.SqlQueryEx("QueryAllForTaxPeriod", false, taxPeriodIDParam)
                .OrderBy(rtch => rtch.RTCHeaderID).ToListAsync();
            if (rtcHeaders.Count <= 0)
            {
                var ex = new Exception("Failed to get RTC header champion (Manufacturer).");
                db.TransactionRequestResult.InternalComments += ToolMethods.BuildExceptionMessage(ex);
                throw ex;
            }
            var rtcHeader = rtcHeaders[0];

            await Task.Run(async () =>
            {
                // Get the calculation item
                var calculationItem =
                    await db.CalculationItem
                        .SqlQuery("QuerySingleForClone"
                            , SqlParamFactory.Simple("rtcHeaderID", rtcHeader.RTCHeaderID)
                            , SqlParamFactory.Simple("calculationItemID", calculationItemID)
                        ).SingleAsync();
                var calculationGroupID = calculationItem.CalculationGroupID;

                // Update the change
                UIOrderDown(db, calculationItem, rtcHeader.RTCHeaderID);

                // Save changes
                await db.SaveChangesAsync();

                // Reorder all the calculation group items based on UIOrder
                var calculationItems = await db.CalculationItem
                    .SqlQuery("QueryAllForClone",
                        SqlParamFactory.Simple("rtcHeaderID", rtcHeader.RTCHeaderID)
                    )
                    .Where(ci => ci.CalculationGroupID == calculationGroupID)
                    .OrderBy(ci => ci.RTCUIOrderNo)
                    .ToListAsync();
                for (var i = 0; i < calculationItems.Count; i++)
                {
                    // Get the calculation item
                    var calculationItemReorder = calculationItems[i];
                    var newValue = i + 1;
                    if (calculationItemReorder.RTCUIOrderNo != newValue)
                    {
                        // Log the change
                        LogLogic.LogChange(
                            db.TransactionID
                            , calculationItemReorder.RTCItemID
                            , lockInfo.UserID
                            , calculationItemReorder
                            , (o) => { o.RTCUIOrderNo = newValue; }
                        );

                        // Update the change
                        calculationItemReorder.RTCUIOrderNo = newValue;

                        // Save changes
                        await db.SaveChangesAsync();
                    }
                }
            });
        }
#endif

#if OTHER_VERSION // another copy of this member is built from RTCLogic.CreateRTCXML.cs
        /// <summary>
        /// Calculates and selects all RTC data and returns a GridResult.
        /// </summary>
        /// <param name="db">The RenveFenDbContext object.</param>
        /// <param name="taxPeriodID">The integer id of the Tax Period.</param>
        /// <param name="lockInfo">The LockInfo object.</param>
        /// <param name="roles">A list of roles for the user.</param>
        /// <returns>A GridResult object of RTC data.</returns>
        internal static async Task<GridResult> CreateRTCXML(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo, string[] roles)
        {
            await db.Database.ExecuteSqlCommandAsync("delete from ProjectTaxPeriodState where TaxPeriodID = @taxPeriodID and ProjectStateTypeToken != @projectStateTypeToken",
                    new SqlParameter("taxPeriodID", taxPeriodID),
                    new SqlParameter("projectStateTypeToken", ProjectStateTypeToken.WebCalculationSP)
                );

            bool stateExists = await db.ProjectTaxPeriodState
                .SqlQuery("SelectWithTaxPeriod",
                    new SqlParameter("taxPeriodID", taxPeriodID))
                .Where(sd => sd.ProjectStateTypeToken == ProjectStateTypeToken.WebCalculationSP)
                .AnyAsync();

            if (stateExists == false)
            {
                await new WebCalculationSP().ExecWebCalcAsync(db, taxPeriodID);
            }

            bool IsPartialResult = roles?.Contains(RoleToken.CommercialInconfidence) == true && roles?.Contains(RoleToken.MPOBCIConfidential) == true ? false :true;

            SqlParameter isForeignMaterial;
            if (new SqlParameter("IsForeignMaterial", true).TryInputParam(out isForeignMaterial) == false)
            {
                throw new ParameterException("Transportation query failed on @isForeignMaterial param.");
            }

            SqlParameter taxPeriodIDParam;
            if (new SqlParameter("@taxPeriodID", taxPeriodID).TryInputParam(out taxPeriodIDParam) == false)
            {
                throw new ParameterException("aCreateRTCXML query failed on @taxPeriodID param.");
            }

            var transportation = await db.V2aTransportation.SqlQueryEx("QueryAllForTaxPeriod", true, isForeignMaterial, taxPeriodIDParam)
                .ToDictionaryAsync(v => new { v.MaterialID, v.BundlingTypeID, v.ManufacturerID });
            // Get the processed data
            var processedData = await db.PostATaxPeriodProcessedData.SqlQueryEx("QuerySingle", true, taxPeriodIDParam).SingleDefaultIfEmptyAsync()
                // If the processed data is null (e.g. because the SQl returned null), then create an "empty" placeholder
                ?? new PostATaxPeriodProcessedData
                {
                    TaxPeriodID = taxPeriodID
                };

            var rtcStatusMessages = await db.RTCStatusMessage.SqlQueryEx("QueryAllForTaxPeriod", true, taxPeriodIDParam).ToListAsync();

            var validators = Assembly.GetExecutingAssembly().GetTypes()
                .Where(t => t.GetInterfaces().Contains(typeof(IRTCValidator))).Select(t => (IRTCValidator)(Activator.CreateInstance(t)));
            foreach (var validator in validators)
            {
                var messages = validator.Validate(db, taxPeriodID);
            }

            // get the header
            SqlParameter taxPeriodIDParamHeader;
            if (new SqlParameter("@taxPeriodID", taxPeriodID).TryInputParam(out taxPeriodIDParamHeader) == false)
            {
                throw new ParameterException("CreateRTCXML query failed on @taxPeriodID param.");
            }

            var rtcHeaders = await db.RTCHeader
                .SqlQueryEx("SelectWithTaxPeriod", false, taxPeriodIDParamHeader)
                .OrderBy(rtch => rtch.RTCHeaderID)
                .ToListAsync();
            if (rtcHeaders.Count <= 0)
            {
                throw new Exception("Failed to get RTC header champion (Manufacturer).");
            }

            XmlDocument dataDoc = new XmlDocument();
            dataDoc.LoadXml("<root/>");

            // hack: Need to delete calculation items that are null
            var itemProjectSetupID = await db.TaxPeriod.Where(tp => tp.TaxPeriodID == taxPeriodID).Select(tp => (decimal?)tp.ProjectSetupID).SingleOrDefaultAsync();
            if (itemProjectSetupID == null)
            {
                var ex = new ParameterException("RTC template failed because ProjectSetupID was null.");
                db.TransactionRequestResult.InternalComments +=
                    ToolMethods.BuildExceptionMessage(
                        ex,
                        new List<string> {
                        ToolMethods.BuildParameterStringMessage("@taxPeriodID", taxPeriodID)
                        },
                        new List<string> {
                        }
                    );
                throw ex;
            }
            var firstRTCHeaderID = rtcHeaders[0].RTCHeaderID;
            foreach (var item in await db.CalculationItem.Where(ci => ci.RTCHeaderID == firstRTCHeaderID && ci.TransitionalCalculationType == null && (ci.PreviousSales == null && ci.Throughput == null) && ci.InputCompanyIncomeCategoryID == null && (ci.InputIncomeCategory == null && ci.InputIncomeLevySetting == null)).ToListAsync())
            {
                db.Delete(item);
            }
            await db.SaveChangesAsync();

            XmlElement headerNode = dataDoc.CreateElement(RTCLogic.NodeHeaders);
            var selectResults = await db.RTCHeader.SqlQueryEx("SelectWithTaxPeriod", true, taxPeriodIDParam)
                .OrderBy(rtch => rtch.RTCHeaderID).ToListAsync();
            foreach (var rtcHeader in selectResults)
            {
                if (rtcHeader.RTCTemplateType.RTCTypeID == "RDA")
                {
                    await new CreateRTCXMLSP().ExecCreateRTCXMLAsync(db, headerNode, dataDoc, rtcHeader.RTCHeaderID, taxPeriodID,
                        (int)itemProjectSetupID);
                }
                else
                    await new CreateRTCTranstitionalCreditsSP().ByTypeExecCreateRTCXMLAsync(db, headerNode, dataDoc,
                        rtcHeader.RTCHeaderID, taxPeriodID, (int)itemProjectSetupID);
            }
            dataDoc.DocumentElement.AppendChild(headerNode);
            GridResult result = new GridResult(dataDoc.InnerXml, db.RTCHeader
                .SqlQueryEx("SelectWithTaxPeriod", true, taxPeriodIDParam)
                .OrderBy(rtch => rtch.RTCHeaderID).ToList(),
                transportation, rtcStatusMessages, processedData, IsPartialResult);
            return result;
        }
#endif

#if OTHER_VERSION // another copy of this member is built from RTCLogic.GetRTCXMLAndDeleteItems.cs
        /// <summary>
        /// Returns the RTC xml.
        /// </summary>
        /// <param name="db">The RenveFenDbContext object.</param>
        /// <param name="taxPeriodID">The integer id of the Tax Period.</param>
        /// <param name="lockInfo">The LockInfo object.</param>
        /// <param name="roles">a list of strings that contain user roles.</param>
        /// <returns>An XML string of RTC data.</returns>
        public static async Task<string> GetRTCXML(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo, string[] roles)
        {
                var gridResult = await CreateRTCXML(db, taxPeriodID, lockInfo, roles);
                var doc = new XDocument();
                doc.Add(XDocument.Parse(gridResult.Data.ToArray()[0]).Root);
                return doc.ToString(SaveOptions.DisableFormatting);
        }
#endif

        /// <summary>
        /// Splits the list of CompanyIncomeCategory into Refined and Unrefined lists.
        /// </summary>
        /// <param name="cicList">The list of company income categories.</param>
        /// <returns>A Dictionary&lt;RTCLogic.RTCIncomeType, List&lt;CompanyIncomeCategory&gt;&gt;.</returns>
        public static Dictionary<RTCLogic.RTCIncomeType, List<CompanyIncomeCategory>>
            GetRoyaltyCICSplit(List<CompanyIncomeCategory> cicList)
        {
            var splitList = new Dictionary<RTCIncomeType, List<CompanyIncomeCategory>>();
            foreach (RTCIncomeType value in RenveFen.Utilities.MiscUtils.GetEnumEnumerable<RTCIncomeType>())
            {
                splitList[value] = new List<CompanyIncomeCategory>();
            }

            foreach (var cic in cicList)
            {
                if (cic.IsRefined != null)
                    if ((bool)cic.IsRefined == true) { splitList[RTCIncomeType.Refined].Add(cic); }
                    else { splitList[RTCIncomeType.Unrefined].Add(cic); }

            }
            return splitList;
        }

        /// <summary>
        /// Splits the list of CompanyIncomeCategory IDs into Refined and Unrefined lists.
        /// </summary>
        /// <param name="cicList">The list of company income categories.</param>
        /// <returns>A Dictionary&lt;RTCLogic.RTCIncomeType, List&lt;int&gt;&gt;.</returns>
        public static Dictionary<RTCIncomeType, List<int>> GetRoyaltyCICIDSplit(List<CompanyIncomeCategory> cicList)
        {
            var splitIDList = new Dictionary<RTCIncomeType, List<int>>();
            var splitList = GetRoyaltyCICSplit(cicList);
            foreach (var key in splitList.Keys)
            {
                splitIDList[key] = new List<int>();
                foreach (var cic in splitList[key])
                {
                    splitIDList[key].Add(cic.CompanyIncomeCategoryID);
                }
            }
            return splitIDList;
        }

#if OTHER_VERSION // another copy of this member is built from RTCLogic.MoveItemDown.cs
        /// <summary>
        /// Returns bool True if input items have mismatch flag enabled.
        /// </summary>
        /// <param name="db">DataContext containing the project.</param>
        /// <param name="taxPeriodId">Tax Period Id of the tax period for which to determing if mismatch exists</param>
        /// <returns>A bool to indicate if mimatch has been identified for the selected tax period</returns>
        public static async Task<bool> HasMismatch(IRenveFenDbContext db, long taxPeriodId)
        {
            // get the header
            SqlParameter taxPeriodIDParamHeader;
            if (new SqlParameter("@taxPeriodID", taxPeriodId).TryInputParam(out taxPeriodIDParamHeader) == false)
            {
                throw new ParameterException("HasMismatch query failed on @taxPeriodID param.");
            }

            if (db.TaxPeriod.Where(tp => tp.TaxPeriodID == taxPeriodId)?.Any() != true)
            {
                return false;
            }

            var rtcHeaders = await db.RTCHeader
                .SqlQueryEx("SelectWithTaxPeriod", false, taxPeriodIDParamHeader)
                .OrderBy(rtch => rtch.RTCHeaderID)
                .ToListAsync();
            if (rtcHeaders.Count <= 0)
            {
                throw new Exception("Failed to get RTC header champion (Manufacturer).");
            }
            var firstRTCHeaderID = rtcHeaders.First().RTCHeaderID;
            var result = db.CalculationItem.Where(ci => ci.RTCHeaderID == firstRTCHeaderID && ci.TransitionalCalculationType == null && ci.InputItemMismatchFlag == true).Any();

            return result;
        }
#endif
        #endregion
    }
}
