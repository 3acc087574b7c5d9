namespace BrariVan.Shell.Contracts.Modularity.MetadataReaders
{
    using System;
    using System.Windows;

    using BrariVan.Shell.Contracts.Modularity.Metadata;

    using GarlaTro.UI.Contracts.Constants;
    using GarlaTro.UI.Contracts.Modularity.Metadata;

    /// <summary>
    /// A metadata visitor for reading out relevant user interface settings from a component
    /// </summary>
    public sealed class ViewMetadataReader : BaseShallowMetadataVisitor
    {
        /// <summary>
        /// Gets the string title, if any
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// Gets the disabled string title, if any
        /// </summary>
        public string DisabledViewTitle { get; private set; }

        /// <summary>
        /// Gets the window style, eg. window vs tool window
        /// </summary>
        public ViewStyle? Style { get; private set; }

        /// <summary>
        /// Gets whether the window should be modal or not
        /// </summary>
        public bool? IsModal { get; private set; }

        /// <summary>
        /// Gets whether the window should be activated (eg. get focus) when showed or not
        /// </summary>
        public bool? IsActivated { get; private set; }

        /// <summary>
        /// Gets whether the window should be topmost or not
        /// </summary>
        public bool? IsTopmost { get; private set; }

        /// <summary>
        /// Gets whether the window should be maximzed initally
        /// </summary>
        public bool? IsMaximized { get; private set; }

        /// <summary>
        /// Gets the sizing mode of the component (window)
        /// </summary>
        public SizingMode? SizeMode { get; private set; }

        /// <summary>
        /// Gets the initial placement of the component (window)
        /// </summary>
        public WindowPlacement? Placement { get; private set; }

        /// <summary>
        /// Gets the owner option of the component (window)
        /// </summary>
        public WindowOwnerOption Owner { get; private set; }

        /// <summary>
        /// Gets the size of the component (window), if any
        /// </summary>
        public Size? Size { get; private set; }

        /// <summary>
        /// Gets the maximum size of the component (window), if any
        /// </summary>
        public Size? MaximumSize { get; private set; }

        /// <summary>
        /// Gets the minimum size of the component (window), if any
        /// </summary>
        public Size? MinimumSize { get; private set; }

        /// <summary>
        /// Gets the window buttons of the component (window), if any
        /// </summary>
        public ViewButtons? Buttons { get; private set; }

        /// <summary>
        /// Gets the controller type
        /// </summary>
        public Type ControllerType { get; private set; }

        /// <summary>
        /// Gets whether it needs an explicit show request from the user to appear, eg. window visible.
        /// </summary>
        public bool NeedsExplicitShowRequest { get; private set; }

        /// <inheritdoc />
        public override void Visit(ControllerMetadata metadata)
        {
            ControllerType = metadata.ControllerType;
        }

        /// <inheritdoc />
        public override void Visit<T>(ComponentStyleMetadata<T> metadata)
        {
            // A style that is not a ViewStyle sets Style to null, even if an earlier visit had set
            // it.
            Style = metadata.Style as ViewStyle?;
        }

        /// <inheritdoc />
        public override void Visit(TitleMetadata metadata)
        {
            Title = metadata.Title;
        }

        /// <inheritdoc />
        public override void Visit(ViewComponentMetadata metadata)
        {
            IsModal = metadata.IsModal;
            IsActivated = metadata.IsActivated;
            IsTopmost = metadata.IsTopmost;
            SizeMode = metadata.SizeMode;
            Placement = metadata.Placement;
            Buttons = metadata.ViewButtons;
            Owner = metadata.Owner;
            IsMaximized = metadata.IsMaximized;
        }

        /// <inheritdoc />
        public override void Visit(ExplicitShowRequestComponentMetadata metadata)
        {
            NeedsExplicitShowRequest = metadata.NeedsExplicitShowRequest;
        }

        /// <inheritdoc />
        public override void Visit(SizeMetadata metadata)
        {
            Size = metadata.Size;

            MaximumSize = metadata.MaxSize;
            MinimumSize = metadata.MinSize;
        }

        /// <inheritdoc />
        public override bool VisitEnter(ComponentStateMetadata metadata)
        {
            // Only the Disabled state is read, to get its title. Returning false keeps the outer
            // reader out of every state subtree, so titles inside states never overwrite the
            // normal Title.
            if (metadata.StateKey == WellKnownComponentStates.Disabled)
            {
                // A separate reader is used so the disabled title lands in DisabledViewTitle and
                // not in Title.
                DisabledTitleMetadataReader reader = new DisabledTitleMetadataReader();
                metadata.Accept(reader);

                DisabledViewTitle = reader.Title;
            }

            return false;
        }

        /// <summary>
        /// Collects only the title found inside a component state subtree.
        /// </summary>
        private sealed class DisabledTitleMetadataReader : BaseShallowMetadataVisitor
        {
            /// <summary>
            /// Gets the window title, if any
            /// </summary>
            public string Title { get; private set; }

            /// <inheritdoc />
            public override void Visit(TitleMetadata metadata)
            {
                Title = metadata.Title;
            }

            /// <inheritdoc />
            public override bool VisitEnter(ComponentStateMetadata metadata)
            {
                // Unlike the outer reader, this one enters nested states, so the last title found
                // under the Disabled state is used.
                return true;
            }
        }
    }
}
