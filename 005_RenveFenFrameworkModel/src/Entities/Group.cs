/*
 * Represents a named group with reporting settings, an optional designated entity company, and
 * collections of company memberships, view mappings and per-company ordering. The constructor sets
 * the group's own boolean flags to false and fixes starting values for the reporting currency,
 * starting rate and sort mode. It also stamps the audit fields and gives each collection an empty
 * list. ToString returns the name, with a CBC suffix when IsCBCGroup is set, and traces entry,
 * result or failure through a static logger shared by all instances.
 */
namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Linq;
    using RenveFen.Tracer;
    
    public class Group : ModifiedFieldsWithActiveBaseObject
    {
        /// <summary>
        /// Shared by every instance; only ToString uses it.
        /// </summary>
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter _log = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(Group));
        
        public Group()
        {
            this.ShowForeignTax = false;
            // New groups start with ReportingCurrencyID 1, StartingRate 28 and SortMode 1. Code
            // that creates a group without setting these gets those values, so changing them
            // changes every group built this way.
            this.ReportingCurrencyID = 1;
            this.StartingRate = 28;
            this.ExcludeFromAllCompaniesList = false;
            this.SortMode = 1;
            this.IsTaxPayer = false;
            this.IsCBCGroup = false;
            this.DateCreated = System.DateTime.Now;
            this.DateModified = System.DateTime.Now;
            this.Active = true;
            // Empty lists let a new group take members, mappings and ordering entries without null
            // checks.
            this.CompanyGroup = new List<CompanyGroup>();
            this.DDTViewGroupMapping = new List<DDTViewGroupMapping>();
            this.DISBSViewGroupMapping = new List<DISBSViewGroupMapping>();
            this.GroupCompanyOrder = new List<GroupCompanyOrder>();
        }
    
        [Key]
        [Column(Order=1)]
        [Required]
        [Display(Name="Group ID")]
        public int GroupID { get; set; }
        
        /// <summary>
        /// GroupName may be empty but not null under validation, and for a non-CBC group it is the
        /// whole ToString result.
        /// </summary>
        [MaxLength(300)]
        [StringLength(300)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Group name")]
        public string GroupName { get; set; }
        
        [Required]
        [Display(Name="Show foreign tax")]
        public bool ShowForeignTax { get; set; }
        
        [Required]
        [Display(Name="Reporting currency ID")]
        public int ReportingCurrencyID { get; set; }
        
        [Required]
        [Display(Name="Starting rate")]
        public decimal StartingRate { get; set; }
        
        [Required]
        [Display(Name="Exclude from all companies list")]
        public bool ExcludeFromAllCompaniesList { get; set; }
        
        /// <summary>
        /// SortMode is a byte, so only values 0 to 255 can be stored.
        /// </summary>
        [Required]
        [Display(Name="Sort mode")]
        public byte SortMode { get; set; }
        
        [Required]
        [Display(Name="Is tax payer")]
        public bool IsTaxPayer { get; set; }
        
        [Required]
        [Display(Name="Is cbcg roup")]
        public bool IsCBCGroup { get; set; }
        
        /// <summary>
        /// Nullable, so a group need not name a designated entity company.
        /// </summary>
        [Display(Name="Designated entity company ID")]
        public Nullable<int> DesignatedEntityCompanyID { get; set; }
    
        public ICollection<CompanyGroup> CompanyGroup { get; set; }
        public ICollection<DDTViewGroupMapping> DDTViewGroupMapping { get; set; }
        public ICollection<DISBSViewGroupMapping> DISBSViewGroupMapping { get; set; }
        public ICollection<GroupCompanyOrder> GroupCompanyOrder { get; set; }
        public Company Company { get; set; }
        public Currency Currency { get; set; }
        
        /// <summary>
        /// For a non-CBC group the name is returned unchanged, such as "Alpha"; with IsCBCGroup set
        /// it becomes "Alpha (CBC)". A null name returns null in the first case and " (CBC)" in the
        /// second.
        /// </summary>
        public override string ToString()
        {
            var enterTags = new[] { Tuple.Create("traceLevel", "1") };
            long enterTimestamp = 0;
            // If entry is not traced, enterTimestamp stays 0 and is passed as is to the leave
            // trace.
            if (_log.ShouldTrace("ToString()", enterTags, null, null))
            {
                _log.TraceEnter("ToString()", enterTags, null, null);
                enterTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            string returnString;
            try
            {
                if (!this.IsCBCGroup)
                {
                    returnString = this.GroupName;
                }
                else
                {
                    // CurrentCulture has no visible effect here because the only argument is a
                    // string.
                    returnString = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} (CBC)", this.GroupName);
                }
            }
            catch (Exception ex)
            {
                var errorNames = new[] { "$exception" };
                var errorValues = new object[] { ex };
                var errorTags = new[] { Tuple.Create("traceLevel", "1") };
                if (_log.ShouldTrace("ToString()", errorTags, errorNames, errorValues))
                {
                    // The failure is traced as a leave that carries the exception before the
                    // rethrow, which keeps the original stack trace.
                    _log.TraceLeave("ToString()", errorTags, enterTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), errorNames, errorValues);
                }
                throw;
            }

            var resultNames = new string[] { null };
            var resultValues = new object[] { returnString };
            var leaveTags = new[] { Tuple.Create("traceLevel", "1") };
            if (_log.ShouldTrace("ToString()", leaveTags, resultNames, resultValues))
            {
                _log.TraceLeave("ToString()", leaveTags, enterTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
            }

            return returnString;
        }
    }
}
