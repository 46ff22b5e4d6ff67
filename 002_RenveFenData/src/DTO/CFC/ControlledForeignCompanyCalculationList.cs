/*
 * Pairs a sequence of controlled foreign company calculation statuses with one flag saying whether
 * changes are allowed, both kept in backing fields behind plain get/set properties.
 */
using Exceptionless.DateTimeExtensions;
using Newtonsoft.Json;
using System.Collections.Generic;

using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO.CFC;
public class ControlledForeignCompanyCalculationList
{
    private bool _changesAllowed;
    private IEnumerable<ControlledForeignCompanyCalculationStatus> _calculations;

    public bool ChangesAllowed
    {
        get => _changesAllowed;
        set => _changesAllowed = value;
    }

    public IEnumerable<ControlledForeignCompanyCalculationStatus> Calculations
    {
        get => _calculations;
        set => _calculations = value;
    }

    /// <summary>
    /// Leaves Calculations null and ChangesAllowed false until they are set, so readers must handle
    /// a null sequence.
    /// </summary>
    public ControlledForeignCompanyCalculationList() { }
    private static readonly LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(ControlledForeignCompanyCalculationList));
}
