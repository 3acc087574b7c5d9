/*
 * Builds WindowGroup instances that all share the factory's screen service, Windows API wrapper,
 * constants and memory-mapped file factory, so callers supply only an id and handles. Overloads
 * without an id create a new random Guid, and the single-handle overloads wrap the handle in a
 * one-element array. Each new group reads its windows' current rectangles as it is constructed.
 */
namespace GarlaTro.Magneto.UI.Magnetism
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using BrariVan.Common;
    using BrariVan.Shell.Contracts;
    using GarlaTro.Infrastructure.Contracts.MemoryMappedFiles;
    using GarlaTro.UI.WinAPI;

    internal sealed class WindowGroupFactory : IWindowGroupFactory
    {
        private readonly IScreenService _screen;
        private readonly IWindowsApi _api;
        private readonly IMagnetismConstants _constants;
        private readonly IMemoryMappedFileFactory _mappedFileFactory;

        public WindowGroupFactory(IScreenService screen, IWindowsApi api, IMagnetismConstants constants, IMemoryMappedFileFactory mappedFileFactory)
        {
            Guard.ArgumentIsNotNull(api, nameof(api));
            Guard.ArgumentIsNotNull(screen, nameof(screen));
            Guard.ArgumentIsNotNull(constants, nameof(constants));
            Guard.ArgumentIsNotNull(mappedFileFactory, nameof(mappedFileFactory));

            this._screen = screen;
            this._api = api;
            this._constants = constants;
            this._mappedFileFactory = mappedFileFactory;
        }

        public IWindowGroup Create(IntPtr windowHandle)
        {
            // Every call without an id gets a new Guid, so two calls for the same window produce
            // groups with different ids.
            return this.Create(Guid.NewGuid(), windowHandle);
        }

        public IWindowGroup Create(Guid groupId, IntPtr windowHandle)
        {
            return new WindowGroup(
                groupId,
                this._screen,
                this._api,
                this._constants,
                this._mappedFileFactory,
                new[] { windowHandle });
        }

        public IWindowGroup Create(IEnumerable<IntPtr> handles)
        {
            return this.Create(Guid.NewGuid(), handles);            
        }

        public IWindowGroup Create(Guid groupId, IEnumerable<IntPtr> handles)
        {
            Guard.ArgumentIsNotNull(handles, nameof(handles));

            // ToArray gives the group its own array; an empty sequence fails WindowGroup's
            // non-empty check.
            return new WindowGroup(
                groupId,
                this._screen,
                this._api,
                this._constants,
                this._mappedFileFactory,
                handles.ToArray());
        }
    }
}
