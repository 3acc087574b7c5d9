/*
 * Holds three Synapse clients opened against one endpoint: the toolbar client, the user-inactivity
 * client and the mission-control client used for ambassadors. Initialize first disposes any
 * existing clients concurrently and waits for them all. It then connects the three clients in
 * parallel on the thread pool with one factory and timeout. Client and MagnetoClient throw
 * SynapseNotInitializedException while their field is null, so callers must let Initialize finish
 * first.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan;
using BrariVan.Synapse.Client;
using BrariVan.UserInactivity;
using BrariVan.Toolbar.Foundation;
using GarlaTro.Magneto;

namespace BrariVan.Toolbar.Synapse.Client
{
    [ManualRegistration]
    internal class SynapseConnection : ISynapseConnection, ISynapseConnectionInitializer
    {
        private static readonly ILog Log = LogManager.GetLogger<SynapseConnection>();
        /// <summary>
        /// Passed to the ConnectionFactory and so shared by all three connects.
        /// </summary>
        private static readonly TimeSpan ConnectionTimeout = TimeSpan.FromSeconds(30);
        private readonly IToolbar1ActionHost _router;
        private IToolbar1Client _instance;
        private readonly IUserInactivityService1ActionHost _userInactivityServiceActionHost;
        private IUserInactivityService1Client _userInactivityService1Client;

        private readonly IMissionControlForAmbassador1ActionHost _magnetoControlForAmbassador1ActionHost;
        private IMissionControlForAmbassador1Client _magnetoControlForAmbassador1Client;

        public SynapseConnection(IToolbar1ActionHost router, IUserInactivityService1ActionHost userInactivityServiceActionHost, IMissionControlForAmbassador1ActionHost magnetoControlForAmbassador1ActionHost)
        {
            _router = router;
            _userInactivityServiceActionHost = userInactivityServiceActionHost;
            _magnetoControlForAmbassador1ActionHost = magnetoControlForAmbassador1ActionHost;
        }

        public async Task Initialize(string endpoint)
        {
            Log.InfoFormat("Initializing Synapse connection");

            var tasks = new List<Task>();
            // The field is cleared at once, so Client throws while the reconnect is in progress.
            if (_instance != null)
            {
                tasks.Add(_instance.DisposeAsync());
                _instance = null;
            }

            // This field is not reset here. It keeps the old reference until the new connect
            // assigns it.
            if (_userInactivityService1Client != null)
            {
                tasks.Add(_userInactivityService1Client.DisposeAsync());
            }

            if (_magnetoControlForAmbassador1Client != null)
            {
                tasks.Add(_magnetoControlForAmbassador1Client.DisposeAsync());
                _magnetoControlForAmbassador1Client = null;
            }

            // All disposals finish before any new connection is opened.
            await TaskHelper.WhenAll(tasks).ConfigureAwait(false);

            var factory = new ConnectionFactory(endpoint, ConnectionTimeout);
            // One instance id is shared by all three connections.
            var toolbarSpecialAppInstanceId = Guid.Empty.ToString();

            // The toolbar and mission-control connects are wrapped in LogAndIgnoreExceptions with
            // a log message, while the inactivity connect is not. Each field is assigned only
            // after its connect completes, so a connect that throws leaves its field unassigned.
            await TaskHelper.WhenAll(
                TaskHelper.LogAndIgnoreExceptions(TaskHelper.ScheduleOnThreadPool(async () =>
                {
                    var client = await factory.Connect<IToolbar1Client>(new Toolbar1ClientConfig(_router), toolbarSpecialAppInstanceId).ConfigureAwait(false);
                    return _instance = client;
                }), Log, "Exception while connecting to Synapse as Toolbar"),
                TaskHelper.ScheduleOnThreadPool(async () =>
                {
                    var client = await factory.Connect<IUserInactivityService1Client>(new UserInactivityService1ClientConfig(_userInactivityServiceActionHost), toolbarSpecialAppInstanceId).ConfigureAwait(false);
                    return _userInactivityService1Client = client;
                }),
                TaskHelper.LogAndIgnoreExceptions(TaskHelper.ScheduleOnThreadPool(async () =>
                {
                    var client = await factory.Connect<IMissionControlForAmbassador1Client>(new MissionControlForAmbassador1ClientConfig(_magnetoControlForAmbassador1ActionHost), toolbarSpecialAppInstanceId).ConfigureAwait(false);
                    return _magnetoControlForAmbassador1Client = client;
                }), Log, "Exception while connecting to Synapse as Inactivity Service")).ConfigureAwait(false);
        }

        /// <summary>
        /// Throws before Initialize, during a reconnect after disposal, or when the toolbar connect
        /// did not complete.
        /// </summary>
        public IToolbar1Client Client
        {
            get
            {
                if (_instance == null)
                {
                    throw new SynapseNotInitializedException("Toolbar not connected to Synapse. Method Initialize() should be invoked before accessing this property.");
                }

                return _instance;
            }
        }

        /// <summary>
        /// MagnetoAmbassadorConnector reads this when an ambassador is added. It throws under the
        /// same conditions as Client, for the mission-control connect.
        /// </summary>
        public IMissionControlForAmbassador1Client MagnetoClient
        {
            get
            {
                if (_magnetoControlForAmbassador1Client == null)
                {
                    throw new SynapseNotInitializedException("Toolbar not connected to Synapse. Method Initialize() should be invoked before accessing this property.");
                }

                return _magnetoControlForAmbassador1Client;
            }
        }
    }
}
