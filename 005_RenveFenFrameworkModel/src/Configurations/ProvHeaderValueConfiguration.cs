/*
 * Maps ProvHeaderValue entities to the tbl_ProvHeaderValue table with Entity Framework's fluent
 * configuration, keeping one row per pairing of a header and an estimation type. The constructor
 * sets the table, key, column types and two required parent links in one pass.
 */
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    /// <summary>
    /// Table tbl_ProvHeaderValue EntityTypeConfiguration
    /// </summary>
    public class ProvHeaderValueConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<ProvHeaderValue>
    {
        /// <summary>
        /// Chains to the schema constructor with "dbo", so parameterless use maps to
        /// dbo.tbl_ProvHeaderValue.
        /// </summary>
        public ProvHeaderValueConfiguration() : this("dbo")
        {}

        public ProvHeaderValueConfiguration(string schema)
        {
            ToTable("tbl_ProvHeaderValue", schema);
            HasKey(x => x.ProvHeaderValueID);

            Property(x => x.ProvHeaderValueID).HasColumnName("ProvHeaderValueID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.ProvHeaderID).HasColumnName("ProvHeaderID").HasColumnType("int").IsRequired();
            Property(x => x.ProvEstimationTypeID).HasColumnName("ProvEstimationTypeID").HasColumnType("int").IsRequired();
            // Precision 28 with scale 9 leaves 19 digits before the decimal point, so 1234.5 is
            // stored as 1234.500000000.
            Property(x => x.AccrualValue).HasColumnName("AccrualValue").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            Property(x => x.ProvisionalValue).HasColumnName("ProvisionalValue").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            Property(x => x.RebateValue).HasColumnName("RebateValue").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            Property(x => x.UseInEstimate).HasColumnName("UseInEstimate").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");

            // Cascade delete is off for both parents, so rows here must be removed before their
            // estimation type or header.
            HasRequired(a => a.ProvEstimationType).WithMany(b => b.ProvHeaderValue).HasForeignKey(c => c.ProvEstimationTypeID).WillCascadeOnDelete(false);
            HasRequired(a => a.ProvHeader).WithMany(b => b.ProvHeaderValue).HasForeignKey(c => c.ProvHeaderID).WillCascadeOnDelete(false);
            // Unique over the pair, so a second row for the same header and estimation type fails
            // on save.
            HasIndex(x => new {x.ProvHeaderID, x.ProvEstimationTypeID}).HasName("IX_tbl_ProvHeaderValue_Unique").IsUnique();
        }
    }
}
