/*
 * Maps the CompanyBusinessActivity link entity to tbl_CompanyBusinessActivity, joining one company
 * to one business activity through two required foreign keys. The generic base configuration runs
 * first, then this constructor adds the table, key, columns, both relationships and a unique index
 * on the pair.
 */
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    /// <summary>
    /// Entity Type Configuration for Company Business Activity.
    /// </summary>
    public class CompanyBusinessActivityConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<CompanyBusinessActivity>
    {
        public CompanyBusinessActivityConfiguration() : this("dbo")
        {
        }

        public CompanyBusinessActivityConfiguration(string schema)
        {
            ToTable("tbl_CompanyBusinessActivity", schema);
            HasKey(x => x.CompanyBusinessActivityID);

            Property(x => x.CompanyBusinessActivityID).HasColumnName("CompanyBusinessActivityID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.CompanyID).HasColumnName("CompanyID").HasColumnType("int").IsRequired();
            Property(x => x.BusinessActivityID).HasColumnName("BusinessActivityID").HasColumnType("int").IsRequired();

            // Each link needs an existing activity and shows up in its collection; with cascade
            // off, deleting an activity that still has links fails rather than removing them.
            HasRequired(a => a.BusinessActivity)
                .WithMany(b => b.CompanyBusinessActivity)
                .HasForeignKey(c => c.BusinessActivityID)
                .WillCascadeOnDelete(false);
            HasRequired(a => a.Company)
                .WithMany(b => b.CompanyBusinessActivity)
                .HasForeignKey(c => c.CompanyID)
                .WillCascadeOnDelete(false);

            // The unique pair stops a company being linked to the same activity twice; a second
            // (5, 12) row fails at save.
            HasIndex(x => new { x.CompanyID, x.BusinessActivityID }).HasName("IX_tbl_CompanyBusinessActivity_Unique").IsUnique();
        }
    }
}
