/*
 * Converts a compound quantity in two steps. The internal constructor fixes the quantity and the
 * target numerator unit, then Per supplies the denominator unit and passes both units to
 * CompoundQuantity.As.
 */
#region

using System;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

#endregion

namespace RenveFen.Logic.CarbonX
{
	public class CompoundQuantityConversionHelper
	{
		private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(CompoundQuantityConversionHelper));
		private readonly CompoundQuantity _originalCompoundQuantity;
		private readonly Enum _targetNumeratorUnit;

		internal CompoundQuantityConversionHelper(CompoundQuantity originalCompoundQuantity, Enum targetNumeratorUnit)
		{
			using (_log.LogEnterAndLeaveLevel3("originalCompoundQuantity", originalCompoundQuantity, "targetNumeratorUnit", targetNumeratorUnit))
			{
				try
				{
					_originalCompoundQuantity = originalCompoundQuantity;
					_targetNumeratorUnit = targetNumeratorUnit;
				}
				catch (Exception ex)
				{
					_log.Error(ex.Message, "$exception", ex);
					throw;
				}
			}
		}

		/// <summary>
		/// Each call converts from the stored original, so one helper can serve several
		/// denominators. The result is traced at level 1, while the constructor traces at level 3.
		/// </summary>
		public double Per(Enum denominatorUnit)
		{
			using (_log.LogEnterAndLeaveLevel1("denominatorUnit", denominatorUnit))
			{
				try
				{
					var returnValue = _originalCompoundQuantity.As(_targetNumeratorUnit, denominatorUnit);
					using (_log.LogReturn(returnValue))
					{
						return returnValue;
					}
				}
				catch (Exception ex)
				{
					_log.Error(ex.Message, "$exception", ex);
					throw;
				}
			}
		}
	}
}
