/*
 * Immutable settings for one calculation column, which pairs a source income category with a
 * target income category for a company and an optional mine, along with a gold mining tax rate.
 * Callers supply two delegates, so the same settings object can read a decimal from any
 * ICalcItemWithIncomeCategory and write a decimal back to one. The constructor rejects a null
 * delegate and derives the column identifier when none is given.
 */
using System;
using RenveFen.Data;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public class DesignatedEntityCalcAssessableLossIncomeCategoryData
    {
        public DesignatedEntityCalcAssessableLossIncomeCategoryData(
            int companyId, 
            int sourceIncomeCategoryId,
            int mineNo,
            decimal goldMiningTaxRate,
            int targetIncomeCategoryId,
            int sourceHeaderId,
            Func<ICalcItemWithIncomeCategory, decimal> getValue,
            Action<ICalcItemWithIncomeCategory, decimal> writeValue,
            string columnDisplayName,
            bool hasRoyalties,
            MineTypeEnum mineType,
            string columnIdentifier = null)
        {
            CompanyId = companyId;
            SourceIncomeCategoryId = sourceIncomeCategoryId;
            MineNo = mineNo;
            TargetIncomeCategoryId = targetIncomeCategoryId;
            SourceHeaderId = sourceHeaderId;
            // A null delegate throws ArgumentNullException here, so the object is never created
            // without a reader and a writer.
            GetValue = getValue ?? throw new ArgumentNullException(nameof(getValue));
            WriteValue = writeValue ?? throw new ArgumentNullException(nameof(writeValue));
            ColumnDisplayName = columnDisplayName;
            HasRoyalties = hasRoyalties;
            GoldMiningTaxRate = goldMiningTaxRate;
            // A null, empty or whitespace identifier falls back to the source category id as text.
            // For example, source id 7 with "  " gives "7".
            ColumnIdentifier = !string.IsNullOrWhiteSpace(columnIdentifier) 
                ? columnIdentifier 
                : SourceIncomeCategoryId.ToString();
            MineType = mineType;
        }

        public string ColumnIdentifier { get; }
        public string ColumnDisplayName { get; }
        public int CompanyId { get; }
        public int SourceIncomeCategoryId { get; }
        public int MineNo { get; }
        /// <summary>
        /// Derived on each read: mine number 3 gives true, while 0 or any negative number gives
        /// false.
        /// </summary>
        public bool HasMiningIncome => MineNo > 0;
        public bool HasRoyalties { get; }
        public MineTypeEnum MineType { get; }
        public int TargetIncomeCategoryId { get; }
        public int SourceHeaderId { get; }
        public Func<ICalcItemWithIncomeCategory, decimal> GetValue { get; }
        public Action<ICalcItemWithIncomeCategory, decimal> WriteValue { get; }
        public decimal GoldMiningTaxRate { get; }

        private static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(DesignatedEntityCalcAssessableLossIncomeCategoryData));
    }
}
