/*
 * Creates and registers new Entity Framework rows for calculation, provisional-estimate, report
 * and worksheet data, through extension methods on the entity types being created. Every creator
 * fills the caller's own entity instance inside obj.db(db).record(...), which wraps the instance
 * and context in an EntityRecorder and runs the fill action on it straight away. Each fill stamps
 * creator and modifier from lockInfo.UserID and adds the entity to the matching set. All creators
 * except CreateCalcHeader call SaveChanges only when save is true, so callers can batch several
 * creations into one later save. The ProvCTCItem and ProvRTCItem creators also derive provisional
 * values from the estimation type's flags, the group code and a ratio.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Core;
using System.Data.Entity.Core.Objects;
using System.Transactions;
using RenveFen.Data;
using RenveFen.Data.DTO;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Helpers;
using RenveFen.Utilities;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CalculationTemplate = RenveFen.Framework.Model.Entities.CalculationTemplate;
using FixedRebate = RenveFen.Framework.Model.Entities.FixedRebate;
using MergedReport = RenveFen.Framework.Model.Entities.MergedReport;
using ProvCTCLineMode = RenveFen.Framework.Model.Entities.ProvCTCLineMode;
using ProvEstimationType = RenveFen.Framework.Model.Entities.ProvEstimationType;
using ProvHeaderCol = RenveFen.Framework.Model.Entities.ProvHeaderCol;
using ProvHeaderColValue = RenveFen.Framework.Model.Entities.ProvHeaderColValue;
using ProvHeaderValue = RenveFen.Framework.Model.Entities.ProvHeaderValue;
using ProvRTCGlobalValue = RenveFen.Framework.Model.Entities.ProvRTCGlobalValue;
using ProvRTCLineMode = RenveFen.Framework.Model.Entities.ProvRTCLineMode;
using WorksheetAttachment = RenveFen.Framework.Model.Entities.WorksheetAttachment;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;

namespace RenveFen.Logic
{
    internal static partial class CreateHelper
    {
        #region ProvHeaderValue |-----------------

        /// <summary>
        /// Fills the caller's ProvHeaderValue, adds it to the context and saves it unless save is
        /// false. Unlike the creators further down it sets no DateCreated or DateModified, so those
        /// keep whatever the instance already holds when it is added.
        /// </summary>
        public static void CreateProvHeaderValue(this ProvHeaderValue obj, int provHeaderID, int provEstimationTypeID, decimal accrualValue, decimal provisionalValue, decimal rebateValue,
            bool useInEstimate, LockInfo lockInfo, IRenveFenDbContext db, bool save = true)
        {
            // The lambda runs at once on obj itself, so after the call the caller's instance is
            // the same object that Add registered.
            obj.db(db).record(x =>
            {
                x.ProvHeaderID = provHeaderID;
                x.ProvEstimationTypeID = provEstimationTypeID;
                x.AccrualValue = accrualValue;
                x.ProvisionalValue = provisionalValue;
                x.RebateValue = rebateValue;
                x.UseInEstimate = useInEstimate;
                // On a new row the creator and the modifier are the same user. lockInfo must be
                // non-null, or this line throws before anything is added.
                x.CreatedByUserID = lockInfo.UserID;
                x.ModifiedByUserID = lockInfo.UserID;

                db.ProvHeaderValue.Add(x);
                // With save false the row is only held by the context and reaches the database at
                // the caller's next SaveChanges. With save true, this SaveChanges also writes any
                // other pending changes the shared context holds.
                if (save)
                    db.SaveChanges();
            });
        }

        #endregion ProvHeaderValue
        #region CalcHeader |-----------------

        /// <summary>
        /// Creates a calculation header together with its first state-history entry, which records
        /// the initial state as a transition from no previous state.
        /// </summary>
        public static void CreateCalcHeader(this CalcHeader obj, int calculationTypeID, int companyID, int taxPeriodID, int calculationStateID, bool openingBalancesEntered,
      LockInfo lockInfo, IRenveFenDbContext db, bool save = true)
        {
            obj.db(db).record(x =>
            {
                x.CalculationTypeId = calculationTypeID;
                x.CompanyId = companyID;
                x.TaxPeriodId = taxPeriodID;
                x.CalculationStateId = calculationStateID;
                x.OpeningBalancesEntered = openingBalancesEntered;
                x.CreatedByUserID = lockInfo.UserID;
                x.DateCreated = DateTime.Now;
                x.ModifiedByUserID = lockInfo.UserID;
                // Copies DateCreated instead of reading DateTime.Now again, so the created and
                // modified stamps of a new row are identical. The same pattern recurs in every
                // creator that stamps dates, and DateTime.Now is local time.
                x.DateModified = x.DateCreated;

                // The header is added before the history row is built, so that row can point at an
                // entity the context already holds.
                db.CalcHeader.Add(x);

                // With save false the header has not been inserted yet, so x.Id still holds its
                // default value when the history row copies it below; the history row is therefore
                // also linked to the header itself, and the final save fills in its key.
                if (save)
                    db.SaveChanges();

                // PreviousState null marks this as the header's initial state. NewStateID takes
                // the state just assigned to the header, so the history starts in step with it.
                db.CalculationStateHistory.Add(new CalculationStateHistory()
                {
                    CalcHeaderID = x.Id,
                    CalcHeader = x,
                    PreviousState = null,
                    NewStateID = x.CalculationStateId,
                    ChangedUserID = lockInfo.UserID
                });

                // This save runs whatever save is, so save false defers the header insert to this
                // one combined save instead of skipping it. With save true the header is saved
                // twice: first alone, then with its history row.
                db.SaveChanges();
            });
        }

        #endregion CalcHeader
        #region ProvHeaderCol |-----------------

        /// <summary>
        /// Adds a column definition under a provisional header. Sequence and Description are stored
        /// as given, with no check for a duplicate sequence within the header.
        /// </summary>
        public static void CreateProvHeaderCol(this ProvHeaderCol obj, int provHeaderID, int sequence, string description, LockInfo lockInfo, IRenveFenDbContext db, bool save = true)
        {
            obj.db(db).record(x =>
            {
                x.ProvHeaderID = provHeaderID;
                x.Sequence = sequence;
                x.Description = description;
                x.CreatedByUserID = lockInfo.UserID;
                x.ModifiedByUserID = lockInfo.UserID;

                db.ProvHeaderCol.Add(x);
                if (save)
                    db.SaveChanges();
            });
        }
        #endregion ProvHeaderCol
        #region ProvHeaderColValue |-----------------

        /// <summary>
        /// Overload without a section: Section is not assigned, so it keeps whatever the passed
        /// instance holds.
        /// </summary>
        public static void CreateProvHeaderColValue(this ProvHeaderColValue obj, int provHeaderColID, int provEstimationTypeID, decimal value, LockInfo lockInfo,
            IRenveFenDbContext db, bool save = true)
        {
            obj.db(db).record(x =>
            {
                x.ProvHeaderColID = provHeaderColID;
                x.ProvEstimationTypeID = provEstimationTypeID;
                x.Value = value;
                x.CreatedByUserID = lockInfo.UserID;
                x.ModifiedByUserID = lockInfo.UserID;

                db.ProvHeaderColValue.Add(x);
                if (save)
                    db.SaveChanges();
            });
        }

        /// <summary>
        /// Works like the overload above but also stores the section text. The parameter Section is
        /// assigned verbatim, null included.
        /// </summary>
        public static void CreateProvHeaderColValue(this ProvHeaderColValue obj, int provHeaderColID, int provEstimationTypeID, decimal value, LockInfo lockInfo,
            string Section, IRenveFenDbContext db, bool save = true)
        {
            obj.db(db).record(x =>
            {
                x.ProvHeaderColID = provHeaderColID;
                x.ProvEstimationTypeID = provEstimationTypeID;
                x.Value = value;
                x.CreatedByUserID = lockInfo.UserID;
                x.ModifiedByUserID = lockInfo.UserID;
                x.Section = Section;
                db.ProvHeaderColValue.Add(x);
                if (save)
                    db.SaveChanges();
            });
        }
        #endregion ProvHeaderColValue
        #region CalculationTemplate |-----------------

        /// <summary>
        /// Creates a company-owned calculation template. CreateCalcGroup takes its ID as a plain
        /// int, so when the key is store-generated the template must be saved before that ID can be
        /// passed on.
        /// </summary>
        public static void CreateCalcTemplate(this CalculationTemplate obj, int companyID, string templateName, bool hidden,
           LockInfo lockInfo, IRenveFenDbContext db, bool save = true)
        {
            obj.db(db).record(x =>
            {
                x.CompanyID = companyID;
                x.TemplateName = templateName;
                x.Hidden = hidden;
                x.CreatedByUserID = lockInfo.UserID;
                x.DateCreated = DateTime.Now;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = x.DateCreated;

                db.CalculationTemplate.Add(x);
                if (save)
                    db.SaveChanges();
            });
        }

        /// <summary>
        /// Copies the group's code, display text and flags onto a calculation group. No combination
        /// of flags is validated here; for example, AllowChildren false with LinkedItems true is
        /// stored as given.
        /// </summary>
        public static void CreateCalcGroup(this CalculationGroup obj, int calculationTemplateID, int sequence, string groupCode, bool hidden, string displayText, bool allowChildren, bool allowEdit, bool allowSpecialIncome, bool allowDTCMap, bool linkedItems, bool negativeNumbers, bool enforceSign, bool forTemplate,
          LockInfo lockInfo, IRenveFenDbContext db, bool save = true)
        {
            obj.db(db).record(x =>
            {
                x.CalculationTemplateID = calculationTemplateID;
                x.Sequence = sequence;
                // GroupCode is the value that CreateProvCTCItem and CreateProvRTCItem compare
                // against codes such as CTC_I or RTC_K when they derive provisional values.
                x.GroupCode = groupCode;
                x.Hidden = hidden;
                x.DisplayText = displayText;
                x.AllowChildren = allowChildren;
                x.AllowEdit = allowEdit;
                x.AllowSpecialIncome = allowSpecialIncome;
                x.AllowDTCMap = allowDTCMap;
                x.LinkedItems = linkedItems;
                x.NegativeNumbers = negativeNumbers;
                x.EnforceSign = enforceSign;
                x.ForTemplate = forTemplate;
                x.CreatedByUserID = lockInfo.UserID;
                x.DateCreated = DateTime.Now;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = x.DateCreated;

                db.CalculationGroup.Add(x);
                if (save)
                    db.SaveChanges();
            });
        }

        /// <summary>
        /// linkedCalculationItemID and taxYearID are nullable and stored as given, so passing null
        /// stores no link and no tax year.
        /// </summary>
        public static void CreateCalcItem(this CalculationItem obj, int calculationGroupID, long? linkedCalculationItemID, string displayText, int sequence, bool forTemplate, int? taxYearID
          , LockInfo lockInfo, IRenveFenDbContext db, bool save = true)
        {
            obj.db(db).record(x =>
            {
                x.CalculationGroupID = calculationGroupID;
                x.LinkedCalculationItemID = linkedCalculationItemID;
                x.DisplayText = displayText;
                x.Sequence = sequence;
                x.ForTemplate = forTemplate;
                x.TaxYearID = taxYearID;
                x.CreatedByUserID = lockInfo.UserID;
                x.DateCreated = DateTime.Now;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = x.DateCreated;

                db.CalculationItem.Add(x);
                if (save)
                    db.SaveChanges();
            });
        }
        #endregion CalculationTemplate
        #region ProvCTCItem |-----------------

        /// <summary>
        /// Creates a provisional CTC line. Accrual copies the given values, and projection derives
        /// ProvCalculationValue and ProvFCCalculationValue from the group code, the item sequence
        /// and the ratio. When both UseAccrual and UseProjection are set, the projection branch
        /// runs second and overwrites whatever the accrual branch set.
        /// </summary>
        public static void CreateProvCTCItem(this ProvCTCItem obj, int provHeaderID, ProvEstimationType provEstimationType, CalculationGroup calculationGroup, long? calculationItemID,
      int? companyID, int? companyIncomeCategoryID, decimal calculationValue, decimal fcCalculationValue, CalculationItem calculationItem, int calculationItemSequence,
      int? cicCount, decimal ratio,
      LockInfo lockInfo, IRenveFenDbContext db, bool save = true)
        {
            obj.db(db).record(x =>
            {
                x.ProvHeaderID = provHeaderID;
                // provEstimationType and calculationGroup are dereferenced here, so neither may be
                // null. calculationItem may be null, because it is only tested.
                x.ProvEstimationTypeID = provEstimationType.ProvEstimationTypeID;
                x.CalculationGroupID = calculationGroup.CalculationGroupID;
                x.CalculationItemID = calculationItemID;
                x.CompanyID = companyID;
                x.CompanyIncomeCategoryID = companyIncomeCategoryID;

                // Without UseAccrual, CalculationValue and FCCalculationValue are not taken from
                // the arguments and keep what obj already holds. The projection products below
                // then use those held values.
                if (provEstimationType.UseAccrual)
                {
                    x.CalculationValue = calculationValue;
                    x.FCCalculationValue = fcCalculationValue;

                    if (calculationGroup.GroupCode == "CTC_I")
                    {
                        // A CTC_I line carries into the provisional value only when it has an
                        // item, sits at sequence 1, has no income category and has a cicCount that
                        // is not zero or negative. A null cicCount compares false with <= 0, so
                        // null does not force zero. With sequence 1, an item present and a null
                        // category, cicCount null or 3 copies the value, and cicCount 0 yields 0.
                        if (calculationItem == null || calculationItemSequence != 1 || (companyIncomeCategoryID.HasValue || cicCount <= 0))
                        {
                            x.ProvCalculationValue = 0M;
                            x.ProvFCCalculationValue = 0M;
                        }
                        else
                        {
                            // x holds calculationValue from just above, so this equals the passed
                            // value, e.g. 500 gives 500.
                            x.ProvCalculationValue = x.CalculationValue;
                            x.ProvFCCalculationValue = x.FCCalculationValue;
                        }
                    }
                }

                if (provEstimationType.UseProjection)
                {
                    // Lines in CTC_P and CTC_O never contribute to the projection.
                    if (calculationGroup.GroupCode == "CTC_P" || calculationGroup.GroupCode == "CTC_O")
                    {
                        x.ProvCalculationValue = 0M;
                        x.ProvFCCalculationValue = 0M;
                    }
                    else if (calculationGroup.GroupCode == "CTC_V")
                    {
                        // Within CTC_V only sequences 0 and 2 are zeroed. Any other sequence, 1 or
                        // 3 alike, is scaled: CalculationValue 1000 with ratio 0.25 gives 250.
                        if (calculationItemSequence == 0)
                        {
                            x.ProvCalculationValue = 0M;
                            x.ProvFCCalculationValue = 0M;
                        }
                        else if (calculationItemSequence == 2)
                        {
                            x.ProvCalculationValue = 0M;
                            x.ProvFCCalculationValue = 0M;
                        }
                        else
                        {
                            x.ProvCalculationValue = x.CalculationValue * ratio;
                            x.ProvFCCalculationValue = x.FCCalculationValue * ratio;
                        }
                    }
                    else if (calculationGroup.GroupCode == "CTC_I")
                    {
                        // Same rule as in the accrual branch, so with both flags set the result is
                        // identical. With projection alone, the rule reads the CalculationValue
                        // that obj already held.
                        if (calculationItem == null || calculationItemSequence != 1 || (companyIncomeCategoryID.HasValue || cicCount <= 0))
                        {
                            x.ProvCalculationValue = 0M;
                            x.ProvFCCalculationValue = 0M;
                        }
                        else
                        {
                            x.ProvCalculationValue = x.CalculationValue;
                            x.ProvFCCalculationValue = x.FCCalculationValue;
                        }
                    }
                    else if (calculationGroup.GroupCode != "CTC_M")
                    {
                        // Reached for every group code not matched above except CTC_M, which falls
                        // through and keeps the provisional values obj already held, since the
                        // accrual branch only handles CTC_I. Here both amounts are scaled:
                        // FCCalculationValue 80 with ratio 1.5 gives 120.
                        x.ProvCalculationValue = x.CalculationValue * ratio;
                        x.ProvFCCalculationValue = x.FCCalculationValue * ratio;
                    }
                }

                x.CreatedByUserID = lockInfo.UserID;
                x.ModifiedByUserID = lockInfo.UserID;

                db.ProvCTCItem.Add(x);
                if (save)
                    db.SaveChanges();
            });
        }

        /// <summary>
        /// Records a line-mode string for one group, and optionally one item, under a provisional
        /// header and estimation type. The string is stored unchecked.
        /// </summary>
        public static void CreateProvCTCLineMode(this ProvCTCLineMode obj, int provHeaderID, int provEstimationTypeID, int calculationGroupID, long? calculationItemID,
      string lineMode,
      LockInfo lockInfo, IRenveFenDbContext db, bool save = true)
        {
            obj.db(db).record(x =>
            {
                x.ProvHeaderID = provHeaderID;
                x.ProvEstimationTypeID = provEstimationTypeID;
                x.CalculationGroupID = calculationGroupID;
                x.CalculationItemID = calculationItemID;
                x.LineMode = lineMode;
                x.CreatedByUserID = lockInfo.UserID;
                x.ModifiedByUserID = lockInfo.UserID;

                db.ProvCTCLineMode.Add(x);
                if (save)
                    db.SaveChanges();
            });
        }
        #endregion ProvCTCItem
        #region ProvRTCGlobalValue |-----------------

        /// <summary>
        /// Stores the refined and unrefined royalty percentages, transitional credits and royalty
        /// amounts exactly as passed. Nothing is computed from them here.
        /// </summary>
        public static void CreateProvRTCGlobalValue(this ProvRTCGlobalValue obj, int provHeaderID, int provEstimationTypeID, decimal royaltyPctExclMinRefined,
            decimal royaltyPctExclMinUnrefined, decimal royaltyPctRefined, decimal royaltyPctUnrefined, decimal transitionalCreditRefined, decimal transitionalCreditUnrefined, decimal royaltyRefined, decimal royaltyUnrefined,
          LockInfo lockInfo, IRenveFenDbContext db, bool save = true)
        {
            obj.db(db).record(x =>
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
                x.CreatedByUserID = lockInfo.UserID;
                x.DateCreated = DateTime.Now;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = x.DateCreated;

                db.ProvRTCGlobalValue.Add(x);
                if (save)
                    db.SaveChanges();
            });
        }
        #endregion ProvRTCGlobalValue
        #region ProvRTCItem |-----------------

        /// <summary>
        /// Creates a provisional RTC line. Accrual copies calculationValue, and projection zeroes
        /// groups RTC_K and RTC_H and scales every other group by ratio. With both flags set, the
        /// scaling uses the copied value: 400 with ratio 0.5 gives 200. With projection alone, it
        /// uses whatever CalculationValue obj already held.
        /// </summary>
        public static void CreateProvRTCItem(this ProvRTCItem obj, int provHeaderID, ProvEstimationType provEstimationType, CalculationGroup calculationGroup, long? calculationItemID, int? companyID,
      int? companyIncomeCategoryID, decimal calculationValue, decimal ratio,
      LockInfo lockInfo, IRenveFenDbContext db, bool save = true)
        {
            obj.db(db).record(x =>
            {
                x.ProvHeaderID = provHeaderID;
                // provEstimationType and calculationGroup are dereferenced here and in the
                // branches below, so both must be non-null.
                x.ProvEstimationTypeID = provEstimationType.ProvEstimationTypeID;
                x.CalculationGroupID = calculationGroup.CalculationGroupID;
                x.CalculationItemID = calculationItemID;
                x.CompanyID = companyID;
                x.CompanyIncomeCategoryID = companyIncomeCategoryID;

                if (provEstimationType.UseAccrual)
                {
                    x.CalculationValue = calculationValue;
                }

                if (provEstimationType.UseProjection)
                {
                    if (calculationGroup.GroupCode == "RTC_K" || calculationGroup.GroupCode == "RTC_H")
                        x.ProvCalculationValue = 0M;
                    else
                        x.ProvCalculationValue = x.CalculationValue * ratio;
                }

                x.CreatedByUserID = lockInfo.UserID;
                x.ModifiedByUserID = lockInfo.UserID;

                db.ProvRTCItem.Add(x);
                if (save)
                    db.SaveChanges();
            });
        }
        #endregion ProvRTCItem
        #region CTCItem |-----------------

        /// <summary>
        /// Creates a CTC line for a calculation header, storing the value, the FC value and the
        /// income-statement destination exactly as passed. A null companyIncomeCategoryID stores a
        /// line with no category.
        /// </summary>
        public static void CreateCTCItem(this CTCItem obj, int calcHeaderID, int calculationGroupID, long? calculationItemID, int? companyIncomeCategoryID,
      decimal calculationValue, decimal fcCalculationValue, IncomeStatementDestination destination,
      LockInfo lockInfo, IRenveFenDbContext db, bool save = true)
        {
            obj.db(db).record(x =>
            {
                x.CalcHeaderID = calcHeaderID;
                x.CalculationGroupID = calculationGroupID;
                x.CalculationItemID = calculationItemID;
                x.CompanyIncomeCategoryID = companyIncomeCategoryID;
                x.CalculationValue = calculationValue;
                x.FCCalculationValue = fcCalculationValue;
                x.Destination = destination;
                x.CreatedByUserID = lockInfo.UserID;
                x.DateCreated = DateTime.Now;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = x.DateCreated;

                db.CTCItem.Add(x);
                if (save)
                    db.SaveChanges();
            });
        }

        /// <summary>
        /// Mirror of CreateProvCTCLineMode for the RTC side; it writes into ProvRTCLineMode and
        /// stores the line-mode string unchecked.
        /// </summary>
        public static void CreateProvRTCLineMode(this ProvRTCLineMode obj, int provHeaderID, int provEstimationTypeID, int calculationGroupID, long? calculationItemID,
      string lineMode,
      LockInfo lockInfo, IRenveFenDbContext db, bool save = true)
        {
            obj.db(db).record(x =>
            {
                x.ProvHeaderID = provHeaderID;
                x.ProvEstimationTypeID = provEstimationTypeID;
                x.CalculationGroupID = calculationGroupID;
                x.CalculationItemID = calculationItemID;
                x.LineMode = lineMode;
                x.CreatedByUserID = lockInfo.UserID;
                x.ModifiedByUserID = lockInfo.UserID;

                db.ProvRTCLineMode.Add(x);
                if (save)
                    db.SaveChanges();
            });
        }
        #endregion CTCItem
        #region MergedReport |-----------------

        /// <summary>
        /// Stores a report file together with its column and row selections. selectedColumns,
        /// columnTypes, designators and selectedRows are saved as the caller built them, without
        /// parsing, and worksheetRow and version may be null.
        /// </summary>
        public static void CreateMergedReport(this MergedReport obj, int companyID, string calculationType, int calculationID, int? worksheetRow, int? version, byte[] originalFile, string selectedColumns,
            string columnTypes, string designators, string selectedRows, int keyColumn,
      LockInfo lockInfo, IRenveFenDbContext db, bool save = true)
        {
            obj.db(db).record(x =>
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
                x.CreatedByUserID = lockInfo.UserID;
                x.DateCreated = DateTime.Now;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = x.DateCreated;

                db.MergedReport.Add(x);

                if (save)
                    db.SaveChanges();
            });
        }

        /// <summary>
        /// Links one key value of a merged report to a classifier. Repeated calls with the same key
        /// add further rows, since nothing here looks for an existing one.
        /// </summary>
        public static void CreateMergedReportClassifier(this MergedReportClassifier obj, int companyID, int mergedReportID, string keyValue,
          int classifierID,
      LockInfo lockInfo, IRenveFenDbContext db, bool save = true)
        {
            obj.db(db).record(x =>
            {
                x.CompanyID = companyID;
                x.MergedReportID = mergedReportID;
                x.KeyValue = keyValue;
                x.ClassifierID = classifierID;
                x.CreatedByUserID = lockInfo.UserID;
                x.DateCreated = DateTime.Now;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = x.DateCreated;

                db.MergedReportClassifier.Add(x);

                if (save)
                    db.SaveChanges();
            });
        }
        #endregion MergedReport
        #region WorksheetAttachment |-----------------

        /// <summary>
        /// Stores an attachment against a calculation that is identified by a type string and an
        /// ID, ordered by sequence, with the file name and defined name kept as given.
        /// </summary>
        public static void CreateWorksheetAttachment(this WorksheetAttachment obj, string calculationType, int calculationID, int sequence, string fileName, string definedName, byte[] attachment,
      LockInfo lockInfo, IRenveFenDbContext db, bool save = true)
        {
            obj.db(db).record(x =>
            {
                x.CalculationType = calculationType;
                x.CalculationID = calculationID;
                x.Sequence = sequence;
                x.FileName = fileName;
                x.DefinedName = definedName;
                x.Attachment = attachment;
                x.CreatedByUserID = lockInfo.UserID;
                x.DateCreated = DateTime.Now;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = x.DateCreated;

                db.WorksheetAttachment.Add(x);
                if (save)
                    db.SaveChanges();
            });
        }
        #endregion WorksheetAttachment
        #region WorksheetMapping |-----------------

        /// <summary>
        /// Maps one worksheet row to an item of the given type for a calculation. The sign-change
        /// flag and percentage are stored without range checks, so 150 or -20 is saved too.
        /// </summary>
        public static void CreateWorksheetMapping(this WorksheetMapping obj, string calculationType, int calculationID, int worksheetRow, string itemType, long itemID, bool signChange, decimal percentage,
            LockInfo lockInfo, IRenveFenDbContext db, bool save = true)
        {
            obj.db(db).record(x =>
            {
                x.CalculationType = calculationType;
                x.CalculationID = calculationID;
                x.WorksheetRow = worksheetRow;
                x.ItemType = itemType;
                x.ItemID = itemID;
                x.SignChange = signChange;
                x.Percentage = percentage;
                x.CreatedByUserID = lockInfo.UserID;
                x.DateCreated = DateTime.Now;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = x.DateCreated;

                db.WorksheetMapping.Add(x);
                if (save)
                    db.SaveChanges();
            });
        }
        #endregion WorksheetMapping
        #region FixedRebate |-----------------

        /// <summary>
        /// Records a fixed rebate percentage for one calculation item on a header. It does not
        /// check whether a rebate for that item already exists.
        /// </summary>
        public static void CreateFixedRebate(this FixedRebate obj, int calcHeaderID, long calculationItemID, decimal percentage,
            LockInfo lockInfo, IRenveFenDbContext db, bool save = true)
        {
            obj.db(db).record(x =>
            {
                x.CalcHeaderID = calcHeaderID;
                x.CalculationItemID = calculationItemID;
                x.Percentage = percentage;
                x.CreatedByUserID = lockInfo.UserID;
                x.DateCreated = DateTime.Now;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = x.DateCreated;

                db.FixedRebate.Add(x);
                if (save)
                    db.SaveChanges();
            });
        }
        #endregion FixedRebate
        #region DTFCA |-----------------

        /// <summary>
        /// Stores the value and the VA value for one group on a header, both as given.
        /// </summary>
        public static void CreateDTFCA(this DTFCA obj, int calcHeaderID, int calculationGroupID, decimal value, decimal vaValue,
            LockInfo lockInfo, IRenveFenDbContext db, bool save = true)
        {
            obj.db(db).record(x =>
            {
                x.CalcHeaderID = calcHeaderID;
                x.CalculationGroupID = calculationGroupID;
                x.Value = value;
                x.VAValue = vaValue;
                x.CreatedByUserID = lockInfo.UserID;
                x.DateCreated = DateTime.Now;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = x.DateCreated;

                db.DTFCA.Add(x);
                if (save)
                    db.SaveChanges();
            });
        }
        #endregion DTFCA
    
        // obj.db(db).record(x => ...): the form every helper above fills a new record with.
        /// <summary>Binds a new entity to the context it is recorded in.</summary>
        internal static EntityRecorder<T> db<T>(this T obj, IRenveFenDbContext db) where T : class
        {
            // A new recorder is created for each call, so no state carries over from one creation
            // to the next.
            return new EntityRecorder<T>(obj, db);
        }

        /// <summary>Runs the record action (fill, add and optionally save) on the bound entity.</summary>
        internal sealed class EntityRecorder<T> where T : class
        {
            /// <summary>
            /// The caller's instance; record fills this same object.
            /// </summary>
            private readonly T _obj;

            internal EntityRecorder(T obj, IRenveFenDbContext db)
            {
                _obj = obj;
                // The context is held on the recorder, while the fill actions above reach the
                // context through their own captured db parameter.
                Context = db;
            }

            internal IRenveFenDbContext Context { get; }

            internal void record(Action<T> fill)
            {
                // Runs synchronously. Any exception from the fill, including a failed SaveChanges,
                // propagates to the caller of the Create method, and anything already added is not
                // removed here.
                fill(_obj);
            }
        }
}
}
