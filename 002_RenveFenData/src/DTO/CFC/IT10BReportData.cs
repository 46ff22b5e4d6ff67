/*
 * Holds a company name, a CfcParent value and a list of IT10BRecord items for an IT 10B report;
 * they are set once in the constructor and read through get-only properties. Each constructor call
 * and getter read opens a logger scope that the using declaration disposes when that call returns.
 */
using System.Collections.Generic;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO.CFC;

/// <summary>
/// Aggregated data for IT 10B Report composition.
/// </summary>
public class IT10BReportData
{
    #region Private Fields

    private readonly string _companyName;
    private readonly CfcParent _parentType;
    /// <summary>
    /// Only the reference is readonly: the list is stored as passed in, so the caller and readers
    /// of Records share and can change the same list.
    /// </summary>
    private readonly List<IT10BRecord> _records;
    private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(IT10BReportData));

    #endregion

    #region Constructor

    public IT10BReportData(string companyName, CfcParent parentType, List<IT10BRecord> records)
    {
        using var _ = _logger.EnterWithParams(companyName, parentType, records);

        _companyName = companyName;
        _parentType = parentType;
        _records = records;
    }

    #endregion

    #region Public Properties

    public string CompanyName
    {
        get { using var _ = _logger.EnterGetter(); return _companyName; }
    }

    public CfcParent ParentType
    {
        get { using var _ = _logger.EnterGetter(); return _parentType; }
    }

    public List<IT10BRecord> Records
    {
        get { using var _ = _logger.EnterGetter(); return _records; }
    }

    #endregion
}
