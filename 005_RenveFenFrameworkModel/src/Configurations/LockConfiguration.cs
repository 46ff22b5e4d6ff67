/*
 * Maps Lock to tbl_Lock on top of ModifiedFieldsWithActiveBaseObjectConfiguration: a GUID key,
 * calculation type, item and instance IDs, lock time, screen references and three indexes. The
 * default constructor forwards the "dbo" schema.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using RenveFen.Framework.Model.Entities;

    /// <summary></summary>
    public class LockConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<Lock>
    {
        /// <summary></summary>
        public LockConfiguration()
            : this("dbo")
        {
        }

        /// <summary></summary>
        public LockConfiguration(string schema)
        {
            ToTable("tbl_Lock", schema);
            HasKey(x => x.LockID);

            // The key is a GUID marked Identity, so the database supplies it on insert, not the
            // entity.
            Property(x => x.LockID).HasColumnName(@"LockID").HasColumnType("uniqueidentifier").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.CalculationType).HasColumnName(@"CalculationType").HasColumnType("nvarchar").IsRequired().HasMaxLength(50);
            Property(x => x.ItemID).HasColumnName(@"ItemID").HasColumnType("bigint").IsRequired();
            Property(x => x.InstanceID).HasColumnName(@"InstanceID").HasColumnType("uniqueidentifier").IsRequired();
            // LockTime is datetime, unlike the datetime2 columns elsewhere, so it holds values
            // from 1753 onward at about 3 ms precision.
            Property(x => x.LockTime).HasColumnName(@"LockTime").HasColumnType("datetime").IsRequired();
            Property(x => x.ScreenReferences).HasColumnName(@"ScreenReferences").HasColumnType("nvarchar").IsRequired().HasMaxLength(3000);

            // Index constraints
            HasIndex(x => new { x.CalculationType, x.ItemID }).HasName("IX_tbl_Lock_CalculationType_ItemID").IsUnique();
            // The unique index above allows only one row per CalculationType and ItemID pair. For
            // example, a second lock for ItemID 42 under the same type fails, while ItemID 43
            // succeeds. The two plain indexes here serve lookups by creator and by instance.
            HasIndex(x => x.CreatedByUserID).HasName("IX_tbl_Lock_CreatedByUserID");
            HasIndex(x => x.InstanceID).HasName("IX_tbl_Lock_InstanceID");
        }
    }
}
