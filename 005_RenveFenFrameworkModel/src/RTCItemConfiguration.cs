/*
 * Maps the RTCItem entity onto the tbl_RTCItem table for Entity Framework 6. Each property gets an
 * explicit column name, SQL type and nullability. Six relationships tie an item to its header, its
 * calculation group, an optional calculation item, an optional income category, and the users who
 * created and last changed it. The parameterless constructor chains to the schema constructor, so
 * the mapping lands in dbo unless a caller passes another schema.
 */
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
    public class RTCItemConfiguration : EntityTypeConfiguration<RTCItem>
    {
        public RTCItemConfiguration()
            : this("dbo")
        {
		}

        public RTCItemConfiguration(string schema)
        {
            ToTable("tbl_RTCItem", schema);
            HasKey(x => x.RTCItemID);

            // The key is a bigint identity, so the database fills RTCItemID on insert, and a value
            // set before saving is not sent.
            Property(x => x.RTCItemID).HasColumnName("RTCItemID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.RTCHeaderID).HasColumnName("RTCHeaderID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationGroupID).HasColumnName("CalculationGroupID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsOptional();
            Property(x => x.CompanyIncomeCategoryID).HasColumnName("CompanyIncomeCategoryID").HasColumnType("int").IsOptional();
            // Precision 28 with scale 9 leaves 19 digits before the point and 9 after, so 1234.5
            // is held as 1234.500000000.
            Property(x => x.CalculationValue).HasColumnName("CalculationValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();

            // Foreign keys

            HasOptional(a => a.CalculationItem).WithMany(b => b.RTCItem).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false);
            // Only the two nullable keys use HasOptional, so an item may have no calculation item
            // or income category, while the four HasRequired links below need a matching row.
            HasOptional(a => a.CompanyIncomeCategory).WithMany(b => b.RTCItem).HasForeignKey(c => c.CompanyIncomeCategoryID).WillCascadeOnDelete(false);
            HasRequired(a => a.CalculationGroup).WithMany(b => b.RTCItem).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false);
            // Created and modified users each get their own collection on User, which keeps the
            // two keys to the same table apart. No link here cascades, so deleting a referenced
            // header, group or user never removes items.
            HasRequired(a => a.CreatedByUser).WithMany(b => b.RTCItem_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.RTCItem_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
            HasRequired(a => a.RTCHeader).WithMany(b => b.RTCItem).HasForeignKey(c => c.RTCHeaderID).WillCascadeOnDelete(false);
        }
    }
}
