/*
 * Maps the TRCTCItem entity to table tbl_TRCTCItem for Entity Framework 6. The constructor first
 * names the table and key. It then sets each column's name, SQL type, nullability and decimal
 * precision. Last, it wires five foreign keys: to CalculationItem, CalculationGroup and TRYear,
 * and twice to User. Fluent settings like these take precedence over data annotations on the
 * entity.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
    public class TRCTCItemConfiguration : EntityTypeConfiguration<TRCTCItem>
    {
        /// <summary>
        /// Used when no schema is given; it delegates to the main constructor so the table lands in
        /// dbo.
        /// </summary>
        public TRCTCItemConfiguration() : this("dbo") { }
        public TRCTCItemConfiguration(string schema)
        {
            ToTable("tbl_TRCTCItem", schema);
            HasKey(x => new { x.TRCTCItemID });

            // Identity means SQL Server assigns the bigint key on insert, and Entity Framework
            // reads the generated value back into the entity.
            Property(x => x.TRCTCItemID)
                .HasColumnName("TRCTCItemID")
                .HasColumnType("bigint")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.TRYearID)
                .HasColumnName("TRYearID")
                .HasColumnType("int")
                .IsRequired();
            Property(x => x.CalculationGroupID)
                .HasColumnName("CalculationGroupID")
                .HasColumnType("int")
                .IsRequired();
            // IsOptional makes this a nullable column, which is what allows the CalculationItem
            // relationship below to be optional.
            Property(x => x.CalculationItemID)
                .HasColumnName("CalculationItemID")
                .HasColumnType("bigint")
                .IsOptional();
            Property(x => x.CompanyIncomeCategoryID)
                .HasColumnName("CompanyIncomeCategoryID")
                .HasColumnType("int")
                .IsOptional();
            // decimal(28,9) holds 28 digits with 9 after the point, so at most 19 before it, as in
            // 1234567890123456789.123456789.
            Property(x => x.CalculationValue)
                .HasColumnName("CalculationValue")
                .HasColumnType("decimal")
                .IsOptional()
                .HasPrecision(28, 9);
            Property(x => x.FCCalculationValue)
                .HasColumnName("FCCalculationValue")
                .HasColumnType("decimal")
                .IsOptional()
                .HasPrecision(28, 9);
            // Unlike the two values above, both New values are NOT NULL columns.
            Property(x => x.NewCalculationValue)
                .HasColumnName("NewCalculationValue")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(28, 9);
            Property(x => x.NewFCCalculationValue)
                .HasColumnName("NewFCCalculationValue")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(28, 9);
            Property(x => x.CreatedByUserID)
                .HasColumnName("CreatedByUserID")
                .HasColumnType("int")
                .IsRequired();
            Property(x => x.DateCreated)
                .HasColumnName("DateCreated")
                .HasColumnType("datetime")
                .IsRequired();
            Property(x => x.ModifiedByUserID)
                .HasColumnName("ModifiedByUserID")
                .HasColumnType("int")
                .IsRequired();
            Property(x => x.DateModified)
                .HasColumnName("DateModified")
                .HasColumnType("datetime")
                .IsRequired();
            Property(x => x.Active)
                .HasColumnName("Active")
                .HasColumnType("bit")
                .IsRequired();
            // A one-to-many link in which a row may have no CalculationItem; with cascade off,
            // deleting a CalculationItem still referenced here is refused by the foreign key.
            HasOptional(a => a.CalculationItem)
                .WithMany(b => b.TRCTCItem)
                .HasForeignKey(c => new { c.CalculationItemID })
                .WillCascadeOnDelete(false);
            HasRequired(a => a.CalculationGroup)
                .WithMany(b => b.TRCTCItem)
                .HasForeignKey(c => new { c.CalculationGroupID })
                .WillCascadeOnDelete(false);
            // User is the principal of two relationships from this table, so each is paired with
            // its own User collection to keep them apart; with cascade delete on both, SQL Server
            // would reject the two cascade paths into one table.
            HasRequired(a => a.CreatedByUser)
                .WithMany(b => b.TRCTCItem_CreatedByUserID)
                .HasForeignKey(c => new { c.CreatedByUserID })
                .WillCascadeOnDelete(false);
            HasRequired(a => a.ModifiedByUser)
                .WithMany(b => b.TRCTCItem_ModifiedByUserID)
                .HasForeignKey(c => new { c.ModifiedByUserID })
                .WillCascadeOnDelete(false);
            HasRequired(a => a.TRYear)
                .WithMany(b => b.TRCTCItem)
                .HasForeignKey(c => new { c.TRYearID })
                .WillCascadeOnDelete(false);
        }
    }
}
