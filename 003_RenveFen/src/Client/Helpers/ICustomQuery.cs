/*
 * CancelClose answers whether to block closing; OnClose is the close notification.
 */
namespace RenveFen.Client.Helpers
{
    internal interface ICustomQuery
    {
        bool CancelClose();

        void OnClose();
    }
}
