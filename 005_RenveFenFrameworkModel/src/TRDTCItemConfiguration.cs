/*
 * Maps the TRDTCItem entity onto the tbl_TRDTCItem table with the Entity Framework 6 fluent API.
 * Both constructors end in the schema overload. It sets the table and schema, then the key, then
 * each column's SQL type, nullability and decimal precision, and finally the six foreign-key
 * relationships to other entities. The mapping takes effect only once an instance is added to a
 * DbModelBuilder's configurations.
 */
namespace RenveFen.Framework.Model
{
	#region TRDTCItem

	// TRDTCItem
	public  class TRDTCItemConfiguration : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<TRDTCItem>
	{
		/// <summary>
		/// Uses "dbo" as the schema, so the mapping matches the schema overload in everything but
		/// the schema name.
		/// </summary>
		public TRDTCItemConfiguration()
			: this("dbo")
		{
		}
		
		public TRDTCItemConfiguration(string schema)
		{
			// The schema argument is passed straight through, so the same entity can be mapped
			// into another schema without changing any column mapping.
			ToTable("tbl_TRDTCItem", schema);
			HasKey(x => x.TRDTCItemID);
 			
			// With Identity, SQL Server assigns the bigint key on insert and EF reads it back
			// after SaveChanges, so any key set on a new entity is not stored.
			Property(x => x.TRDTCItemID).HasColumnName("TRDTCItemID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
			Property(x => x.TRYearID).HasColumnName("TRYearID").HasColumnType("int").IsRequired();
			Property(x => x.CalculationGroupID).HasColumnName("CalculationGroupID").HasColumnType("int").IsRequired();
			// This and LinkedTRDTCItemID are the only nullable columns, which matches the two
			// HasOptional relationships below; every other column is NOT NULL.
			Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsOptional();
			Property(x => x.LinkedTRDTCItemID).HasColumnName("LinkedTRDTCItemID").HasColumnType("bigint").IsOptional();
			// decimal(28,9) keeps 9 digits after the point and 19 before it, so 1234.5 is stored
			// as 1234.500000000.
			Property(x => x.ClosingCA).HasColumnName("ClosingCA").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
			Property(x => x.ClosingTB).HasColumnName("ClosingTB").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
			Property(x => x.ClosingRate).HasColumnName("ClosingRate").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
			Property(x => x.OpeningCA).HasColumnName("OpeningCA").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
			Property(x => x.OpeningTB).HasColumnName("OpeningTB").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
			Property(x => x.OpeningRate).HasColumnName("OpeningRate").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
			// The Original* columns repeat the current amount columns with the same type and
			// precision, and are all required as well.
			Property(x => x.OriginalClosingCA).HasColumnName("OriginalClosingCA").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
			Property(x => x.OriginalClosingTB).HasColumnName("OriginalClosingTB").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
			Property(x => x.OriginalClosingRate).HasColumnName("OriginalClosingRate").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
			Property(x => x.OriginalOpeningCA).HasColumnName("OriginalOpeningCA").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
			Property(x => x.OriginalOpeningTB).HasColumnName("OriginalOpeningTB").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
			Property(x => x.OriginalOpeningRate).HasColumnName("OriginalOpeningRate").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
			// Length is capped at 300 characters, and the column cannot be null.
			Property(x => x.DefaultJournal).HasColumnName("DefaultJournal").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
			Property(x => x.IsNonMonetary).HasColumnName("IsNonMonetary").HasColumnType("bit").IsRequired();
			// The FC columns cover CA and TB only, with no matching rate columns, both for the
			// current and the Original sets.
			Property(x => x.FCClosingCA).HasColumnName("FCClosingCA").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
			Property(x => x.FCClosingTB).HasColumnName("FCClosingTB").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
			Property(x => x.FCOpeningCA).HasColumnName("FCOpeningCA").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
			Property(x => x.FCOpeningTB).HasColumnName("FCOpeningTB").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
			Property(x => x.OriginalFCClosingCA).HasColumnName("OriginalFCClosingCA").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
			Property(x => x.OriginalFCClosingTB).HasColumnName("OriginalFCClosingTB").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
			Property(x => x.OriginalFCOpeningCA).HasColumnName("OriginalFCOpeningCA").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
			Property(x => x.OriginalFCOpeningTB).HasColumnName("OriginalFCOpeningTB").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
			// The audit columns are required and point to User rows through the relationships at
			// the end.
			Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
			Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
			Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
			Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
			Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();
 			
			// Because cascade is off, deleting a CalculationItem does not delete its TRDTCItem
			// rows in the database.
			HasOptional(a => a.CalculationItem).WithMany(b => b.TRDTCItem).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false); // FK_tbl_TRDTCItem_tbl_CalculationItem
			// This self-reference points LinkedTRDTCItemID at another row of the same table, and
			// TRDTCItem1 is the inverse collection of rows linking to it. SQL Server does not
			// allow a cascading self-referencing key, so cascade has to stay off here.
			HasOptional(a => a.TRDTCItem_LinkedTRDTCItemID).WithMany(b => b.TRDTCItem1).HasForeignKey(c => c.LinkedTRDTCItemID).WillCascadeOnDelete(false); // FK_tbl_TRDTCItem_tbl_TRDTCItem_Source
			// This relationship is required, so CalculationGroupID must name an existing group.
			HasRequired(a => a.CalculationGroup).WithMany(b => b.TRDTCItem).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false); // FK_tbl_TRDTCItem_tbl_CalculationGroup
			// The two User relationships use separate inverse collections, so EF keeps creator and
			// modifier as distinct relationships.
			HasRequired(a => a.CreatedByUser).WithMany(b => b.TRDTCItem_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false); // FK_tbl_TRDTCItem_tbl_User_CreatedBy
			HasRequired(a => a.ModifiedByUser).WithMany(b => b.TRDTCItem_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false); // FK_tbl_TRDTCItem_tbl_User_ModifiedBy
			HasRequired(a => a.TRYear).WithMany(b => b.TRDTCItem).HasForeignKey(c => c.TRYearID).WillCascadeOnDelete(false); // FK_tbl_TRDTCItem_tbl_TRYear

		}
	}

	#endregion

}
