/*
 * Entity for one line of a DISBSView, holding current and previous year values and their FC
 * variants for a calculation item within a calculation group. It implements the calculation-item
 * contracts: CalcItemId returns its own key, CalculationIdentifierId returns the owning view ID,
 * and the explicit ICalcItem member adapts the nullable interface ID to the required column.
 * DISBSMapping and GLRMapping rows refer to it.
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
    
    public class DISBSItem : ModifiedFieldsWithActiveBaseObject, ICalcItemTemplateInfo, ICalcItem, IModifiedFieldsObject
    {

        #region Constructors
        /// <summary>
        /// Starts active with local-time stamps and empty mapping collections; the calculation
        /// group and item navigations stay null.
        /// </summary>
        public DISBSItem()
        {
            this.DateCreated = DateTime.Now;
            this.DateModified = DateTime.Now;
            this.Active = true;
            this.DISBSMapping = new List<DISBSMapping>();
            this.GLRMapping = new List<GLRMapping>();
			
        }
        #endregion

        #region Properties
        
        [Key]
        [Required]
		[Column(Order = 1)]
		[Display(Name = "Disbsi tem ID")]
        public long DISBSItemID { get; set; }
        
        [Required]
		[Display(Name = "Disbsv iew ID")]
        public int DISBSViewID { get; set; }
        
        [Required]
		[Display(Name = "Calculation item ID")]
        public long CalculationItemID { get; set; }
        
        [Required]
		[Display(Name = "Current year value")]
        public decimal CurrentYearValue { get; set; }
        
		[Display(Name = "Previous year value")]
        public Nullable<decimal> PreviousYearValue { get; set; }
        
        [Required]
		[Display(Name = "Fcc urrent year value")]
        public decimal FCCurrentYearValue { get; set; }
        
		[Display(Name = "Fcp revious year value")]
        public Nullable<decimal> FCPreviousYearValue { get; set; }

        #endregion

        #region Relationship properties
        public ICollection<DISBSMapping> DISBSMapping { get; set; }
        public ICollection<GLRMapping> GLRMapping { get; set; }
        public DISBSView DISBSView { get; set; }
        #endregion
        #region Implemented interfaces
        /// <summary>
        /// Read-only alias of the primary key for the interface.
        /// </summary>
        public long CalcItemId => DISBSItemID;
        [Required]
		[Display(Name = "Calculation group ID")]
        public int CalculationGroupID { get; set; }

        public CalculationGroup CalculationGroup { get; set; }

        public CalculationItem CalculationItem { get; set; }

        public int CalculationIdentifierId => DISBSViewID;

        /// <summary>
        /// Reads widen the long to long?; writing null through ICalcItem stores 0, so null written
        /// in comes back as 0.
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
            // Prints the previous-year value as NULL when absent, e.g. "Current: 5, Previous:
            // NULL"; FC values are left out.
            return string.Format(CultureInfo.InvariantCulture, "Current: {0}, Previous: {1}", CurrentYearValue, PreviousYearValue == null ? "NULL" : (object)PreviousYearValue);
        }
        #endregion
    }

}
