/*
 * Wraps a native handle contract so it can be served over IPC. Contract queries go to the wrapped
 * source, while closing, location, activity, attach, window-state and size requests are forwarded
 * to an owner. Every forwarding method first checks the disposed flag under a lock and fails once
 * disposed. The exceptions are GetHandle, which returns IntPtr.Zero instead, and the
 * lifetime-token methods, which do nothing. Dispose sets the flag and drops both references under
 * the same lock.
 */
using System;
using System.AddIn.Contract;
using Common.Logging;
using BrariVan.Common;
using GarlaTro.UI.Contracts.Layout;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    /// <summary>
    /// Base class of <see cref="INativeHandleContractService"/>
    /// </summary>
    public abstract class NativeHandleContractServiceBase : INativeHandleContractService, IAttachExtension, IWindowStateExtension, IWindowSizeExtension
    {
        #region Fields

        private INativeHandleContractOwner _owner;
        private INativeHandleContract _source;
        private bool _isDisposed;

        private static readonly ILog Logger = LogManager.GetLogger<NativeHandleContractServiceBase>();
        /// <summary>
        /// Guards _isDisposed together with the _source and _owner references that Dispose clears.
        /// </summary>
        private readonly object _isDisposedAccess = new object();

        #endregion Fields

        #region Constructors

        protected NativeHandleContractServiceBase(INativeHandleContract source, INativeHandleContractOwner owner)
        {
            Guard.ArgumentIsNotNull(source, nameof(source));
            Guard.ArgumentIsNotNull(owner, nameof(owner));

            _source = source;
            _owner = owner;
        }

        #endregion Constructors

        #region Methods

        public IContract QueryContract(string contractIdentifier)
        {
            AssertNotDisposed();
            return _source.QueryContract(contractIdentifier);
        }

        public int GetRemoteHashCode()
        {
            AssertNotDisposed();
            return _source.GetRemoteHashCode();
        }

        public string RemoteToString()
        {
            AssertNotDisposed();
            return _source.RemoteToString();
        }

        /// <summary>
        /// Tokens aren't tracked here: acquiring always yields 0 and revoking is a no-op, so this
        /// object's usable life ends only with Dispose.
        /// </summary>
        public int AcquireLifetimeToken()
        {
            return 0;
        }

        public void RevokeLifetimeToken(int token)
        {
        }

        public IntPtr GetHandle()
        {
            try
            {
                // The disposed check and the source call share one lock, so Dispose can't clear
                // _source between them.
                lock (_isDisposedAccess)
                {
                    return _isDisposed ? IntPtr.Zero : _source.GetHandle();
                }
            }
            catch (Exception e)
            {
                // Any failure from the source, such as a closed remote end, is logged and mapped
                // to IntPtr.Zero, which callers must read as "no handle".
                Logger.Warn("Exception during getting handle", e);
                return IntPtr.Zero;
            }
        }

        public void ClosingRequest()
        {
            AssertNotDisposed();
            _owner.ClosingRequest();
        }

        public void CloseRequest()
        {
            AssertNotDisposed();
            _owner.CloseRequest();
        }

        public void Shutdown()
        {
            AssertNotDisposed();
            _owner.Shutdown();
        }

        public void SetLocation(System.Windows.Point location)
        {
            AssertNotDisposed();
            _owner.SetLocation(location);
        }

        public void SetIsActive(bool isActive)
        {
            AssertNotDisposed();
            _owner.SetIsActive(isActive);
        }

        /// <summary>
        /// Notification about the remote view becoming attached to a native window
        /// </summary>
        public void AttachRequest()
        {
            AssertNotDisposed();
            // An attach request from the remote side reaches the owner as NotifyAttached.
            _owner.NotifyAttached();
        }

        /// <summary>
        /// Sets the window state of the client-side <see cref="RemoteView"/>
        /// </summary>
        public void SetWindowState(System.Windows.WindowState windowState)
        {
            AssertNotDisposed();
            _owner.SetWindowState(windowState);
        }

        /// <summary>
        /// Sets the size of the window being host within the remote view
        /// </summary>
        public void SetWindowSize(System.Windows.Size size)
        {
            AssertNotDisposed();
            _owner.SetWindowSize(size);
        }

        /// <inheritdoc />
        public bool RemoteEquals(IContract contract)
        {
            AssertNotDisposed();

            return _source.RemoteEquals(contract);
        }

        #endregion Methods

        #region IDisposable

        protected void AssertNotDisposed()
        {
            lock (_isDisposedAccess)
            {
                // GetType() gives the concrete subclass rather than this base type.
                Guard.EnsureNotDisposed(_isDisposed, GetType());
            }
        }

        public void Dispose()
        {
            lock (_isDisposedAccess)
            {
                // A second Dispose just writes the same values again. Source and owner are only
                // released, not disposed.
                _isDisposed = true;
                _source = null;
                _owner = null;
            }
        }

        #endregion IDisposable
    }
}
