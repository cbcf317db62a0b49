/*
 * Compile-time constants for server endpoints, an authorization request format and the streaming
 * host and port. Several are built by concatenating a base constant, so changing a base changes
 * every value derived from it. Const values are copied into compiled callers, so those callers
 * must be rebuilt after a change.
 */
namespace Garsatra.Server
{
    public static class ServerConstants
    {      
        public const string GARSATRA_API_DOMAIN = "https://api.app.example";

        public const string GARSATRA_APIS_DOMAIN = "https://api.app.example";

        public const string GARSATRA_RPC_DOMAIN = GARSATRA_API_DOMAIN + "/rpc";

        // Garsatra FB application setup
        public const string GARSATRA_FACEBOOK_APP_ID = "YOUR_FACEBOOK_APP_ID";
        public const string GARSATRA_FACEBOOK_APP_SCOPE = "user_photos,email";

        public const string GARSATRA_BASE_DOMAIN = "https://app.example";

        public const string GARSATRA_AUTH_BASE = GARSATRA_BASE_DOMAIN + "/functions/auth/app.php";

        /// <summary>
        /// Composite format string: callers pass four arguments in order, client id, redirect URI,
        /// scope and state; passing fewer throws FormatException.
        /// </summary>
        public const string GARSATRA_FACEBOOK_REQUEST = @"https://www.facebook.com/dialog/oauth?client_id={0}&redirect_uri={1}&scope={2}&state={3}";
        
        // Garsatra Analytics service
        public const string GARSATRA_ANALYTICS_ADDRESS = GARSATRA_API_DOMAIN + "/stat";

        /// <summary>
        /// Takes one format argument that fills the final path segment.
        /// </summary>
        public const string GARSATRA_CAST_ADDRESS = @"http://app.example/bcast/{0}";

        public const string UPDATE_ADDRESS = @"https://static.app.example/windows/update2.xml";

        public const string CAST_SERVER_ADDRESS = "stream.app.example";

        public const int CAST_SERVER_PORT = 1403;

        public const string LIBS_ADDRESS = "http://static.app.example/windows/support";
    }
}
