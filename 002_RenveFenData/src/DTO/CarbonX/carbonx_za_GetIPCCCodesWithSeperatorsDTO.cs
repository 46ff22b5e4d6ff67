/*
 * Holds one IPCC code record as settable string properties backed by private fields, with ParentId
 * linking a record to another record's Id. PureId derives a numeric id from Id on every read.
 */
using EnumsNET;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO.CarbonX;

public class carbonx_za_GetIPCCCodesWithSeperatorsDTO
{
    private static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(carbonx_za_GetIPCCCodesWithSeperatorsDTO));

    private string id;
    private string parentId;
    private string fullIPCCCode;
    private string individualIPCCCode;
    private string fullName;
    private string name;
    private string definition;

    public string Id
    {
        get => id;
        set => id = value;
    }

    public string ParentId
    {
        get => parentId;
        set => parentId = value;
    }

    public string FullIPCCCode
    {
        get => fullIPCCCode;
        set => fullIPCCCode = value;
    }

    public string IndividualIPCCCode
    {
        get => individualIPCCCode;
        set => individualIPCCCode = value;
    }

    public string FullName
    {
        get => fullName;
        set => fullName = value;
    }

    public string Name
    {
        get => name;
        set => name = value;
    }

    public string Definition
    {
        get => definition;
        set => definition = value;
    }

    public int PureId
    {
        get
        {
            // An Id starting with ZA loses its first three characters before parsing, so "ZA-15"
            // gives 15, while "42" parses whole to 42. int.Parse throws a FormatException if what
            // remains is not an integer.
            if (!string.IsNullOrWhiteSpace(Id)) return int.Parse(Id.StartsWith("ZA") ? Id.Substring(3) : Id);
            // A null, empty or whitespace Id gives -1 instead of throwing.
            return -1;
        }
    }
}
