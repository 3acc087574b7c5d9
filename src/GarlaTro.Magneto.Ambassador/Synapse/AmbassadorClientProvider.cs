/*
 * Starts one connection to the endpoint as soon as it is built and hands the same pending client
 * task to every caller of GetValueAsync. The connect result passes through a continuation on the
 * given scheduler that logs success or failure. Reading task.Result there rethrows a connect
 * failure, so callers get a faulted task rather than a null client.
 */
using System;
using System.Threading.Tasks;

using BrariVan.Common;
using BrariVan.Synapse.Client;

using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Magneto;

using ILog = Common.Logging.ILog;
using LogManager = Common.Logging.LogManager;

namespace GarlaTro.Magneto.Ambassador.Synapse
{
	internal sealed class AmbassadorClientProvider : IPrerequisiteProvider<IAmbassador1Client>
	{
		public AmbassadorClientProvider(string endpoint, IAmbassador1ActionHost ambassadorHost, TaskScheduler taskScheduler)
		{
			Guard.ArgumentIsNotNull(endpoint, "endpoint");
			Guard.ArgumentIsNotNull(ambassadorHost, "ambassadorHost");

			Logger.InfoFormat("Application bundle is connectig to mission control {0}", endpoint);

			var clientConnection = new ConnectionFactory(new Endpoint(endpoint), ConnectTimeoutInterval);
			
			_valueTask = clientConnection.Connect(new Ambassador1ClientConfig(ambassadorHost)).ContinueWith(task =>
				{
					if (task.Exception != null)
					{
						Logger.Info("Application bundle does not connect to mission control.", task.Exception);
					}
					else
					{
						Logger.InfoFormat("Application bundle connects to mission control {0}", endpoint);
					}

					return task.Result;
				}, taskScheduler);
		}

		/// <summary>
		/// The prerequisite argument is ignored, so every call shares the one connection attempt
		/// started in the constructor, including its failure.
		/// </summary>
		public Task<IAmbassador1Client> GetValueAsync(IPrerequisite prerequisite)
		{
			return _valueTask;
		}

		private static readonly ILog Logger = LogManager.GetLogger("GarlaTro");

		private static readonly TimeSpan ConnectTimeoutInterval = TimeSpan.FromSeconds(30);

		private readonly Task<IAmbassador1Client> _valueTask;
	}
}
