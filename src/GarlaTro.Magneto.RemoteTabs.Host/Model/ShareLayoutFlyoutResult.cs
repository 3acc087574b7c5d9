/*
 * Defines the two fixed results of the share layout flyout, try again and finish, each built from
 * its own fixed key and a display name.
 */
using System;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
	/// <summary>
	/// Flyout result for the share layout flyout.
	/// </summary>
	public sealed class ShareLayoutFlyoutResult : FlyoutResult
	{
		static readonly Guid TryAgainGuid = Guid.Parse("{04B28737-72F7-4951-A330-FAE336FEB768}");
		static readonly Guid FinishGuid = Guid.Parse("{CC979A7C-CE4E-4CF2-B7D0-0B2E82870556}");

		public static readonly ShareLayoutFlyoutResult TryAgain =
			new ShareLayoutFlyoutResult(TryAgainGuid, "Try Again");
		public static readonly ShareLayoutFlyoutResult Finish =
			new ShareLayoutFlyoutResult(FinishGuid, "Finish");

		/// <summary>
		/// The constructor is private, so TryAgain and Finish are the only instances.
		/// </summary>
		ShareLayoutFlyoutResult(Guid key, string readableName) : base(key, readableName)
		{

		}
	}
}
