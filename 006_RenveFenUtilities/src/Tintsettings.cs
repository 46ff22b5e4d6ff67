/*
 * Plain mutable settings object: each of the four properties reads and writes its backing field
 * directly, with no validation or range check on the weights.
 */
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities
{
	public class TintSettings
	{
		private bool calculationColourTintRequired;

		private double headerTintWeight = -0.35;

		private double selectedCellTintWeight = -0.15;

		/// <summary>
		/// Defaults to 0, and the required flag to false, until set through the properties.
		/// </summary>
		private double calculationColourTintWeight;

		static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(TintSettings));

		public bool CalculationColourTintRequired { get => calculationColourTintRequired; set => calculationColourTintRequired = value; }

		public double CalculationColourTintWeight { get => calculationColourTintWeight; set => calculationColourTintWeight = value; }

		public double HeaderTintWeight { get => headerTintWeight; set => headerTintWeight = value; }

		public double SelectedCellTintWeight { get => selectedCellTintWeight; set => selectedCellTintWeight = value; }
	}
}
