/*
 * Maps ProvHeaderCol, an ordered list of described columns that belong to one provision header.
 * Each column must point at a header, and its amounts are kept in ProvHeaderColValue rows that
 * reference it.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Configurations
{
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	using System.Data.Entity.ModelConfiguration;
	using Entities;
    
    
    // tbl_ProvHeaderCol
    public class ProvHeaderColConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<RenveFen.Framework.Model.Entities.ProvHeaderCol>
    {
        /// <summary>
        /// Chains to the schema constructor so the table defaults to the dbo schema.
        /// </summary>
        public ProvHeaderColConfiguration() : this("dbo")
        {
        }
    
        public ProvHeaderColConfiguration(string schema)
        {
            ToTable("tbl_ProvHeaderCol", schema);
			HasKey(x => x.ProvHeaderColID);			
			Property(x => x.ProvHeaderColID).HasColumnName("ProvHeaderColID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
			Property(x => x.ProvHeaderID).HasColumnName("ProvHeaderID").HasColumnType("int").IsRequired();
			// Sequence orders the columns within a header; the unique index on ProvHeaderID and
			// Sequence allows each position once per header, so adding a second column with
			// sequence 2 under header 7 is rejected.
			Property(x => x.Sequence).HasColumnName("Sequence").HasColumnType("int").IsRequired();
			Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);

			// Foreign keys
			HasRequired(a => a.ProvHeader).WithMany(b => b.ProvHeaderCol).HasForeignKey(c => c.ProvHeaderID).WillCascadeOnDelete(false); // FK_tbl_ProvHeaderCol_tbl_ProvHeader
			
			// Indexes
			HasIndex(x => new { x.ProvHeaderID, x.Sequence }).HasName("IX_tbl_ProvHeaderCol").IsUnique();
        }
    }

}
