/*
 * Carries extra HTTP headers as a dictionary keyed by ParameterisedInputValue. The property is
 * get-only, so callers add entries to the one dictionary that the constructor creates empty.
 */
using System.Collections.Generic;
using RenveFen.Client.Helpers.Integration;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Forms.Integration;

public class HttpRequestAdditionalProperties
{
    private static readonly LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(HttpRequestAdditionalProperties));

    public HttpRequestAdditionalProperties()
    {
        AdditionalHeaders = [];
    }

    public Dictionary<ParameterisedInputValue, ParameterisedInputValue> AdditionalHeaders { get; }
}
