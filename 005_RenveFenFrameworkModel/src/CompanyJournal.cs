/*
 * CompanyJournal is an entity for a company's journal, holding a code, a description, separate
 * debit and credit display texts, audit fields and two child item collections. The constructor
 * sets the timestamps and the active flag and gives both collections empty lists. Two static
 * helpers return fixed, read-only lists of default journal names. The contra list is built from
 * the equity list, so any change to the equity names also reaches the contra list.
 */
namespace RenveFen.Framework.Model
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Globalization;
    
    using Tracer.Serilog.Attributes;
    using Tracer.Serilog.Adapters;

    public class CompanyJournal
    {
        [TraceScope(Scope.All)]
        public CompanyJournal()
        {
            // Each timestamp comes from its own DateTime.Now call; new journals start active.
            this.DateCreated = DateTime.Now;
            this.DateModified = DateTime.Now;
            this.Active = true;
            // Empty lists let items be added before the journal is saved.
            this.TaxJournalItem = new List<TaxJournalItem>();
            this.TRJournalItem = new List<TRJournalItem>();
        }

        #region Primitive Properties
    
        /// <summary>
        /// A long key, mapped to a bigint identity column.
        /// </summary>
        [Key, Column(Order = 1)]
        [Required]
        [Display(Name = "Company journal ID")]
        public long CompanyJournalID { get; set; }
        
        [Required]
        [Display(Name = "Company ID")]
        public int CompanyID { get; set; }
        
        [MaxLength(50)]
        [StringLength(50)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Code")]
        public string Code { get; set; }
        
        [MaxLength(300)]
        [StringLength(300)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Description")]
        public string Description { get; set; }
        
        /// <summary>
        /// DRDisplayText and CRDisplayText are the debit-side and credit-side labels, each up to
        /// 100 characters.
        /// </summary>
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Drd isplay text")]
        public string DRDisplayText { get; set; }
        
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Crd isplay text")]
        public string CRDisplayText { get; set; }
        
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

        #endregion
        #region Navigation Properties
    
        public ICollection<TaxJournalItem> TaxJournalItem { get; set; }
        public ICollection<TRJournalItem> TRJournalItem { get; set; }
        public Company Company { get; set; }
        public User CreatedByUser { get; set; }
        public User ModifiedByUser { get; set; }

        #endregion

        #region [Tracer] Logging
        private static LoggerAdapter CompanyJournalTracer = LogManagerAdapter.GetLogger(typeof(Model.CompanyJournal));

        [TraceScope(Scope.All, LogLibrary.Tracer)]
        public override string ToString()
        {
            // For example, Code "J1", Description "Equity", DR "Debit" and CR "Credit" give: J1 -
            // "Equity", DR: "Debit", CR: "Credit".
            return string.Format(CultureInfo.InvariantCulture, "{0} - \"{1}\", DR: \"{2}\", CR: \"{3}\"",
                this.Code,
                this.Description,
                this.DRDisplayText,
                this.CRDisplayText);
        }
        #endregion

        #region Custom Logic

        /// <summary>
        /// <para>Default values for Equity journals.</para>
        /// <para>This a convenient way to avoid a 
        /// <strong>'journal not found'</strong> error when balancing.</para>
        /// </summary>
        /// <returns><c>the list of default journals</c></returns>
        [TraceScope(Scope.All)]
        public static IList<String> GetEquityJournals()
        {
            // A new list is built on each call and wrapped by AsReadOnly, so callers cannot change
            // the defaults; Add through the IList throws NotSupportedException. It holds five
            // names in this fixed order.
            return new List<String>
            {
                "OCI - Revaluation reserve",                  // revaluation reserve
                "OCI - Foreign currency translation reserve", // foreign currency
                "OCI - Other",                                // other
                "Equity",                                     // equity
                "Intercompany"                                // intercompany
            }.AsReadOnly();
        }

        /// <summary>
        /// <para>Default values for contra journals.</para>
        /// <para>This a convenient way to avoid a 
        /// <strong>'journal not found'</strong> error when balancing.</para>
        /// </summary>
        /// <returns><c>the list of default journals</c></returns>
        [TraceScope(Scope.All)]
        public static IList<String> GetContraJournalValues()
        {
            // A mutable local list starts with the deferred tax entry so the equity names can be
            // appended after it.
            var jnList = new List<String>
            {
                "Deferred tax income statement" // deferred tax income statement

            };
            // add Equity journals
            jnList.AddRange(CompanyJournal.GetEquityJournals());

            // The final order is the deferred tax entry, the five equity names, Goodwill, then the
            // associate inventory entry: eight names in all.
            jnList.Add("Goodwill");

            // add Associate Unrealised Profit Inventory
            jnList.Add("Associate - unrealised profit inventory");

            // The wrapper covers a list that only this method held, so the returned view cannot be
            // changed by anyone.
            return jnList.AsReadOnly();
        }
        #endregion        
    }
}
