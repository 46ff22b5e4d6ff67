/*
 * Holds a named calculation state with audit fields, together with the collections of other
 * records that refer to a state. The constructor marks the state active, sets both timestamps and
 * gives every collection an empty list. CalculationStateConfiguration maps the scalar properties
 * and the two user links to tbl_CalculationState.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model
{
	public class CalculationState
    {
        [Key]
        [Column(Order=1)]
        [Required]
        [Display(Name = "Calculation state ID")]
        public int CalculationStateID { get; set; }

        /// <summary>
        /// An empty name passes validation but null does not. The limit of 100 matches the column
        /// length set in the configuration.
        /// </summary>
        [Required(AllowEmptyStrings = true)]
        [StringLength(100)]
        [MaxLength(100)]
        [Display(Name = "State name")]
        public string StateName { get; set; }

        [Required]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; }

        [Required]
        [Display(Name = "Date created")]
        public System.DateTime DateCreated { get; set; }

        [Required]
        [Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; }

        [Required]
        [Display(Name = "Date modified")]
        public System.DateTime DateModified { get; set; }

        [Required]
        [Display(Name = "Active")]
        public bool Active { get; set; }

        /// <summary>
        /// A new state is active, and both of its dates come from local DateTime.Now.
        /// CreatedByUserID and ModifiedByUserID stay 0 until a caller sets a real user ID.
        /// </summary>
        public CalculationState()
        {
            DateCreated = System.DateTime.Now;
            DateModified = System.DateTime.Now;
            Active = true;
            carbonx_Period = new List<carbonx_Period>();
            CalcHeader = new List<CalcHeader>();
            // History rows refer to a state in two roles, so each role has its own collection
            // rather than one shared collection.
            CalculationStateHistory_NewStateID = new List<CalculationStateHistory>();
            CalculationStateHistory_PreviousStateID = new List<CalculationStateHistory>();
            ProvHeader = new List<ProvHeader>();
            TRYear = new List<TRYear>();
        }

        /// <summary>
        /// Returns just StateName under the invariant culture, or an empty string when StateName is
        /// null.
        /// </summary>
        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}", StateName);
        }

        public System.Collections.Generic.ICollection<carbonx_Period> carbonx_Period { get; set; }
        public System.Collections.Generic.ICollection<CalcHeader> CalcHeader { get; set; }
        public System.Collections.Generic.ICollection<CalculationStateHistory> CalculationStateHistory_NewStateID { get; set; }
        public System.Collections.Generic.ICollection<CalculationStateHistory> CalculationStateHistory_PreviousStateID { get; set; }
        public System.Collections.Generic.ICollection<ProvHeader> ProvHeader { get; set; }
        public System.Collections.Generic.ICollection<TRYear> TRYear { get; set; }

        public User CreatedByUser { get; set; }
        public User ModifiedByUser { get; set; }
    }

}
