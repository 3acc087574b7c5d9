using BrariVan.Toolbar.DataAccess.UserActionsService;

namespace BrariVan.Toolbar.DataAccess.Http.UserActionsService
{
    /// <summary>
    /// One action read by UserActionsXmlDeserializer.
    /// </summary>
    internal class UserActionDto : IUserActionDto
    {
        public UserActionDto(long id, UserActionType userActionType, string parameters)
        {
            Id = id;
            UserActionType = userActionType;
            Parameters = parameters;
        }

        public long Id { get; }

        public UserActionType UserActionType { get; }

        public string Parameters { get; }
    }

    /// <summary>
    /// The actions of one user actions XML document, in document order.
    /// </summary>
    internal class UserActionsDto : IUserActionsDto
    {
        public UserActionsDto(System.Collections.Generic.IEnumerable<IUserActionDto> userActions)
        {
            UserActions = System.Linq.Enumerable.ToArray(userActions);
        }

        public IUserActionDto[] UserActions { get; }
    }
}
