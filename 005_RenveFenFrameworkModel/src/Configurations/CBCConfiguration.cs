/*
 * Maps the CBC entity onto the tbl_CBC table with the Entity Framework fluent API, adding its
 * columns on top of the shared base configuration, whose constructor runs first. Each row holds
 * one tax period's monetary figures, an employee count and three one-character line modes. It
 * belongs to exactly one tax period, and the unique index on TaxPeriodID limits each period to a
 * single CBC row.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Data.DTO.CarbonX;

namespace RenveFen.Framework.Model.Configurations
{
    // CBC
    public class CBCConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<CBC>
    {
        /// <summary>
        /// Chains to the schema overload with dbo, so callers that pass no schema map into the
        /// default one.
        /// </summary>
        public CBCConfiguration() : this("dbo")
        {
        }

        /// <summary>
        /// Passing another schema name puts the same table and index in that schema without
        /// changing any column rule.
        /// </summary>
        public CBCConfiguration(string schema)
        {
            this.ToTable("tbl_CBC", schema);

            this.HasKey(x => x.CBCID);

            // The database assigns the key on insert as an identity column, and Entity Framework
            // reads it back into CBCID after saving.
            this.Property(x => x.CBCID)
                .HasColumnName($"CBCID")
                .HasColumnType("int")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            this.Property(x => x.TaxPeriodID)
                .HasColumnName($"TaxPeriodID")
                .HasColumnType("int")
                .IsRequired();

            this.Property(x => x.AllowEdit)
                .HasColumnName($"AllowEdit")
                .HasColumnType("bit")
                .IsRequired()
                .HasDefaultSqlValue($"0");

            // Precision 28 with scale 9 leaves 19 digits before the point, so 1234.5 is stored as
            // 1234.500000000 and values of 10^19 or more cannot be stored; the other monetary
            // columns below have the same shape.
            this.Property(x => x.UnrelatedParty)
                .HasColumnName($"UnrelatedParty")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(28, 9);

            this.Property(x => x.RelatedParty)
                .HasColumnName($"RelatedParty")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(28, 9);

            this.Property(x => x.ProfitBeforeTax)
                .HasColumnName($"ProfitBeforeTax")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(28, 9);

            this.Property(x => x.IncomeTaxPaid)
                .HasColumnName($"IncomeTaxPaid")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(28, 9);

            this.Property(x => x.IncomeTaxAccrued)
                .HasColumnName($"IncomeTaxAccrued")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(28, 9);

            this.Property(x => x.StatedCapital)
                .HasColumnName($"StatedCapital")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(28, 9);

            this.Property(x => x.AccumulatedEarnings)
                .HasColumnName($"AccumulatedEarnings")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(28, 9);

            // A plain int, so employee counts are whole numbers up to 2,147,483,647, with no range
            // check at this level.
            this.Property(x => x.NumberOfEmployees)
                .HasColumnName($"NumberOfEmployees")
                .HasColumnType("int")
                .IsRequired();

            this.Property(x => x.TangibleAssets)
                .HasColumnName($"TangibleAssets")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(28, 9);

            // Fixed-length non-Unicode char(1): exactly one single-byte character, required, so
            // the mode cannot be null on save; the two columns below follow the same rule.
            this.Property(x => x.ProfitBeforeTaxLineMode)
                .HasColumnName($"ProfitBeforeTaxLineMode")
                .HasColumnType("char")
                .IsFixedLength()
                .IsUnicode(false)
                .IsRequired()
                .HasMaxLength(1);

            this.Property(x => x.IncomeTaxPaidLineMode)
                .HasColumnName($"IncomeTaxPaidLineMode")
                .HasColumnType("char")
                .IsFixedLength()
                .IsUnicode(false)
                .IsRequired()
                .HasMaxLength(1);

            this.Property(x => x.IncomeTaxAccruedLineMode)
                .HasColumnName($"IncomeTaxAccruedLineMode")
                .HasColumnType("char")
                .IsFixedLength()
                .IsUnicode(false)
                .IsRequired()
                .HasMaxLength(1);

            // Foreign keys
            this.HasRequired(a => a.TaxPeriod)
                .WithMany(b => b.CBC)
                .HasForeignKey(c => c.TaxPeriodID)
                .WillCascadeOnDelete(false);

            // Cascade delete is off on the TaxPeriod key above, so a period that still has a CBC
            // row cannot be deleted; this unique index makes the database refuse a second CBC for
            // the same TaxPeriodID, even though TaxPeriod exposes CBC as a collection.
            this.HasIndex(x => x.TaxPeriodID)
                .HasName("IX_tbl_CBC_Unique")
                .IsUnique();
        }
    }
}
