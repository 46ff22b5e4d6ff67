/*
 * Records one state change: the user, the time, the required new state and an optional previous
 * state. Nullable keys link it to a calc header, TR year, prov header or carbon tax period. It has
 * no base class, logger or ToString override, so it lacks the Active flag and audit dates of the
 * other entities.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
    public class CalculationStateHistory
    {
        /// <summary>
        /// ChangeDateTime defaults to UTC, whereas the other entities stamp local time.
        /// </summary>
        public CalculationStateHistory()
        {

            //Initialize empty object variables
            ChangeDateTime = DateTime.UtcNow;
        }

        [Key]
        [Column(Order = 1)]
        [Required(AllowEmptyStrings = false)][Display(Name = "Calculation state history ID")]
        public long CalculationStateHistoryID { get; set; }

        [Display(Name = "Calc header ID")]
        public int? CalcHeaderID { get; set; }

        [Display(Name = "Try ear ID")]
        public int? TRYearID { get; set; }

        [Display(Name = "Prov header ID")]
        public int? ProvHeaderID { get; set; }

        /// <summary>
        /// Nullable, so a recorded change can have no previous state.
        /// </summary>
        [Display(Name = "Previous state ID")]
        public int? PreviousStateID { get; set; }

        [Required(AllowEmptyStrings = false)][Display(Name = "New state ID")]
        public int NewStateID { get; set; }

        [Required(AllowEmptyStrings = false)][Display(Name = "Changed user ID")]
        public int ChangedUserID { get; set; }

        [Required(AllowEmptyStrings = false)][Display(Name = "Change date time")]
        public DateTime ChangeDateTime { get; set; }

        [Display(Name = "Carbon tax period ID")]
        public int? CarbonTaxPeriodId { get; set; }

        public CalcHeader CalcHeader { get; set; }

        public CalculationState NewState { get; set; }

        public CalculationState PreviousState { get; set; }

        public ProvHeader ProvHeader { get; set; }

        public TRYear TRYear { get; set; }

        public User User { get; set; }
    }
}
