/*
 * Briefly captures the mouse on a target element when the event source is hidden close to a mouse
 * button release, then frees it once those events settle. Mouse-up and hide events each become
 * Start and End states, and their latest pair decides when to capture. Capture and release run on
 * the target's dispatcher through MouseResourceCapture. The subscription lives from attach to
 * detach.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using BrariVan.Common;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{
    internal sealed class MouseCaptureBehavior : Behavior<UIElement>
    {
        public static readonly DependencyProperty EventSourceProperty = DependencyProperty
            .Register("EventSource", typeof(UIElement), typeof(MouseCaptureBehavior), new PropertyMetadata(null));
        public static readonly DependencyProperty CaptureTargetProperty = DependencyProperty
            .Register("CaptureTarget", typeof(UIElement), typeof(MouseCaptureBehavior), new PropertyMetadata(null));

        public UIElement EventSource {
            get { return (UIElement)GetValue(EventSourceProperty);}
            set { SetValue(EventSourceProperty, value); }
        }

        public UIElement CaptureTarget {
            get { return (UIElement)GetValue(CaptureTargetProperty); }
            set { SetValue(CaptureTargetProperty, value); }
        }

        private static readonly TimeSpan Delay = TimeSpan.FromMilliseconds(200);

        private IDisposable _subscription;

        protected override void OnDetaching() {
            base.OnDetaching();
            if (_subscription != null) {
                _subscription.Dispose();
                _subscription = null;
            }
        }

        protected override void OnAttached() {
            base.OnAttached();
            // CaptureTarget and EventSource are read once here, each falling back to the attached
            // element.
            _subscription = CaptureOnMouseUp(CaptureTarget ?? AssociatedObject, EventSource ?? AssociatedObject);
        }

        private enum EventState {
            Start,
            End
        }

        /// <summary>
        /// Capture happens on the target's dispatcher. Throttle emits on another scheduler, so the
        /// release is moved back to that dispatcher too.
        /// </summary>
        private static IDisposable CaptureOnMouseUp(UIElement target, UIElement eventSource) {
            var mouseTarget = new MouseResourceCapture(target);

            var mouseUpObservable = Wrap(GetMouseUpObservable(eventSource));
            var visibilityObservable = Wrap(GetVisibilityObservable(eventSource));

            var context = new DispatcherSynchronizationContext(target.Dispatcher);
            // Example: a mouse-up at 0 ms gives mouse-up Start, and hiding at 10 ms gives
            // visibility Start, so true passes and capture runs. The End states at 200 and 210 ms
            // give false. Release follows 200 ms after the last true, at 210 ms.
            return visibilityObservable
                .CombineLatest(mouseUpObservable, (visibilityState, mouseUpState) =>
                    visibilityState == mouseUpState &&
                    mouseUpState == EventState.Start)
                .Where(x => x)
                .ObserveOn(context)
                .Do(_ => mouseTarget.Capture())
                .Throttle(Delay)
                .ObserveOn(context)
                .Subscribe(_ => mouseTarget.Release());
        }

        /// <summary>
        /// Scheduler.Immediate adds and removes the handler on the subscribing thread.
        /// </summary>
        private static IObservable<Unit> GetMouseUpObservable(UIElement eventSource) {
            return Observable
                .FromEvent<MouseButtonEventHandler, Unit>(onNextHandler => (sender, e) => onNextHandler(Unit.Default),
                    handler => eventSource.PreviewMouseUp += handler,
                    handler => eventSource.PreviewMouseUp -= handler,
                    Scheduler.Immediate);
        }

        /// <summary>
        /// Only changes to hidden pass, so becoming visible never starts a burst.
        /// </summary>
        private static IObservable<bool> GetVisibilityObservable(UIElement eventSource) {
            return Observable
                .FromEvent<DependencyPropertyChangedEventHandler, bool>(
                    onNextHandler => (sender, e) => onNextHandler((bool)e.NewValue),
                    handler => eventSource.IsVisibleChanged += handler,
                    handler => eventSource.IsVisibleChanged -= handler,
                    Scheduler.Immediate)
                .Where(isVisible => !isVisible);
        }

        /// <summary>
        /// Emits Start at the first event of a burst and End once Delay passes without another
        /// event. StartWith gives the initial End, and DistinctUntilChanged drops repeats.
        /// </summary>
        private static IObservable<EventState> Wrap<T>(IObservable<T> observable) {
            return observable
                .Throttle(Delay)
                .Select(_ => EventState.End)
                .Merge(observable.Select(_ => EventState.Start))
                .StartWith(EventState.End)
                .DistinctUntilChanged();
        }
    }

    internal sealed class MouseResourceCapture : IResourceCapture
    {
        private readonly UIElement _element;
        /// <summary>
        /// 0 when free, 1 when captured. Compare-exchange makes a repeated Capture or Release do
        /// nothing until the other one runs.
        /// </summary>
        private int _captured;

        public MouseResourceCapture(UIElement element) {
            Guard.ArgumentIsNotNull(element, "element");
            _element = element;
        }

        public void Capture() {
            if (System.Threading.Interlocked.CompareExchange(ref _captured, 1, 0) == 0) {
                // SubTree capture still delivers input to elements inside the target.
                Mouse.Capture(_element, CaptureMode.SubTree);
            }
        }

        public void Release() {
            if (System.Threading.Interlocked.CompareExchange(ref _captured, 0, 1) == 1) {
                _element.ReleaseMouseCapture();
            }
        }
    }
}
