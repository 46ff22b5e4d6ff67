using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
	#region ProvHeaderCol

	/// <summary>
	/// One column heading of a provisional header. Sequence orders the columns within the header.
	/// Each column owns the per-estimation-type values in ProvHeaderColValue.
	/// </summary>
	public class ProvHeaderCol
	{

		#region Properties

		
		/// <summary>
		/// The key is an identity column, so the database assigns it on insert. Any value set
		/// before saving is replaced. Required has no effect on an int, since it only rejects null.
		/// </summary>
		[Key]
		[Column(Order = 1)]
		[Required(AllowEmptyStrings = false)]
		[Display(Name = "Prov header col ID")]
		public int ProvHeaderColID { get; set; } // ProvHeaderColID (Primary key)

		/// <summary>
		/// Required never fails on an int, so an unset ProvHeaderID of 0 passes validation. It is
		/// rejected only by the foreign key when the row is saved.
		/// </summary>
		[Required()]
		[Display(Name = "Prov header ID")]
		public int ProvHeaderID { get; set; } // ProvHeaderID

		[Required()]
		[Display(Name = "Sequence")]
		public int Sequence { get; set; } // Sequence

		/// <summary>
		/// AllowEmptyStrings = true lets an empty Description pass validation while null still
		/// fails. This matches the NOT NULL nvarchar column below. Longer text fails validation
		/// before the insert.
		/// </summary>
		[Required(AllowEmptyStrings = true)]
		[MaxLength(300)]
		[StringLength(300)]
		[Display(Name = "Description")]
		public string Description { get; set; } // Description (length: 300)

		[Required()]
		[Display(Name = "Created by user ID")]
		public int CreatedByUserID { get; set; } // CreatedByUserID

		[Required()]
		[Display(Name = "Date created")]
		public DateTime DateCreated { get; set; } // DateCreated

		[Required()]
		[Display(Name = "Modified by user ID")]
		public int ModifiedByUserID { get; set; } // ModifiedByUserID

		[Required()]
		[Display(Name = "Date modified")]
		public DateTime DateModified { get; set; } // DateModified

		[Required()]
		[Display(Name = "Active")]
		public bool Active { get; set; } // Active

		// Reverse navigation

		/// <summary>
		/// Child ProvHeaderColValues where [tbl_ProvHeaderColValue].[ProvHeaderColID] point to this entity (FK_tbl_ProvHeaderColValue_tbl_ProvHeaderCol)
		/// </summary>
		public ICollection<ProvHeaderColValue> ProvHeaderColValue { get; set; } // tbl_ProvHeaderColValue.FK_tbl_ProvHeaderColValue_tbl_ProvHeaderCol

		// Foreign keys

		/// <summary>
		/// Parent ProvHeader pointed by [ProvHeaderCol].([ProvHeaderID]) (FK_tbl_ProvHeaderCol_tbl_ProvHeader)
		/// </summary>
		public ProvHeader ProvHeader { get; set; } // FK_tbl_ProvHeaderCol_tbl_ProvHeader

		/// <summary>
		/// Parent User pointed by [ProvHeaderCol].([CreatedByUserID]) (FK_tbl_ProvHeaderCol_tbl_User_CreatedByUserId)
		/// </summary>
		public User CreatedByUser { get; set; } // FK_tbl_ProvHeaderCol_tbl_User_CreatedByUserId

		/// <summary>
		/// Parent User pointed by [ProvHeaderCol].([ModifiedByUserID]) (FK_tbl_ProvHeaderCol_tbl_User_ModifiedByUserId)
		/// </summary>
		public User ModifiedByUser { get; set; } // FK_tbl_ProvHeaderCol_tbl_User_ModifiedByUserId

		#endregion

		/// <summary>
		/// The audit dates default to local time, not UTC, and are read twice, so they can differ
		/// by a few ticks. Callers must still set CreatedByUserID and ModifiedByUserID. Both
		/// default to 0, which fails the User foreign keys on save.
		/// </summary>
		public ProvHeaderCol()
		{
			DateCreated = DateTime.Now;
			DateModified = DateTime.Now;
			Active = true;
			// Starting with an empty list lets callers add values to a new column without a null
			// check.
			ProvHeaderColValue = new List<ProvHeaderColValue>();
		}
	}


	#endregion

	#region ProvHeaderColConfiguration

	/// <summary>
	/// Entity Framework Fluent Configuration for [dbo].[tbl_ProvHeaderCol] table/view (auto generated)
	/// </summary>
	public class ProvHeaderColConfiguration : EntityTypeConfiguration<ProvHeaderCol>
	{
		/// <summary>
		/// ProvHeaderColConfiguration constructor for [dbo].[tbl_ProvHeaderCol] table/view (auto generated)
		/// </summary>
		public ProvHeaderColConfiguration() : this("dbo")
		{
		}

		/// <summary>
		/// ProvHeaderColConfiguration constructor for [dbo].[tbl_ProvHeaderCol] table/view (auto generated)
		/// </summary>
		/// <param name="schema">The table/view schema</param>
		public ProvHeaderColConfiguration(string schema)
		{
			// Passing a schema other than "dbo" maps the same entity to that schema's table.
			ToTable(@"tbl_ProvHeaderCol", schema);
			HasKey(x => x.ProvHeaderColID);

			// The datetime columns used for the audit dates store about 3 ms precision and accept
			// years from 1753 only. DateTime.MinValue cannot be saved.
			Property(x => x.ProvHeaderColID).HasColumnName(@"ProvHeaderColID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
			Property(x => x.ProvHeaderID).HasColumnName(@"ProvHeaderID").HasColumnType("int").IsRequired();
			Property(x => x.Sequence).HasColumnName(@"Sequence").HasColumnType("int").IsRequired();
			Property(x => x.Description).HasColumnName(@"Description").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
			Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
			Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
			Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
			Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
			Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();


			// Foreign keys
			
			HasRequired(a => a.CreatedByUser).WithMany(b => b.ProvHeaderCol_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false); // FK_tbl_ProvHeaderCol_tbl_User_CreatedByUserId
			// Cascade delete is off for every parent here. Deleting a user or header that still
			// has columns fails at the foreign key unless those rows are removed first.
			HasRequired(a => a.ModifiedByUser).WithMany(b => b.ProvHeaderCol_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false); // FK_tbl_ProvHeaderCol_tbl_User_ModifiedByUserId
			HasRequired(a => a.ProvHeader).WithMany(b => b.ProvHeaderCol).HasForeignKey(c => c.ProvHeaderID).WillCascadeOnDelete(false); // FK_tbl_ProvHeaderCol_tbl_ProvHeader
		}
	}

	#endregion

}
// </auto-generated>
