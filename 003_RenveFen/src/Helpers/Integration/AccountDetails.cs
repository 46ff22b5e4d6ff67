/*
 * Holds an account's number, name, item id and extra JSON text, fixed in the constructor, and
 * orders accounts by their display text "number - name".
 */
using System;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Helpers.Integration;

public class AccountDetails : IComparable
{
    private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(AccountDetails));

    private readonly string _accountName;

    private readonly string _accountNumber;

    private readonly long _glrItemId;

    private readonly string _additionalJsonData;

    public AccountDetails(long glrItemId, string accountName, string accountNumber, string additionalJsonData)
    {
        _glrItemId = glrItemId;
        _accountName = accountName;
        _accountNumber = accountNumber;
        _additionalJsonData = additionalJsonData;
    }

    public string AccountName
    {
        get
        {
            return _accountName;
        }
    }

    public string AccountNumber
    {
        get
        {
            return _accountNumber;
        }
    }

    public long GLRItemId
    {
        get
        {
            return _glrItemId;
        }
    }

    public string AdditionalJsonData
    {
        get
        {
            return _additionalJsonData;
        }
    }

    /// <summary>
    /// A null argument returns 1, so this instance sorts after null. Any other object is compared
    /// by its ToString text, using culture-sensitive string comparison, so accounts sort by number
    /// first.
    /// </summary>
    public int CompareTo(object obj)
    {
        if (obj == null) return 1;

        return ToString().CompareTo(obj.ToString());
    }

    /// <summary>
    /// For example, number "1001" and name "Cash" give "1001 - Cash"; a null part concatenates as
    /// empty.
    /// </summary>
    public override string ToString()
    {
        return AccountNumber + " - " + AccountName;
    }
}
