/*
 * Heads a set of GLRItem, GLRJournal and GLRMapping rows for one company and tax period. It
 * carries a SplitDeferredTaxMappings flag and optional difference totals in two sets.
 */
namespace RenveFen.Framework.Model.Entities
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	
	public class GLRHeader : ModifiedFieldsWithActiveBaseObject
	{
		public GLRHeader()
		{
			this.DateCreated = DateTime.Now;
			this.DateModified = DateTime.Now;
			this.Active = true;
			this.SplitDeferredTaxMappings = false;
			// All three child collections are created here, so a new header can take children
			// without null checks.
			this.GLRItem = new List<GLRItem>();
			this.GLRJournal = new List<GLRJournal>();
			this.GLRMapping = new List<GLRMapping>();
		}
	
		[Key]
		[Column(Order=1)]
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Glrh eader ID")]
		public int GLRHeaderID { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Company ID")]
		public int CompanyID { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Tax period ID")]
		public int TaxPeriodID { get; set; }
	
		[Required(AllowEmptyStrings=false)]
		[Display(Name="Split deferred tax mappings")]
		public bool SplitDeferredTaxMappings { get; set; }
	
		/// <summary>
		/// Nullable, so null means no total has been stored, which is distinct from a total of
		/// zero; FCDifferenceTotal follows the same rule.
		/// </summary>
		[Display(Name="Difference total")]
		public Nullable<decimal> DifferenceTotal { get; set; }
	
		[Display(Name="Fcd ifference total")]
		public Nullable<decimal> FCDifferenceTotal { get; set; }
	
		public ICollection<GLRItem> GLRItem { get; set; }
		public ICollection<GLRJournal> GLRJournal { get; set; }
		public ICollection<GLRMapping> GLRMapping { get; set; }
		public Company Company { get; set; }
		public TaxPeriod TaxPeriod { get; set; }
		
	}
}
