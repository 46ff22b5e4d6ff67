/*
 * Builds new provisional CTC and RTC rows (items, line modes, RTC global values) and merged-report
 * rows in an Entity Framework context. Every method follows the same order: Create() makes a blank
 * entity, Add() attaches it to the context, and the field assignments go to LogLogic.LogChange as
 * a lambda. That call also receives the context's TransactionID, the new entity's ID and the
 * LockInfo user, which ties the change to one transaction. Only CreateMergedReport calls
 * SaveChanges itself, and only when save is true; the other entities stay pending in the context
 * until the caller saves it.
 */
using System;
using System.Data.Entity;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using MergedReport = RenveFen.Framework.Model.Entities.MergedReport;
using ProvCTCLineMode = RenveFen.Framework.Model.Entities.ProvCTCLineMode;
using ProvEstimationType = RenveFen.Framework.Model.Entities.ProvEstimationType;
using ProvRTCGlobalValue = RenveFen.Framework.Model.Entities.ProvRTCGlobalValue;
using ProvRTCLineMode = RenveFen.Framework.Model.Entities.ProvRTCLineMode;

namespace RenveFen.Logic
{
    static partial class CreateHelper
    {
        /// <summary>
        /// Records one CTC item for a provisional header and estimation type. calculationGroup and
        /// provEstimationType must be non-null, because their IDs are read directly;
        /// calculationItem may be null.
        /// </summary>
        public static ProvCTCItem CreateProvCTCItem(IRenveFenDbContext db, int provHeaderID, ProvEstimationType provEstimationType, CalculationGroup calculationGroup, CalculationItem calculationItem, int? companyID, int? companyIncomeCategoryID, decimal calculationValue, decimal fcCalculationValue, decimal ratio, LockInfo lockInfo, int? cicCount = null, bool save = false)
        {
            long? calculationItemID = null;
            decimal calculationItemSequence = 0;
            // The item is linked only when it is non-null and its CreatedByUserID is nonzero. A
            // null item, or one with CreatedByUserID 0, leaves CalculationItemID null and the
            // sequence 0. For example, an item with ID 7, sequence 2.5 and CreatedByUserID 0 is
            // stored as null and 0.
            if (calculationItem is { CreatedByUserID: not 0 })
            {
                calculationItemID = calculationItem.CalculationItemID;
                calculationItemSequence = calculationItem.Sequence;
            }
            // Create() only builds the entity, so it is added to the context here; the save flag
            // is never read, so the caller must save it.
            var provCTCItem = db.ProvCTCItem.Create();
            db.ProvCTCItem.Add(provCTCItem);
            // The ID passed here is read before any save, so it holds whatever the new entity was
            // created with; Entity Framework fills in a database-generated key only during
            // SaveChanges.
            LogLogic.LogChange(db.TransactionID, provCTCItem.ProvCTCItemID, lockInfo.UserID, provCTCItem, x =>
            {
                x.ProvHeaderID = provHeaderID;
                x.ProvEstimationTypeID = provEstimationType.ProvEstimationTypeID;
                x.CalculationGroupID = calculationGroup.CalculationGroupID;
                x.CalculationItemID = calculationItemID;
                x.CompanyID = companyID;
                x.CompanyIncomeCategoryID = companyIncomeCategoryID;
                x.CalculationValue = calculationValue;
                x.FCCalculationValue = fcCalculationValue;
                // Sets the navigation property as well as CalculationGroupID, so the group can be
                // reached from the item before the context is saved.
                x.CalculationGroup = calculationGroup;
                x.CalculationItemSequence = calculationItemSequence;
                x.CICCount = cicCount;
                x.Ratio = ratio;
            });
            return provCTCItem;
        }

        /// <summary>
        /// Records the line mode for one header, estimation type, group and optional calculation
        /// item. Unlike the item methods it takes plain IDs, so nothing is looked up or checked
        /// here.
        /// </summary>
        public static ProvCTCLineMode CreateProvCTCLineMode(IRenveFenDbContext db, int provHeaderID, int provEstimationTypeID, int calculationGroupID, long? calculationItemID, string lineMode, LockInfo lockInfo, bool save = false)
        {
            var provCTCLineMode = db.ProvCTCLineMode.Create();
            db.ProvCTCLineMode.Add(provCTCLineMode);
            LogLogic.LogChange(db.TransactionID, provCTCLineMode.ProvCTCLineModeID, lockInfo.UserID, provCTCLineMode, x =>
            {
                x.ProvHeaderID = provHeaderID;
                x.ProvEstimationTypeID = provEstimationTypeID;
                x.CalculationGroupID = calculationGroupID;
                x.CalculationItemID = calculationItemID;
                x.LineMode = lineMode;
            });
            return provCTCLineMode;
        }

