/*
 * Maps TaskArchive rows onto tbl_TaskArchive, where each row links one user to one task header.
 * The key is a database-generated GUID, and both foreign keys are required and do not cascade on
 * delete.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    public class TaskArchiveConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<TaskArchive>
    {         
        public TaskArchiveConfiguration()
            : this("dbo")
        {
        }
    
        public TaskArchiveConfiguration(string schema) 
        {
            this.ToTable("tbl_TaskArchive", schema);
            this.HasKey(x => x.TaskArchiveID);

            // With Identity set on a uniqueidentifier key, the database supplies the GUID on
            // insert and EF reads it back rather than sending the client's value.
            this.Property(x => x.TaskArchiveID).HasColumnName(@"TaskArchiveID").HasColumnType("uniqueidentifier").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            this.Property(x => x.UserID).HasColumnName(@"UserID").HasColumnType("int").IsRequired();
            this.Property(x => x.TaskHeaderID).HasColumnName(@"TaskHeaderID").HasColumnType("uniqueidentifier").IsRequired();
            this.HasRequired(a => a.TaskHeader).WithMany(b => b.TaskArchive).HasForeignKey(c => c.TaskHeaderID).WillCascadeOnDelete(false);
            this.HasRequired(a => a.User_UserID).WithMany(b => b.TaskArchive_UserID).HasForeignKey(c => c.UserID).WillCascadeOnDelete(false);
            // The unique index over both columns lets a user archive a given task only once. A
            // second row with the same UserID and TaskHeaderID makes SaveChanges fail.
            this.HasIndex(x => new { x.UserID, x.TaskHeaderID }).HasName("IX_tbl_TaskArchive").IsUnique();
        }
    }
}
