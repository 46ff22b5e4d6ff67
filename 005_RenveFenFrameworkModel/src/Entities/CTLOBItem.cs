/*
 * Entity for one value row under a CTLOBHeader, tied to a calculation group, a tax year and
 * optionally a calculation item, holding a value and an FC value as decimals.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace RenveFen.Framework.Model.Entities
{
    public class CTLOBItem : ModifiedFieldsWithActiveBaseObject
    {

        #region Constructors
        /// <summary>
        /// Sets the inherited timestamps to local construction time and marks the item active;
        /// navigation properties are left null until loaded or assigned.
        /// </summary>
        public CTLOBItem()
        {
            this.DateCreated = DateTime.Now;
            this.DateModified = DateTime.Now;
            this.Active = true;
			
        }
        #endregion

        #region Properties
        
        [Key]
        [Required]
		[Column(Order = 1)]
		[Display(Name = "Itlobi tem ID")]
        public long CTLOBItemID { get; set; }
        
        [Required]
		[Display(Name = "Itlobh eader ID")]
        public int CTLOBHeaderID { get; set; }
        
        [Required]
		[Display(Name = "Calculation group ID")]
        public int CalculationGroupID { get; set; }
        
		/// <summary>
		/// Nullable, so an item need not point at a calculation item.
		/// </summary>
		[Display(Name = "Calculation item ID")]
        public Nullable<long> CalculationItemID { get; set; }
        
        [Required]
		[Display(Name = "Tax year ID")]
        public int TaxYearID { get; set; }
        
        [Required]
		[Display(Name = "Value")]
        public decimal Value { get; set; }
        
        [Required]
		[Display(Name = "Fcv alue")]
        public decimal FCValue { get; set; }

        #endregion

        #region Relationship properties
        public CalculationGroup CalculationGroup { get; set; }
        public CalculationItem CalculationItem { get; set; }
        public CTLOBHeader CTLOBHeader { get; set; }
        public TaxYear TaxYear { get; set; }
        #endregion


        #region Methods
        [SuppressMessage("ReSharper", "FormatStringProblem")]
        public override string ToString()
        {
            // Shows only Value, formatted with the invariant culture so 1234.5 renders as "Value:
            // 1234.5" whatever the thread culture; FCValue is not shown.
            return string.Format(CultureInfo.InvariantCulture, "Value: {0}", Value);
        }
        #endregion
    }

}
