namespace RenveFen.Data.DTO;

public class ScriptInfo : DbUpdateInfo
{
    private readonly int _versionNumber;

    public int VersionNumber => _versionNumber;
    /// <summary>
    /// For example, VersionNumber 12 and Name "AddIndex" give "12 - AddIndex".
    /// </summary>
    public override string DisplayText => $"{VersionNumber} - {Name}";
}
