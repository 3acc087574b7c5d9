/*
 * Represents one slot of a layout, which holds exactly one kind of content: a tab strip (WithTabs,
 * WithTab) or a split into further slots (SplitHorizontally, SplitVertically). Every content
 * method calls AssertContent first, so choosing content a second time on the same holder throws.
 * BuildInternal returns the DTO for whichever content was chosen and fails if none was. TContainer
 * is the builder Up returns to, which lets a fluent chain climb back out after nesting.
 */
using System;
using System.Windows.Controls;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI
{
    public class ScreenPartsHolderBuilder<TContainer> : INestedBuilder<TContainer>
        where TContainer : INestedBuilder
    {
        private readonly TContainer _parent;
        /// <summary>
        /// At most one of these two builders is ever set, because AssertContent guards both.
        /// </summary>
        private TabsBuilder<TContainer> _tabs;
        private MultiDockBuilder<TContainer> _multiDockBuilder;

        public ScreenPartsHolderBuilder(TContainer parent)
        {
            _parent = parent;
        }

        public TabsBuilder<TContainer> WithTabs()
        {
            AssertContent();
            _tabs = new TabsBuilder<TContainer>(this);
            return _tabs;
        }

        public TabBuilder<TContainer> WithTab(string areaId)
        {
            // Creates the tab strip and its first tab. Add further tabs through the returned
            // TabBuilder, because a second WithTab on this holder would try to create a second
            // strip and throw.
            return WithTabs().WithTab(areaId);   
        }

        /// <summary>
        /// One split point gives two segments: the first takes splitPoint and the second takes the
        /// rest, e.g. 0.25 and 0.75.
        /// </summary>
        public MultiDockBuilder<TContainer> SplitHorizontally(double splitPoint)
        {
            return SplitHorizontally(new []{ splitPoint });
        }

        public MultiDockBuilder<TContainer> SplitVertically(double splitPoint)
        {
            return SplitVertically(new[] { splitPoint });
        }

        public MultiDockBuilder<TContainer> SplitHorizontally(params double[] splitPoints)
        {
            AssertContent();
            _multiDockBuilder = new MultiDockBuilder<TContainer>(this, splitPoints, Orientation.Horizontal);
            return _multiDockBuilder;
        }

        public MultiDockBuilder<TContainer> SplitVertically(params double[] splitPoints)
        {
            AssertContent();
            _multiDockBuilder = new MultiDockBuilder<TContainer>(this, splitPoints, Orientation.Vertical);
            return _multiDockBuilder;
        }

        internal DockableDto BuildInternal()
        {
            // The order of these checks does not matter, since only one kind of content can be
            // set.
            if (_tabs != null)
            {
                return _tabs.BuildInternal();
            }

            if (_multiDockBuilder != null)
            {
                return _multiDockBuilder.BuildInternal();
            }

            throw new InvalidOperationException("Dock container should have either docks or tabs inside");
        }

        public TContainer Up() => _parent;

        INestedBuilder INestedBuilder.Parent() => Up();

        private void AssertContent()
        {
            if (_tabs != null || _multiDockBuilder != null)
            {
                throw new InvalidOperationException($"{nameof(ScreenPartsHolderBuilder<TContainer>)} already has content");
            }
        }
    }
}
