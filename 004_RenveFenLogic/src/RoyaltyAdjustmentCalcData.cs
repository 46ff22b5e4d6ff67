/*
 * Holds, fixed at construction, a source calc header id, target and source income category ids,
 * and two delegates that read and write a decimal on a calc item.
 */
using RenveFen.Framework.Model.Infrastructure;
using System;

namespace RenveFen.Logic
{
	public class RoyaltyAdjustmentCalcData
	{
		private readonly int sourceCalcHeaderId;
		private readonly int targetIncomeCategoryId;
		private readonly int sourceIncomeCategoryId;
		private readonly Func<ICalcItemWithIncomeCategory, decimal> getValue;
		/// <summary>
		/// Counterpart of getValue for storing the decimal; nothing here invokes either delegate.
		/// </summary>
		private readonly Action<ICalcItemWithIncomeCategory, decimal> writeValue;
		/// <summary>
		/// Only the two delegates are null-checked, throwing ArgumentNullException; the ids are
		/// stored as given, so zero or negative values pass.
		/// </summary>
		public RoyaltyAdjustmentCalcData(int sourceCalcHeaderId, int targetIncomeCategoryId, int sourceIncomeCategoryId, Func<ICalcItemWithIncomeCategory, decimal> getValue, Action<ICalcItemWithIncomeCategory, decimal> writeValue)
		{
			this.sourceCalcHeaderId = sourceCalcHeaderId;
			this.targetIncomeCategoryId = targetIncomeCategoryId;
			this.sourceIncomeCategoryId = sourceIncomeCategoryId;
			this.getValue = getValue ?? throw new ArgumentNullException("getValue");
			this.writeValue = writeValue ?? throw new ArgumentNullException("writeValue");
		}
		public int SourceCalcHeaderId
		{
			get
			{
				return sourceCalcHeaderId;
			}
		}
		public int TargetIncomeCategoryId
		{
			get
			{
				return targetIncomeCategoryId;
			}
		}
		public int SourceIncomeCategoryId
		{
			get
			{
				return sourceIncomeCategoryId;
			}
		}
		/// <summary>
		/// Returns the delegate itself, not a value; callers invoke it per item.
		/// </summary>
		public System.Func<ICalcItemWithIncomeCategory, decimal> GetValue
		{
			get
			{
				return getValue;
			}
		}
		public System.Action<ICalcItemWithIncomeCategory, decimal> WriteValue
		{
			get
			{
				return writeValue;
			}
		}
	}
}
