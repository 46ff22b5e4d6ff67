using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace RenveFen.Framework.Model
{
	/// <summary>
	/// A wrapper entity for the CalcDocumentItem entity
	/// Any business logic should be placed here
	/// Lazy loading of all navigation properties has been disabled do prevent unauthorised object access
	/// To load particular entity relationships eager load the required property with the Include keyword after initial retieval from the DbContext
	/// </summary>
    public class CalcDocumentItem
    {
        [Key][Column(Order = 1)][Required][Display(Name = "Calc document item ID")]
        public long CalcDocumentItemID { get; set; }

        [Required][Display(Name = "Tax period ID")]
        public int TaxPeriodID { get; set; }

        [Required][Display(Name = "Calculation type ID")]
        public int CalculationTypeID { get; set; }

        [Required][Display(Name = "Calculation group ID")]
        public int CalculationGroupID { get; set; }

        /// <summary>
        /// Nullable, unlike the group ID, so an item can belong to a calculation group without
        /// pointing at a single calculation item.
        /// </summary>
        [Display(Name = "Calculation item ID")]
        public long? CalculationItemID { get; set; }

        [Required][Display(Name = "Sequence")]
        public int Sequence { get; set; }

        /// <summary>
        /// Every item must belong to a stored CalcDocument; the configuration makes this a required
        /// foreign key.
        /// </summary>
        [Required][Display(Name = "Calc document ID")]
        public long CalcDocumentID { get; set; }

        [Required][Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; }

        [Required][Display(Name = "Date created")]
        public DateTime DateCreated { get; set; }

        [Required][Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; }

        [Required][Display(Name = "Date modified")]
        public DateTime DateModified { get; set; }

        [Required][Display(Name = "Active")]
        public bool Active { get; set; }

        public CalcDocument CalcDocument { get; set; }

        public CalculationType CalculationType { get; set; }

        public User CreatedByUser { get; set; }

        public User ModifiedByUser { get; set; }

        /// <summary>
        /// New items start with Sequence 0, active, and both audit dates set to local time; the
        /// user IDs are left at 0 and must be set before saving, as both are required foreign keys.
        /// </summary>
        public CalcDocumentItem()
        {
            this.Sequence = 0;
            this.DateCreated = DateTime.Now;
            this.DateModified = DateTime.Now;
            this.Active = true;
        }
    }
}
