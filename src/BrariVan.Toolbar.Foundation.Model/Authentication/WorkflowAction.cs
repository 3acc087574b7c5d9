/*
 * Immutable pair of a workflow action type and an optional user name, which stays null when not
 * given.
 */
namespace BrariVan.Toolbar.Foundation.Model.Authentication
{
    public class WorkflowAction
    {
        public WorkflowAction(WorkflowActionType workflowActionType, string userName = null)
        {
            this.ActionType = workflowActionType;
            this.UserName = userName;
        }

        public WorkflowActionType ActionType { get; }

        public string UserName { get; }
    }
}
