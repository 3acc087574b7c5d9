/*
 * Holds the application state before and after a change, set only by the constructor, which takes
 * the old state first and then the new one.
 */
namespace BrariVan.Toolbar.Foundation.Model
{
    public class ApplicationStateChangedArgs
    {
        public ApplicationStateChangedArgs ( ApplicationState oldState, ApplicationState newState )
        {
            NewState = newState;
            OldState = oldState;
        }

        #region Properties

        public ApplicationState OldState { get; private set; }

        public ApplicationState NewState { get; private set; }

        #endregion
    }
}
