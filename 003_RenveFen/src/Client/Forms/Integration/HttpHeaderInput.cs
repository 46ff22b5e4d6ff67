/*
 * Holds one HTTP header as a key/value pair of ParameterisedInputValue objects, which Json.NET
 * writes as Key and Value. The flag for a header provided by a system admin setting is left out of
 * the JSON.
 */
using Newtonsoft.Json;
using RenveFen.Client.Helpers.Integration;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Forms.Integration;

public class HttpHeaderInput
{
    private static readonly LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(HttpHeaderInput));

    private bool _systemAdminSettingProivdedHeader;

    private ParameterisedInputValue _key;
    private ParameterisedInputValue _value;

    public HttpHeaderInput()
    {
    }

    [JsonIgnore()]
    public bool SystemAdminSettingProivdedHeader
    {
        get { return _systemAdminSettingProivdedHeader; }
        set { _systemAdminSettingProivdedHeader = value; }
    }

    [JsonProperty("Key")]
    public ParameterisedInputValue Key
    {
        get { return _key; }
        set { _key = value; }
    }

    [JsonProperty("Value")]
    public ParameterisedInputValue Value
    {
        get { return _value; }
        set { _value = value; }
    }

    public override string ToString()
    {
        // When the flag is set, the value shows as one asterisk per character, so a 6-character
        // value becomes Key:******. Key and Value must both be non-null here.
        return Key.RawValue + ":" + (SystemAdminSettingProivdedHeader ? new string('*', Value.RawValue.Length) : Value.RawValue);
    }
}
