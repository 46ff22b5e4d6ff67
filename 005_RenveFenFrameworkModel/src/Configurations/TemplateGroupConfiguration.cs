/*
 * Maps the TemplateGroup entity onto tbl_TemplateGroup in the dbo schema unless another schema is
 * given. Each group row must belong to exactly one template. The rest of the columns are display
 * text, ordering and a set of required bit flags. A unique index on template and group code stops
 * two groups in the same template from sharing a code. The relation to the template does not
 * cascade, so a template that still has groups cannot be deleted through this mapping.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Framework.Model.Infrastructure;
    
    public class TemplateGroupConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<TemplateGroup>
    {
        /// <summary>
        /// Uses "dbo" as the schema when none is given.
        /// </summary>
        public TemplateGroupConfiguration()
            : this("dbo")
        {
        }
    
        public TemplateGroupConfiguration(string schema)
        {
            ToTable("tbl_TemplateGroup", schema);
            HasKey(x => x.TemplateGroupID);
            // An identity int key, so the database numbers new groups on insert.
            Property(x => x.TemplateGroupID).HasColumnName(@"TemplateGroupID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(global::System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.TemplateID).HasColumnName(@"TemplateID").HasColumnType("int").IsRequired();
            Property(x => x.Sequence).HasColumnName(@"Sequence").HasColumnType("int").IsRequired().HasDefaultSqlValue(@"0");
            // Optional and at most 300 characters. Because GroupCode is part of the unique index
            // below, SQL Server allows only one group with a NULL code per template.
            Property(x => x.GroupCode).HasColumnName(@"GroupCode").HasColumnType("nvarchar").IsOptional().HasMaxLength(300);
            Property(x => x.Hidden).HasColumnName(@"Hidden").HasColumnType("bit").IsRequired().HasDefaultSqlValue(@"0");
            // Required text of up to 300 characters, the same length cap that TemplateItem uses
            // for its DisplayText.
            Property(x => x.DisplayText).HasColumnName(@"DisplayText").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            // Like every flag in this table, these bit columns are required, so they cannot hold
            // NULL.
            Property(x => x.AllowChildren).HasColumnName(@"AllowChildren").HasColumnType("bit").IsRequired();
            Property(x => x.AllowEdit).HasColumnName(@"AllowEdit").HasColumnType("bit").IsRequired();
            Property(x => x.AllowSpecialIncome).HasColumnName(@"AllowSpecialIncome").HasColumnType("bit").IsRequired();
            Property(x => x.AllowDTCMap).HasColumnName(@"AllowDTCMap").HasColumnType("bit").IsRequired().HasDefaultSqlValue(@"0");
            Property(x => x.LinkedItems).HasColumnName(@"LinkedItems").HasColumnType("bit").IsRequired().HasDefaultSqlValue(@"0");
            Property(x => x.NegativeNumbers).HasColumnName(@"NegativeNumbers").HasColumnType("bit").IsRequired();
            Property(x => x.EnforceSign).HasColumnName(@"EnforceSign").HasColumnType("bit").IsRequired().HasDefaultSqlValue(@"0");
            // The template's TemplateGroup collection holds this side of the relation.
            HasRequired(a => a.Template).WithMany(b => b.TemplateGroup).HasForeignKey(c => c.TemplateID).WillCascadeOnDelete(false);
            // Uniqueness covers the pair, so the same GroupCode may appear under different
            // templates.
            HasIndex(x => new { x.TemplateID, x.GroupCode }).HasName("IX_tbl_TemplateGroup").IsUnique();
        }
    }

}
