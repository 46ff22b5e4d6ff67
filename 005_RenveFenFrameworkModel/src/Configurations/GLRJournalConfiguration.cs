/*
 * Maps GLRJournal onto tbl_GLRJournal, where each row belongs to one GLRHeader and references two
 * GLRItem rows, DRItem and CRItem, and carries a value and an FC value. The parameterless
 * constructor supplies "dbo" to the schema constructor. None of the three required relations
 * cascades, so an item or header that journal rows still reference cannot be deleted until those
 * rows are removed.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Infrastructure.Annotations;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Framework.Model.Infrastructure;
    
    
    // GLRJournal
    public class GLRJournalConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<GLRJournal>
    {
        /// <summary>
        /// Passes "dbo" to the schema constructor, so this maps to dbo.tbl_GLRJournal.
        /// </summary>
        public GLRJournalConfiguration() : 
                this("dbo")
        {
        }
        
        public GLRJournalConfiguration(string schema)
        {
            ToTable("tbl_GLRJournal", schema);
            HasKey(x => x.GLRJournalID);
            Property(x => x.GLRJournalID).HasColumnName(@"GLRJournalID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.GLRHeaderID).HasColumnName(@"GLRHeaderID").HasColumnType("int").IsRequired();
            // DRItemID and CRItemID are bigint to match the GLRItem key, and both are required, so
            // every journal row names two items; nothing here stops both from naming the same
            // item.
            Property(x => x.DRItemID).HasColumnName(@"DRItemID").HasColumnType("bigint").IsRequired();
            Property(x => x.CRItemID).HasColumnName(@"CRItemID").HasColumnType("bigint").IsRequired();
            Property(x => x.Value).HasColumnName(@"Value").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            // Swap is a required bit whose SQL default is "0".
            Property(x => x.Swap).HasColumnName(@"Swap").HasColumnType("bit").IsRequired().HasDefaultSqlValue(@"0");
            Property(x => x.FCValue).HasColumnName(@"FCValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.AdditionalDataCredit).HasColumnName(@"AdditionalDataCredit").HasColumnType("nvarchar(max)").IsOptional();
            Property(x => x.AdditionalDataDebit).HasColumnName(@"AdditionalDataDebit").HasColumnType("nvarchar(max)").IsOptional();
            Property(x => x.PassthroughCRAmount).HasColumnName(@"PassthroughCRAmount").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            // The tinyint column only holds 0 to 255, beside the decimal PassthroughCRAmount; both
            // are required and neither gets a SQL default here.
            Property(x => x.CompressedPassthroughCRAmount).HasColumnName(@"CompressedPassthroughCRAmount").HasColumnType("tinyint").IsRequired();
            
            // Foreign keys
            HasRequired(a => a.CRItem).WithMany(b => b.GLRJournal_CRItemID).HasForeignKey(c => c.CRItemID).WillCascadeOnDelete(false); // FK_tbl_GLRJournal_tbl_GLRItemCR
            // Because both this relation and the CRItem one above point to GLRItem, each uses its
            // own collection (GLRJournal_DRItemID or GLRJournal_CRItemID), which lets EF tell
            // which foreign key a navigation follows.
            HasRequired(a => a.DRItem).WithMany(b => b.GLRJournal_DRItemID).HasForeignKey(c => c.DRItemID).WillCascadeOnDelete(false); // FK_tbl_GLRJournal_tbl_GLRItemDR
            // The header index that follows is not unique, so a header can hold any number of
            // journal rows.
            HasRequired(a => a.GLRHeader).WithMany(b => b.GLRJournal).HasForeignKey(c => c.GLRHeaderID).WillCascadeOnDelete(false); // FK_tbl_GLRJournal_tbl_GLRHeader
            
            // Indexes
            HasIndex(x => x.GLRHeaderID).HasName(@"IX_tbl_GLRJournal_GLRHeaderID");
        }
    }

}
// </auto-generated>
