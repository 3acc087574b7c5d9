using System;

namespace BrariVan.Toolbar.UI.Screens
{
    /// <summary>
    /// Listens for sizing messages.
    /// </summary>
    internal interface ISizeChangeDispatcher
    {
        /// <summary>
        /// Schedules an action to be performed when sizing is complete.
        /// </summary>
        /// <param name="updateAction">An action to be performed after sizing is complete.</param>
        void ScheduleSizeChangeAction(Action updateAction);
    }
}
