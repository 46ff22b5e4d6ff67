/*
 * Holds one journal entry as an immutable value: a single amount shared by both sides, the credit
 * and debit account details, and a separate JSON string for each side. Every field is readonly and
 * set only in the constructor, so an instance never changes once it is built.
 */
namespace RenveFen.Helpers.Integration;

public class Journal
{
  // ================================================================================================
  // Instance Member Variables
  // ================================================================================================
  private readonly decimal _amount;
  private readonly AccountDetails _creditAccountDetails;
  private readonly AccountDetails _debitAccountDetails;
  /// <summary>
  /// Each side keeps its own string, and neither string is parsed or checked here.
  /// </summary>
  private readonly string _additionalJsonDataCredit;
  private readonly string _additionalJsonDataDebit;

  // ================================================================================================
  // Constructors (alphabetically)
  // ================================================================================================

  public Journal(decimal amount, AccountDetails creditAccountDetails, AccountDetails debitAccountDetails, string additionalJsonDataCredit, string additionalJsonDataDebit)
  {
    // Nothing is validated, so null details, null strings and a zero or negative amount are all
    // kept exactly as passed.
    _amount = amount;
    _creditAccountDetails = creditAccountDetails;
    _debitAccountDetails = debitAccountDetails;
    _additionalJsonDataCredit = additionalJsonDataCredit;
    _additionalJsonDataDebit = additionalJsonDataDebit;
  }

  // ================================================================================================
  // Public Properties
  // ================================================================================================
  public decimal Amount => _amount;
  public AccountDetails CreditAccountDetails => _creditAccountDetails;
  public AccountDetails DebitAccountDetails => _debitAccountDetails;
  public string AdditionalJsonDataCredit => _additionalJsonDataCredit;
  public string AdditionalJsonDataDebit => _additionalJsonDataDebit;
}
