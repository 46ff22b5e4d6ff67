/*
 * Entity for one line of a DDTView: current and previous year values, each also in an FC variant,
 * tied to a calculation group and item. It takes part in the shared calculation-item contracts:
 * CalculationIdentifierId exposes the owning view ID, and ICalcItem sees CalculationItemID as
 * nullable through an explicit adapter. DDTMapping and GLRMapping rows hang off it, and ToString
 * prints the two year values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Entities
{
    
    public class DDTItem : ModifiedFieldsWithActiveBaseObject, ICalcItemTemplateInfo, ICalcItem
    {

        #region Constructors
        /// <summary>
        /// Starts active with local-time stamps and empty mapping collections; TableName stays null
        /// until set.
        /// </summary>
        public DDTItem()
        {
            this.DateCreated = DateTime.Now;
            this.DateModified = DateTime.Now;
            this.Active = true;
            this.DDTMapping = new List<DDTMapping>();
            this.GLRMapping = new List<GLRMapping>();
			
        }
        #endregion

        #region Properties
        
        [Key]
        [Required]
		[Column(Order = 1)]
		[Display(Name = "Ddti tem ID")]
        public long DDTItemID { get; set; }
        
        [Required]
		[Display(Name = "Ddtv iew ID")]
        public int DDTViewID { get; set; }
        
        [Required]
		[Display(Name = "Calculation group ID")]
        public int CalculationGroupID { get; set; }
        
        [Required]
		[Display(Name = "Calculation item ID")]
        public long CalculationItemID { get; set; }
        
        [Required]
		[Display(Name = "Current year value")]
        public decimal CurrentYearValue { get; set; }
        
		/// <summary>
		/// Null means no previous-year figure; ToString prints it as NULL.
		/// </summary>
		[Display(Name = "Previous year value")]
        public Nullable<decimal> PreviousYearValue { get; set; }
        
        [Required]
		[Display(Name = "Fcc urrent year value")]
        public decimal FCCurrentYearValue { get; set; }
        
		[Display(Name = "Fcp revious year value")]
        public Nullable<decimal> FCPreviousYearValue { get; set; }

        /// <summary>
        /// The table a logged change of this item is made against ("DDTItem"); not stored.
        /// </summary>
        [NotMapped]
        public string TableName { get; set; }

        #endregion

        #region Relationship properties
        public ICollection<DDTMapping> DDTMapping { get; set; }
        public ICollection<GLRMapping> GLRMapping { get; set; }
        public CalculationGroup CalculationGroup { get; set; }
        public CalculationItem CalculationItem { get; set; }
        public DDTView DDTView { get; set; }
        #endregion


        #region Implemented interfaces
        /// <summary>
        /// Read-only; for this item type the calculation identifier is the view it belongs to.
        /// </summary>
        public int CalculationIdentifierId => DDTViewID;

        /// <summary>
        /// Explicit implementation bridging the nullable interface member to the non-nullable
        /// column: reads always return a value, and assigning null through ICalcItem stores 0, so
        /// setting null and reading back gives 0.
        /// </summary>
        long? ICalcItem.CalculationItemID
        {
            get => CalculationItemID;
            set => CalculationItemID = value.GetValueOrDefault();
        }
        #endregion
        #region Methods
        [SuppressMessage("ReSharper", "FormatStringProblem")]
        public override string ToString()
        {
            // Casting to object lets the conditional mix a string and a decimal; with 10 and null
            // the result is "Current: 10, Previous: NULL".
            return string.Format(CultureInfo.InvariantCulture, "Current: {0}, Previous: {1}", CurrentYearValue, PreviousYearValue == null ? "NULL" : (object)PreviousYearValue);
        }
        #endregion
    }

}
