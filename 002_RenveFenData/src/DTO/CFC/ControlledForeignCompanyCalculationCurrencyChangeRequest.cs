/*
 * Holds a request to move one controlled foreign company calculation to another currency as two
 * integer ids, exposed through plain get/set properties.
 */
using Exceptionless.DateTimeExtensions;
using Newtonsoft.Json;

using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO.CFC;
public class ControlledForeignCompanyCalculationCurrencyChangeRequest
{
    private int _cfcCalculationId;
    private int _newCurrencyId;

    public int CfcCalculationId
    {
        get => _cfcCalculationId;
        set => _cfcCalculationId = value;
    }

    public int NewCurrencyId
    {
        get => _newCurrencyId;
        set => _newCurrencyId = value;
    }

    /// <summary>
    /// Neither id is checked here, so a request built with this constructor holds zero for both
    /// until the setters run.
    /// </summary>
    public ControlledForeignCompanyCalculationCurrencyChangeRequest() { }
    private static readonly LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(ControlledForeignCompanyCalculationCurrencyChangeRequest));
}
