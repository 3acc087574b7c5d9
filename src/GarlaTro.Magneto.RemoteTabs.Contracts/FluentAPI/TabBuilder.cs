/*
 * Collects the settings of one tab in a tab strip and turns them into a TabDto. Each setter
 * returns this so calls chain. WithTab moves to the owning TabsBuilder and adds a sibling tab,
 * while Workspace climbs the INestedBuilder parent chain to its root. The area id string becomes a
 * UiKey only at build time, and TabsBuilder checks that the resulting keys are unique across the
 * strip.
 */
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI
{
    public class TabBuilder<TContainer> : INestedBuilder<TabsBuilder<TContainer>>
        where TContainer : INestedBuilder
    {
        private readonly string _areaId;
        private readonly TabsBuilder<TContainer> _parent;
        private string _title;
        private string _base64Icon;
        private bool _isActive;
        private bool _isTitleOverriden;

        public TabBuilder(string areaId, TabsBuilder<TContainer> parent)
        {
            _areaId = areaId;
            _parent = parent;
        }

        public TabBuilder<TContainer> WithTitle(string title)
        {
            _title = title;
            return this;
        }

        public TabBuilder<TContainer> WithIcon(string base64Icon)
        {
            _base64Icon = base64Icon;
            return this;
        }

        public TabBuilder<TContainer> Activated()
        {
            _isActive = true;
            return this;
        }

        /// <summary>
        /// Shortcut for WithTitleOverriden(true).
        /// </summary>
        public TabBuilder<TContainer> TitleOverriden()
        {
            _isTitleOverriden = true;
            return this;
        }

        public TabBuilder<TContainer> WithTitleOverriden(bool actualValue)
        {
            _isTitleOverriden = actualValue;
            return this;
        }

        /// <summary>
        /// Adds a sibling tab to the same strip; the new tab is returned, so the chain continues on
        /// it.
        /// </summary>
        public TabBuilder<TContainer> WithTab(string areaId)
        {
            return Up().WithTab(areaId);
        }

        public WorkspaceBuilder Workspace()
        {
            // Follows Parent() until it returns null. The last non-null builder is the root, and
            // the as cast yields null when that root is not a WorkspaceBuilder.
            INestedBuilder current = _parent;
            INestedBuilder parent = current.Parent();
            while (parent != null)
            {
                current = parent;
                parent = current.Parent();
            }
            return current as WorkspaceBuilder;
        }

        internal TabDto BuildInternal()
        {
            return new TabDto
            {
                AreaId = UiKey.Create(_areaId),
                Base64Icon = _base64Icon,
                IsActive = _isActive,
                Title = _title,
                IsTitleOverriden = _isTitleOverriden,
            };
        }


        public TabsBuilder<TContainer> Up() => _parent;

        INestedBuilder INestedBuilder.Parent() => Up();
    }
}
