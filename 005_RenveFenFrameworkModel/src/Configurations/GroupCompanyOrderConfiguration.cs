/*
 * Maps GroupCompanyOrder onto tbl_GroupCompanyOrder, a link table between Group and Company that
 * stores a Sequence for each pair. The parameterless constructor supplies "dbo" to the schema
 * constructor. Both relations are required and do not cascade, so a group or company that still
 * appears here cannot be deleted.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Infrastructure.Annotations;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Framework.Model.Infrastructure;
    
    
    // GroupCompanyOrder
    public class GroupCompanyOrderConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<GroupCompanyOrder>
    {
        /// <summary>
        /// Passes "dbo" to the schema constructor, so this maps to dbo.tbl_GroupCompanyOrder.
        /// </summary>
        public GroupCompanyOrderConfiguration() : 
                this("dbo")
        {
        }
        
        public GroupCompanyOrderConfiguration(string schema)
        {
            ToTable("tbl_GroupCompanyOrder", schema);
            HasKey(x => x.GroupCompanyOrderID);
            // The row has its own identity key rather than a key built from GroupID and CompanyID.
            Property(x => x.GroupCompanyOrderID).HasColumnName(@"GroupCompanyOrderID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.GroupID).HasColumnName(@"GroupID").HasColumnType("int").IsRequired();
            Property(x => x.CompanyID).HasColumnName(@"CompanyID").HasColumnType("int").IsRequired();
            // Sequence defaults to "0", and nothing here makes it unique within a group, so two
            // companies in one group can share a sequence value.
            Property(x => x.Sequence).HasColumnName(@"Sequence").HasColumnType("int").IsRequired().HasDefaultSqlValue(@"0");
            
            // Foreign keys
            HasRequired(a => a.Company).WithMany(b => b.GroupCompanyOrder).HasForeignKey(c => c.CompanyID).WillCascadeOnDelete(false); // FK_tbl_GroupCompanyOrder_tbl_Company
            // Both foreign keys are required ints, so every row names an existing group and
            // company.
            HasRequired(a => a.Group).WithMany(b => b.GroupCompanyOrder).HasForeignKey(c => c.GroupID).WillCascadeOnDelete(false); // FK_tbl_GroupCompanyOrder_tbl_Group
            
            // Indexes
            HasIndex(x => x.CompanyID).HasName(@"IX_tbl_GroupCompanyOrder_CompanyID");
            // Neither index is unique and there is no unique index on the pair, so the same
            // company can be listed in one group more than once.
            HasIndex(x => x.GroupID).HasName(@"IX_tbl_GroupCompanyOrder_GroupID");
        }
    }

}
// </auto-generated>
