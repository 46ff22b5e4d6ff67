/*
 * Maps the aspnet_WebEvent_Event entity onto the aspnet_WebEvent_Events table with Entity
 * Framework's fluent API, using the dbo schema when built with the parameterless constructor. The
 * string key EventId is not generated by the database, so each new row must carry its own
 * 32-character value. The remaining calls set column names, SQL types, lengths and nullability,
 * and no relationships or indexes are configured here.
 */
using System.Data.Entity.ModelConfiguration;
using System.Data.Entity.ModelConfiguration.Conventions;

using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations;

/// <summary>
/// EF Mapping for the aspnet_WebEvent_Events table.
/// </summary>
public class aspnet_WebEvent_EventConfiguration : EntityTypeConfiguration<aspnet_WebEvent_Event>
{
    #region Constructors

    /// <summary>
    /// Configures the default schema
    /// </summary>
    public aspnet_WebEvent_EventConfiguration()
        : this("dbo")
    {
    }

    /// <summary>
    /// Assigns the table name, primary key and properties.
    /// Configures All foreign keys, navigation properties, and cascade delete rules.
    /// </summary>
    /// <param name="schema">in the database</param>
    public aspnet_WebEvent_EventConfiguration(string schema)
    {
        //Table (for custom initialization use sql file: 001_create_aspnet_tables.sql)
        ToTable("aspnet_WebEvent_Events", schema);

        //Primary Key
        HasKey(x => x.EventId);

        //Columns
        Property(x => x.EventId)
            .HasColumnName("EventId")
            .HasColumnType("char")
            .IsRequired()
            .IsFixedLength()
            .IsUnicode(false)
            .HasMaxLength(32)
            .HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None);

        // Both time columns are required and use SQL datetime, which rounds to about 3.33 ms,
        // unlike the datetime2 column that AuditLog uses.
        Property(x => x.EventTimeUtc)
            .HasColumnName("EventTimeUtc")
            .HasColumnType("datetime")
            .IsRequired();

        Property(x => x.EventTime)
            .HasColumnName("EventTime")
            .HasColumnType("datetime")
            .IsRequired();

        Property(x => x.EventType)
            .HasColumnName("EventType")
            .HasColumnType("nvarchar")
            .IsRequired()
            .HasMaxLength(256);

        // decimal(19,0) stores whole numbers of up to 19 digits, so it covers any 64-bit integer,
        // whose largest value, 9223372036854775807, also has 19 digits.
        Property(x => x.EventSequence)
            .HasColumnName("EventSequence")
            .HasColumnType("decimal")
            .IsRequired()
            .HasPrecision(19, 0);

        Property(x => x.EventOccurrence)
            .HasColumnName("EventOccurrence")
            .HasColumnType("decimal")
            .IsRequired()
            .HasPrecision(19, 0);

        Property(x => x.EventCode)
            .HasColumnName("EventCode")
            .HasColumnType("int")
            .IsRequired();

        Property(x => x.EventDetailCode)
            .HasColumnName("EventDetailCode")
            .HasColumnType("int")
            .IsRequired();

        // IsOptional makes the column nullable, and nvarchar lengths count characters, so a
        // Message longer than 1024 characters fails validation or insertion instead of being
        // stored.
        Property(x => x.Message)
            .HasColumnName("Message")
            .HasColumnType("nvarchar")
            .IsOptional()
            .HasMaxLength(1024);

        Property(x => x.ApplicationPath)
            .HasColumnName("ApplicationPath")
            .HasColumnType("nvarchar")
            .IsOptional()
            .HasMaxLength(256);

        Property(x => x.ApplicationVirtualPath)
            .HasColumnName("ApplicationVirtualPath")
            .HasColumnType("nvarchar")
            .IsOptional()
            .HasMaxLength(256);

        // MachineName is required even though both application path columns may be null, so every
        // event row must name a machine.
        Property(x => x.MachineName)
            .HasColumnName("MachineName")
            .HasColumnType("nvarchar")
            .IsRequired()
            .HasMaxLength(256);

        Property(x => x.RequestUrl)
            .HasColumnName("RequestUrl")
            .HasColumnType("nvarchar")
            .IsOptional()
            .HasMaxLength(1024);

        Property(x => x.ExceptionType)
            .HasColumnName("ExceptionType")
            .HasColumnType("nvarchar")
            .IsOptional()
            .HasMaxLength(256);

        // IsMaxLength on ntext sets no length cap, so Details is the only string column here
        // without a fixed limit.
        Property(x => x.Details)
            .HasColumnName("Details")
            .HasColumnType("ntext")
            .IsOptional()
            .IsMaxLength();
    }

    #endregion

}
