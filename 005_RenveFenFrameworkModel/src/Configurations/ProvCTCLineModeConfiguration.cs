/*
 * Maps the ProvCTCLineMode entity onto its table through Entity Framework's fluent configuration,
 * setting columns, key, links and indexes for the model builder. Each row ties a provision header,
 * an estimation type and a calculation group, plus an optional calculation item, to a
 * single-character line mode.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Configurations
{
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	using System.Data.Entity.ModelConfiguration;
	using Entities;
    
    
    // tbl_ProvCTCLineMode
    public class ProvCTCLineModeConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<RenveFen.Framework.Model.Entities.ProvCTCLineMode>
    {
        /// <summary>
        /// Chains to the schema constructor with "dbo", so the table is placed in dbo unless
        /// another schema is passed.
        /// </summary>
        public ProvCTCLineModeConfiguration() : this("dbo")
        {
        }
    
        public ProvCTCLineModeConfiguration(string schema)
        {
            ToTable("tbl_ProvCTCLineMode", schema);
			HasKey(x => x.ProvCTCLineModeID);			
			// The bigint key is filled by the database as an identity, so new entities can be
			// added with it unset.
			Property(x => x.ProvCTCLineModeID).HasColumnName("ProvCTCLineModeID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
			Property(x => x.ProvHeaderID).HasColumnName("ProvHeaderID").HasColumnType("int").IsRequired();
			Property(x => x.ProvEstimationTypeID).HasColumnName("ProvEstimationTypeID").HasColumnType("int").IsRequired();
			Property(x => x.CalculationGroupID).HasColumnName("CalculationGroupID").HasColumnType("int").IsRequired();
			// CalculationItemID is the only optional column here, which is why the CalculationItem
			// link is declared optional while the other three are required.
			Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsOptional();
			// A fixed-length nchar of one character, so each row holds exactly one mode character.
			Property(x => x.LineMode).HasColumnName("LineMode").HasColumnType("nchar").IsRequired().IsFixedLength().HasMaxLength(1);

			// Foreign keys
			HasOptional(a => a.CalculationItem).WithMany(b => b.ProvCTCLineMode).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false); // FK_tbl_ProvCTCLineMode_tbl_CalculationItem
			// None of the links cascade on delete, so deleting a header, estimation type, group or
			// item that still has line modes is not carried through to those rows.
			HasRequired(a => a.CalculationGroup).WithMany(b => b.ProvCTCLineMode).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false); // FK_tbl_ProvCTCLineMode_tbl_CalculationGroup
			HasRequired(a => a.ProvEstimationType).WithMany(b => b.ProvCTCLineMode).HasForeignKey(c => c.ProvEstimationTypeID).WillCascadeOnDelete(false); // FK_tbl_ProvCTCLineMode_tbl_ProvEstimationType
			HasRequired(a => a.ProvHeader).WithMany(b => b.ProvCTCLineMode).HasForeignKey(c => c.ProvHeaderID).WillCascadeOnDelete(false); // FK_tbl_ProvCTCLineMode_tbl_ProvHeader

			// Indexes
			HasIndex(x => new { x.ProvHeaderID, x.ProvEstimationTypeID, x.CalculationGroupID, x.CalculationItemID }).HasName("IX_tbl_ProvCTCLineMode_ProvHeaderID_ProvEstimationTypeID_CalculationGroupID_CalculationItemID");
			// Each header, estimation type, group and item combination may appear once; because
			// CalculationItemID may be null and SQL Server treats NULLs as equal in unique
			// indexes, only one row per combination may have no item.
			HasIndex(x => new { x.ProvHeaderID, x.ProvEstimationTypeID, x.CalculationGroupID, x.CalculationItemID }).HasName("IX_tbl_ProvCTCLineMode_Unique").IsUnique();
        }
    }

}
