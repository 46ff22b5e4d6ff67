/*
 * Holds one integration column's description as an immutable value: its id, its name, whether it
 * uniquely identifies a row, and its IntegrationColumnType. All four are fixed at construction and
 * exposed through read-only properties.
 */
using System;
using RenveFen.Data.DataIntegration;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Forms.Integration;

public class ColumnDesignClass
{
    private static readonly LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(ColumnDesignClass));

    private readonly Guid _uniqueId;
    private readonly string _name;
    private readonly bool _isUniqueIdentifier;
    private readonly IntegrationColumnType _type;


    public ColumnDesignClass(Guid uniqueId, string name, bool isUniqueIdentifier, IntegrationColumnType type)
    {
        this._uniqueId = uniqueId;
        // A null name is rejected here, so Name is never null afterwards, though an empty string
        // is still accepted.
        this._name = name ?? throw new ArgumentNullException(nameof(name));
        this._isUniqueIdentifier = isUniqueIdentifier;
        this._type = type;
    }

    public Guid UniqueId
    {
        get { return _uniqueId; }
    }

    public string Name
    {
        get { return _name; }
    }

    public bool IsUniqueIdentifier
    {
        get { return _isUniqueIdentifier; }
    }

    public IntegrationColumnType Type
    {
        get { return _type; }
    }
}
