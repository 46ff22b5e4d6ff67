/*
 * Base for database update records that holds an applied flag and a name, and uses the
 * subclass-defined DisplayText as its string form.
 */
namespace RenveFen.Data.DTO;

public abstract class DbUpdateInfo
{
    protected DbUpdateInfo(bool? applied, string name)
    {
        Applied = applied;
        Name = name;
    }

    public bool? Applied { get; }
    public string Name { get; }

    public abstract string DisplayText { get; }

    public override string ToString()
    {
        return DisplayText;
    }
}
