/*
 * Fluent mapping for DTCHistory onto tbl_DTCHistory, with schema dbo unless another is passed.
 * Each row belongs to one DTCItem through a bigint key. A row records a Sequence, Operation and
 * Journal text, and optional from and to values for TD and Rate. It also carries the same audit
 * user IDs, timestamps and Active flag as the other mapped entities.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model
{
    public class DTCHistoryConfiguration : EntityTypeConfiguration<DTCHistory>
    {
        public DTCHistoryConfiguration()
        : this("dbo") { }


        public DTCHistoryConfiguration(string schema)
        {
            ToTable("tbl_DTCHistory", schema);
            HasKey(x => x.DTCHistoryID);

            // The history key and DTCItemID are bigint columns, which are wider than the int keys
            // of the other tables here.
            Property(x => x.DTCHistoryID).HasColumnName(@"DTCHistoryID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.DTCItemID).HasColumnName(@"DTCItemID").HasColumnType("bigint").IsRequired();
            Property(x => x.Sequence).HasColumnName(@"Sequence").HasColumnType("int").IsRequired();
            // Operation is limited to 20 characters and Journal to 100, and both columns are NOT
            // NULL.
            Property(x => x.Operation).HasColumnName(@"Operation").HasColumnType("nvarchar").IsRequired().HasMaxLength(20);
            Property(x => x.Journal).HasColumnName(@"Journal").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            // The four TD and Rate columns are nullable, with precision 28 and scale 9. This
            // allows up to 19 digits before the point and 9 after, so 1234.5 is stored as
            // 1234.500000000.
            Property(x => x.FromTD).HasColumnName(@"FromTD").HasColumnType("decimal").IsOptional().HasPrecision(28, 9);
            Property(x => x.ToTD).HasColumnName(@"ToTD").HasColumnType("decimal").IsOptional().HasPrecision(28, 9);
            Property(x => x.FromRate).HasColumnName(@"FromRate").HasColumnType("decimal").IsOptional().HasPrecision(28, 9);
            Property(x => x.ToRate).HasColumnName(@"ToRate").HasColumnType("decimal").IsOptional().HasPrecision(28, 9);
            Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();
            HasRequired(a => a.CreatedByUser).WithMany(b => b.DTCHistory_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            HasRequired(a => a.DTCItem).WithMany(b => b.DTCHistory).HasForeignKey(c => c.DTCItemID).WillCascadeOnDelete(false);
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.DTCHistory_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
        }
    }
}
