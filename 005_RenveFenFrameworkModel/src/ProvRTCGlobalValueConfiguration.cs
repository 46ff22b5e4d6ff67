/*
 * Tells Entity Framework 6 how ProvRTCGlobalValue maps onto the tbl_ProvRTCGlobalValue table. The
 * constructor chain puts the table in the "dbo" schema unless a schema is passed. It sets each
 * column's name, SQL type and requiredness and makes the key an identity column. It then declares
 * four required links, to the creating user, the modifying user, the estimation type and the
 * header, none of which cascade on delete.
 */
namespace RenveFen.Framework.Model
{
    using System.Data.Entity.ModelConfiguration;
    using System.ComponentModel.DataAnnotations.Schema;

    // ProvRTCGlobalValue
    public class ProvRTCGlobalValueConfiguration : EntityTypeConfiguration<ProvRTCGlobalValue>
    {
        /// <summary>
        /// Delegates to the schema overload with "dbo", so all mapping lives in one constructor.
        /// </summary>
        public ProvRTCGlobalValueConfiguration()
            : this("dbo")
        {
        }

        public ProvRTCGlobalValueConfiguration(string schema)
        {
            // Table name and schema are fixed here; changing either points the entity at a
            // different table without touching the entity class.
            ToTable("tbl_ProvRTCGlobalValue", schema);
            HasKey(x => x.ProvRTCGlobalValueID);

            // Identity makes SQL Server generate the key on insert, and Entity Framework reads the
            // new value back into the object after SaveChanges.
            Property(x => x.ProvRTCGlobalValueID).HasColumnName("ProvRTCGlobalValueID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.ProvHeaderID).HasColumnName("ProvHeaderID").HasColumnType("int").IsRequired();
            Property(x => x.ProvEstimationTypeID).HasColumnName("ProvEstimationTypeID").HasColumnType("int").IsRequired();
            // Precision 28 with scale 9 leaves 19 digits before the point, so a value such as
            // 12.3456789012 is stored with nine fractional digits.
            Property(x => x.RoyaltyPctExclMinRefined).HasColumnName("RoyaltyPctExclMinRefined").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.RoyaltyPctExclMinUnrefined).HasColumnName("RoyaltyPctExclMinUnrefined").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.RoyaltyPctRefined).HasColumnName("RoyaltyPctRefined").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.RoyaltyPctUnrefined).HasColumnName("RoyaltyPctUnrefined").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.TransitionalCreditRefined).HasColumnName("TransitionalCreditRefined").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.TransitionalCreditUnrefined).HasColumnName("TransitionalCreditUnrefined").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.RoyaltyRefined).HasColumnName("RoyaltyRefined").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.RoyaltyUnrefined).HasColumnName("RoyaltyUnrefined").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            // The SQL datetime type keeps only about 3 ms of precision, so a DateTime read back
            // can differ slightly from the one written.
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();

            // The two links to User need distinct inverse collections on User; with cascade off,
            // deleting a user who still created or modified rows fails instead of removing those
            // rows.
            this.HasRequired(a => a.CreatedByUser).WithMany(b => b.ProvRTCGlobalValue_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            this.HasRequired(a => a.ModifiedByUser).WithMany(b => b.ProvRTCGlobalValue_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
            // Required links mean a row cannot be saved without valid estimation type and header
            // IDs, and deleting a referenced header or estimation type is blocked while rows point
            // to it.
            this.HasRequired(a => a.ProvEstimationType).WithMany(b => b.ProvRTCGlobalValue).HasForeignKey(c => c.ProvEstimationTypeID).WillCascadeOnDelete(false);
            this.HasRequired(a => a.ProvHeader).WithMany(b => b.ProvRTCGlobalValue).HasForeignKey(c => c.ProvHeaderID).WillCascadeOnDelete(false);
        }
    }

}
