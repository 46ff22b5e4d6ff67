/*
 * Holds a client's numeric id, user name and secret as plain mutable values. The parameterless
 * constructor leaves them at their defaults (0 and null), and the three-argument constructor
 * assigns through the public setters.
 */
namespace RenveFen.Licensing
{
    public class ClientInfo
    {
        private int _clientId;
        private string _secret;
        private string _userName;

        public ClientInfo() { }
        public int ClientId
        {
            get
            {
                return _clientId;
            }
            set
            {
                _clientId = value;
            }
        }

        public string Secret
        {
            get
            {
                return _secret;
            }
            set
            {
                _secret = value;
            }
        }

        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                _userName = value;
            }
        }

        /// <summary>
        /// Arguments are stored as given, with no checks, so a null user name or secret is kept.
        /// </summary>
        public ClientInfo(int clientId, string userName, string secret)
        {
            ClientId = clientId;
            UserName = userName;
            Secret = secret;
        }
    }
}
