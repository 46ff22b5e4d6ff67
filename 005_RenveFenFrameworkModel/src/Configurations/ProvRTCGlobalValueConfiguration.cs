/*
 * Maps ProvRTCGlobalValue entities to tbl_ProvRTCGlobalValue, holding one set of royalty figures
 * per header and estimation type. It follows the same pattern as the header value mapping: an
 * identity key, required decimal columns, two required parent links without cascade, and a unique
 * index over the two parent keys. Each royalty figure is split into a refined and an unrefined
 * column.
 */
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    /// <summary>
    /// Table tbl_ProvRTCGlobalValue EntityTypeConfiguration
    /// </summary>
    public class ProvRTCGlobalValueConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<ProvRTCGlobalValue>
    {
        /// <summary>
        /// Parameterless use maps into the dbo schema.
        /// </summary>
        public ProvRTCGlobalValueConfiguration() : this("dbo")
        {}

        public ProvRTCGlobalValueConfiguration(string schema)
        {
            ToTable("tbl_ProvRTCGlobalValue", schema);
            HasKey(x => x.ProvRTCGlobalValueID);

            // Identity means the database assigns the key on insert; a value set on a new entity
            // is not sent.
            Property(x => x.ProvRTCGlobalValueID).HasColumnName("ProvRTCGlobalValueID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.ProvHeaderID).HasColumnName("ProvHeaderID").HasColumnType("int").IsRequired();
            Property(x => x.ProvEstimationTypeID).HasColumnName("ProvEstimationTypeID").HasColumnType("int").IsRequired();
            // All eight figures share precision 28 and scale 9, so percentages keep nine
            // fractional digits, and a value needing more than 19 integer digits does not fit.
            Property(x => x.RoyaltyPctExclMinRefined).HasColumnName("RoyaltyPctExclMinRefined").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            Property(x => x.RoyaltyPctExclMinUnrefined).HasColumnName("RoyaltyPctExclMinUnrefined").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            Property(x => x.RoyaltyPctRefined).HasColumnName("RoyaltyPctRefined").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            Property(x => x.RoyaltyPctUnrefined).HasColumnName("RoyaltyPctUnrefined").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            Property(x => x.TransitionalCreditRefined).HasColumnName("TransitionalCreditRefined").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            Property(x => x.TransitionalCreditUnrefined).HasColumnName("TransitionalCreditUnrefined").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            Property(x => x.RoyaltyRefined).HasColumnName("RoyaltyRefined").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            Property(x => x.RoyaltyUnrefined).HasColumnName("RoyaltyUnrefined").HasColumnType("decimal").IsRequired().HasPrecision(28,9);

            // Both links are required, so each row needs a valid estimation type and header ID,
            // and deleting either parent does not cascade to these rows.
            HasRequired(a => a.ProvEstimationType).WithMany(b => b.ProvRTCGlobalValue).HasForeignKey(c => c.ProvEstimationTypeID).WillCascadeOnDelete(false);
            HasRequired(a => a.ProvHeader).WithMany(b => b.ProvRTCGlobalValue).HasForeignKey(c => c.ProvHeaderID).WillCascadeOnDelete(false);
            // Rejects a second row for the same header and estimation type.
            HasIndex(x => new {x.ProvHeaderID, x.ProvEstimationTypeID}).HasName("IX_tbl_ProvRTCGlobalValue_Unique").IsUnique();
        }
    }
}
