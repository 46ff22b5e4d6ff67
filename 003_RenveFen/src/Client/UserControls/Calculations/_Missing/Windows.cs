// Written for the client (missing from the sources): the names of the client's calculation windows, as sent in the
// "Window" / "RequestedWindowType" entries of refresh notices (callers take nameof(Forms.Windows.X)).
namespace RenveFen.Client.Forms
{
    public enum Windows
    {
        ProvSummary,
        ProvCTC,
        ProvRTC,
        ExchangeRateManager,
    }
}
