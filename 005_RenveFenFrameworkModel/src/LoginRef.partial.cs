/*
 * Maps the LoginRef entity onto tbl_LoginRef. Each row ties a user to an instance GUID, a session
 * ID, a machine name and a last active time. It has a database-generated GUID key. The table holds
 * three separate required links to users: the subject user, the creator and the modifier.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model    
{
    public class LoginRefConfiguration : EntityTypeConfiguration<LoginRef>
    {
        /// <summary>
        /// Defaults the schema to "dbo".
        /// </summary>
        public LoginRefConfiguration()
            : this("dbo")
        {
        }
    
        public LoginRefConfiguration(string schema)
        {
            ToTable("tbl_LoginRef", schema);
            HasKey(x => x.LoginRefID);
            // The database generates the GUID key, and EF reads it back after the insert.
            Property(x => x.LoginRefID).HasColumnName("LoginRefID").HasColumnType("uniqueidentifier").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.UserID).HasColumnName("UserID").HasColumnType("int").IsRequired();
            Property(x => x.InstanceID).HasColumnName("InstanceID").HasColumnType("uniqueidentifier").IsRequired();
            // SessionID and MachineName are each capped at 200 nvarchar characters.
            Property(x => x.SessionID).HasColumnName("SessionID").HasColumnType("nvarchar").IsRequired().HasMaxLength(200);
            Property(x => x.MachineName).HasColumnName("MachineName").HasColumnType("nvarchar").IsRequired().HasMaxLength(200);
            // LastActiveTime is datetime, so its range starts at 1753-01-01.
            Property(x => x.LastActiveTime).HasColumnName("LastActiveTime").HasColumnType("datetime").IsRequired();
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();

            // Foreign keys
            HasRequired(a => a.CreatedByUser).WithMany(b => b.LoginRef_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false); // FK_LoginRef_CreatedByUser
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.LoginRef_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false); // FK_LoginRef_ModifiedByUser
            // This is the third relationship to the user type. It has its own navigation,
            // User_UserID, and its own inverse collection, LoginRef_UserID, so EF keeps it apart
            // from the two audit links. None of the three cascades on delete.
            HasRequired(a => a.User_UserID).WithMany(b => b.LoginRef_UserID).HasForeignKey(c => c.UserID).WillCascadeOnDelete(false); // FK_LoginRef_UserID
        }
    }
}
