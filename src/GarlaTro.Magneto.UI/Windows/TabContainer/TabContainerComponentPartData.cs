/*
 * Bundles the two parts built for one tab container window, the child component handler and the
 * visibility component part, into one immutable value so a single Create call can return both.
 */
using GarlaTro.UI.Contracts.Modularity.ComponentParts;

namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
    /// <summary>
    /// Being a struct with readonly fields, a default instance carries null for both parts.
    /// </summary>
    internal struct TabContainerComponentPartData
    {
        private readonly IChildComponentHandler _childComponentHandler;
        private readonly IVisibilityComponentPart _visibilityComponentPart;

        public TabContainerComponentPartData(IChildComponentHandler childComponentHandler, IVisibilityComponentPart visibilityComponentPart)
        {
            this._childComponentHandler = childComponentHandler;
            this._visibilityComponentPart = visibilityComponentPart;
        }

        public IChildComponentHandler ChildComponentHandler
        {
            get { return this._childComponentHandler; }
        }

        public IVisibilityComponentPart VisibilityComponentPart
        {
            get { return this._visibilityComponentPart; }
        }
    }
}
