namespace BrariVan.Synapse.Messaging.Server.Model.Request.Action
{
    /// <summary>
    /// A call of an action, as the action model starts it.
    /// </summary>
    internal interface IAction : IBaseInvocationRequest
    {
    }
}
