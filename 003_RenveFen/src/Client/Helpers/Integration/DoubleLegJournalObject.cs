/*
 * Pairs the debit leg and the credit leg of a journal entry; both are set in the constructor, are
 * read-only afterwards and can't be swapped once built.
 */
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.Integration;

public class DoubleLegJournalObject
{
    private static readonly LoggerAdapter LoggerAdapter = LogManagerAdapter.GetLogger(typeof(DoubleLegJournalObject));
    private readonly JournalLeg _credit;
    private readonly JournalLeg _debit;

    public DoubleLegJournalObject(JournalLeg debit, JournalLeg credit)
    {
        _debit = debit;
        _credit = credit;
    }


    public JournalLeg Debit => _debit;

    public JournalLeg Credit => _credit;
}
