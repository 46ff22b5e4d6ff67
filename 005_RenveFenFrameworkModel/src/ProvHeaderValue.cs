/*
 * Maps per-estimation-type amounts of a ProvHeader to the tbl_ProvHeaderValue table through Entity
 * Framework 6. The ProvHeaderValue entity carries three decimal amounts, a UseInEstimate flag and
 * audit fields. ProvHeaderValueConfiguration declares the table, identity key, column types and
 * four required parent links. Each row ties one ProvHeader to one ProvEstimationType, in the way
 * ProvHeaderColValue ties a header column to an estimation type. Each row also records which users
 * created and last changed it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
	#region ProvHeaderValue

	/// <summary>
	/// Unlike ProvHeaderColValue it has no Section field, and it holds three amounts rather than
	/// one.
	/// </summary>
	public class ProvHeaderValue
	{

		#region Properties

		
		/// <summary>
		/// The database assigns this key on insert, as an Identity column in the configuration.
		/// </summary>
		[Key]
		[Column(Order = 1)]
		[Required(AllowEmptyStrings = false)]
		[Display(Name = "Prov header value ID")]
		public int ProvHeaderValueID { get; set; } // ProvHeaderValueID (Primary key)

		[Required()]
		[Display(Name = "Prov header ID")]
		public int ProvHeaderID { get; set; } // ProvHeaderID

		[Required()]
		[Display(Name = "Prov estimation type ID")]
		public int ProvEstimationTypeID { get; set; } // ProvEstimationTypeID

		/// <summary>
		/// AccrualValue, ProvisionalValue and RebateValue are each mapped to decimal(28,9). Each
		/// keeps at most 9 digits after the point, and an amount with more than 19 integer digits
		/// cannot be stored.
		/// </summary>
		[Required()]
		[Display(Name = "Accrual value")]
		public decimal AccrualValue { get; set; } // AccrualValue

		[Required()]
		[Display(Name = "Provisional value")]
		public decimal ProvisionalValue { get; set; } // ProvisionalValue

		[Required()]
		[Display(Name = "Rebate value")]
		public decimal RebateValue { get; set; } // RebateValue

		/// <summary>
		/// A required bit column, which the constructor sets to false, so a new row has the flag
		/// off unless it is set explicitly.
		/// </summary>
		[Required()]
		[Display(Name = "Use in estimate")]
		public bool UseInEstimate { get; set; } // UseInEstimate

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

		// Foreign keys

		/// <summary>
		/// Parent ProvEstimationType pointed by [ProvHeaderValue].([ProvEstimationTypeID]) (FK_tbl_ProvHeaderValue_tbl_ProvEstimationType)
		/// </summary>
		public ProvEstimationType ProvEstimationType { get; set; } // FK_tbl_ProvHeaderValue_tbl_ProvEstimationType

		/// <summary>
		/// Parent ProvHeader pointed by [ProvHeaderValue].([ProvHeaderID]) (FK_tbl_ProvHeaderValue_tbl_ProvHeader)
		/// </summary>
		public ProvHeader ProvHeader { get; set; } // FK_tbl_ProvHeaderValue_tbl_ProvHeader

		/// <summary>
		/// Parent User pointed by [ProvHeaderValue].([CreatedByUserID]) (FK_tbl_ProvHeaderValue_tbl_User_CreatedByUserId)
		/// </summary>
		public User CreatedByUser { get; set; } // FK_tbl_ProvHeaderValue_tbl_User_CreatedByUserId

		/// <summary>
		/// Parent User pointed by [ProvHeaderValue].([ModifiedByUserID]) (FK_tbl_ProvHeaderValue_tbl_User_ModifiedByUserId)
		/// </summary>
		public User ModifiedByUser { get; set; } // FK_tbl_ProvHeaderValue_tbl_User_ModifiedByUserId

		#endregion

		/// <summary>
		/// Sets the defaults: UseInEstimate false (the same as the bool default, written out),
		/// Active true, and both dates from separate local DateTime.Now calls, which can differ by
		/// a few ticks. Amounts stay 0, and the parent and user IDs must be set to existing rows
		/// before saving.
		/// </summary>
		public ProvHeaderValue()
		{
			UseInEstimate = false;
			DateCreated = DateTime.Now;
			DateModified = DateTime.Now;
			Active = true;
		}
	}



	#endregion

	#region ProvHeaderValueConfiguration

	/// <summary>
	/// Entity Framework Fluent Configuration for [dbo].[tbl_ProvHeaderValue] table/view (auto generated)
	/// </summary>
	public class ProvHeaderValueConfiguration : EntityTypeConfiguration<ProvHeaderValue>
	{
		/// <summary>
		/// ProvHeaderValueConfiguration constructor for [dbo].[tbl_ProvHeaderValue] table/view (auto generated)
		/// </summary>
		public ProvHeaderValueConfiguration() : this("dbo")
		{
		}

		/// <summary>
		/// ProvHeaderValueConfiguration constructor for [dbo].[tbl_ProvHeaderValue] table/view (auto generated)
		/// </summary>
		/// <param name="schema">The table/view schema</param>
		public ProvHeaderValueConfiguration(string schema)
		{
			ToTable(@"tbl_ProvHeaderValue", schema);
			HasKey(x => x.ProvHeaderValueID);

			// The key is generated by the database, and any value set before inserting is replaced
			// by the generated one.
			Property(x => x.ProvHeaderValueID).HasColumnName(@"ProvHeaderValueID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
			Property(x => x.ProvHeaderID).HasColumnName(@"ProvHeaderID").HasColumnType("int").IsRequired();
			Property(x => x.ProvEstimationTypeID).HasColumnName(@"ProvEstimationTypeID").HasColumnType("int").IsRequired();
			Property(x => x.AccrualValue).HasColumnName(@"AccrualValue").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
			Property(x => x.ProvisionalValue).HasColumnName(@"ProvisionalValue").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
			Property(x => x.RebateValue).HasColumnName(@"RebateValue").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
			Property(x => x.UseInEstimate).HasColumnName(@"UseInEstimate").HasColumnType("bit").IsRequired();
			Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
			// datetime stores time in steps of about 3 ms, so the value read back can differ from
			// the one the constructor set.
			Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
			Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
			Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
			Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();


			// Foreign keys
			
			HasRequired(a => a.CreatedByUser).WithMany(b => b.ProvHeaderValue_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false); // FK_tbl_ProvHeaderValue_tbl_User_CreatedByUserId
			HasRequired(a => a.ModifiedByUser).WithMany(b => b.ProvHeaderValue_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false); // FK_tbl_ProvHeaderValue_tbl_User_ModifiedByUserId
			HasRequired(a => a.ProvEstimationType).WithMany(b => b.ProvHeaderValue).HasForeignKey(c => c.ProvEstimationTypeID).WillCascadeOnDelete(false); // FK_tbl_ProvHeaderValue_tbl_ProvEstimationType
			// As with the other three relationships, delete does not cascade. Removing a header,
			// estimation type or user leaves these rows in place, so they must be removed or
			// repointed first.
			HasRequired(a => a.ProvHeader).WithMany(b => b.ProvHeaderValue).HasForeignKey(c => c.ProvHeaderID).WillCascadeOnDelete(false); // FK_tbl_ProvHeaderValue_tbl_ProvHeader
		}
	}

	#endregion

}
// </auto-generated>
