/*
 * Chooses which window factory opens a view, based on its metadata and on whether docking is
 * enabled. A shallow visitor gathers the style, modal flag, sizing mode and any explicit factory
 * key from the metadata. Those values decide between the tabbed window, an explicit key, or one of
 * two tab-less windows. StripDocking reuses the same choice with docking forced off, and
 * IsDockable applies the same disabling checks.
 */
using BrariVan.Shell.Contracts;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using GarlaTro.UI.Contracts.Modularity.Metadata;
using GarlaTro.UI.Windows;
using GarlaTro.Magneto.Contracts;

namespace GarlaTro.Magneto.UI.Windows
{
    internal sealed class ViewRegionKeyMetadataProcessor : IViewRegionKeyMetadataProcessor
    {
        private readonly bool _isDockingEnabled;

        public ViewRegionKeyMetadataProcessor(bool isDockingEnabled)
        {
            _isDockingEnabled = isDockingEnabled;
        }

        #region Implementation of IViewRegionKeyMetadataProcessor

        public UiKey GetViewRegionFactoryKey(ComponentMetadata componentMetadata)
        {
            return GetViewRegionFactoryKey(componentMetadata, _isDockingEnabled);
        }

        /// <summary>
        /// With docking enabled, returns a clone whose added factory-key child is the key chosen as
        /// if docking were off. With docking off, the metadata is returned unchanged, because the
        /// key lookup already ignores docking.
        /// </summary>
        public ComponentMetadata StripDocking(ComponentMetadata componentMetadata)
        {
            if (_isDockingEnabled)
            {
                return componentMetadata.CloneWithChild(new ViewRegionFactoryKeyMetadata(GetViewRegionFactoryKey(componentMetadata, false)));
            }
            return componentMetadata;
        }

        public bool IsDockable(ComponentMetadata componentMetadata)
        {
            var visitor = new FactoryKeyMetadataVisitor();
            componentMetadata.Accept(visitor);
            // Dockable only when docking is enabled and none of the metadata checks forbid it.
            return _isDockingEnabled && !IsDockingDisabledByMetaData(visitor);
        }

        #endregion

        private UiKey GetViewRegionFactoryKey(ComponentMetadata componentMetadata, bool isDockingEnabled)
        {
            var visitor = new FactoryKeyMetadataVisitor();
            componentMetadata.Accept(visitor);
            // Starts from the tabbed window. Example: a default-style, non-modal view with manual
            // sizing and no explicit key, with docking on, keeps this key. A modal default-style
            // view gets DefaultTabLessWindowFactoryKey instead.
            UiKey uiKey = WellKnownMagnetoFactoryKeys.TabbedWindowFactoryKey;
            if (!isDockingEnabled || IsDockingDisabledByMetaData(visitor))
            {
                // Tab-less windows are split by style alone: default style gets the default
                // tab-less factory, any other style gets the detached one.
                uiKey = visitor.Style == ViewStyle.Default ? WellKnownMagnetoFactoryKeys.DefaultTabLessWindowFactoryKey
                    : WellKnownMagnetoFactoryKeys.DetachedTabLessWindowFactoryKey;
            }
            else if (visitor.ViewRegionFactoryKey != null)
            {
                // An explicit key from the metadata is used only when docking is allowed.
                uiKey = visitor.ViewRegionFactoryKey.Value;
            }
            return uiKey;
        }

        private bool IsDockingDisabledByMetaData(FactoryKeyMetadataVisitor visitor)
        {
            // Only certain views are allowed to be docked.
            if (visitor.Style != ViewStyle.Default || visitor.IsModal)
            {
                return true;
            }
            // Any sizing mode other than Manual also forbids docking, including the fallback used
            // when no view metadata was visited.
            if (visitor.SizeMode != SizingMode.Manual)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Collects the values read by the key choice. Each Visit overwrites its field, so when a
        /// kind of metadata appears more than once, the last one visited wins.
        /// </summary>
        private class FactoryKeyMetadataVisitor : BaseShallowMetadataVisitor
        {
            private UiKey? _viewRegionFactoryKey;
            private ViewStyle _style = ViewStyle.Default;
            private bool _isModal;
            private SizingMode? _sizeMode;

            #region Overrides of BaseMetadataVisitor

            public UiKey? ViewRegionFactoryKey
            {
                get { return _viewRegionFactoryKey; }
            }

            public ViewStyle Style
            {
                get { return _style; }
            }

            public bool IsModal
            {
                get { return _isModal; }
            }

            public SizingMode SizeMode
            {
                // Falls back to default(SizingMode) when no view metadata was visited.
                get { return _sizeMode ?? default(SizingMode); }
            }

            public override void Visit(ViewRegionFactoryKeyMetadata metadata)
            {
                _viewRegionFactoryKey = metadata.ViewRegionFactoryKey;
            }

            public override void Visit<TStyle>(ComponentStyleMetadata<TStyle> metadata)
            {
                // A style that is not a ViewStyle resets to Default rather than keeping an earlier
                // value.
                _style = metadata.Style as ViewStyle? ?? ViewStyle.Default;
            }

            public override void Visit(ViewComponentMetadata metadata)
            {
                // A null IsModal counts as not modal.
                _isModal = metadata.IsModal == true;
                _sizeMode = metadata.SizeMode;
            }

            #endregion
        }
    }
}
