/*
 * Tests whether a URL can be reached, optionally through a proxy, by sending a HEAD, a HEAD that
 * ignores the certificate, a GET, or only a TLS handshake. Both public methods share one core that
 * builds a fresh HTTP client per call with no keep-alive and a 20-second timeout, and they differ
 * in the status rule passed in, redirect handling and retry. A static semaphore caps concurrent
 * checks across every instance at ten. Results never come back as exceptions from the check
 * itself: timeouts and other failures are turned into ConnectionResult values.
 */
using System;
using System.Net.Cache;
using System.Net.Http;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.ClientDiagnostics;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.DataAccess.TestConnection;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Proxy;
using BrariVan.Toolbar.Foundation.Threading;

namespace BrariVan.Toolbar.DataAccess.Http.TestConnection
{
	internal class CheckConnectivityService : ICheckConnectivityService
	{
		public CheckConnectivityService(IHttpClientFactory httpClientFactory, IWebProxyFactory webProxyFactory)
		{
			_httpClientFactory = httpClientFactory;
			_webProxyFactory = webProxyFactory;
		}

		/// <summary>
		/// Connectivity checks retry but do not follow redirects, so a 3xx counts on its own as an
		/// answer from the server.
		/// </summary>
		public Task<ConnectionResult> CheckConnectivitySafe(string url, ProxySettings proxySettings, CheckConnectivityMethod checkMethod, CancellationToken cancellationToken)
		{
			Log.DebugFormat("Checking connectivity to '{0}'", url);
			return CheckUrlCore(ConvertConnectivityResponseToConnectionResult, url, proxySettings, checkMethod, cancellationToken, false, true);
		}

		/// <summary>
		/// Accessibility checks follow redirects without retry and use the stricter rule that only
		/// codes below 400 pass.
		/// </summary>
		public Task<ConnectionResult> CheckAccessibilitySafe(string url, ProxySettings proxySettings, CheckConnectivityMethod checkMethod, CancellationToken cancellationToken)
		{
			Log.DebugFormat("Checking accessibility to '{0}'", url);
			return CheckUrlCore(ConvertaccessibilityResponseToConnectionResult, url, proxySettings, checkMethod, cancellationToken, true, false);
		}

		private async Task<ConnectionResult> CheckUrlCore(Func<string, Infrastructure.IResponse, ConnectionResult> responseChecker, string url, ProxySettings proxySettings, CheckConnectivityMethod checkMethod, CancellationToken cancellationToken, bool allowAutoRedirect, bool enableRetry)
		{
			// The wait sits outside the try block, so a cancelled wait throws to the caller
			// without calling Release for a slot it never took.
			await _semaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
			try
			{
				IHttpClientFacade httpClient;
				// Without proxy settings the client connects directly; otherwise a proxy is built
				// from the settings for this call only.
				if (proxySettings == null)
				{
					httpClient = _httpClientFactory.Create(RequestOption.DisableKeepAlive, RequestOption.TimeoutIs20Sec, enableRetry, allowAutoRedirect);
				}
				else
				{
					var proxy = _webProxyFactory.Create(proxySettings);
					httpClient = _httpClientFactory.Create(proxy, RequestOption.DisableKeepAlive, RequestOption.TimeoutIs20Sec, enableRetry, allowAutoRedirect);
				}

				var uri = new Uri(url);
				switch (checkMethod)
				{
					case CheckConnectivityMethod.Head:
						var headResponse = await httpClient.HeadAsync(uri, cancellationToken).ConfigureAwait(false);
						return responseChecker(url, headResponse);

					case CheckConnectivityMethod.HeadIgnoreCertificate:
						var headIgonoreCertificateResponse = await httpClient.HeadIgnoreCertificateAsync(uri, cancellationToken).ConfigureAwait(false);
						return responseChecker(url, headIgonoreCertificateResponse);

					case CheckConnectivityMethod.Get:
						var getResponse = await httpClient.GetAsync(new Uri(url), cancellationToken).ConfigureAwait(false);
						return responseChecker(url, getResponse);
					
					// Only completion of the handshake is checked; no HTTP status is examined, so
					// the response checker is skipped.
					case CheckConnectivityMethod.Handshake:
						await httpClient.EnsureHandshakeHappened(uri, cancellationToken).ConfigureAwait(false);
						return new ConnectionResult()
						{
							Result = ConnectionResultType.Success,
							UserMessage = "Handshake happened"
						};
					default:
						// This throw is caught below and comes back as an Exception result, not
						// thrown to the caller.
						throw new ArgumentOutOfRangeException("checkMethod");
				}
			}
			catch (TimeoutException)
			{
				return new ConnectionResult()
					{
						Result = ConnectionResultType.Timeout,
						UserMessage = "Connection timed out"
					};
			}
			catch (Exception e)
			{
				// Every other exception, including cancellation after the slot was taken, is
				// reported with its chained message, e.g. an outer error plus its inner cause.
				Log.InfoFormat("Exception on checking connectivity for {0}", e, url);
				return new ConnectionResult()
				{
					Result = ConnectionResultType.Exception,
					UserMessage = e.GetChainedMessage()
				};
			}
			finally
			{
				// Frees the slot on every path once the wait succeeded, keeping the ten-slot limit
				// accurate.
				_semaphore.Release();
			}
		}

		private static ConnectionResult ConvertConnectivityResponseToConnectionResult(string url, Http.Infrastructure.IResponse response)
		{
			var httpStatusCode = (int)response.StatusCode;
			Log.DebugFormat("Checking connectivity to '{0}' done. Response {1} ({2})", url, response.StatusCode, httpStatusCode);
			// 403, 404 and 409 still prove the server answered, so they count as connected; e.g.
			// 404 is Success, 500 is BadResponse.
			var valid = httpStatusCode < 400 || httpStatusCode == 404 || httpStatusCode == 403 || httpStatusCode == 409;
			return new ConnectionResult()
			{
				Result = valid ? ConnectionResultType.Success : ConnectionResultType.BadResponse,
				UserMessage = string.Format("Response code: {0}", httpStatusCode),
			};
		}

		/// <summary>
		/// Here 404 is BadResponse and 302 is Success, since redirects were already followed by the
		/// client.
		/// </summary>
		private static ConnectionResult ConvertaccessibilityResponseToConnectionResult(string url, Http.Infrastructure.IResponse response)
		{
			var httpStatusCode = (int)response.StatusCode;
			Log.DebugFormat("Checking accessibility to '{0}' done. Response {1} ({2})", url, response.StatusCode, httpStatusCode);
			var valid = httpStatusCode < 400;
			return new ConnectionResult()
			{
				Result = valid ? ConnectionResultType.Success : ConnectionResultType.BadResponse,
				UserMessage = string.Format("Response code: {0}", httpStatusCode),
			};
		}

		private static readonly ILog Log = LogManager.GetLogger<CheckConnectivityService>();
		private readonly IHttpClientFactory _httpClientFactory;
		private readonly IWebProxyFactory _webProxyFactory;
		/// <summary>
		/// Static, so the limit holds for the whole process, not per service instance.
		/// </summary>
		private static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(10);
	}
}
