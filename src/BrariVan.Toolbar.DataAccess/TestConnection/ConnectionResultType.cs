/*
 * Connection check outcomes; Success has an empty description, while Timeout and Exception carry
 * no Description attribute.
 */
using System.ComponentModel;

namespace BrariVan.Toolbar.DataAccess.TestConnection
{
    public enum ConnectionResultType
    {
        [Description("")]
        Success,
        [Description("Bad Response")]
        BadResponse,
        Timeout,
        Exception
    }
}
