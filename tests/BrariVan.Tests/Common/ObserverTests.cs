/*
 * Tests property-path observers built on INotifyPropertyChanged. Model raises PropertyChanged for
 * Name and Child, so chains such as root.Child.Name can be observed. Observer records property
 * names, and ValueObserver passes on typed changes. The tests check rewiring when a parent value
 * changes, filtering to the named property, suspension, converters and completion on dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using BrariVan.Common;
using Xunit;

namespace BrariVan.Tests.Common
{
    /// <summary>
    /// Property-path observers (NotifyPropertyChangedExtension) as view models use them.
    /// </summary>
    public class ObserverTests
    {
        [Fact]
        public void OnChange_FollowsThePathAndRewiresWhenAParentValueIsReplaced()
        {
            var oldChild = new Model();
            var root = new Model { Child = oldChild };
            var changes = new List<string>();

            // The chained listener watches Child on root and Name on whichever Model is currently
            // the Child.
            using (var listener = root.OnChange(m => m.Child).OnValueChange(c => c.Name))
            using (listener.Subscribe(new Observer(changes)))
            {
                oldChild.Name = "a";
                var newChild = new Model();
                root.Child = newChild;
                oldChild.Name = "not seen";
                newChild.Name = "b";
            }

            // Trace: "Name" comes from oldChild, "Child" from replacing root.Child, and "Name"
            // from newChild. The change to the replaced oldChild is not reported, so its handler
            // was detached.
            Assert.Equal(new[] { "Name", "Child", "Name" }, changes);
        }

        [Fact]
        public void OnValueChange_ReportsOnlyTheNamedProperty()
        {
            var model = new Model();
            var changes = new List<string>();

            using (var listener = model.OnValueChange(m => m.Name))
            using (listener.Subscribe(new Observer(changes)))
            {
                // The change to Child is not reported, since only Name is watched.
                model.Child = new Model();
                model.Name = "a";
            }
            // Made after the listener was disposed, so it must not be reported.
            model.Name = "after dispose";

            Assert.Equal(new[] { "Name" }, changes);
        }

        [Fact]
        public void Suspend_DropsTheChangesMadeMeanwhile()
        {
            var model = new Model();
            var changes = new List<string>();

            using (var listener = model.OnAnyChanges())
            using (listener.Subscribe(new Observer(changes)))
            {
                // Changes made during the suspension are dropped, not queued, so only the later
                // Child change arrives.
                using (listener.Suspend())
                {
                    model.Name = "a";
                }
                model.Child = new Model();
            }

            Assert.Equal(new[] { "Child" }, changes);
        }

        [Fact]
        public void OnChange_WithAConverter_GivesTheConvertedValue()
        {
            var child = new Model { Name = "a" };
            var root = new Model { Child = child };
            var values = new List<string>();

            // The converter passes the Child through, so the value is the new Model and its Name
            // is recorded; nothing is sent at subscription time.
            using (var listener = root.OnChange(m => m.Child, c => c))
            using (listener.Subscribe(new ValueObserver<Model>(v => values.Add(v.Value?.Name))))
            {
                root.Child = new Model { Name = "b" };
            }

            Assert.Equal(new[] { "b" }, values);
        }

        [Fact]
        public void OnValueChange_WithAConverter_GivesTheDefaultWhenTheParentValueBecomesNull()
        {
            var root = new Model { Child = new Model { Name = "a" } };
            var values = new List<string>();

            // When the parent becomes null there is no Name to read, so the observer receives the
            // default, which is null for string.
            using (var listener = root.OnChange(m => m.Child).OnValueChange(c => c.Name, (c, name) => name))
            using (listener.Subscribe(new ValueObserver<string>(v => values.Add(v.Value))))
            {
                root.Child = null;
            }

            Assert.Equal(new string[] { null }, values);
        }

        [Fact]
        public void Dispose_OfAParentAfterItsChild_CompletesTheParentsObservers()
        {
            var root = new Model { Child = new Model() };
            var completed = false;
            // The child listener is built from the parent; disposing the child first and then the
            // parent must still complete the parent's observers.
            var parent = root.OnChange(m => m.Child);
            var child = parent.OnValueChange(c => c.Name);
            parent.Subscribe(System.Reactive.Observer.Create<PropertyChange>(_ => { }, () => completed = true));

            child.Dispose();
            parent.Dispose();

            Assert.True(completed);
        }

        private sealed class Model : INotifyPropertyChanged
        {
            private string _name;
            private Model _child;

            public event PropertyChangedEventHandler PropertyChanged;

            public string Name
            {
                get { return _name; }
                // The field is set before the event is raised, so handlers read the new value.
                set { _name = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name))); }
            }

            public Model Child
            {
                get { return _child; }
                set { _child = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Child))); }
            }
        }

        private sealed class Observer : IObserver<PropertyChange>
        {
            private readonly List<string> _changes;

            public Observer(List<string> changes)
            {
                _changes = changes;
            }

            /// <summary>
            /// Keeps only the property name; OnError rethrows so that a failure inside the listener
            /// surfaces in the test.
            /// </summary>
            public void OnNext(PropertyChange value) => _changes.Add(value.PropertyName);

            public void OnError(Exception error) => throw error;

            public void OnCompleted()
            {
            }
        }

        private sealed class ValueObserver<T> : IObserver<PropertyChange<T>>
        {
            private readonly Action<PropertyChange<T>> _onNext;

            public ValueObserver(Action<PropertyChange<T>> onNext)
            {
                _onNext = onNext;
            }

            public void OnNext(PropertyChange<T> value) => _onNext(value);

            public void OnError(Exception error) => throw error;

            public void OnCompleted()
            {
            }
        }
    }
}
