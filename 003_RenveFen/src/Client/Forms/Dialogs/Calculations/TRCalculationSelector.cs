using RenveFen.Client.Forms.Dialogs.Calculations.Accrual;

namespace RenveFen.Client.Forms.Dialogs.Calculations
{
    /// <summary>
    /// Picks the calculations of a tax return calculation to print or export: the same choice as the accrual
    /// <see cref="AccCalculationSelector"/>, where AllowRTC permits the royalty calculations (RTC/RTL).
    /// </summary>
    public class TRCalculationSelector : AccCalculationSelector
    {
        public bool AllowRTC
        {
            set => AllowRoyalty = value;
        }
    }
}
