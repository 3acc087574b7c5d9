using BrariVan.Common;
using BrariVan.Shell.Contracts;
using IResult = System.IObservable<bool>;

namespace GarlaTro.UI.Layout
{
    using System;
    using System.Reactive.Linq;

    /// <summary>
    /// Dummy implementation of layout storage.
    /// </summary>
    public sealed class DummyLayoutStorage : ILayoutStorage
    {
        /// <summary>
        /// See <see cref="IAvailability"/>.
        /// </summary>
        private readonly IAvailability _availability;

        /// <summary>
        /// See <see cref="Enabled"/>.
        /// </summary>
        private readonly bool _enabled;

        /// <summary>
        /// Initializes a new instance of the <see cref="DummyLayoutStorage"/> class.
        /// </summary>
        /// <param name="enabled">
        /// See <see cref="Enabled"/>.
        /// </param>
        public DummyLayoutStorage(bool enabled)
            : this(enabled, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DummyLayoutStorage"/> class.
        /// </summary>
        /// <param name="enabled">
        /// See <see cref="Enabled"/>.
        /// </param>
        /// <param name="available">
        /// See <see cref="IAvailability"/>.
        /// </param>
        public DummyLayoutStorage(bool enabled, bool available)
            : this(enabled, new DummyAvailability(available))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DummyLayoutStorage"/> class.
        /// </summary>
        /// <param name="enabled">
        /// See <see cref="Enabled"/>.
        /// </param>
        /// <param name="availability">
        /// See <see cref="IAvailability"/>.
        /// </param>
        public DummyLayoutStorage(bool enabled, IAvailability availability)
        {
            // Nothing stored here is ever persisted. Enabled and availability only describe how
            // the shell should treat this storage.
            _enabled = enabled;
            _availability = availability;
        }

        /// <summary>
        /// Dummy disabled storage.
        /// </summary>
        public static readonly DummyLayoutStorage Disabled = new DummyLayoutStorage(false);

        /// <summary>
        /// Dummy unavailable storage.
        /// </summary>
        public static readonly DummyLayoutStorage Unavailable = new DummyLayoutStorage(true, false);

        /// <inheritdoc />
        public bool Enabled => _enabled;

        /// <inheritdoc />
        public IAvailability Availability => _availability;

        /// <inheritdoc />
        public IObservable<string> Read() => Observable.Return<string>(null);

        /// <inheritdoc />
        public IResult Write(string layout)
        {
            // A null layout is rejected even though it is never written, so callers meet the same
            // precondition as with a real storage.
            Guard.ArgumentIsNotNull(layout, nameof(layout));
            // Writing always reports failure with false, so callers never assume a layout was
            // saved.
            IResult result = Observable.Return(false);

            return result;
        }
    }
}
