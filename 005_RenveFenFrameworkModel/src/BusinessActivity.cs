/*
 * Describes a business activity row with audit columns for who created it and who last changed it,
 * an Active flag, and navigation to its company links and to both users.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace RenveFen.Framework.Model
{
  public class BusinessActivity
  {
		/// <summary>
		/// Both dates take local time at construction and Active starts true. The company link list
		/// starts empty rather than null, so items can be added at once.
		/// </summary>
		public BusinessActivity()
		{
			DateCreated = DateTime.Now;
			DateModified = DateTime.Now;
			Active = true;
			this.CompanyBusinessActivity = new List<CompanyBusinessActivity>();
		}

		[Key]
		[Column(Order = 1)]
		[Required]
		[Display(Name = "Business activity ID")]
		public int BusinessActivityID { get; set; }
		
		[MaxLength(100)]
		[StringLength(100)]
		[Required(AllowEmptyStrings = true)]
		[Display(Name = "Activity name")]
		public string ActivityName { get; set; }
		
		/// <summary>
		/// Stays 0 unless set; the configuration makes it a required key to a User.
		/// </summary>
		[Required]
		[Display(Name = "Created by user ID")]
		public int CreatedByUserID { get; set; }
		
		[Required]
		[Display(Name = "Date created")]
		public DateTime DateCreated { get; set; }
		
		[Required]
		[Display(Name = "Modified by user ID")]
		public int ModifiedByUserID { get; set; }
		
		[Required]
		[Display(Name = "Date modified")]
		public DateTime DateModified { get; set; }
		
		[Required]
		[Display(Name = "Active")]
		public bool Active { get; set; }
		
		public ICollection<CompanyBusinessActivity> CompanyBusinessActivity { get; set; }
		public User CreatedByUser { get; set; }
		public User ModifiedByUser { get; set; }
		
  }
}
