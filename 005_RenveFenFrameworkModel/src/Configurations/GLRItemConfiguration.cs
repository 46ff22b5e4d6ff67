/*
 * Maps the GLRItem entity onto tbl_GLRItem with the Entity Framework fluent API, giving each
 * property its column name, SQL type, nullability and length or decimal precision. The
 * parameterless constructor only supplies "dbo" to the schema constructor, which does all the
 * mapping. Every item must belong to one GLRHeader through GLRHeaderID. That relation does not
 * cascade, so a header that still has items cannot be deleted until its items are removed.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Infrastructure.Annotations;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Framework.Model.Infrastructure;
    
    
    // GLRItem
    public class GLRItemConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<GLRItem>
    {
        /// <summary>
        /// Passes "dbo" to the schema constructor, so registering this configuration without
        /// arguments maps the entity to dbo.tbl_GLRItem.
        /// </summary>
        public GLRItemConfiguration() : 
                this("dbo")
        {
        }
        
        /// <summary>
        /// The schema argument only chooses which schema holds tbl_GLRItem, so the same mapping can
        /// target another schema.
        /// </summary>
        public GLRItemConfiguration(string schema)
        {
            ToTable("tbl_GLRItem", schema);
            HasKey(x => x.GLRItemID);
            // The key is a database identity, so SQL Server assigns it on insert and EF reads it
            // back; a key set on a new entity is not sent.
            Property(x => x.GLRItemID).HasColumnName(@"GLRItemID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // This is an int because it must match the GLRHeader key that the required relation at
            // the end of the constructor points to.
            Property(x => x.GLRHeaderID).HasColumnName(@"GLRHeaderID").HasColumnType("int").IsRequired();
            Property(x => x.AccountNumber).HasColumnName(@"AccountNumber").HasColumnType("nvarchar").IsOptional().HasMaxLength(100);
            Property(x => x.Description).HasColumnName(@"Description").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            // decimal(28,9) keeps 19 digits before the point and 9 after, so 1234.123456789 is
            // stored in full but a tenth fractional digit is not kept.
            Property(x => x.OriginalAmount).HasColumnName(@"OriginalAmount").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.CurrentAmount).HasColumnName(@"CurrentAmount").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            // The FC amounts mirror the two base amounts above, each with the same required
            // decimal(28,9) mapping.
            Property(x => x.FCOriginalAmount).HasColumnName(@"FCOriginalAmount").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.FCCurrentAmount).HasColumnName(@"FCCurrentAmount").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            // Unlike the amounts above, the two captured amounts also pass 0m as a SQL default
            // value, while staying required.
            Property(x => x.CapturedAmount).HasColumnName(@"CapturedAmount").HasColumnType("decimal").IsRequired().HasPrecision(28, 9).HasDefaultSqlValue(0m);
            Property(x => x.FCCapturedAmount).HasColumnName(@"FCCapturedAmount").HasColumnType("decimal").IsRequired().HasPrecision(28, 9).HasDefaultSqlValue(0m);
            // Sequence and UsePassthrough pass their default as the string "0", whereas the
            // captured amounts pass the decimal 0m.
            Property(x => x.Sequence).HasColumnName(@"Sequence").HasColumnType("int").IsRequired().HasDefaultSqlValue(@"0");
            // nvarchar(max) has no length limit, unlike the nvarchar(100) account number and
            // nvarchar(300) description above.
            Property(x => x.AdditionalData).HasColumnName(@"AdditionalData").HasColumnType("nvarchar(max)").IsOptional();
            Property(x => x.UsePassthrough).HasColumnName(@"UsePassthrough").HasColumnType("bit").IsRequired().HasDefaultSqlValue(@"0");
            // The journal, RenveFen and difference amounts are nullable, so null here means no
            // value, not zero.
            Property(x => x.JournalAmount).HasColumnName(@"JournalAmount").HasColumnType("decimal").IsOptional().HasPrecision(28, 9);
            Property(x => x.FCJournalAmount).HasColumnName(@"FCJournalAmount").HasColumnType("decimal").IsOptional().HasPrecision(28, 9);
            Property(x => x.RenveFenAmount).HasColumnName(@"RenveFenAmount").HasColumnType("decimal").IsOptional().HasPrecision(28, 9);
            Property(x => x.FCRenveFenAmount).HasColumnName(@"FCRenveFenAmount").HasColumnType("decimal").IsOptional().HasPrecision(28, 9);
            // Nothing in this mapping ties the difference amounts to the journal or RenveFen
            // amounts, so any arithmetic link between them has to be kept by whatever writes them.
            Property(x => x.DifferenceAmount).HasColumnName(@"DifferenceAmount").HasColumnType("decimal").IsOptional().HasPrecision(28, 9);
            Property(x => x.FCDifferenceAmount).HasColumnName(@"FCDifferenceAmount").HasColumnType("decimal").IsOptional().HasPrecision(28, 9);
            
            // Foreign keys
            HasRequired(a => a.GLRHeader).WithMany(b => b.GLRItem).HasForeignKey(c => c.GLRHeaderID).WillCascadeOnDelete(false); // FK_tbl_GLRItem_tbl_GLRHeader
            
            // Indexes
            HasIndex(x => x.GLRHeaderID).HasName(@"IX_tbl_GLRItem_GLRHeaderID");
        }
    }

}
// </auto-generated>
