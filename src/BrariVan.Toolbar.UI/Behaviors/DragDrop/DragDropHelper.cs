/*
 * Lets ItemsControls act as drag sources and drop targets through attached properties, with one
 * shared instance tracking the drag in progress. A press on a source records the item under the
 * pointer; once the pointer passes the system drag distances, the item is wrapped under a private
 * format and the blocking DoDragDrop runs. Meanwhile the top window accepts drops so ghost
 * adorners follow the pointer, and each target's DropCommand decides, through CanExecute with a
 * DropInfo, where drops are allowed and performs them through Execute. Adorners are created per
 * registered adorner layer and detached when DoDragDrop returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Common.Logging;
using BrariVan.Toolbar.Foundation.UI;

namespace BrariVan.Toolbar.UI.Behaviors.DragDrop
{
    public class DragDropHelper
    {
        private static readonly ILog Log = LogManager.GetLogger<DragDropHelper>();
        private static readonly HashSet<AdornerLayer> AdornerLayers = new HashSet<AdornerLayer>();
        /// <summary>
        /// Ghost adorners for the current drag; ShowDraggedAdorner pairs each one with the
        /// AdornerLayers entry at the same index, which depends on the set's enumeration order
        /// staying the same while the set is not modified.
        /// </summary>
        private static readonly List<DraggedAdorner> Adorners = new List<DraggedAdorner>();
        /// <summary>
        /// Handlers are bound to this one object, so each -= builds a delegate equal to the one
        /// added by += (same target and method) and really removes it.
        /// </summary>
        private static readonly DragDropHelper Instance = new DragDropHelper();
        /// <summary>
        /// A format registered by name; the drop handlers read data only under this name, so a drag
        /// carrying other formats gets null and shows no ghost.
        /// </summary>
        private readonly DataFormat _format = DataFormats.GetDataFormat("DragDropItemsControl");

        public static readonly DependencyProperty DropCommandProperty = DependencyProperty.RegisterAttached(
            "DropCommand", typeof(ICommand), typeof(DragDropHelper), new PropertyMetadata(null));

        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached(
            "IsDragSource", typeof(bool), typeof(DragDropHelper), new UIPropertyMetadata(false, IsDragSourceChanged));

        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached(
            "IsDropTarget", typeof(bool), typeof(DragDropHelper),  new UIPropertyMetadata(false, IsDropTargetChanged));

        public static readonly DependencyProperty DragDropTemplateProperty = DependencyProperty.RegisterAttached(
            "DragDropTemplate", typeof(DataTemplate), typeof(DragDropHelper), new UIPropertyMetadata(null));

        public static ICommand GetDropCommand(DependencyObject obj)
        {
            return (ICommand) obj.GetValue(DropCommandProperty);
        }

        public static void SetDropCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(DropCommandProperty, value);
        }

        public static bool GetIsDragSource(DependencyObject obj)
        {
            return (bool) obj.GetValue(IsDragSourceProperty);
        }

        public static void SetIsDragSource(DependencyObject obj, bool value)
        {
            obj.SetValue(IsDragSourceProperty, value);
        }

        public static bool GetIsDropTarget(DependencyObject obj)
        {
            return (bool) obj.GetValue(IsDropTargetProperty);
        }

        public static void SetIsDropTarget(DependencyObject obj, bool value)
        {
            obj.SetValue(IsDropTargetProperty, value);
        }

        public static DataTemplate GetDragDropTemplate(DependencyObject obj)
        {
            return (DataTemplate) obj.GetValue(DragDropTemplateProperty);
        }

        public static void SetDragDropTemplate(DependencyObject obj, DataTemplate value)
        {
            obj.SetValue(DragDropTemplateProperty, value);
        }


        private static void IsDragSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var dragSource = obj as ItemsControl;
            if (dragSource == null)
                return;

            PrepareAdornerLayer(dragSource);

            if (Equals(e.NewValue, true))
            {
                dragSource.PreviewMouseLeftButtonDown += Instance.DragSourceOnPreviewMouseLeftButtonDown;
                dragSource.PreviewMouseLeftButtonUp += Instance.DragSourceOnPreviewMouseLeftButtonUp;
                dragSource.PreviewMouseMove += Instance.DragSourceOnPreviewMouseMove;
            }
            else
            {
                dragSource.PreviewMouseLeftButtonDown -= Instance.DragSourceOnPreviewMouseLeftButtonDown;
                dragSource.PreviewMouseLeftButtonUp -= Instance.DragSourceOnPreviewMouseLeftButtonUp;
                dragSource.PreviewMouseMove -= Instance.DragSourceOnPreviewMouseMove;
            }
        }

        /// <summary>
        /// Before the element is loaded its adorner layer may not be reachable, so the lookup waits
        /// for the first Loaded event; the set ignores a layer already added by another control.
        /// </summary>
        private static void PrepareAdornerLayer(FrameworkElement dragSource)
        {
            if (dragSource.IsLoaded)
            {
                AdornerLayers.Add(GetAdornerLayer(dragSource));
                return;
            }

            RoutedEventHandler loaded = null;
            // The handler removes itself, so the layer is looked up only on the first load; the
            // variable is declared first so the lambda can refer to it.
            loaded = (sender, args) =>
            {
                AdornerLayers.Add(GetAdornerLayer(dragSource));
                dragSource.Loaded -= loaded;
            };
            dragSource.Loaded += loaded;
        }

        private static void IsDropTargetChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var dropTarget = obj as ItemsControl;
            if (dropTarget == null)
                return;

            PrepareAdornerLayer(dropTarget);

            if (Equals(e.NewValue, true))
            {
                dropTarget.AllowDrop = true;
                dropTarget.PreviewDrop += Instance.DropTargetOnPreviewDrop;
                dropTarget.PreviewDragEnter += Instance.DropTargetOnPreviewDragEnter;
                dropTarget.PreviewDragOver += Instance.DropTargetOnPreviewDragOver;
                dropTarget.PreviewDragLeave += Instance.DropTargetOnPreviewDragLeave;
            }
            else
            {
                dropTarget.PreviewDrop -= Instance.DropTargetOnPreviewDrop;
                dropTarget.PreviewDragEnter -= Instance.DropTargetOnPreviewDragEnter;
                dropTarget.PreviewDragOver -= Instance.DropTargetOnPreviewDragOver;
                dropTarget.PreviewDragLeave -= Instance.DropTargetOnPreviewDragLeave;
            }
        }

        private Point _initialMousePosition;
        private object _draggedData;
        private Window _topWindow;
        private ItemsControl _sourceItemsControl;
        private FrameworkElement _sourceItemContainer;
        private ItemsControl _targetItemsControl;
        private FrameworkElement _targetItemContainer;
        private bool _isDragging;

        private void DragSourceOnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _sourceItemsControl = (ItemsControl) sender;
            var originalSource = (Visual) e.OriginalSource;

            _topWindow = Window.GetWindow(_sourceItemsControl);
            _initialMousePosition = e.GetPosition(_topWindow);
            // ContainerFromElement yields the item container holding the pressed element; pressing
            // empty space gives null, so _draggedData stays null and no drag starts.
            _sourceItemContainer = _sourceItemsControl.ContainerFromElement(originalSource) as FrameworkElement;
            _draggedData = _sourceItemContainer?.DataContext;
        }

        private void DragSourceOnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_draggedData != null && !_isDragging && IsMovementBigEnough(_initialMousePosition, e.GetPosition(_topWindow)))
            {
                _isDragging = true;
                Log.DebugFormat("Drag & drop: started. Dragged data: {0}.", _draggedData);
                var data = new DataObject(_format.Name, _draggedData);

                // The window's own AllowDrop is saved and restored; turning it on makes the
                // window's drag events reach its handlers over areas outside any drop target.
                var allowDrop = _topWindow.AllowDrop;
                _topWindow.AllowDrop = true;
                _topWindow.DragEnter += TopWindowOnDragEnter;
                _topWindow.DragOver += TopWindowOnDragOver;
                _topWindow.DragLeave += TopWindowOnDragLeave;

                // Blocks until the drop or cancel, so the lines below run once the gesture ends;
                // only Move is offered as an effect.
                System.Windows.DragDrop.DoDragDrop((DependencyObject) sender, data, DragDropEffects.Move);

                _isDragging = false;
                _draggedData = null;
                Log.DebugFormat("Drag & drop: finished.");
                ClearAdorners();
                _topWindow.AllowDrop = allowDrop;
                _topWindow.DragEnter -= TopWindowOnDragEnter;
                _topWindow.DragOver -= TopWindowOnDragOver;
                _topWindow.DragLeave -= TopWindowOnDragLeave;
            }
        }

        private static void ClearAdorners()
        {
            Log.DebugFormat("Drag & drop: clearing adorners.");
            Adorners.ForEach(x => x.Detach());
            Adorners.Clear();
        }

        private void DragSourceOnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _isDragging = false;
            _draggedData = null;
        }

        /// <summary>
        /// Records this control as the current target for DecideDropTarget, IsDropAllowed and the
        /// drop handler. Marking the preview event handled makes WPF skip the window's bubbling
        /// DragEnter handler, which would otherwise force the effect to None.
        /// </summary>
        private void DropTargetOnPreviewDragEnter(object sender, DragEventArgs e)
        {
            _targetItemsControl = (ItemsControl) sender;
            var dataObject = e.Data.GetData(_format.Name);
            DecideDropTarget(e);
            if (dataObject != null)
            {
                ShowDraggedAdorner(e.GetPosition(_topWindow));
            }

            e.Handled = true;
        }

        private void DropTargetOnPreviewDragOver(object sender, DragEventArgs e)
        {
            var dataObject = e.Data.GetData(_format.Name);
            DecideDropTarget(e);
            if (dataObject != null)
            {
                ShowDraggedAdorner(e.GetPosition(_topWindow));
            }

            e.Handled = true;
        }

        private void DropTargetOnPreviewDrop(object sender, DragEventArgs e)
        {
            var dataObject = e.Data.GetData(_format.Name);
            if (dataObject != null)
            {
                // Null when the pointer is over empty space or DecideDropTarget refused the item,
                // so the command then receives a null DropTargetItem.
                var dropTarget = _targetItemContainer?.DataContext;
                var dropInfo = new DropInfo(dataObject, dropTarget);

                var dropCommand = GetDropCommand(_targetItemsControl);
                if (dropCommand != null && dropCommand.CanExecute(dropInfo))
                {
                    Log.DebugFormat("Drag & drop: dropping...");
                    dropCommand.Execute(dropInfo);
                }
            }

            e.Handled = true;
        }

        private void DropTargetOnPreviewDragLeave(object sender, DragEventArgs e)
        {
            IsDropAllowed(new object());
            // Handling the preview keeps the window's bubbling DragLeave handler from running for
            // this leave.
            e.Handled = true;
        }

        /// <summary>
        /// Example: over an item whose DataContext the command rejects, the container is cleared
        /// and Effects set to None, which shows the no-drop cursor; over an accepted item the
        /// container stays and Effects keeps its value.
        /// </summary>
        private void DecideDropTarget(DragEventArgs e)
        {
            var draggedItem = e.Data.GetData(_format.Name);
            _targetItemContainer = _targetItemsControl.ContainerFromElement((DependencyObject) e.OriginalSource) as FrameworkElement;
            if (!IsDropAllowed(draggedItem))
            {
                _targetItemContainer = null;
                e.Effects = DragDropEffects.None;
            }
        }

        private bool IsDropAllowed(object draggedItem)
        {
            var dropTarget = _targetItemContainer?.DataContext;
            var dropCommand = GetDropCommand(_targetItemsControl);
            return dropCommand != null && dropCommand.CanExecute(new DropInfo(draggedItem, dropTarget));
        }

        /// <summary>
        /// Reached only over window areas where no drop target handled the preview event: the ghost
        /// keeps following the pointer while the effect stays None.
        /// </summary>
        private void TopWindowOnDragEnter(object sender, DragEventArgs e)
        {
            ShowDraggedAdorner(e.GetPosition(_topWindow));
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        private void TopWindowOnDragOver(object sender, DragEventArgs e)
        {
            ShowDraggedAdorner(e.GetPosition(_topWindow));
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        private void TopWindowOnDragLeave(object sender, DragEventArgs e)
        {
            // Ghosts are hidden, not detached, only when the pointer is over none of the windows
            // that own a registered adorner layer; ShowDraggedAdorner makes them visible again.
            if (!AdornerLayers.Select(Window.GetWindow).Where(x => x != null).Any(x => x.IsMouseOver))
            {
                Adorners.ForEach(x => x.Visibility = Visibility.Hidden);
            }
            
            e.Handled = true;
        }
        
        /// <summary>
        /// On the first call of a drag it builds one ghost per adorner layer from the dragged data
        /// and the source's template; every call then makes each ghost visible and moves it to the
        /// pointer.
        /// </summary>
        private void ShowDraggedAdorner(Point currentPosition)
        {
            if (Adorners.Count == 0)
            {
                foreach (var adornerLayer in AdornerLayers)
                {
                    var ghostAdorner = new DraggedAdorner(_draggedData, GetDragDropTemplate(_sourceItemsControl), adornerLayer, adornerLayer);
                    Adorners.Add(ghostAdorner);
                }
            }

            foreach (var adorner in Adorners)
            {
                adorner.Visibility = Visibility.Visible;

                var adornerLayer = AdornerLayers.ElementAt(Adorners.IndexOf(adorner));
                // The pointer comes in top-window coordinates and is translated into the layer's
                // own: if the layer's origin sits at (0, 30) in the window, a pointer at (100,
                // 100) becomes (100, 70).
                var position = _topWindow.TranslatePoint(currentPosition, adornerLayer);

                adorner.SetPosition(position.X, position.Y);
            }
        }

        /// <summary>
        /// Ancestors are reversed so the search starts at the root, returning the adorner layer
        /// nearest the root so the ghost can be drawn over the whole window content; the element's
        /// own layer is the fallback.
        /// </summary>
        private static AdornerLayer GetAdornerLayer(Visual dependencyObject)
        {
            return dependencyObject
                       .EnumerateVisualAncestors()
                       .OfType<Visual>()
                       .Reverse()
                       .Select(AdornerLayer.GetAdornerLayer)
                       .FirstOrDefault(x => x != null) 
                   ?? AdornerLayer.GetAdornerLayer(dependencyObject);
        }

        /// <summary>
        /// True when either axis reaches its system threshold: with both thresholds at 4, a move
        /// from (10, 10) to (13, 14) qualifies because Y changed by 4.
        /// </summary>
        private static bool IsMovementBigEnough(Point initialMousePosition, Point currentPosition)
        {
            return Math.Abs(currentPosition.X - initialMousePosition.X) >= SystemParameters.MinimumHorizontalDragDistance ||
                   Math.Abs(currentPosition.Y - initialMousePosition.Y) >= SystemParameters.MinimumVerticalDragDistance;
        }
    }
}
