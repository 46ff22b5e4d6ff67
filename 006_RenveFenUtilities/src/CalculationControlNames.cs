using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities
{
    /// <summary>
    /// Fixed short codes used to name calculation screens, plus the formula names.
    /// </summary>
    public class CalculationControlNames
    {
        static readonly LoggerAdapter _classLogger = LogManagerAdapter.GetLogger(typeof(CalculationControlNames));
        
        // CTC = Capital Transaction Calculations
        // CFC = Capital Filter Calculations (the form to enter new, not part of calculation)
        // TR_CTC = Taxable Rollover Calculation name (CTC text param will be changed to TR_CTC for roll overs)
        // PROV_CTC = Capital Provision Calculations
        public const string CTC = "CTC";
        /// <summary>
        /// Per the comment above, CFC names the entry form only and takes no part in the
        /// calculation.
        /// </summary>
        public const string CFC = "CFC";
        /// <summary>
        /// The TR_ codes stand in for their base codes when a rollover is calculated, so each pair
        /// must stay distinct.
        /// </summary>
        public const string TR_CTC = "TR_CTC";
        public const string PROV_CTC = "PROV_CTC";
        
        // DTC = Depreciable Transaction Calculations
        // TR_DTC = Taxable Rollover Calculation name (DTC text param will be changed to TR_DTC for roll overs)
        public const string DTC = "DTC";
        public const string TR_DTC = "TR_DTC";
        
        public const string DDT = "DDT";
        public const string CTL = "CTL";    // Calculation Template Lines
        public const string DISBS = "DISBS";
        public const string GLR = "GLR";
        public const string Journal = "Journal";
        
        // RTC = Real Property Transaction Calculations
        // TR_RTC = Real Taxable Rollover Calculation name (RTC text param will be changed to TR_CTC for roll overs)
        // PROV_RTC = Real Provision Calculations
        public const string RTC = "RTC";
        public const string TR_RTC = "TR_RTC";
        public const string PROV_RTC = "PROV_RTC";
        
        public const string RTL = "RTL";        // Real Calculation Template Lines
        /// <summary>
        /// This is the only per-instance state; all the codes are compile-time constants and can be
        /// read without an instance.
        /// </summary>
        public  string controlType {
            get => _controlType;
            set => _controlType = value;
        }

        // Formulas
        public const string ORIGINALAMOUNT = "OriginalAmount";
        public const string RENVEFENAMOUNT = "RenveFenAmount";

        private string _controlType;
    }
}
