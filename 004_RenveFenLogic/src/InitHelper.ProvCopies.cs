/*
 * Copies values from framework entity objects onto the matching data-model objects for provisional
 * tax: headers, values, columns, estimation types, line modes, tax periods and tax years. Each
 * CopyFrom extension overwrites fields on an existing target and returns that same instance, so a
 * call like new Data.ProvHeader().CopyFrom(entity) builds and fills in one expression. The two
 * line-mode copies take the estimation type as a separate argument and read its ID and code from
 * it, not from the line mode. Two To...DataModel methods create a fresh data object instead of
 * filling one.
 */
using NJsonSchema.Validation;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    using Framework = RenveFen.Framework.Model.Entities;
    public static partial class InitHelper
    {
        /// <summary>
        /// Entity keys are renamed on the way: MergedReportClassifierID becomes ID and KeyValue
        /// becomes Name. A null self or item throws NullReferenceException on the first assignment,
        /// so only a non-null target is ever changed.
        /// </summary>
        public static Data.MCInfo CopyFrom(this Data.MCInfo self, Framework.MergedReportClassifier item)
        {
            self.ID = item.MergedReportClassifierID;
            self.Name = item.KeyValue;
            self.ClassifierID = item.ClassifierID;

            return self;
        }

        /// <summary>
        /// The caller must pass the estimation type that belongs to item, because its ID and code
        /// are copied as given. Nothing here compares them with the line mode.
        /// </summary>
        public static Data.ProvCTCLineMode CopyFrom(this Data.ProvCTCLineMode self, Framework.ProvCTCLineMode item, Framework.ProvEstimationType estimationType)
        {
            self.ID = item.ProvCTCLineModeID;
            self.EstimationTypeID = estimationType.ProvEstimationTypeID;
            self.EstimationTypeCode = estimationType.Code;
            self.CalculationGroupID = item.CalculationGroupID;
            self.CalculationItemID = item.CalculationItemID;
            self.LineMode = item.LineMode;

            return self;
        }

        public static Data.ProvEstimationType CopyFrom(this Data.ProvEstimationType self, Framework.ProvEstimationType item)
        {
            self.ID = item.ProvEstimationTypeID;
            self.Code = item.Code;
            self.Description = item.Description;
            self.UseAccrual = item.UseAccrual;
            self.UseEstimate = item.UseEstimate;
            self.UseProjection = item.UseProjection;

            return self;
        }

        public static Data.ProvHeader CopyFrom(this Data.ProvHeader self, Framework.ProvHeader item)
        {
            self.ID = item.ProvHeaderID;
            // The entity's CalculationStateID is stored under the shorter StateID.
            self.StateID = item.CalculationStateID;
            self.TaxPeriodEndDate = item.TaxPeriodEndDate;
            self.Sequence = item.Sequence;
            self.GroupID = item.GroupID;
            self.EstimatedTaxPayable = item.EstimatedTaxPayable;

            return self;
        }

        public static Data.ProvHeaderValue CopyFrom(this Data.ProvHeaderValue self, Framework.ProvHeaderValue item)
        {
            self.ID = item.ProvHeaderValueID;
            // Field names are shortened in the data model: AccrualValue goes to AccValue,
            // ProvisionalValue to ProvValue and UseInEstimate to InEstimate.
            self.AccValue = item.AccrualValue;
            self.RebateValue = item.RebateValue;
            self.ProvValue = item.ProvisionalValue;
            self.InEstimate = item.UseInEstimate;

            return self;
        }

        public static Data.ProvHeaderCol CopyFrom(this Data.ProvHeaderCol self, Framework.ProvHeaderCol item)
        {
            self.ID = item.ProvHeaderColID;
            self.Sequence = item.Sequence;
            self.Description = item.Description;

            return self;
        }

        public static Data.ProvHeaderColValue CopyFrom(this Data.ProvHeaderColValue self, Framework.ProvHeaderColValue item)
        {
            // Only the key and the value are carried over.
            self.ID = item.ProvHeaderColValueID;
            self.Value = item.Value;

            return self;
        }

        public static Data.ProvRTCGlobalValue CopyFrom(this Data.ProvRTCGlobalValue self, Framework.ProvRTCGlobalValue item)
        {
            // The ID is the owning header's ProvHeaderID, not a key of its own, so this data
            // object is identified by its header.
            self.ID = item.ProvHeaderID;
            self.RoyaltyPctExclMinRefined = item.RoyaltyPctExclMinRefined;
            self.RoyaltyPctExclMinUnrefined = item.RoyaltyPctExclMinUnrefined;
            self.RoyaltyPctRefined = item.RoyaltyPctRefined;
            self.RoyaltyPctUnrefined = item.RoyaltyPctUnrefined;
            self.TransitionalCreditRefined = item.TransitionalCreditRefined;
            self.TransitionalCreditUnrefined = item.TransitionalCreditUnrefined;
            self.RoyaltyRefined = item.RoyaltyRefined;
            self.RoyaltyUnrefined = item.RoyaltyUnrefined;

            return self;
        }

        /// <summary>
        /// Works like the CTC line-mode copy: the estimation type ID and code come from the
        /// separate argument, and the caller must pair it correctly with item.
        /// </summary>
        public static Data.ProvRTCLineMode CopyFrom(this Data.ProvRTCLineMode self, Framework.ProvRTCLineMode item, Framework.ProvEstimationType estimationType)
        {
            self.ID = item.ProvRTCLineModeID;
            self.EstimationTypeID = estimationType.ProvEstimationTypeID;
            self.EstimationTypeCode = estimationType.Code;
            self.CalculationGroupID = item.CalculationGroupID;
            self.CalculationItemID = item.CalculationItemID;
            self.LineMode = item.LineMode;

            return self;
        }

        public static Data.ProvTaxPeriod CopyFrom(this Data.ProvTaxPeriod self, Framework.ProvTaxPeriod item)
        {
            // This field set matches ToProvTaxPeriodDataModel below. A field added in one place
            // and not the other would make the two paths give different data objects.
            self.ID = item.ProvTaxPeriodID;
            self.Description = item.Description;
            self.StartDate = item.StartDate;
            self.PaymentDate = item.PaymentDate;
            self.DisplayDate = item.DisplayDate;
            self.Percentage = item.Percentage;
            self.HasUnderestimatePenalty = item.HasUnderestimatePenalty;
            self.PenaltyRange = item.PenaltyRange;

            return self;
        }

        /// <summary>
        /// Builds a new instance from a ProvTaxPeriod entity with the same eight assignments as
        /// CopyFrom. Use it when no target exists yet.
        /// </summary>
        public static Data.ProvTaxPeriod ToProvTaxPeriodDataModel(this Framework.ProvTaxPeriod item)
        {
            return new Data.ProvTaxPeriod
            {
                ID = item.ProvTaxPeriodID,
                Description = item.Description,
                StartDate = item.StartDate,
                PaymentDate = item.PaymentDate,
                DisplayDate = item.DisplayDate,
                Percentage = item.Percentage,
                HasUnderestimatePenalty = item.HasUnderestimatePenalty,
                PenaltyRange = item.PenaltyRange
            };
        }

        public static Data.ProvTaxYear CopyFrom(this Data.ProvTaxYear self, Framework.ProvTaxYear item)
        {
            // This field set matches ToProvTaxYearDataModel below and should stay in step with it.
            self.ID = item.ProvTaxYearID;
            self.Description = item.Description;
            self.StartDate = item.StartDate;
            self.EndDate = item.EndDate;
            self.NumberOfPayments = item.NumberOfPayments;
            self.UseCurrentYear = item.UseCurrentYear;

            return self;
        }

        /// <summary>
        /// Creates a new ProvTaxYear from the entity with the same six fields as CopyFrom,
        /// including NumberOfPayments and UseCurrentYear.
        /// </summary>
        public static Data.ProvTaxYear ToProvTaxYearDataModel(this Framework.ProvTaxYear item)
        {
            return new Data.ProvTaxYear
            {
                ID = item.ProvTaxYearID,
                Description = item.Description,
                StartDate = item.StartDate,
                EndDate = item.EndDate,
                NumberOfPayments = item.NumberOfPayments,
                UseCurrentYear = item.UseCurrentYear
            };
        }
    }
}
