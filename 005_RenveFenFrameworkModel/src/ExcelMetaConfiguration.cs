/*
 * Maps ExcelMeta onto tbl_ExcelMeta with Entity Framework's fluent API, fixing each column's name,
 * SQL type, length and requiredness, and the two required links to User. The parameterless
 * constructor targets the dbo schema, while the other takes any schema name so the same mapping
 * can point elsewhere.
 */
using System.Data.Entity.ModelConfiguration;


namespace RenveFen.Framework.Model
{
	public class ExcelMetaConfiguration : EntityTypeConfiguration<ExcelMeta>
    {
        public ExcelMetaConfiguration() : this("dbo")
        {
        }

        public ExcelMetaConfiguration(string schema)
        {
            ToTable("tbl_ExcelMeta", schema);
            HasKey(x => x.ExcelMetaID);

            // None makes Entity Framework insert the Guid set in the ExcelMeta constructor rather
            // than read one back from the database.
            Property(x => x.ExcelMetaID).HasColumnName(@"ExcelMetaID").HasColumnType("uniqueidentifier").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None);
            // The limit of 10 matches the MaxLength attribute, so an 11-character value fails
            // validation before reaching SQL.
            Property(x => x.CalculationType).HasColumnName(@"CalculationType").HasColumnType("nvarchar").IsRequired().HasMaxLength(10);
            Property(x => x.CalculationID).HasColumnName(@"CalculationID").HasColumnType("int").IsRequired();
            Property(x => x.ItemType).HasColumnName(@"ItemType").HasColumnType("nvarchar").IsRequired().HasMaxLength(50);
            Property(x => x.ItemID).HasColumnName(@"ItemID").HasColumnType("bigint").IsRequired();
            Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
            // SQL datetime stores time in steps of about 3.33 ms, so a saved DateTime.Now reads
            // back slightly rounded.
            Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();

            // Foreign keys
            HasRequired(a => a.CreatedByUser).WithMany(b => b.ExcelMeta_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false); // FK_ExcelMeta_User_CreatedByUserID
            // Cascade is off for both links, so deleting a User still referenced here fails
            // instead of removing rows, and SQL Server is not asked to accept two cascade paths
            // from User to this table.
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.ExcelMeta_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false); // FK_ExcelMeta_User_ModifiedByUserID
        }
    }
}
