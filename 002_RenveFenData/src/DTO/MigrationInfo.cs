/*
 * Describes a database update identified by a Version and an id string, on top of the base flag
 * and name.
 */
using System;

using RenveFen.Utilities.Extensions;

namespace RenveFen.Data.DTO;

public class MigrationInfo : DbUpdateInfo
{
    private readonly Version _version;
    private readonly string _id;

    public MigrationInfo(bool? applied, string name, Version version, string id) : base(applied, name)
    {
        _version = version;
        _id = id;
    }

    public Version Version => _version;
    public string Id => _id;

    /// <summary>
    /// Joins the version, formatted by the ToMsiVersionString extension, and the name with " - ".
    /// </summary>
    public override string DisplayText => Version.ToMsiVersionString() + " - " + Name;
}
