/*
 * Entity for a named view within a DDTHeader that owns DDTItem and DDTMapping rows and is linked
 * to groups through DDTViewGroupMapping rows.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
    public class DDTView
    {

        #region Constructors
        /// <summary>
        /// Only initializes the three child collections; with no base class there are no timestamps
        /// or Active flag to set, and DDTType keeps its enum default.
        /// </summary>
        public DDTView()
        {
            this.DDTItem = new List<DDTItem>();
            this.DDTMapping = new List<DDTMapping>();
            this.DDTViewGroupMapping = new List<DDTViewGroupMapping>();
			
        }
        #endregion

        #region Properties
        
        [Key]
        [Required]
		[Column(Order = 1)]
		[Display(Name = "Ddtv iew ID")]
        public int DDTViewID { get; set; }
        
        /// <summary>
        /// Rejects null but allows an empty name, up to 500 characters.
        /// </summary>
        [MaxLength(500)]
        [StringLength(500)]
        [Required(AllowEmptyStrings = true)]
		[Display(Name = "Name")]
        public string Name { get; set; }
        
        [Required]
		[Display(Name = "Ddth eader ID")]
        public int DDTHeaderID { get; set; }
        
        [Required]
		[Display(Name = "Use for journals")]
        public bool UseForJournals { get; set; }

        /// <summary>
        /// The kind of DDT view; views of two calculations are paired by it.
        /// </summary>
        [Display(Name = "DDT type")]
        public RenveFen.Data.DDTType DDTType { get; set; }

        #endregion

        #region Relationship properties
        public ICollection<DDTItem> DDTItem { get; set; }
        public ICollection<DDTMapping> DDTMapping { get; set; }
        public ICollection<DDTViewGroupMapping> DDTViewGroupMapping { get; set; }
        public DDTHeader DDTHeader { get; set; }
        #endregion

    }

}
