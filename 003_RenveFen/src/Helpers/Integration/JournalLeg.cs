/*
 * Describes one side of a journal posting as an immutable value: the amount, the account's name
 * and number, and a flag saying whether the leg is a debit. The fields are readonly and set once
 * in the constructor.
 */
namespace RenveFen.Helpers.Integration;

public class JournalLeg
{
  // ================================================================================================
  // Instance Member Variables
  // ================================================================================================
  private readonly decimal _amount;
  private readonly string _accountName;
  /// <summary>
  /// A single flag marks the side, so a leg can't be both debit and credit, and the sign of the
  /// amount is not tied to it.
  /// </summary>
  private readonly bool _debit;
  private readonly string _accountNumber;

  // ================================================================================================
  // Constructors (alphabetically)
  // ================================================================================================

  public JournalLeg(decimal amount, string accountName, bool debit, string accountNumber)
  {
    _amount = amount;
    _accountName = accountName;
    _debit = debit;
    _accountNumber = accountNumber;
  }

  // ================================================================================================
  // Public Properties
  // ================================================================================================
  public decimal Amount => _amount;
  public string AccountName => _accountName;
  public bool Debit => _debit;
  public string AccountNumber => _accountNumber;
}
