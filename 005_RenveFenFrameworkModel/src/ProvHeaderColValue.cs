/*
 * Maps one numeric entry of a ProvHeaderCol to the tbl_ProvHeaderColValue table through Entity
 * Framework 6. The ProvHeaderColValue entity holds the row's fields and navigation properties.
 * ProvHeaderColValueConfiguration tells the model builder the table, key, column types and the
 * four required parent links. Each row belongs to one ProvHeaderCol and one ProvEstimationType,
 * and records which users created and last modified it. The fluent settings describe the same
 * columns as the attributes on the entity.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
	#region ProvHeaderColValue

	/// <summary>
	/// Has no child collection, so unlike ProvHeaderCol its constructor has no list to initialise.
	/// </summary>
	public class ProvHeaderColValue
	{

		#region Properties

		
		/// <summary>
		/// The configuration maps this key as an Identity column, so the database assigns it on
		/// insert and a value set before saving is replaced.
		/// </summary>
		[Key]
		[Column(Order = 1)]
		[Required(AllowEmptyStrings = false)]
		[Display(Name = "Prov header col value ID")]
		public int ProvHeaderColValueID { get; set; } // ProvHeaderColValueID (Primary key)

		/// <summary>
		/// Must name an existing ProvHeaderCol row, because it is the foreign key of a required
		/// relationship in the configuration.
		/// </summary>
		[Required()]
		[Display(Name = "Prov header col ID")]
		public int ProvHeaderColID { get; set; } // ProvHeaderColID

		[Required()]
		[Display(Name = "Prov estimation type ID")]
		public int ProvEstimationTypeID { get; set; } // ProvEstimationTypeID

		/// <summary>
		/// Stored as decimal(28,9), which allows at most 19 digits before the point and 9 after, so
		/// a larger C# decimal cannot be saved as is.
		/// </summary>
		[Required()]
		[Display(Name = "Value")]
		public decimal Value { get; set; } // Value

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

		/// <summary>
		/// Section is the only optional column here and may be null. It is stored as non-Unicode
		/// varchar of at most 255 characters, so characters outside the column's code page may not
		/// be kept as entered.
		/// </summary>
		[MaxLength(255)]
		[StringLength(255)]
		[Display(Name = "Section")]
		public string Section { get; set; } // Section (length: 255)

		// Foreign keys

		/// <summary>
		/// Parent ProvEstimationType pointed by [ProvHeaderColValue].([ProvEstimationTypeID]) (FK_tbl_ProvHeaderColValue_tbl_ProvEstimationType)
		/// </summary>
		public ProvEstimationType ProvEstimationType { get; set; } // FK_tbl_ProvHeaderColValue_tbl_ProvEstimationType

		/// <summary>
		/// Parent ProvHeaderCol pointed by [ProvHeaderColValue].([ProvHeaderColID]) (FK_tbl_ProvHeaderColValue_tbl_ProvHeaderCol)
		/// </summary>
		public ProvHeaderCol ProvHeaderCol { get; set; } // FK_tbl_ProvHeaderColValue_tbl_ProvHeaderCol

		/// <summary>
		/// Parent User pointed by [ProvHeaderColValue].([CreatedByUserID]) (FK_tbl_ProvHeaderColValue_tbl_User_CreatedByUserId)
		/// </summary>
		public User CreatedByUser { get; set; } // FK_tbl_ProvHeaderColValue_tbl_User_CreatedByUserId

		/// <summary>
		/// Parent User pointed by [ProvHeaderColValue].([ModifiedByUserID]) (FK_tbl_ProvHeaderColValue_tbl_User_ModifiedByUserId)
		/// </summary>
		public User ModifiedByUser { get; set; } // FK_tbl_ProvHeaderColValue_tbl_User_ModifiedByUserId

		#endregion

		/// <summary>
		/// New instances start active, with both dates taken from local time by two separate
		/// DateTime.Now calls, so the two dates can differ slightly. The IDs are left at their
		/// defaults and must be set to existing rows before saving.
		/// </summary>
		public ProvHeaderColValue()
		{
			DateCreated = DateTime.Now;
			DateModified = DateTime.Now;
			Active = true;
		}
	}


	#endregion

	#region ProvHeaderColValueConfiguration

	/// <summary>
	/// Entity Framework Fluent Configuration for [dbo].[tbl_ProvHeaderColValue] table/view (auto generated)
	/// </summary>
	public class ProvHeaderColValueConfiguration : EntityTypeConfiguration<ProvHeaderColValue>
	{
		/// <summary>
		/// ProvHeaderColValueConfiguration constructor for [dbo].[tbl_ProvHeaderColValue] table/view (auto generated)
		/// </summary>
		public ProvHeaderColValueConfiguration() : this("dbo")
		{
		}

		/// <summary>
		/// ProvHeaderColValueConfiguration constructor for [dbo].[tbl_ProvHeaderColValue] table/view (auto generated)
		/// </summary>
		/// <param name="schema">The table/view schema</param>
		public ProvHeaderColValueConfiguration(string schema)
		{
			ToTable(@"tbl_ProvHeaderColValue", schema);
			HasKey(x => x.ProvHeaderColValueID);

			Property(x => x.ProvHeaderColValueID).HasColumnName(@"ProvHeaderColValueID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
			Property(x => x.ProvHeaderColID).HasColumnName(@"ProvHeaderColID").HasColumnType("int").IsRequired();
			Property(x => x.ProvEstimationTypeID).HasColumnName(@"ProvEstimationTypeID").HasColumnType("int").IsRequired();
			Property(x => x.Value).HasColumnName(@"Value").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
			Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
			// The SQL datetime type rounds to steps of about 3 ms, so a value read back can differ
			// from the one the constructor set.
			Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
			Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
			Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
			Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();
			Property(x => x.Section).HasColumnName(@"Section").HasColumnType("varchar").IsOptional().IsUnicode(false).HasMaxLength(255);


			// Foreign keys
			
			HasRequired(a => a.CreatedByUser).WithMany(b => b.ProvHeaderColValue_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false); // FK_tbl_ProvHeaderColValue_tbl_User_CreatedByUserId
			// None of these relationships cascades on delete. Removing a user, estimation type or
			// ProvHeaderCol is not carried down to these rows, which must be removed or repointed
			// first.
			HasRequired(a => a.ModifiedByUser).WithMany(b => b.ProvHeaderColValue_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false); // FK_tbl_ProvHeaderColValue_tbl_User_ModifiedByUserId
			HasRequired(a => a.ProvEstimationType).WithMany(b => b.ProvHeaderColValue).HasForeignKey(c => c.ProvEstimationTypeID).WillCascadeOnDelete(false); // FK_tbl_ProvHeaderColValue_tbl_ProvEstimationType
			HasRequired(a => a.ProvHeaderCol).WithMany(b => b.ProvHeaderColValue).HasForeignKey(c => c.ProvHeaderColID).WillCascadeOnDelete(false); // FK_tbl_ProvHeaderColValue_tbl_ProvHeaderCol
		}
	}

	#endregion

}
// </auto-generated>
