/*
 * Maps the RTCHeader entity to a table through the Entity Framework fluent API: column names and
 * SQL types, a database-generated key, a required link to a CalcHeader, and a unique index on that
 * link. All of the mapping is set up in the schema constructor, and the parameterless constructor
 * passes it the dbo schema.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration.Conventions;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    public class RTCHeaderConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<RTCHeader>
    {
        public RTCHeaderConfiguration()
            : this("dbo")
        {
        }

        public RTCHeaderConfiguration(string schema)
        {
            ToTable("tbl_RTCHeader", schema);
            HasKey(x => x.RTCHeaderID);
            // The database assigns the key on insert, so a value set on a new entity is not the
            // one stored.
            Property(x => x.RTCHeaderID).HasColumnName("RTCHeaderID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.CalcHeaderID).HasColumnName("CalcHeaderID").HasColumnType("int").IsRequired();
            // Precision 28 with scale 9 keeps nine decimal places and 19 digits before the point,
            // so 1.5 is stored as 1.500000000; the same rule applies to every decimal below.
            Property(x => x.RoyaltyPctExclMinRefined).HasColumnName("RoyaltyPctExclMinRefined").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.RoyaltyPctExclMinUnrefined).HasColumnName("RoyaltyPctExclMinUnrefined").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.RoyaltyPctRefined).HasColumnName("RoyaltyPctRefined").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.RoyaltyPctUnrefined).HasColumnName("RoyaltyPctUnrefined").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.TransitionalCreditRefined).HasColumnName("TransitionalCreditRefined").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.TransitionalCreditUnrefined).HasColumnName("TransitionalCreditUnrefined").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.RoyaltyRefined).HasColumnName("RoyaltyRefined").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.RoyaltyUnrefined).HasColumnName("RoyaltyUnrefined").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);

            // CalcHeader has no collection back to these headers, and with cascade off, deleting a
            // CalcHeader that still has a header fails in the database.
            HasRequired(a => a.CalcHeader).WithMany().HasForeignKey(c => c.CalcHeaderID).WillCascadeOnDelete(false);

            // This makes the one-to-many mapping allow at most one header per CalcHeader, so a
            // second header with CalcHeaderID 5 is rejected.
            HasIndex(x => x.CalcHeaderID).HasName("IX_tbl_RTCHeader_CalcHeaderID").IsUnique();
        }
    }
}
