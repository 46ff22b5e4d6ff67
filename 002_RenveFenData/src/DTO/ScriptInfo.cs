/*
 * Describes a database update numbered by an integer, so number 12 with name "Init" displays and
 * prints as "12 - Init".
 */
namespace RenveFen.Data.DTO;

public class ScriptInfo : DbUpdateInfo
{
    private readonly int _versionNumber;

    public ScriptInfo(bool? applied, string name, int versionNumber) : base(applied, name)
    {
        _versionNumber = versionNumber;
    }

    public int VersionNumber => _versionNumber;
    public override string DisplayText => $"{VersionNumber} - {Name}";
}
