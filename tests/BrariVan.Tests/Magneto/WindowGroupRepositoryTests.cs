/*
 * Tests WindowGroupRepository with hand-written fakes: a Group that only keeps its id and handles,
 * a Factory that builds such groups, and a Storage that plays the file every process shares. The
 * repository is expected to save all groups after each Register or Unregister. When a save is
 * refused, it should load and retry. It should also announce a group change without blocking other
 * threads that call it. Each fact gets a new repository, factory and storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using GarlaTro.Magneto.UI.Magnetism;
using Xunit;

namespace BrariVan.Tests.Magneto
{
    /// <summary>
    /// Magnetism: the window groups every process shares through one storage.
    /// </summary>
    public class WindowGroupRepositoryTests
    {
        private sealed class Group : IWindowGroup
        {
            private readonly Action _notified;
            /// <summary>
            /// Handles are copied with ToArray, so later changes to the passed sequence don't show
            /// in the group.
            /// </summary>
            public Group(Guid id, IEnumerable<IntPtr> handles, Action notified) { Id = id; Handles = handles.ToArray(); _notified = notified; }
            public Guid Id { get; }
            public IEnumerable<IntPtr> Handles { get; }
            public IEnumerable<Rect> GetRectangles() => Enumerable.Empty<Rect>();
            public void Refresh() { }
            public void EnableResize() { }
            public void DisableResize() { }
            public void Restore() { }
            public void Minimize() { }
            public Point GetPosition() => new Point();
            /// <summary>
            /// This is the only member with behaviour. It runs the action the factory held when it
            /// created this group, so setting Factory.Notified affects only groups created
            /// afterwards.
            /// </summary>
            public void NotifyIsGroupedChanged() => _notified?.Invoke();
            public void BringToFront() { }
            public void Commit() { }
            public void Move(Vector vector) { }
            public IWindowGroup GetActivePosition(IntPtr windowHandle) => this;
        }

        /// <summary>Notified stands for the window messages a group's notification sends.</summary>
        private sealed class Factory : IWindowGroupFactory
        {
            public Action Notified;
            public IWindowGroup Create(IntPtr windowHandle) => new Group(Guid.NewGuid(), new[] { windowHandle }, Notified);
            public IWindowGroup Create(Guid groupId, IntPtr windowHandle) => new Group(groupId, new[] { windowHandle }, Notified);
            public IWindowGroup Create(IEnumerable<IntPtr> handles) => new Group(Guid.NewGuid(), handles, Notified);
            public IWindowGroup Create(Guid groupId, IEnumerable<IntPtr> handles) => new Group(groupId, handles, Notified);
        }

        /// <summary>
        /// The shared storage. Another process may write it after our look at IsModified; our
        /// save is then refused until we have loaded its groups.
        /// </summary>
        private sealed class Storage : IWindowGroupStorage
        {
            public List<WindowGroupData> Saved = new List<WindowGroupData>();
            /// <summary>
            /// A test sets this to stand for another process's write. While it is set, TrySave
            /// refuses, and the next Load adopts the list and clears the field.
            /// </summary>
            public List<WindowGroupData> WrittenElsewhere;
            public int Loads;

            /// <summary>
            /// Always false, so the repository can't notice the other write before saving; the
            /// refused save is the only sign of it.
            /// </summary>
            public bool IsModified => false;

            public IEnumerable<WindowGroupData> Load()
            {
                Loads++;
                if (WrittenElsewhere != null)
                {
                    Saved = WrittenElsewhere;
                    WrittenElsewhere = null;
                }
                // Returns a copy, so the repository can't change Saved through it.
                return Saved.ToList();
            }

            public bool TrySave(IEnumerable<WindowGroupData> groups)
            {
                if (WrittenElsewhere != null)
                {
                    return false;
                }
                Saved = groups.ToList();
                return true;
            }
        }

        /// <summary>
        /// Static, so every fact in a run uses the same id.
        /// </summary>
        private static readonly Guid GroupId = Guid.NewGuid();
        private readonly Storage _storage = new Storage();
        private readonly Factory _factory = new Factory();
        private readonly WindowGroupRepository _repository;

        public WindowGroupRepositoryTests()
        {
            _repository = new WindowGroupRepository(new WindowPositionCalculator(10), _factory, _storage);
        }

        [Fact]
        public void WindowsRegisteredUnderOneGroupAreSavedAsOneGroup()
        {
            _repository.Register(new IntPtr(1), GroupId);
            _repository.Register(new IntPtr(2), GroupId);
            _repository.Register(new IntPtr(3));

            // Windows 1 and 2 share GroupId and window 3 gets a group of its own, so two groups
            // are saved.
            Assert.Equal(2, _storage.Saved.Count);
            var shared = _storage.Saved.Single(g => g.Id == GroupId);
            // Handles keep their registration order.
            Assert.Equal(new[] { new IntPtr(1), new IntPtr(2) }, shared.Handles.ToArray());
        }

        [Fact]
        public void AChangeMadeMeanwhileByAnotherProcessIsLoadedAndKept()
        {
            _repository.Register(new IntPtr(1), GroupId);
            var elsewhere = new WindowGroupData(Guid.NewGuid(), new IntPtr(50), new IntPtr(51));
            // The other process saves after our look at the storage: our first save is refused.
            _storage.WrittenElsewhere = new List<WindowGroupData>(_storage.Saved) { elsewhere };

            // Trace: the save is refused because WrittenElsewhere is set. The one Load then makes
            // Saved the other process's list (GroupId with window 1, plus the group for windows 50
            // and 51). The retry saves both groups with window 2 added. Loads is 1 because the
            // first Register, seeing IsModified false, never loaded.
            _repository.Register(new IntPtr(2), GroupId);

            Assert.Equal(1, _storage.Loads);
            Assert.Equal(2, _storage.Saved.Count);
            Assert.Contains(_storage.Saved, g => g.Id == elsewhere.Id && g.Handles.Count() == 2);
            Assert.Equal(new[] { new IntPtr(1), new IntPtr(2) }, _storage.Saved.Single(g => g.Id == GroupId).Handles.ToArray());
        }

        [Fact]
        public void AWindowJoiningAGroupIsAnnouncedWhileAnotherThreadCanStillReachTheRepository()
        {
            _repository.Register(new IntPtr(1), GroupId);
            // The window's thread handles the announcement and asks the repository in turn.
            var reached = new List<bool>();
            // The announcement calls EnableResize on a pool thread and waits up to five seconds;
            // if Register still held what EnableResize needs, Wait would return false.
            _factory.Notified = () => reached.Add(Task.Run(() => _repository.EnableResize(new IntPtr(1))).Wait(TimeSpan.FromSeconds(5)));

            _repository.Register(new IntPtr(2), GroupId);

            // There is exactly one announcement, and the other thread reached the repository in
            // time.
            Assert.Equal(new[] { true }, reached);
        }

        [Fact]
        public void AnUnregisteredWindowLeavesItsGroup()
        {
            _repository.Register(new IntPtr(1), GroupId);
            _repository.Register(new IntPtr(2), GroupId);

            // Unregister is expected to save at once, without window 1 but still with window 2.
            _repository.Unregister(new IntPtr(1));

            Assert.DoesNotContain(_storage.Saved.SelectMany(g => g.Handles), h => h == new IntPtr(1));
            Assert.Contains(_storage.Saved.SelectMany(g => g.Handles), h => h == new IntPtr(2));
        }
    }
}
