/*
 * Maps ProvHeaderColValue, which stores one decimal amount for a header column under an estimation
 * type, optionally split by a section label. Both links are required and neither cascades on
 * delete, so the values must be removed before their column or estimation type can be deleted.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Configurations
{
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	using System.Data.Entity.ModelConfiguration;
	using Entities;
    
    
    // tbl_ProvHeaderColValue
    public class ProvHeaderColValueConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<RenveFen.Framework.Model.Entities.ProvHeaderColValue>
    {
        public ProvHeaderColValueConfiguration() : this("dbo")
        {
        }
    
        public ProvHeaderColValueConfiguration(string schema)
        {
            ToTable("tbl_ProvHeaderColValue", schema);
			HasKey(x => x.ProvHeaderColValueID);			
			Property(x => x.ProvHeaderColValueID).HasColumnName("ProvHeaderColValueID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
			Property(x => x.ProvHeaderColID).HasColumnName("ProvHeaderColID").HasColumnType("int").IsRequired();
			Property(x => x.ProvEstimationTypeID).HasColumnName("ProvEstimationTypeID").HasColumnType("int").IsRequired();
			// Precision 28 with scale 9 leaves 19 digits before the point and 9 after, so an
			// amount of 1234.5 is stored as 1234.500000000.
			Property(x => x.Value).HasColumnName("Value").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
			// Section is optional non-Unicode text of up to 255 characters and is part of the
			// unique index, so one column and estimation type can hold several values as long as
			// their sections differ.
			Property(x => x.Section).HasColumnName("Section").HasColumnType("varchar").IsOptional().IsUnicode(false).HasMaxLength(255);

			// Foreign keys
			HasRequired(a => a.ProvEstimationType).WithMany(b => b.ProvHeaderColValue).HasForeignKey(c => c.ProvEstimationTypeID).WillCascadeOnDelete(false); // FK_tbl_ProvHeaderColValue_tbl_ProvEstimationType
			HasRequired(a => a.ProvHeaderCol).WithMany(b => b.ProvHeaderColValue).HasForeignKey(c => c.ProvHeaderColID).WillCascadeOnDelete(false); // FK_tbl_ProvHeaderColValue_tbl_ProvHeaderCol

			// Indexes
			HasIndex(x => new { x.ProvHeaderColID, x.ProvEstimationTypeID, x.Section }).HasName("IX_tbl_ProvHeaderColValue_Unique").IsUnique();
        }
    }

}
