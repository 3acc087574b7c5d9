/*
 * Turns an XML string into an IUserActionsDto describing user actions.
 */
using BrariVan.Toolbar.DataAccess.UserActionsService;

namespace BrariVan.Toolbar.DataAccess.Http.Serialization
{
    internal interface IUserActionsXmlDeserializer
    {
        IUserActionsDto Deserialize(string xml);
    }
}
