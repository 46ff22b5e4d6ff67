/*
 * Entity linking a DDTItem and its DDTView to an optional DTCItem and an optional previous
 * DTCItem, with its own Active flag.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
    public class DDTMapping
    {

        #region Constructors
        /// <summary>
        /// It carries no timestamps and no base class, so the constructor only sets Active to true.
        /// </summary>
        public DDTMapping()
        {
            this.Active = true;
			
        }
        #endregion

        #region Properties
        
        [Key]
        [Required]
		[Column(Order = 1)]
		[Display(Name = "Ddtm apping ID")]
        public long DDTMappingID { get; set; }
        
        [Required]
		[Display(Name = "Ddtv iew ID")]
        public int DDTViewID { get; set; }
        
		[Display(Name = "Dtci tem ID")]
        public Nullable<long> DTCItemID { get; set; }
        
        [Required]
		[Display(Name = "Ddti tem ID")]
        public long DDTItemID { get; set; }
        
        [Required]
		[Display(Name = "Active")]
        public bool Active { get; set; }
        
		[Display(Name = "Previous dtci tem ID")]
        public Nullable<long> PreviousDTCItemID { get; set; }

        #endregion

        #region Relationship properties
        public DDTItem DDTItem { get; set; }
        public DDTView DDTView { get; set; }
        /// <summary>
        /// Two navigations to DTCItem, one per nullable key, so the current and previous items are
        /// reached separately.
        /// </summary>
        public DTCItem DTCItem_DTCItemID { get; set; }
        public DTCItem PreviousDTCItem { get; set; }
        #endregion


    }

}
