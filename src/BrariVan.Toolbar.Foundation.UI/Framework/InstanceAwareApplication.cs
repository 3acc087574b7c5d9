using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using System.Windows;
using Common.Logging;
using BrariVan.Toolbar.Foundation.OutProc;

namespace BrariVan.Toolbar.Foundation.UI.Framework
{
    /// <summary>
    /// An application that knows whether an instance of it already runs in the scope its awareness
    /// names (the machine or the user session). The first instance owns a named mutex and listens on a
    /// named pipe; a later instance hands its arguments to the first through IPriorApplicationInstance.
    /// </summary>
    public class InstanceAwareApplication : Application
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(InstanceAwareApplication));

        private Mutex _instanceMutex;
        private ServiceHost _priorInstanceHost;
        private bool _isFirstInstance;

        public InstanceAwareApplication(ApplicationInstanceAwareness awareness)
        {
            Awareness = awareness;
        }

        public ApplicationInstanceAwareness Awareness { get; }

        /// <summary>
        /// Raised in the first instance when a later one hands over its arguments.
        /// </summary>
        public event StartupNextInstanceEventHandler StartupNextInstance;

        protected sealed override void OnStartup(StartupEventArgs e)
        {
            _isFirstInstance = true;
            if (Awareness != ApplicationInstanceAwareness.None)
            {
                var instanceId = GenerateInstanceId(e);
                var scopePrefix = Awareness == ApplicationInstanceAwareness.Host ? @"Global\" : @"Local\";
                // A kernel object name takes no backslash after its scope prefix.
                _instanceMutex = new Mutex(true, scopePrefix + instanceId.Replace('\\', '_'), out _isFirstInstance);
                var address = GetPriorInstanceAddress(instanceId);
                if (_isFirstInstance)
                {
                    ListenForNextInstances(address);
                }
                else
                {
                    _instanceMutex.Dispose();
                    _instanceMutex = null;
                    SignalStartupNextInstance(address, e.Args, ShouldBringFirstInstanceToFront());
                }
            }

            OnStartup(e, _isFirstInstance);
        }

        protected virtual void OnStartup(StartupEventArgs e, bool isFirstInstance)
        {
            base.OnStartup(e);
        }

        protected sealed override void OnExit(ExitEventArgs e)
        {
            try
            {
                OnExit(e, _isFirstInstance);
            }
            finally
            {
                if (_priorInstanceHost != null)
                {
                    _priorInstanceHost.Abort();
                    _priorInstanceHost = null;
                }

                if (_instanceMutex != null)
                {
                    _instanceMutex.ReleaseMutex();
                    _instanceMutex.Dispose();
                    _instanceMutex = null;
                }
            }
        }

        protected virtual void OnExit(ExitEventArgs e, bool isFirstInstance)
        {
            base.OnExit(e);
        }

        /// <summary>
        /// Lets go of the single-instance mutex and the listening host before a new instance is
        /// started; a failure is logged and the caller goes on. The mutex is closed, not released:
        /// this may run on a thread that doesn't own it, and its name goes with its last handle.
        /// </summary>
        public void TryDisposeSynchronizationObjects()
        {
            try
            {
                _priorInstanceHost?.Abort();
                _priorInstanceHost = null;
                if (_instanceMutex != null)
                {
                    _instanceMutex.Dispose();
                    _instanceMutex = null;
                }
            }
            catch (Exception ex)
            {
                Log.Warn("Could not release the single-instance objects.", ex);
            }
        }

        /// <summary>
        /// Names the instance; by default the entry assembly's Guid attribute.
        /// </summary>
        protected virtual string GenerateInstanceId(StartupEventArgs startupEventArgs)
        {
            var assembly = Assembly.GetEntryAssembly() ?? GetType().Assembly;
            var guidAttribute = (GuidAttribute)Attribute.GetCustomAttribute(assembly, typeof(GuidAttribute));
            if (guidAttribute == null)
            {
                throw new UndefinedApplicationGuidException($"Assembly '{assembly.GetName().Name}' has no Guid attribute to name its instance.");
            }

            return guidAttribute.Value;
        }

        /// <summary>
        /// Whether a later instance asks the first one to come to the front.
        /// </summary>
        protected virtual bool ShouldBringFirstInstanceToFront()
        {
            return false;
        }

        /// <summary>
        /// Runs in a later instance: hands its arguments to the first one.
        /// </summary>
        protected virtual void SignalStartupNextInstance(Uri uri, string[] args, bool bringToFront)
        {
            var factory = new ChannelFactory<IPriorApplicationInstance>(OutProcServiceHostFactory.CreateBinding(), new EndpointAddress(uri));
            try
            {
                var priorInstance = factory.CreateChannel();
                priorInstance.SignalStartupNextInstance(args, bringToFront);
                ((ICommunicationObject)priorInstance).Close();
                factory.Close();
            }
            catch (Exception exception)
            {
                Log.Error($"Failed to signal the prior instance at {uri}", exception);
                factory.Abort();
                OnStartupSignaledToPriorApplicationFailed();
                return;
            }

            OnStartupSignaledToPriorApplicationSucceeded();
        }

        protected virtual void OnStartupSignaledToPriorApplicationSucceeded()
        {
        }

        protected virtual void OnStartupSignaledToPriorApplicationFailed()
        {
        }

        /// <summary>
        /// Runs in the first instance, on its UI thread, for each later instance.
        /// </summary>
        protected virtual void OnStartupNextInstance(StartupNextInstanceEventArgs e)
        {
            StartupNextInstance?.Invoke(this, e);
        }

        private void HandleStartupNextInstance(string[] args, bool bringToFront)
        {
            var eventArgs = new StartupNextInstanceEventArgs(args, bringToFront);
            OnStartupNextInstance(eventArgs);
            if (eventArgs.BringToForeground && MainWindow != null)
            {
                BringToFrontUtil.ActivateWindow(MainWindow);
            }
        }

        private Uri GetPriorInstanceAddress(string instanceId)
        {
            var scope = Awareness == ApplicationInstanceAwareness.Host ? "host" : "session" + Process.GetCurrentProcess().SessionId;
            return new Uri("net.pipe://localhost/" + Uri.EscapeDataString(instanceId) + "/" + scope);
        }

        private void ListenForNextInstances(Uri address)
        {
            try
            {
                var host = new ServiceHost(typeof(PriorApplicationInstance));
                host.AddServiceEndpoint(typeof(IPriorApplicationInstance), OutProcServiceHostFactory.CreateBinding(), address);
                host.Open();
                _priorInstanceHost = host;
            }
            catch (Exception exception)
            {
                // The first instance still runs; later instances just can't reach it.
                Log.Error($"Failed to listen for next instances at {address}", exception);
            }
        }

        [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
        private sealed class PriorApplicationInstance : IPriorApplicationInstance
        {
            public void SignalStartupNextInstance(string[] args, bool bringToFront)
            {
                var application = Current as InstanceAwareApplication;
                if (application == null)
                {
                    throw new UnexpectedInstanceAwareApplicationException("The running application is not an InstanceAwareApplication.");
                }

                application.Dispatcher.BeginInvoke(new Action(() => application.HandleStartupNextInstance(args, bringToFront)));
            }
        }
    }
}
