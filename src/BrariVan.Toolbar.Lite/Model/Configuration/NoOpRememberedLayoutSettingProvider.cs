/*
 * Replaces stored layout and exit-prompt choices. Setters discard the value and getters return
 * None, and each call logs a warning naming its own method.
 */
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace BrariVan.Toolbar.Lite.Model.Configuration
{
	internal class NoOpRememberedLayoutSettingProvider : IRememberedLayoutSettingProvider
	{
		private static readonly ILog Log = LogManager.GetLogger<NoOpRememberedLayoutSettingProvider>();

		public void SetLayoutChoice(LayoutChoice layoutChoice)
		{
			Log.Warn($"{nameof(SetLayoutChoice)} should not be executed from NG Lite");
		}

		public Task<LayoutChoice> GetLayoutChoice()
		{
			Log.Warn($"{nameof(GetLayoutChoice)} should not be executed from NG Lite");
			// Fixed default, so every launch behaves as if the user had chosen no layout.
			return Task.FromResult(LayoutChoice.None);
		}
		public void SetDontAskExitChoice(DontAskExitChoice dontAskChoice)
		{
			Log.Warn($"{nameof(SetDontAskExitChoice)} should not be executed from NG Lite");
		}

		public Task<DontAskExitChoice> GetDontAskExitChoice()
		{
			Log.Warn($"{nameof(GetDontAskExitChoice)} should not be executed from NG Lite");
			// None is returned whatever SetDontAskExitChoice received earlier, since nothing is
			// stored.
			return Task.FromResult(DontAskExitChoice.None);
		}
	}
}
