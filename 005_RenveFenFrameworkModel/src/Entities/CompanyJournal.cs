/*
 * Holds one company's accounting journal: its code, texts and the DR and CR display labels, plus
 * optional links to a calculation group and item, and its tax and TR journal item collections. New
 * journals start active, with both timestamps set and empty lists. Id exposes the long key as an
 * int for shared id-based code. Two static helpers supply fixed journal-name lists: the equity
 * names alone, and the contra values that embed the equity names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Entities
{
    public class CompanyJournal : ModifiedFieldsWithActiveBaseObject, IModifiedFieldsObject, IWritableIdItem
    {
        public CompanyJournal()
        {
            // DateTime.Now is read twice, so DateCreated and DateModified can differ by a few
            // ticks.
            this.DateCreated = DateTime.Now;
            this.DateModified = DateTime.Now;
            this.Active = true;
            // The required texts start empty (the model allows empty strings), so a journal the
            // calculations make without them can be saved.
            this.Description = this.DRDisplayText = this.CRDisplayText = string.Empty;
            // Both collections start empty rather than null, so items can be added to a new
            // journal before it is saved.
            this.TaxJournalItem = new List<TaxJournalItem>();
            this.TRJournalItem = new List<TRJournalItem>();
        }

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Company journal ID")]
        public long CompanyJournalID { get; set; }

        [Required]
        [Display(Name = "Company ID")]
        public int CompanyID { get; set; }

        /// <summary>
        /// AllowEmptyStrings still rejects null, and the constructor does not set Code, so it must
        /// be assigned before validation.
        /// </summary>
        [StringLength(50)]
        [Required(AllowEmptyStrings = true)]
        [MaxLength(50)]
        [Display(Name = "Code")]
        public string Code { get; set; }

        [StringLength(300)]
        [Required(AllowEmptyStrings = true)]
        [MaxLength(300)]
        [Display(Name = "Description")]
        public string Description { get; set; }

        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [MaxLength(100)]
        [Display(Name = "Drd isplay text")]
        public string DRDisplayText { get; set; }

        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [MaxLength(100)]
        [Display(Name = "Crd isplay text")]
        public string CRDisplayText { get; set; }

        [Display(Name = "Is system")]
        public bool IsSystem { get; set; }

        [Display(Name = "Most recent index")]
        public int MostRecentIndex { get; set; }

        [Display(Name = "Report include company detail")]
        public bool ReportIncludeCompanyDetail { get; set; }

        [Display(Name = "Report include group item detail")]
        public bool ReportIncludeGroupItemDetail { get; set; }

        [Display(Name = "Calculation Group ID")]
        public int? CalculationGroupID { get; set; }

        [Display(Name = "Calculation Item ID")]
        public long? CalculationItemID { get; set; }

        [Display(Name = "Schema DT")]
        public string SchemaDT { get; set; }

        [Display(Name = "Schema CT")]
        public string SchemaCT { get; set; }

        [Display(Name = "Journal Name")]
        public string JournalName { get; set; }

        [Display(Name = "Group Code")]
        public string GroupCode { get; set; }

        /// <summary>
        /// The journal's operation code (e.g. CTD, CTA).
        /// </summary>
        [Display(Name = "TXB41 journal group")]
        public string TXB41JournalGroup { get; set; }

        public ICollection<TaxJournalItem> TaxJournalItem { get; set; }

        public ICollection<TRJournalItem> TRJournalItem { get; set; }

        public Company Company { get; set; }

        /// <summary>
        /// The getter casts the long key to int, so a key reads back unchanged only while it lies
        /// within int range. The setter widens without loss.
        /// </summary>
        public int Id
        {
            get { return (int)CompanyJournalID; }
            set { CompanyJournalID = value; }
        }

        #region Methods

        public override string ToString()
        {
            // With Code "J1", Description "Tax" and empty DR and CR texts, this gives J1 - "Tax",
            // DR: "", CR: "".
            return string.Format(CultureInfo.InvariantCulture,
                 "{0} - \"{1}\", DR: \"{2}\", CR: \"{3}\"", this.Code, this.Description, this.DRDisplayText, this.CRDisplayText);
        }

        public static IList<string> GetEquityJournals()
        {
            // Each call builds a new list and returns it read-only, so calls to Add or Remove on
            // the result throw rather than alter later calls.
            return (new List<string>
                        {
                            "OCI - Revaluation reserve",
                            "OCI - Foreign currency translation reserve",
                            "OCI - Other",
                            "Equity",
                            "Intercompany"
                        }).AsReadOnly();
        }

        public static IList<string> GetContraJournalValues()
        {
            // The resulting order is this entry, then the five equity names, then "Goodwill" and
            // "Associate - unrealised profit inventory", eight values in all.
            List<string> values = new List<string>
                    {
                        "Deferred tax income statement",

                    };
            values.AddRange(GetEquityJournals());

            values.Add("Goodwill");
            values.Add("Associate - unrealised profit inventory");

            return values.AsReadOnly();
        }

        #endregion Methods
    }
}
