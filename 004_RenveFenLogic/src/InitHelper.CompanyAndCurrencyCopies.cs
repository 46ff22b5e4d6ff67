/*
 * Extension methods that copy fields from RenveFen.Framework.Model.Entities objects onto
 * RenveFen.Data objects: company, controlled foreign company and its calculation, company
 * currency, income category, journal, user group, country code, currency, calculation header and
 * the DDT header. ToCompanyDataModel builds a new target, while each CopyFrom overwrites the
 * fields of the passed target and returns that same reference, so calls can be chained. Every
 * method is wrapped in the same InitHelperTracer pattern. ShouldTrace gates an entry trace and a
 * start timestamp. A failure is traced with the exception and rethrown. A success is traced with
 * the result as the leave value. No state is shared between the methods beyond InitHelperTracer.
 */
using System;

namespace RenveFen.Logic
{
    public static partial class InitHelper
    {
        /// <summary>
        /// Creates a new data-model Company from a framework Company entity. It first requires
        /// IsDivisionLastCheck to have a value, then fills every target property in one object
        /// initializer. The caller gets either a fully populated object or an exception; there is
        /// never a half-filled result, because the object is only assigned after the initializer
        /// finishes.
        /// </summary>
        public static RenveFen.Data.Company ToCompanyDataModel(this RenveFen.Framework.Model.Entities.Company item)
        {
            // The names and values arrays are parallel, so index 0 of each describes the same
            // argument. Here "item" pairs with the entity, which is logged by reference without
            // being read.
            String[] logNames = new String[] { "item" };
            object[] logValues = new object[] { item };
            // Every trace call in this file passes the same single traceLevel option. Each later
            // phase builds a fresh options array rather than reusing this one.
            System.Tuple<string, string>[] logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
            // The start timestamp stays 0 unless the entry trace below actually runs. In that case
            // a later leave trace receives 0 as its start value.
            long logTimestampn1 = 0;
            // ShouldTrace receives the same method label, options, names and values as TraceEnter.
            // Only a true result causes the entry trace and the timer read.
            if (InitHelperTracer.ShouldTrace("ToCompanyDataModel(Company)", logOptions, logNames, logValues))
            {
                InitHelperTracer.TraceEnter("ToCompanyDataModel(Company)", logOptions, logNames, logValues);
                // The timestamp is read after TraceEnter returns, so time spent writing the entry
                // trace is not counted in the interval later passed to TraceLeave.
                logTimestampn1 = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            // Declared outside the try so the success-path trace and the return after the catch
            // can still read it. The catch always rethrows, so the compiler knows this is assigned
            // whenever control reaches those lines.
            RenveFen.Data.Company modelResult_ToCompanyDataModel;
            try
            {
                // IsDivisionLastCheck is read once into a local. The null test and the later
                // .Value therefore see the same value, and .Value cannot throw because the null
                // case leaves the method first. A null item fails here with a
                // NullReferenceException, which the catch traces and rethrows.
                var isDivisionLastCheck = item.IsDivisionLastCheck;
                if (isDivisionLastCheck == null)
                {
                    // Example: an entity with CompanyID 12 and CompanyName "North" produces the
                    // message "Division check for company: 12 North failed". The exception is
                    // thrown inside the try, so it is traced as a failure before it leaves the
                    // method.
                    throw new Exception($"Division check for company: {item.CompanyID} {item.CompanyName} failed");
                }

                // The properties are copied one for one, except two. IsDivision takes the checked
                // value of IsDivisionLastCheck. CarbonXDataProviderRegistered is derived as true
                // when item.carbonx_DataProvider is not null and false otherwise, so no part of
                // that related object is copied. Any exception thrown by a property getter here
                // reaches the catch before the new object is assigned.
                modelResult_ToCompanyDataModel = new RenveFen.Data.Company()
                {
                    ID = item.CompanyID,
                    Name = item.CompanyName,
                    IsForConsolidation = item.IsForConsolidation,
                    IsForeign = item.IsForeign,
                    IsDivision = isDivisionLastCheck.Value,
                    AcquisitionDate = item.AcquisitionDate,
                    DisposalDate = item.DisposalDate,
                    InclusionPercentage = item.InclusionPercentage,
                    CompanyReference = item.CompanyReference,
                    UseCBC = item.UseCBC,
                    TaxJurisdictionID = item.TaxJurisdictionID,
                    IncorporatedInID = item.IncorporatedInID,
                    ClassifierTemplateID = item.ClassifierTemplateID,
                    UseRoyalty = item.UseRoyalty,
                    ApproverCalculationEditable = item.ApproverCalculationEditable,
                    ReviewerCalculationEditable = item.ReviewerCalculationEditable,
                    IncludeReviewStage = item.IncludeReviewStage,
                    CompanyRegistrationNumber = item.CompanyRegistrationNumber,
                    CarbonXDataProviderRegistered = item.carbonx_DataProvider != null,
                    AssessableLossBroughtForwardInputMethod = item.AssessableLossBroughtForwardInputMethod,
                    RoyaltyCapexRingFencingMethod = item.RoyaltyCapexRingFencingMethod,
                    GroupOverviewDisplayText = item.GroupOverviewDisplayText
                };
            }
            catch (Exception logException)
            {
                // On failure the traced pair is renamed to "$exception" and carries the caught
                // exception. TraceLeave therefore records the failure in the slot where a success
                // records the result.
                logNames = new String[] { "$exception" };
                logValues = new object[] { logException };
                logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
                if (InitHelperTracer.ShouldTrace("ToCompanyDataModel(Company)", logOptions, logNames, logValues))
                {
                    // The interval runs from the entry timestamp, or 0 when no entry trace ran, to
                    // a fresh timestamp taken at the moment of the failure.
                    InitHelperTracer.TraceLeave("ToCompanyDataModel(Company)", logOptions, logTimestampn1, System.Diagnostics.Stopwatch.GetTimestamp(), logNames, logValues);
                }
                // A bare throw rethrows the same exception with its original stack trace, so
                // callers see the real failing line rather than this catch.
                throw;
            }

            // A null name marks the traced value as the method's return value rather than a named
            // argument.
            logNames = new String[] { null };
            logValues = new object[] { modelResult_ToCompanyDataModel };
            logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
            if (InitHelperTracer.ShouldTrace("ToCompanyDataModel(Company)", logOptions, logNames, logValues))
            {
                // The leave trace is reached only when the try completed, so it always carries a
                // fully built result.
                InitHelperTracer.TraceLeave("ToCompanyDataModel(Company)", logOptions, logTimestampn1, System.Diagnostics.Stopwatch.GetTimestamp(), logNames, logValues);
            }
            return modelResult_ToCompanyDataModel;
        }


        /// <summary>
        /// Overwrites the fields of an existing CompanyForDesignatedEntity from a framework Company
        /// and returns the same target. It applies the same IsDivisionLastCheck rule as
        /// ToCompanyDataModel and copies most of the same fields. It sets no registration number,
        /// no CarbonX flag and no group overview text. Those properties keep whatever value the
        /// target already had.
        /// </summary>
        public static RenveFen.Data.CompanyForDesignatedEntity CopyFrom(this RenveFen.Data.CompanyForDesignatedEntity self, RenveFen.Framework.Model.Entities.Company item)
        {
            // Both the target and the source are logged, with the target first, in matching name
            // and value order.
            String[] logNames = new String[] { "self", "item" };
            object[] logValues = new object[] { self, item };
            System.Tuple<string, string>[] logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
            long logTimestampn1 = 0;
            // The method label in the trace includes both parameter types, which tells this
            // overload apart from the other CopyFrom methods in this class.
            if (InitHelperTracer.ShouldTrace("CopyFrom(CompanyForDesignatedEntity, Company)", logOptions, logNames, logValues))
            {
                InitHelperTracer.TraceEnter("CopyFrom(CompanyForDesignatedEntity, Company)", logOptions, logNames, logValues);
                logTimestampn1 = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                // The check runs before any assignment. A null IsDivisionLastCheck therefore
                // leaves the target untouched, rather than partly overwritten, when the exception
                // is thrown.
                var isDivisionLastCheck = item.IsDivisionLastCheck;
                if (isDivisionLastCheck == null)
                {
                    throw new Exception($"Division check for company: {item.CompanyID} {item.CompanyName} failed");
                }

                // From here on each line writes straight into self. An exception partway through,
                // such as a failing getter, leaves the earlier fields already changed on the
                // caller's object.
                self.ID = item.CompanyID;
                self.Name = item.CompanyName;
                self.IsForConsolidation = item.IsForConsolidation;
                self.IsForeign = item.IsForeign;
                // The local has already been checked for null, so .Value here always yields the
                // checked value.
                self.IsDivision = isDivisionLastCheck.Value;
                self.AcquisitionDate = item.AcquisitionDate;
                self.DisposalDate = item.DisposalDate;
                self.InclusionPercentage = item.InclusionPercentage;
                self.CompanyReference = item.CompanyReference;
                self.UseCBC = item.UseCBC;
                self.TaxJurisdictionID = item.TaxJurisdictionID;
                self.IncorporatedInID = item.IncorporatedInID;
                self.ClassifierTemplateID = item.ClassifierTemplateID;
                self.UseRoyalty = item.UseRoyalty;
                self.ApproverCalculationEditable = item.ApproverCalculationEditable;
                self.ReviewerCalculationEditable = item.ReviewerCalculationEditable;
                self.IncludeReviewStage = item.IncludeReviewStage;

                // These two methods are set after the review-stage flag, in the reverse order of
                // the object initializer in ToCompanyDataModel. Since every line is a plain
                // property copy, the order has no effect on the result.
                self.RoyaltyCapexRingFencingMethod = item.RoyaltyCapexRingFencingMethod;
                self.AssessableLossBroughtForwardInputMethod = item.AssessableLossBroughtForwardInputMethod;
            }
            catch (Exception logException)
            {
                // The failure trace is the same as in ToCompanyDataModel. It still reports the
                // exception even when the target was partly written before the failure.
                logNames = new String[] { "$exception" };
                logValues = new object[] { logException };
                logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
                if (InitHelperTracer.ShouldTrace("CopyFrom(CompanyForDesignatedEntity, Company)", logOptions, logNames, logValues))
                {
                    InitHelperTracer.TraceLeave("CopyFrom(CompanyForDesignatedEntity, Company)", logOptions, logTimestampn1, System.Diagnostics.Stopwatch.GetTimestamp(), logNames, logValues);
                }
                // The exception is rethrown unchanged after tracing. Partial writes to self are
                // not undone.
                throw;
            }

            // On success the traced return value is the target itself, because this method returns
            // the object it was given.
            logNames = new String[] { null };
            logValues = new object[] { self };
            logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
            if (InitHelperTracer.ShouldTrace("CopyFrom(CompanyForDesignatedEntity, Company)", logOptions, logNames, logValues))
            {
                InitHelperTracer.TraceLeave("CopyFrom(CompanyForDesignatedEntity, Company)", logOptions, logTimestampn1, System.Diagnostics.Stopwatch.GetTimestamp(), logNames, logValues);
            }
            // The return value is the same reference that was passed in, which lets callers write
            // new X().CopyFrom(entity).
            return self;
        }

        /// <summary>
        /// Copies the ID, name and parent company ID of a controlled foreign company onto the data
        /// object and returns that object. The source's key is named Id while the target's is named
        /// ID.
        /// </summary>
        public static RenveFen.Data.ControlledForeignCompany CopyFrom(this RenveFen.Data.ControlledForeignCompany self, RenveFen.Framework.Model.Entities.ControlledForeignCompany item)
        {
            String[] logNames = new String[] { "self", "item" };
            object[] logValues = new object[] { self, item };
            System.Tuple<string, string>[] logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
            long logTimestampn1 = 0;
            if (InitHelperTracer.ShouldTrace("CopyFrom(ControlledForeignCompany, ControlledForeignCompany)", logOptions, logNames, logValues))
            {
                InitHelperTracer.TraceEnter("CopyFrom(ControlledForeignCompany, ControlledForeignCompany)", logOptions, logNames, logValues);
                logTimestampn1 = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                // A null self or item throws a NullReferenceException on this first line, inside
                // the try, so it is traced as a failure and rethrown.
                self.ID = item.Id;
                self.Name = item.Name;
                // The parent company ID is copied as a value. No parent object is loaded or
                // checked here.
                self.ParentCompanyId = item.ParentCompanyId;
            }
            catch (Exception logException)
            {
                // Failure handling matches the other CopyFrom methods: the exception is logged as
                // "$exception", then rethrown.
                logNames = new String[] { "$exception" };
                logValues = new object[] { logException };
                logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
                if (InitHelperTracer.ShouldTrace("CopyFrom(ControlledForeignCompany, ControlledForeignCompany)", logOptions, logNames, logValues))
                {
                    InitHelperTracer.TraceLeave("CopyFrom(ControlledForeignCompany, ControlledForeignCompany)", logOptions, logTimestampn1, System.Diagnostics.Stopwatch.GetTimestamp(), logNames, logValues);
                }
                throw;
            }

            // The leave trace logs the updated target under a null name as the return value.
            logNames = new String[] { null };
            logValues = new object[] { self };
            logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
            if (InitHelperTracer.ShouldTrace("CopyFrom(ControlledForeignCompany, ControlledForeignCompany)", logOptions, logNames, logValues))
            {
                InitHelperTracer.TraceLeave("CopyFrom(ControlledForeignCompany, ControlledForeignCompany)", logOptions, logTimestampn1, System.Diagnostics.Stopwatch.GetTimestamp(), logNames, logValues);
            }
            return self;
        }

        /// <summary>
        /// Fills a controlled foreign company calculation from its entity. Besides plain fields, it
        /// reaches through two navigation properties, ControlledForeignCompany for the name and
        /// CalculationCalcHeader for the company ID. Both must be populated on the entity, or the
        /// copy fails partway through.
        /// </summary>
        public static RenveFen.Data.ControlledForeignCompanyCalculation CopyFrom(this RenveFen.Data.ControlledForeignCompanyCalculation self, RenveFen.Framework.Model.Entities.ControlledForeignCompanyCalculation item)
        {
            String[] logNames = new String[] { "self", "item" };
            object[] logValues = new object[] { self, item };
            System.Tuple<string, string>[] logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
            long logTimestampn1 = 0;
            if (InitHelperTracer.ShouldTrace("CopyFrom(ControlledForeignCompanyCalculation, ControlledForeignCompanyCalculation)", logOptions, logNames, logValues))
            {
                InitHelperTracer.TraceEnter("CopyFrom(ControlledForeignCompanyCalculation, ControlledForeignCompanyCalculation)", logOptions, logNames, logValues);
                logTimestampn1 = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                self.ID = item.Id;
                // The name comes from the related ControlledForeignCompany, not from the
                // calculation itself. If that navigation property is null, a
                // NullReferenceException is thrown after ID has already been written to self.
                self.CFCName = item.ControlledForeignCompany.Name;
                // ParentCalcHeaderId is only assigned when CtcCalcHeaderId has a value. With a
                // null source the target keeps its previous parent ID, which for a freshly
                // constructed target is that property's default.
                if (item.CtcCalcHeaderId != null)
                    self.ParentCalcHeaderId = item.CtcCalcHeaderId.Value;
                // CalcHeaderId is copied from the key, while CompanyID on the next line is read
                // through the loaded CalculationCalcHeader object. The two are not checked against
                // each other.
                self.CalcHeaderId = item.CalculationCalcHeaderId;
                self.CompanyID = item.CalculationCalcHeader.CompanyId;
                // The three FBE exemption values and UseLinkedCompanyValues are copied as they
                // are, with no validation.
                self.FBEExemption1 = item.FBEExemption1;
                self.FBEExemption2 = item.FBEExemption2;
                self.FBEExemption3 = item.FBEExemption3;
                self.UseLinkedCompanyValues = item.UseLinkedCompanyValues;
            }
            catch (Exception logException)
            {
                // A failure at any point, including a missing navigation property, is traced with
                // the exception and rethrown. Fields written before it stay set on self.
                logNames = new String[] { "$exception" };
                logValues = new object[] { logException };
                logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
                if (InitHelperTracer.ShouldTrace("CopyFrom(ControlledForeignCompanyCalculation, ControlledForeignCompanyCalculation)", logOptions, logNames, logValues))
                {
                    InitHelperTracer.TraceLeave("CopyFrom(ControlledForeignCompanyCalculation, ControlledForeignCompanyCalculation)", logOptions, logTimestampn1, System.Diagnostics.Stopwatch.GetTimestamp(), logNames, logValues);
                }
                throw;
            }

            // The success trace reports the fully updated target as the return value.
            logNames = new String[] { null };
            logValues = new object[] { self };
            logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
            if (InitHelperTracer.ShouldTrace("CopyFrom(ControlledForeignCompanyCalculation, ControlledForeignCompanyCalculation)", logOptions, logNames, logValues))
            {
                InitHelperTracer.TraceLeave("CopyFrom(ControlledForeignCompanyCalculation, ControlledForeignCompanyCalculation)", logOptions, logTimestampn1, System.Diagnostics.Stopwatch.GetTimestamp(), logNames, logValues);
            }
            return self;
        }

        /// <summary>
        /// Copies a company currency record field by field onto the data object. It renames
        /// CompanyCurrencyID to ID and passes the sequence, change flags, currency, start and end
        /// dates and spot rate through unchanged.
        /// </summary>
        public static RenveFen.Data.CompanyCurrency CopyFrom(this RenveFen.Data.CompanyCurrency self, RenveFen.Framework.Model.Entities.CompanyCurrency item)
        {
            String[] logNames = new String[] { "self", "item" };
            object[] logValues = new object[] { self, item };
            System.Tuple<string, string>[] logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
            long logTimestampn1 = 0;
            if (InitHelperTracer.ShouldTrace("CopyFrom(CompanyCurrency, CompanyCurrency)", logOptions, logNames, logValues))
            {
                InitHelperTracer.TraceEnter("CopyFrom(CompanyCurrency, CompanyCurrency)", logOptions, logNames, logValues);
                logTimestampn1 = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                // Every assignment in this block is a direct copy. Dates and the spot rate are not
                // converted, rounded or compared to one another, so an end date before the start
                // date passes through as it is.
                self.ID = item.CompanyCurrencyID;
				self.CompanyID = item.CompanyID;
				self.Sequence = item.Sequence;
				self.ChangeLC = item.ChangeLC;
				self.ChangeFC = item.ChangeFC;
				self.ChangeHI = item.ChangeHI;
				self.CurrencyID = item.CurrencyID;
				self.StartDate = item.StartDate;
				self.EndDate = item.EndDate;
				// SpotRate is the last field written. A failure on an earlier line leaves it and
				// the fields after the failing one at their previous values.
				self.SpotRate = item.SpotRate;
            }
            catch (Exception logException)
            {
                // The failure path logs the exception under "$exception" using the same traceLevel
                // option as the entry trace.
                logNames = new String[] { "$exception" };
                logValues = new object[] { logException };
                logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
                if (InitHelperTracer.ShouldTrace("CopyFrom(CompanyCurrency, CompanyCurrency)", logOptions, logNames, logValues))
                {
                    InitHelperTracer.TraceLeave("CopyFrom(CompanyCurrency, CompanyCurrency)", logOptions, logTimestampn1, System.Diagnostics.Stopwatch.GetTimestamp(), logNames, logValues);
                }
                throw;
            }

            // After a successful copy, the updated target is logged as the result before it is
            // returned.
            logNames = new String[] { null };
            logValues = new object[] { self };
            logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
            if (InitHelperTracer.ShouldTrace("CopyFrom(CompanyCurrency, CompanyCurrency)", logOptions, logNames, logValues))
            {
                InitHelperTracer.TraceLeave("CopyFrom(CompanyCurrency, CompanyCurrency)", logOptions, logTimestampn1, System.Diagnostics.Stopwatch.GetTimestamp(), logNames, logValues);
            }
            return self;
        }

        /// <summary>
        /// Copies an income category onto the data object. Several fields are renamed: CategoryCode
        /// to Code, CategoryDescription to Description and MineTypeID to MineType. The remaining
        /// identifiers and the mine flags keep their names.
        /// </summary>
        public static RenveFen.Data.CompanyIncomeCategory CopyFrom(this RenveFen.Data.CompanyIncomeCategory self, RenveFen.Framework.Model.Entities.CompanyIncomeCategory item)
        {
            String[] logNames = new String[] { "self", "item" };
            object[] logValues = new object[] { self, item };
            System.Tuple<string, string>[] logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
            long logTimestampn1 = 0;
            if (InitHelperTracer.ShouldTrace("CopyFrom(CompanyIncomeCategory, CompanyIncomeCategory)", logOptions, logNames, logValues))
            {
                InitHelperTracer.TraceEnter("CopyFrom(CompanyIncomeCategory, CompanyIncomeCategory)", logOptions, logNames, logValues);
                logTimestampn1 = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                self.ID = item.CompanyIncomeCategoryID;
				self.CompanyID = item.CompanyID;
				// Code and Description come from the differently named CategoryCode and
				// CategoryDescription on the entity.
				self.Code = item.CategoryCode;
				self.Description = item.CategoryDescription;
				self.Sequence = item.Sequence;
				// MineType receives the MineTypeID key, not a loaded mine-type object. No
				// navigation property is read anywhere in this method.
				self.MineType = item.MineTypeID;
				self.MineNumber = item.MineNumber;
				self.IsNewMine = item.IsNewMine;
				self.IsIsolated = item.IsIsolated;
				self.IsRefined = item.IsRefined;
            }
            catch (Exception logException)
            {
                // Any exception from the copy is traced with its start timestamp and the current
                // one, then rethrown unchanged.
                logNames = new String[] { "$exception" };
                logValues = new object[] { logException };
                logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
                if (InitHelperTracer.ShouldTrace("CopyFrom(CompanyIncomeCategory, CompanyIncomeCategory)", logOptions, logNames, logValues))
                {
                    InitHelperTracer.TraceLeave("CopyFrom(CompanyIncomeCategory, CompanyIncomeCategory)", logOptions, logTimestampn1, System.Diagnostics.Stopwatch.GetTimestamp(), logNames, logValues);
                }
                throw;
            }

            // The leave trace on success carries the updated category as the return value.
            logNames = new String[] { null };
            logValues = new object[] { self };
            logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
            if (InitHelperTracer.ShouldTrace("CopyFrom(CompanyIncomeCategory, CompanyIncomeCategory)", logOptions, logNames, logValues))
            {
                InitHelperTracer.TraceLeave("CopyFrom(CompanyIncomeCategory, CompanyIncomeCategory)", logOptions, logTimestampn1, System.Diagnostics.Stopwatch.GetTimestamp(), logNames, logValues);
            }
            return self;
        }

        /// <summary>
        /// Copies a journal's ID, description and debit and credit display texts onto the data
        /// object. The source's DRDisplayText and CRDisplayText become the target's DRJournal and
        /// CRJournal.
        /// </summary>
        public static RenveFen.Data.CompanyJournal CopyFrom(this RenveFen.Data.CompanyJournal self, RenveFen.Framework.Model.Entities.CompanyJournal item)
        {
            String[] logNames = new String[] { "self", "item" };
            object[] logValues = new object[] { self, item };
            System.Tuple<string, string>[] logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
            long logTimestampn1 = 0;
            if (InitHelperTracer.ShouldTrace("CopyFrom(CompanyJournal, CompanyJournal)", logOptions, logNames, logValues))
            {
                InitHelperTracer.TraceEnter("CopyFrom(CompanyJournal, CompanyJournal)", logOptions, logNames, logValues);
                logTimestampn1 = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                self.ID = item.CompanyJournalID;
				self.Description = item.Description;
				// Only the display texts are copied into DRJournal and CRJournal. No other journal
				// data is read here.
				self.DRJournal = item.DRDisplayText;
				self.CRJournal = item.CRDisplayText;
            }
            catch (Exception logException)
            {
                // The exception is recorded as "$exception" and rethrown after the leave trace.
                logNames = new String[] { "$exception" };
                logValues = new object[] { logException };
                logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
                if (InitHelperTracer.ShouldTrace("CopyFrom(CompanyJournal, CompanyJournal)", logOptions, logNames, logValues))
                {
                    InitHelperTracer.TraceLeave("CopyFrom(CompanyJournal, CompanyJournal)", logOptions, logTimestampn1, System.Diagnostics.Stopwatch.GetTimestamp(), logNames, logValues);
                }
                throw;
            }

            // On success the journal target is logged under a null name as the return value.
            logNames = new String[] { null };
            logValues = new object[] { self };
            logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
            if (InitHelperTracer.ShouldTrace("CopyFrom(CompanyJournal, CompanyJournal)", logOptions, logNames, logValues))
            {
                InitHelperTracer.TraceLeave("CopyFrom(CompanyJournal, CompanyJournal)", logOptions, logTimestampn1, System.Diagnostics.Stopwatch.GetTimestamp(), logNames, logValues);
            }
            return self;
        }

        /// <summary>
        /// Copies the link between a company and a user group as three IDs onto the data object.
        /// </summary>
        public static RenveFen.Data.CompanyUserGroup CopyFrom(this RenveFen.Data.CompanyUserGroup self, RenveFen.Framework.Model.Entities.CompanyUserGroup item)
        {
            String[] logNames = new String[] { "self", "item" };
            object[] logValues = new object[] { self, item };
            System.Tuple<string, string>[] logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
            long logTimestampn1 = 0;
            if (InitHelperTracer.ShouldTrace("CopyFrom(CompanyUserGroup, CompanyUserGroup)", logOptions, logNames, logValues))
            {
                InitHelperTracer.TraceEnter("CopyFrom(CompanyUserGroup, CompanyUserGroup)", logOptions, logNames, logValues);
                logTimestampn1 = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                // Only key values are copied. Neither the company nor the user group is looked up
                // or checked to exist.
                self.ID = item.CompanyUserGroupID;
				self.CompanyID = item.CompanyID;
				self.UserGroupID = item.UserGroupID;
            }
            catch (Exception logException)
            {
                // The failure path is identical to the other copies: trace the exception, then
                // rethrow it with its stack intact.
                logNames = new String[] { "$exception" };
                logValues = new object[] { logException };
                logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
                if (InitHelperTracer.ShouldTrace("CopyFrom(CompanyUserGroup, CompanyUserGroup)", logOptions, logNames, logValues))
                {
                    InitHelperTracer.TraceLeave("CopyFrom(CompanyUserGroup, CompanyUserGroup)", logOptions, logTimestampn1, System.Diagnostics.Stopwatch.GetTimestamp(), logNames, logValues);
                }
                throw;
            }

            logNames = new String[] { null };
            logValues = new object[] { self };
            logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
            if (InitHelperTracer.ShouldTrace("CopyFrom(CompanyUserGroup, CompanyUserGroup)", logOptions, logNames, logValues))
            {
                InitHelperTracer.TraceLeave("CopyFrom(CompanyUserGroup, CompanyUserGroup)", logOptions, logTimestampn1, System.Diagnostics.Stopwatch.GetTimestamp(), logNames, logValues);
            }
            return self;
        }

        /// <summary>
        /// Copies a country code record onto the data object, renaming CountryCodeID to ID and
        /// passing the two-letter, three-letter, name and numeric codes through unchanged.
        /// </summary>
        public static RenveFen.Data.CountryCode CopyFrom(this RenveFen.Data.CountryCode self, RenveFen.Framework.Model.Entities.CountryCode item)
        {
            String[] logNames = new String[] { "self", "item" };
            object[] logValues = new object[] { self, item };
            System.Tuple<string, string>[] logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
            long logTimestampn1 = 0;
            if (InitHelperTracer.ShouldTrace("CopyFrom(CountryCode, CountryCode)", logOptions, logNames, logValues))
            {
                InitHelperTracer.TraceEnter("CopyFrom(CountryCode, CountryCode)", logOptions, logNames, logValues);
                logTimestampn1 = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                // The codes are copied without any format or length checks. A three-letter value
                // placed in TwoLetterCode would pass straight through.
                self.ID = item.CountryCodeID;
				self.TwoLetterCode = item.TwoLetterCode;
				self.ThreeLetterCode = item.ThreeLetterCode;
				self.Country = item.Country;
				self.NumericCode = item.NumericCode;
            }
            catch (Exception logException)
            {
                // Failures are traced under "$exception" and then rethrown unchanged.
                logNames = new String[] { "$exception" };
                logValues = new object[] { logException };
                logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
                if (InitHelperTracer.ShouldTrace("CopyFrom(CountryCode, CountryCode)", logOptions, logNames, logValues))
                {
                    InitHelperTracer.TraceLeave("CopyFrom(CountryCode, CountryCode)", logOptions, logTimestampn1, System.Diagnostics.Stopwatch.GetTimestamp(), logNames, logValues);
                }
                throw;
            }

            logNames = new String[] { null };
            logValues = new object[] { self };
            logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
            if (InitHelperTracer.ShouldTrace("CopyFrom(CountryCode, CountryCode)", logOptions, logNames, logValues))
            {
                InitHelperTracer.TraceLeave("CopyFrom(CountryCode, CountryCode)", logOptions, logTimestampn1, System.Diagnostics.Stopwatch.GetTimestamp(), logNames, logValues);
            }
            return self;
        }

        /// <summary>
        /// Copies a currency's ID, code, name and reporting-currency flag onto the data object.
        /// Code and Name come from CurrencyCode and CurrencyName.
        /// </summary>
        public static RenveFen.Data.Currency CopyFrom(this RenveFen.Data.Currency self, RenveFen.Framework.Model.Entities.Currency item)
        {
            String[] logNames = new String[] { "self", "item" };
            object[] logValues = new object[] { self, item };
            System.Tuple<string, string>[] logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
            long logTimestampn1 = 0;
            if (InitHelperTracer.ShouldTrace("CopyFrom(Currency, Currency)", logOptions, logNames, logValues))
            {
                InitHelperTracer.TraceEnter("CopyFrom(Currency, Currency)", logOptions, logNames, logValues);
                logTimestampn1 = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                self.ID = item.CurrencyID;
				self.Code = item.CurrencyCode;
				self.Name = item.CurrencyName;
				// IsReportingCurrency is copied as it is. Nothing here checks whether another
				// currency also carries the flag.
				self.IsReportingCurrency = item.IsReportingCurrency;
            }
            catch (Exception logException)
            {
                // Same failure handling as the other copies: trace the exception, then rethrow.
                logNames = new String[] { "$exception" };
                logValues = new object[] { logException };
                logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
                if (InitHelperTracer.ShouldTrace("CopyFrom(Currency, Currency)", logOptions, logNames, logValues))
                {
                    InitHelperTracer.TraceLeave("CopyFrom(Currency, Currency)", logOptions, logTimestampn1, System.Diagnostics.Stopwatch.GetTimestamp(), logNames, logValues);
                }
                throw;
            }

            logNames = new String[] { null };
            logValues = new object[] { self };
            logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
            if (InitHelperTracer.ShouldTrace("CopyFrom(Currency, Currency)", logOptions, logNames, logValues))
            {
                InitHelperTracer.TraceLeave("CopyFrom(Currency, Currency)", logOptions, logTimestampn1, System.Diagnostics.Stopwatch.GetTimestamp(), logNames, logValues);
            }
            return self;
        }

        /// <summary>
        /// Fills a CurrentCalculation from a CalcHeader entity. Only three fields are copied, the
        /// header's Id, its calculation state ID and the opening-balances flag. Other properties of
        /// the target keep their values.
        /// </summary>
        public static RenveFen.Data.CurrentCalculation CopyFrom(this RenveFen.Data.CurrentCalculation self, RenveFen.Framework.Model.Entities.CalcHeader item)
        {
            String[] logNames = new String[] { "self", "item" };
            object[] logValues = new object[] { self, item };
            System.Tuple<string, string>[] logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
            long logTimestampn1 = 0;
            if (InitHelperTracer.ShouldTrace("CopyFrom(CurrentCalculation, CalcHeader)", logOptions, logNames, logValues))
            {
                InitHelperTracer.TraceEnter("CopyFrom(CurrentCalculation, CalcHeader)", logOptions, logNames, logValues);
                logTimestampn1 = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                // The header's Id becomes the calculation's ID, and CalculationStateId becomes
                // StateID. Only the state key is copied, not a state object.
                self.ID = item.Id;
                self.StateID = item.CalculationStateId;
                self.OpeningBalancesEntered = item.OpeningBalancesEntered;
            }
            catch (Exception logException)
            {
                // Failures are logged with the exception and rethrown unchanged.
                logNames = new String[] { "$exception" };
                logValues = new object[] { logException };
                logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
                if (InitHelperTracer.ShouldTrace("CopyFrom(CurrentCalculation, CalcHeader)", logOptions, logNames, logValues))
                {
                    InitHelperTracer.TraceLeave("CopyFrom(CurrentCalculation, CalcHeader)", logOptions, logTimestampn1, System.Diagnostics.Stopwatch.GetTimestamp(), logNames, logValues);
                }
                throw;
            }

            logNames = new String[] { null };
            logValues = new object[] { self };
            logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
            if (InitHelperTracer.ShouldTrace("CopyFrom(CurrentCalculation, CalcHeader)", logOptions, logNames, logValues))
            {
                InitHelperTracer.TraceLeave("CopyFrom(CurrentCalculation, CalcHeader)", logOptions, logTimestampn1, System.Diagnostics.Stopwatch.GetTimestamp(), logNames, logValues);
            }
            return self;
        }

        /// <summary>
        /// Fills a DDT data object from a DDTHeader entity. Only the header ID and the tax period
        /// ID are copied, so any other properties on the target keep their current values.
        /// </summary>
        public static RenveFen.Data.DDT CopyFrom(this RenveFen.Data.DDT self, RenveFen.Framework.Model.Entities.DDTHeader item)
        {
            String[] logNames = new String[] { "self", "item" };
            object[] logValues = new object[] { self, item };
            System.Tuple<string, string>[] logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
            long logTimestampn1 = 0;
            if (InitHelperTracer.ShouldTrace("CopyFrom(DDT, DDTHeader)", logOptions, logNames, logValues))
            {
                InitHelperTracer.TraceEnter("CopyFrom(DDT, DDTHeader)", logOptions, logNames, logValues);
                logTimestampn1 = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                // DDTHeaderID becomes the target's ID. The tax period is copied as a key only.
                self.ID = item.DDTHeaderID;
				self.TaxPeriodID = item.TaxPeriodID;
            }
            catch (Exception logException)
            {
                // A failure on either assignment is traced with the exception, then rethrown.
                logNames = new String[] { "$exception" };
                logValues = new object[] { logException };
                logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
                if (InitHelperTracer.ShouldTrace("CopyFrom(DDT, DDTHeader)", logOptions, logNames, logValues))
                {
                    InitHelperTracer.TraceLeave("CopyFrom(DDT, DDTHeader)", logOptions, logTimestampn1, System.Diagnostics.Stopwatch.GetTimestamp(), logNames, logValues);
                }
                throw;
            }

            // The success trace reports the same DDT instance that the method then returns.
            logNames = new String[] { null };
            logValues = new object[] { self };
            logOptions = new System.Tuple<string, string>[] { new System.Tuple<string, string>("traceLevel", "5") };
            if (InitHelperTracer.ShouldTrace("CopyFrom(DDT, DDTHeader)", logOptions, logNames, logValues))
            {
                InitHelperTracer.TraceLeave("CopyFrom(DDT, DDTHeader)", logOptions, logTimestampn1, System.Diagnostics.Stopwatch.GetTimestamp(), logNames, logValues);
            }
            return self;
        }

    }

}
