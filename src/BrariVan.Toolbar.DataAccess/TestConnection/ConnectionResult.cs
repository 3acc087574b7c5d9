/*
 * Outcome of a connection test with a user-facing message. Success is true only when Result equals
 * ConnectionResultType.Success.
 */
namespace BrariVan.Toolbar.DataAccess.TestConnection
{
    public class ConnectionResult
    {
        public ConnectionResultType Result { get; set; }
        public bool Success => Result == ConnectionResultType.Success;
        public string UserMessage { get; set; }
    }
}