        /// <summary>
        /// Stores one row of royalty percentages, transitional credits and royalty amounts, each
        /// split into refined and unrefined values, for a header and estimation type. The values
        /// are copied as given, with no calculation.
        /// </summary>
        public static ProvRTCGlobalValue CreateProvRTCGlobalValue(IRenveFenDbContext db,
            int provHeaderID,
            int provEstimationTypeID,
            decimal royaltyPctExclMinRefined,
            decimal royaltyPctExclMinUnrefined,
            decimal royaltyPctRefined,
            decimal royaltyPctUnrefined,
            decimal transitionalCreditRefined,
            decimal transitionalCreditUnrefined,
            decimal royaltyRefined,
            decimal royaltyUnrefined,
            LockInfo lockInfo, bool save = false)
        {

            var provRTCGlobalValue = db.ProvRTCGlobalValue.Create();
            db.ProvRTCGlobalValue.Add(provRTCGlobalValue);
            LogLogic.LogChange(db.TransactionID, provRTCGlobalValue.ProvRTCGlobalValueID, lockInfo.UserID, provRTCGlobalValue, x =>
            {
                x.ProvHeaderID = provHeaderID;
                x.ProvEstimationTypeID = provEstimationTypeID;
                x.RoyaltyPctExclMinRefined = royaltyPctExclMinRefined;
                x.RoyaltyPctExclMinUnrefined = royaltyPctExclMinUnrefined;
                x.RoyaltyPctRefined = royaltyPctRefined;
                x.RoyaltyPctUnrefined = royaltyPctUnrefined;
                x.TransitionalCreditRefined = transitionalCreditRefined;
                x.TransitionalCreditUnrefined = transitionalCreditUnrefined;
                x.RoyaltyRefined = royaltyRefined;
                x.RoyaltyUnrefined = royaltyUnrefined;
            });
            return provRTCGlobalValue;
        }

        /// <summary>
        /// Works like CreateProvCTCItem, but for RTC items. It stores no foreign-currency value,
        /// sequence or CIC count, and sets only CalculationGroupID, not the group navigation
        /// property.
        /// </summary>
        public static ProvRTCItem CreateProvRTCItem(IRenveFenDbContext db, int provHeaderID, ProvEstimationType provEstimationType, CalculationGroup calculationGroup, CalculationItem calculationItem, int? companyID, int? companyIncomeCategoryID, decimal calculationValue, decimal ratio, LockInfo lockInfo, bool save = false)
        {
            long? calculationItemID = null;
            if (calculationGroup.GroupCode == "RTC_K")
            {
                Console.WriteLine();
            }
            // Same rule as for CTC items: a null item, or one whose CreatedByUserID is 0, leaves
            // CalculationItemID null.
            if (calculationItem is { CreatedByUserID: not 0 })
            {
                calculationItemID = calculationItem.CalculationItemID;
            }
            var provCTCItem = db.ProvRTCItem.Create();
            db.ProvRTCItem.Add(provCTCItem);
            LogLogic.LogChange(db.TransactionID, provCTCItem.ProvRTCItemID, lockInfo.UserID, provCTCItem, x =>
            {
                x.ProvHeaderID = provHeaderID;
                x.ProvEstimationTypeID = provEstimationType.ProvEstimationTypeID;
                x.CalculationGroupID = calculationGroup.CalculationGroupID;
                x.CalculationItemID = calculationItemID;
                x.CompanyID = companyID;
                x.CompanyIncomeCategoryID = companyIncomeCategoryID;
                x.CalculationValue = calculationValue;
                x.Ratio = ratio;
            });
            return provCTCItem;
        }

        /// <summary>
        /// Same shape as CreateProvCTCLineMode, but the entity is created in and added to the
        /// ProvRTCLineMode set.
        /// </summary>
        public static ProvRTCLineMode CreateProvRTCLineMode(IRenveFenDbContext db, int provHeaderID, int provEstimationTypeID, int calculationGroupID, long? calculationItemID, string lineMode, LockInfo lockInfo, bool save = false)
        {
            var provCTCLineMode = db.ProvRTCLineMode.Create();
            db.ProvRTCLineMode.Add(provCTCLineMode);
            LogLogic.LogChange(db.TransactionID, provCTCLineMode.ProvRTCLineModeID, lockInfo.UserID, provCTCLineMode, x =>
            {
                x.ProvHeaderID = provHeaderID;
                x.ProvEstimationTypeID = provEstimationTypeID;
                x.CalculationGroupID = calculationGroupID;
                x.CalculationItemID = calculationItemID;
                x.LineMode = lineMode;
            });
            return provCTCLineMode;
        }

        /// <summary>
        /// Stores the raw file bytes together with the selected columns, column types, designators,
        /// selected rows and key column, all as given, for one company, calculation type and
        /// calculation ID. worksheetRow and version may be null.
        /// </summary>
        public static MergedReport CreateMergedReport(IRenveFenDbContext db, int companyID, string calculationType, int calculationID,
            int? worksheetRow, int? version, byte[] originalFile, string selectedColumns,
                        string columnTypes, string designators, string selectedRows, int keyColumn,
                        LockInfo lockInfo, bool save = false)
        {
            var mergedReport = db.MergedReport.Create();
            db.MergedReport.Add(mergedReport);
            LogLogic.LogChange(db.TransactionID, mergedReport.MergedReportID, lockInfo.UserID, mergedReport, x =>
            {
                x.CompanyID = companyID;
                x.CalculationType = calculationType;
                x.CalculationID = calculationID;
                x.WorksheetRow = worksheetRow;
                x.Version = version;
                x.OriginalFile = originalFile;
                x.SelectedColumns = selectedColumns;
                x.ColumnTypes = columnTypes;
                x.Designators = designators;
                x.SelectedRows = selectedRows;
                x.KeyColumn = keyColumn;                
            });
            // SaveChanges writes every pending change in the context, including entities added by
            // earlier calls to the other methods here, not just this report.
            if (save) db.SaveChanges();
            return mergedReport;
        }
    }
}
