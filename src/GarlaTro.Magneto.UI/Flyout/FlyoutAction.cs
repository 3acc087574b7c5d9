/*
 * An immutable button description for a user-choice flyout: label text, the FlyoutResult it
 * produces, and flags for primary, cancel and main-group placement, all fixed in the constructor.
 */
using System.ComponentModel;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.UI.Flyout
{
    public class FlyoutAction : IFlyoutAction
    {
        public FlyoutAction(string text, FlyoutResult result, bool isPrimary = false, bool? isCancel = null, bool isMainGroup = true)
        {
            Text = text;
            Result = result;
            IsPrimary = isPrimary;
            // When isCancel is omitted it follows the result. For example, FlyoutResult.Cancel
            // gives true and any other result gives false; an explicit argument overrides this.
            IsCancel = isCancel ?? result.Equals(FlyoutResult.Cancel);
            IsMainGroup = isMainGroup;
        }

        /// <summary>
        /// The accessors discard handlers, which is consistent with every property being set only
        /// in the constructor.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { }
            remove { }
        }

        public string Text { get; private set; }
        public FlyoutResult Result { get; private set; }
        public bool IsMainGroup { get; private set; }
        public bool IsPrimary { get; private set; }
        public bool IsCancel { get; private set; }
    }
}
