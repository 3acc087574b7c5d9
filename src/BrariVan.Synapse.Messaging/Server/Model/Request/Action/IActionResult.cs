namespace BrariVan.Synapse.Messaging.Server.Model.Request.Action
{
    /// <summary>
    /// A reply to an action call, matched to the call by its id.
    /// </summary>
    internal interface IActionResult : ITransit
    {
    }
}
