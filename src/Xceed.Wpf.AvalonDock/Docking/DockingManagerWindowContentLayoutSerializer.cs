/*
 * Converts the layout of a LayoutAnchorablePaneGroup to and from two stored forms. The V1 form is
 * DataContractSerializer XML: GetStateV1 writes the whole group, and the string overload of
 * ApplyState reads it back, copies sizing and orientation onto the live panel and moves the read
 * children into it. The V2 form is a DockableDto tree. LayoutSerializationVisitor walks the panes
 * bottom-up and returns the root DTO. LayoutRestorationVisitor walks the DTO top-down and keeps a
 * stack of parent groups to rebuild panes and tabs under the given panel. Both visitors flip
 * orientation, so a V2 round trip leaves it unchanged.
 */
namespace Xceed.Wpf.AvalonDock.Docking
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.ExceptionServices;
    using System.Runtime.Serialization;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml;

    using BrariVan.Common;
    using BrariVan.Controls;
    using BrariVan.Shell.Contracts.Modularity;

    using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

    using Xceed.Wpf.AvalonDock.Layout;

    internal sealed class DockingManagerWindowContentLayoutSerializer : IDockingManagerWindowContentLayoutSerializer
    {
        /// <summary>
        /// Used only by the V2 serialization path, to render each tab's icon to PNG bytes.
        /// </summary>
        private readonly IVisualUtilities _visualUtilities;
        /// <summary>
        /// Handed to every LayoutAnchorable that V2 restoration creates.
        /// </summary>
        private readonly bool _areGesturesEnabled;

        public DockingManagerWindowContentLayoutSerializer(IVisualUtilities visualUtilities, bool areGesturesEnabled)
        {
            Guard.ArgumentIsNotNull(visualUtilities, nameof(visualUtilities));

            this._visualUtilities = visualUtilities;
            this._areGesturesEnabled = areGesturesEnabled;
        }

        // Gets the current layout (state) of the control as a serialized XML representation
        public string GetStateV1(LayoutAnchorablePaneGroup panel)
        {
            // The serializer is built for the whole group type, so the XML holds the group with
            // all its nested panes and anchorables.
            var serializer = new DataContractSerializer(typeof(LayoutAnchorablePaneGroup));

            var sb = new StringBuilder();
            using (var stringWriter = new System.IO.StringWriter(sb))
            using (var xmlWriter = new XmlTextWriter(stringWriter))
            {
                serializer.WriteObject(xmlWriter, panel);
                return sb.ToString();
            }
        }

        // Gets the current layout (state) of the control as a dockable domain object
        public DockableDto GetStateV2(LayoutAnchorablePaneGroup panel)
        {
            // A fresh visitor per call; panel.Accept drives the walk and leaves the root DTO in
            // ResultDockable.
            var layoutSerializationVisitor = new LayoutSerializationVisitor(this._visualUtilities);
            panel.Accept(layoutSerializationVisitor);

            return layoutSerializationVisitor.ResultDockable;
        }

        // Applies a serialized layout (state) to a control
        public void ApplyState(LayoutAnchorablePaneGroup panel, string state)
        {
            // DTD processing is prohibited on the reader, so a state string that carries a DTD is
            // rejected instead of expanded.
            var serializer = new DataContractSerializer(typeof(LayoutAnchorablePaneGroup));

            using (var stringReader = new System.IO.StringReader(state))
            using (var xmlReader = new XmlTextReader(stringReader) { DtdProcessing = DtdProcessing.Prohibit })
            {
                // The cast throws if the XML root is not a LayoutAnchorablePaneGroup.
                var deserializedPanel = (LayoutAnchorablePaneGroup)serializer.ReadObject(xmlReader);

                // Only these seven properties are copied onto the live panel. Its identity and any
                // children it already has are left in place.
                panel.Orientation = deserializedPanel.Orientation;
                panel.DockHeight = deserializedPanel.DockHeight;
                panel.DockWidth = deserializedPanel.DockWidth;
                panel.DockMinWidth = deserializedPanel.DockMinWidth;
                panel.DockMinHeight = deserializedPanel.DockMinHeight;
                panel.FloatingHeight = deserializedPanel.FloatingHeight;
                panel.FloatingWidth = deserializedPanel.FloatingWidth;

                // detach children from the deserializedPanel to add them to the actual panel
                var children = deserializedPanel.Children.ToList();
                deserializedPanel.Children.Clear();
                foreach (var child in children)
                {
                    panel.Children.Add(child);
                }
            }
        }

        // Applies a serialized layout (state) to a control
        public void ApplyState(LayoutAnchorablePaneGroup panel, DockableDto screenPartsHolder)
        {
            // The root panel's size is reset to Auto because the restoration visitor never applies
            // a ProportionalSize to the root, only to the panes it creates under it.
            panel.DockHeight = GridLength.Auto;
            panel.DockWidth = GridLength.Auto;

            // The panel's existing children are not cleared, so restored panes are added alongside
            // them.
            var restorationVisitor = new LayoutRestorationVisitor(panel, this._areGesturesEnabled);
            screenPartsHolder.Accept(restorationVisitor);
        }

        /// <summary>
        /// Builds the DTO bottom-up. After each node is visited, _resultDockable holds that node's
        /// DTO, and the parent reads it immediately after each child's Accept.
        /// </summary>
        private class LayoutSerializationVisitor : ILayoutPaneVisitor
        {
            /// <summary>
            /// Tab icons are rendered at 32×32 pixels and 96 DPI before being stored as PNG.
            /// </summary>
            private const int IconRenderWidth = 32;
            private const int IconRenderHeight = 32;
            private const int IconRenderDpiX = 96;
            private const int IconRenderDpiY = 96;

            private readonly IVisualUtilities _visualUtilities;

            private DockableDto _resultDockable;

            public LayoutSerializationVisitor(IVisualUtilities visualUtilities)
            {
                this._visualUtilities = visualUtilities;
            }

            public DockableDto ResultDockable
            {
                get => this._resultDockable;
                set => this._resultDockable = value;
            }

            public bool VisitEnter(LayoutAnchorablePaneGroup layoutAnchorablePaneGroup)
            {
                // The Dockables array is sized to the child count so that each child's DTO fills
                // the slot at its own index.
                var dockingArea = new DockingAreaDto
                {
                    SplitsOrientation = this.FlipOrientation(layoutAnchorablePaneGroup.Orientation),
                    Dockables = new DockableDto[layoutAnchorablePaneGroup.Children.Count],
                    ProportionalSize = this.GetProportionalSize(layoutAnchorablePaneGroup),
                    DockableId = layoutAnchorablePaneGroup.DockableId,
                };

                for (int i = 0; i < layoutAnchorablePaneGroup.Children.Count; i++)
                {
                    // Each Accept overwrites _resultDockable, so it must be read before the next
                    // child is visited. Nested groups recurse the same way and finish by leaving
                    // their own DTO in the field.
                    layoutAnchorablePaneGroup.Children[i].Accept(this);
                    dockingArea.Dockables[i] = this._resultDockable;
                }

                // Replacing the last child's result with this group's DTO is what the enclosing
                // group, or GetStateV2, reads next.
                this._resultDockable = dockingArea;

                return false;
            }

            public void VisitLeave(LayoutAnchorablePaneGroup layoutAnchorablePaneGroup)
            {
            }

            public void Visit(LayoutAnchorablePane layoutAnchorablePane)
            {
                // A pane is a leaf in this walk, and its tabs are serialized in child order.
                this._resultDockable =
                    new TabsAreaDto
                    {
                        ProportionalSize = this.GetProportionalSize(layoutAnchorablePane),
                        Tabs = layoutAnchorablePane.Children.Select(this.SerializeTab).ToArray(),
                        DockableId = layoutAnchorablePane.DockableId,
                    };
            }

            private TabDto SerializeTab(LayoutAnchorable tabModel)
            {
                // Extracting raw image bytes must be done in separate STA-thread because SaveBitmapSource creates ImageDecoder objects
                byte[] pngBytes = CallInSTAThread(
                    () => this._visualUtilities.GetPngBytesFromImageSource(
                        tabModel.IconSource,
                        new Size(IconRenderWidth, IconRenderHeight),
                        new Point(IconRenderDpiX, IconRenderDpiY)));

                var tabModelSerializable = new TabDto
                {
                    AreaId = UiKey.Create(tabModel.ContentId),
                    IsSelected = tabModel.IsSelected,
                    IsActive = tabModel.IsActive,
                    Title = tabModel.Title,
                    IsTitleOverriden = tabModel.IsTitleOverriden,
                    Base64Icon = Convert.ToBase64String(pngBytes),
                };

                return tabModelSerializable;
            }

            /// <summary>
            /// Restoration applies the same flip, so Horizontal is stored as Vertical and is
            /// restored as Horizontal.
            /// </summary>
            private Orientation FlipOrientation(Orientation orientation)
            {
                return orientation == Orientation.Horizontal ? Orientation.Vertical : Orientation.Horizontal;
            }

            /// <summary>
            /// Only star sizes survive. For example, a DockWidth of 2* gives Width 2, while a pixel
            /// or Auto width gives 0, which InitPane treats as "not set".
            /// </summary>
            private Size GetProportionalSize(ILayoutPane layoutPane)
            {
                var size = default(Size);

                if (layoutPane.DockWidth.IsStar)
                {
                    size.Width = layoutPane.DockWidth.Value;
                }

                if (layoutPane.DockHeight.IsStar)
                {
                    size.Height = layoutPane.DockHeight.Value;
                }

                return size;
            }

            /// <summary>
            /// On a thread that is not STA, the call blocks until a new STA thread has run the
            /// extractor. An exception thrown there is rethrown to the caller.
            /// </summary>
            private static T CallInSTAThread<T>(Func<T> extractor)
            {
                if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
                {
                    // The thread writes result and error through the closure, and Join makes those
                    // writes complete before they are read below.
                    var result = default(T);
                    ExceptionDispatchInfo error = null;

                    var t = new Thread(
                        () =>
                            {
                                try
                                {
                                    result = extractor.Invoke();
                                }
                                catch (Exception ex)
                                {
                                    // Capture keeps the original stack trace, so Throw below
                                    // rethrows the exception as it was raised on the worker
                                    // thread.
                                    error = ExceptionDispatchInfo.Capture(ex);
                                }
                            });

                    t.SetApartmentState(ApartmentState.STA);
                    t.Start();
                    t.Join();

                    error?.Throw();

                    return result;
                }
                else
                {
                    // On an STA caller the extractor runs inline, and any exception propagates
                    // directly.
                    return extractor.Invoke();
                }
            }
        }

        /// <summary>
        /// Rebuilds the layout while the DTO tree's Accept calls the enter/leave pairs. The
        /// parent-group stack tells each created pane where to attach, and _parentTabContainer
        /// tells each tab where to go.
        /// </summary>
        private class LayoutRestorationVisitor : IDockingDtoElementVisitor
        {
            private readonly LayoutAnchorablePaneGroup _rootPanel;
            private readonly bool _areGesturesEnabled;

            /// <summary>
            /// The top of the stack is the group that newly created groups and panes are added to.
            /// </summary>
            private readonly Stack<LayoutAnchorablePaneGroup> _parentDockContainer = new Stack<LayoutAnchorablePaneGroup>();

            /// <summary>
            /// Null outside a TabsAreaDto, so a TabDto visited there would throw a
            /// NullReferenceException on the Add.
            /// </summary>
            private LayoutAnchorablePane _parentTabContainer;

            public LayoutRestorationVisitor(LayoutAnchorablePaneGroup rootPanel, bool areGesturesEnabled)
            {
                this._rootPanel = rootPanel;
                this._areGesturesEnabled = areGesturesEnabled;
            }

            public bool VisitEnter(DockingAreaDto dockingAreaDto)
            {
                LayoutAnchorablePaneGroup newContainer;
                // The outermost docking area reuses the caller's root panel instead of a new
                // group, so the root gets only its DockableId and not a proportional size. Deeper
                // areas are created and attached to the group on top of the stack.
                if (this._parentDockContainer.Count == 0)
                {
                    newContainer = this._rootPanel;
                    newContainer.DockableId = dockingAreaDto.DockableId;
                }
                else
                {
                    newContainer = this.InitPane(new LayoutAnchorablePaneGroup(), dockingAreaDto);
                }

                this._parentDockContainer.Push(newContainer);

                // Undoes the flip done in FlipOrientation when serializing.
                newContainer.Orientation = dockingAreaDto.SplitsOrientation == Orientation.Horizontal ? Orientation.Vertical : Orientation.Horizontal;

                return true;
            }

            public void VisitLeave(DockingAreaDto dockingAreaDto)
            {
                // Popping makes the enclosing group the parent again for the siblings that follow.
                this._parentDockContainer.Pop();
            }

            public bool VisitEnter(TabsAreaDto tabsAreaDto)
            {
                // If the DTO root is a bare TabsAreaDto, the root panel is pushed so the new pane
                // attaches to it. This push is never popped, but the visitor is used for only one
                // ApplyState.
                if (this._parentDockContainer.Count == 0)
                {
                    this._parentDockContainer.Push(this._rootPanel);
                }

                this._parentTabContainer = this.InitPane(new LayoutAnchorablePane(), tabsAreaDto);

                return true;
            }

            public void VisitLeave(TabsAreaDto tabsAreaDto)
            {
                this._parentTabContainer = null;
            }

            public void Visit(TabDto tabDto)
            {
                // IsActive from the DTO is not applied here; only title, selection, id and the
                // title-override flag are restored.
                var layoutAnchorable = new LayoutAnchorable(this._areGesturesEnabled)
                {
                    Title = tabDto.Title,

                    IsSelected = tabDto.IsSelected,

                    ContentId = tabDto.AreaId.ToString(),
                    IsTitleOverriden = tabDto.IsTitleOverriden,
                };

                this._parentTabContainer.Children.Add(layoutAnchorable);
            }

            /// <summary>
            /// Sets the id, applies star sizes only when they are positive, and attaches the pane
            /// to the group on top of the stack. Peek would throw on an empty stack, but both
            /// callers make sure it holds at least one group.
            /// </summary>
            private TPane InitPane<TPane>(TPane pane, DockableDto dockableDto)
                where TPane : ILayoutPane
            {
                pane.DockableId = dockableDto.DockableId;

                if (dockableDto.ProportionalSize.Width > 0)
                {
                    pane.DockWidth = new GridLength(dockableDto.ProportionalSize.Width, GridUnitType.Star);
                }

                if (dockableDto.ProportionalSize.Height > 0)
                {
                    pane.DockHeight = new GridLength(dockableDto.ProportionalSize.Height, GridUnitType.Star);
                }

                this._parentDockContainer.Peek().Children.Add(pane);

                return pane;
            }
        }
    }
}
