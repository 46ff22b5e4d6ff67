/*
 * Reports the outcome of pushing a batch of journals: the per-journal result objects, a result
 * string, a success flag and extra data, all fixed at construction.
 */
using System.Collections.Generic;

namespace RenveFen.Helpers.Integration;

public class JournalPushingBatchResult
{
  // ================================================================================================
  // Instance Member Variables
  // ================================================================================================
  private readonly IReadOnlyList<JounalPushingResultJournalObject> _journals;
  private readonly string _result;
  /// <summary>
  /// Set directly by the caller and not derived from Result or the journal list.
  /// </summary>
  private readonly bool _isSuccessful;
  private readonly string _additionalData;

  // ================================================================================================
  // Constructors (alphabetically)
  // ================================================================================================

  public JournalPushingBatchResult(IReadOnlyList<JounalPushingResultJournalObject> journals, string result, bool isSuccessful, string additionalData)
  {
    // The caller's list reference is kept without copying, and IReadOnlyList only stops changes
    // made through this class, so the caller can still alter a mutable list behind it.
    _journals = journals;
    _result = result;
    _isSuccessful = isSuccessful;
    _additionalData = additionalData;
  }

  // ================================================================================================
  // Public Properties
  // ================================================================================================
  public IReadOnlyList<JounalPushingResultJournalObject> Journals => _journals;
  public string Result => _result;
  public bool IsSuccessful => _isSuccessful;
  public string AdditionalData => _additionalData;
}
