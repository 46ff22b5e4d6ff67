/*
 * Stores a named parameter whose value defaults to an empty string, and returns it through a
 * virtual GetValue that derived types can override.
 */
#region

using RenveFen.Tracer.Serilog.Adapters;

#endregion

namespace RenveFen.Client.Helpers.Integration;

public class DataSourceParameter
{
    private static readonly LoggerAdapter LoggerAdapter = LogManagerAdapter.GetLogger(typeof(DataSourceParameter));
    private string _name;
    private string _value;


    /// <summary>
    /// Value starts as an empty string rather than null.
    /// </summary>
    public DataSourceParameter(string name)
    {
        Name = name;
        Value = "";
    }

    public DataSourceParameter(string name, string value)
    {
        Name = name;
        Value = value;
    }

    public string Name
    {
        get => _name;
        set => _name = value;
    }

    public string Value
    {
        get => _value;
        set => _value = value;
    }

    /// <summary>
    /// Returns the stored Value unchanged unless a subclass overrides it.
    /// </summary>
    public virtual string GetValue()
    {
        return Value;
    }
}
