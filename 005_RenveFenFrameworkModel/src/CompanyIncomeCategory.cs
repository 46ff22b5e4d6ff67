/*
 * CompanyIncomeCategory is an entity for one income category of a company, with audit fields, an
 * active flag and mining attributes. The constructor sets defaults and gives each child collection
 * an empty list. The computed properties build display text from the owning Company's name, the
 * description and, when the category has a mine type, the refined state and mine number.
 * IncomeCategoryIdentifier, IncomeCategoryFullName and IncomeCategoryMissingText read
 * Company.CompanyName, so Company must be set or loaded before they are read, or a
 * NullReferenceException is thrown. ToString reads only scalar fields and needs no loaded
 * navigation.
 */
namespace RenveFen.Framework.Model
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Globalization;
    using System.Text;
    
    using RenveFen.Data;

    using Tracer.Serilog.Attributes;
    using Tracer.Serilog.Adapters;

    public class CompanyIncomeCategory
    {
        [TraceScope(Scope.All)]
        public CompanyIncomeCategory()
        {
            // Defaults for a new, unsaved row: no sequence, no mine number, not new, not isolated,
            // and active. The two timestamps come from separate DateTime.Now calls, so they can
            // differ slightly.
            this.Sequence = 0;
            this.MineNumber = 0;
            this.IsNewMine = false;
            this.IsIsolated = false;
            this.DateCreated = DateTime.Now;
            this.DateModified = DateTime.Now;
            this.Active = true;
            // Every child collection starts as an empty list, so callers can Add children before
            // saving without a null check.
            this.CICRate = new List<CICRate>();
            this.CTCItem = new List<CTCItem>();
            this.DISBSSplitMapping = new List<DISBSSplitMapping>();
            this.ProvCTCItem = new List<ProvCTCItem>();
            this.ProvRTCItem = new List<ProvRTCItem>();
            this.RTCItem = new List<RTCItem>();
            this.TRRTCItem = new List<TRRTCItem>();
        }

        #region Primitive Properties
    
        /// <summary>
        /// Key column; its value is generated by the database, as set up in the configuration
        /// class.
        /// </summary>
        [Key, Column(Order = 1)]
        [Required]
        [Display(Name = "Company income category ID")]
        public int CompanyIncomeCategoryID { get; set; }
        
        [Required]
        [Display(Name = "Company ID")]
        public int CompanyID { get; set; }
        
        [MaxLength(50)]
        [StringLength(50)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Category code")]
        public string CategoryCode { get; set; }
        
        [MaxLength(300)]
        [StringLength(300)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Category description")]
        public string CategoryDescription { get; set; }
        
        [Required]
        [Display(Name = "Sequence")]
        public int Sequence { get; set; }
        
        /// <summary>
        /// The mine type drives HasMiningIncome; MineTypeEnum.None means the category has no mine,
        /// and the mine suffix is left out of the display text.
        /// </summary>
        [Required]
        [Display(Name = "Mine type ID")]
        public MineTypeEnum MineTypeID { get; set; }

        [Required]
        [Display(Name = "Mine number")]
        public int MineNumber { get; set; }

        [Required]
        [Display(Name = "Is new mine")]
        public bool IsNewMine { get; set; }

        [Required]
        [Display(Name = "Is isolated")]
        public bool IsIsolated { get; set; }

        /// <summary>
        /// A nullable flag with three states: null adds no refined label, true adds "Refined" and
        /// false adds "Unrefined" in the display properties.
        /// </summary>
        [Display(Name = "Is refined")]
        public bool? IsRefined { get; set; }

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
    
        public ICollection<CICRate> CICRate { get; set; }
        public ICollection<CTCItem> CTCItem { get; set; }
        public ICollection<DISBSSplitMapping> DISBSSplitMapping { get; set; }
        public ICollection<ProvCTCItem> ProvCTCItem { get; set; }
        public ICollection<ProvRTCItem> ProvRTCItem { get; set; }
        public ICollection<RTCItem> RTCItem { get; set; }
        public ICollection<TRRTCItem> TRRTCItem { get; set; }
        public Company Company { get; set; }
        public User CreatedByUser { get; set; }
        public User ModifiedByUser { get; set; }

        #endregion

        #region [Tracer] Logging
        private static LoggerAdapter CompanyIncomeCategoryTracer = LogManagerAdapter.GetLogger(typeof(Model.CompanyIncomeCategory));

        [TraceScope(Scope.All, LogLibrary.Tracer)]
        public override string ToString()
        {
            // The format is culture-invariant and uses only scalar fields. For example, CompanyID
            // 7, code "A1" and description "Sales" give "7: A1: Sales".
            return string.Format(CultureInfo.InvariantCulture, "{0}: {1}: {2}",
                this.CompanyID,
                this.CategoryCode,
                this.CategoryDescription);
        }
        #endregion
        #region Custom Properties

        [TraceScope(Scope.All)]
        public bool HasMiningIncome
        {
            get
            {
                // True for every mine type except None; both display properties use it to decide
                // whether to add the mine suffix.
                return this.MineTypeID != MineTypeEnum.None;
            }
        }

        [TraceScope(Scope.All)]
        public string IncomeCategoryIdentifier
        {
            get
            {
                // Company name and description joined by one space; for example "Acme" and "Gold
                // sales" give "Acme Gold sales".
                return this.Company.CompanyName + " " + this.CategoryDescription;
            }
        }

        [TraceScope(Scope.All)]
        public string IncomeCategoryFullName
        {
            get
            {
                // The nested conditional maps null to "", true to "Refined" and false to
                // "Unrefined".
                string refined = this.IsRefined.HasValue ? this.IsRefined.Value ? "Refined" : "Unrefined" : "";

                string fullName = this.Company.CompanyName + " " + this.CategoryDescription;
                if (this.HasMiningIncome)
                {
                    // For example, Company "Acme", description "Gold sales", IsRefined true and
                    // MineNumber 3 give "Acme Gold sales (Refined mine 3)".
                    fullName += string.Format(" ({0} mine {1})", refined, this.MineNumber);
                }

                return fullName;
            }
        }

        [TraceScope(Scope.All)]
        public string IncomeCategoryMissingText
        {
            get
            {
                // Here the labels are quoted and carry a trailing space, so when IsRefined is null
                // the word "Mine" follows "and " directly.
                string refined = this.IsRefined.HasValue ? this.IsRefined.Value ? "'Refined' " : "'Unrefined' " : "";

                // Reuses IncomeCategoryIdentifier, so this property has the same need for a loaded
                // Company.
                var sb = new StringBuilder("Income Category with Description:'" + this.IncomeCategoryIdentifier + "'");

                if (this.HasMiningIncome)
                {
                    // For example, "Acme Gold sales" with IsRefined false and MineNumber 3 gives
                    // "Income Category with Description:'Acme Gold sales' and 'Unrefined' Mine
                    // with Mine#:'3'".
                    sb.Append(String.Format(" and {0}Mine with Mine#:'{1}'", refined, this.MineNumber));
                }
                return sb.ToString();
            }
        }

        #endregion
    }
}
