/*
 * Keeps event handlers without keeping their target objects alive. Each added delegate is split
 * into its method and a weak reference to its target, and a delegate is rebuilt only when the
 * event is raised. Handlers with no target, such as static methods, are held strongly. RaiseEvent
 * walks a snapshot of the list, so handlers can add or remove handlers during the call. After each
 * raise it drops entries whose targets have been collected. WeakHandlerList fixes the handler type
 * to EventHandler<TEventArgs> and raises with a sender and arguments.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace BrariVan.Common {
    public class WeakHandlerListBase<THandler> where THandler : class {
        private readonly List<EventHandlerInfo> _handlerList = new List<EventHandlerInfo>();

        /// <summary>
        /// Runs once for each closed handler type. If THandler is not a delegate, type
        /// initialization fails, and the first use of that list type throws
        /// TypeInitializationException.
        /// </summary>
        static WeakHandlerListBase() {
            Guard.IsTrue(typeof(MulticastDelegate).IsAssignableFrom(typeof(THandler)), () => "Type of handler should be inheritted from MulticastDelegate");
        }

        public void AddHandler(THandler eventHandler) {
            Guard.ArgumentIsNotNull(eventHandler, "eventHandler");
            _handlerList.Add(new EventHandlerInfo(eventHandler));
        }

        public void RemoveHandler(THandler eventHandler) {
            Guard.ArgumentIsNotNull(eventHandler, "eventHandler");
            // Removes every matching entry, so a handler added twice is removed by a single call.
            _handlerList.RemoveAll(reference => reference.IsEqualTo(eventHandler));
        }

        protected void RaiseEvent(Action<THandler> handlerCall) {
            foreach (var reference in _handlerList.ToArray()) {
                var handler = reference.GetEventHandlerInstance();

                if (handler != null) {
                    // If a handler throws, the exception leaves the loop part-way through,
                    // and the rest of the handlers are not called for this event.
                    handlerCall(handler);
                }
            }
            // Cleanup after raising. Entries whose targets were collected were already skipped in
            // the loop, because their handler comes back null.
            _handlerList.RemoveAll(reference => reference.GetEventHandlerInstance() == null);
        }

        private class EventHandlerInfo {
            private readonly THandler _instance;
            private readonly MethodInfo _method;
            private readonly WeakReference _target;

            public EventHandlerInfo(THandler eventHandler) {
                Guard.ArgumentIsNotNull(eventHandler, "eventHandler");

                var eventHandlerDelegate = (MulticastDelegate) (object) eventHandler;
                // A delegate with no target has no object to track weakly, so it is stored as it
                // is.
                if (eventHandlerDelegate.Target == null) {
                    _instance = eventHandler;
                }

                _method = eventHandlerDelegate.Method;
                _target = new WeakReference(eventHandlerDelegate.Target);
            }

            public THandler GetEventHandlerInstance() {
                if (_instance != null) {
                    return _instance;
                }

                var target = _target.Target;
                if (target == null) {
                    return null;
                }

                // Builds a fresh delegate on each call; the strong reference to the target lasts
                // only while the caller uses it.
                return (THandler) (object) Delegate.CreateDelegate(typeof (THandler), target, _method);
            }

            public bool IsEqualTo(THandler handler) {
                if (_instance != null) {
                    return _instance.Equals(handler);
                }

                var target = _target.Target;
                if (target == null) {
                    return false;
                }

                var eventHandlerDelegate = (MulticastDelegate) (object) handler;
                // Matches on reference equality of the target and equal MethodInfo, so a new
                // delegate over the same object and method removes the entry.
                return target == eventHandlerDelegate.Target && _method.Equals(eventHandlerDelegate.Method);
            }
        }
    }

    public class WeakHandlerList<TEventArgs> : WeakHandlerListBase<EventHandler<TEventArgs>>
        where TEventArgs : EventArgs {
        public void RaiseEvent(object sender, TEventArgs args) {
            RaiseEvent(handler => handler(sender, args));
        }
    }
}
