/*
 * A scheduled job that asks the layout controller to refresh the running layout each time it runs.
 * Its run interval comes from the "AutoSaveIntervalSec" preference in seconds and falls back to
 * five minutes when the preference has no value.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation.Model.LayoutService;
using BrariVan.Toolbar.Foundation.Scheduler;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    public class WorkspacesLayoutSyncJob : IJob
    {
        private readonly ILayoutController _layoutController;
        private readonly ILayoutManager _layoutManager;

        public WorkspacesLayoutSyncJob(ILayoutController layoutController, ILayoutManager layoutManager)
		{
			_layoutController = layoutController;
			_layoutManager = layoutManager;
		}

		public async Task Job()
		{
			await _layoutController.UpdateRunningLayout(false);
		}

		public async Task<TimeSpan> GetFrequency()
		{
			var preferencesSaveIntervalSec = await GetAutoIntervalPreferenceValue();
			// A stored 30 gives 30 seconds, and null gives five minutes. A stored 0 gives a zero
			// interval, not the fallback.
			return preferencesSaveIntervalSec != null
				? TimeSpan.FromSeconds(preferencesSaveIntervalSec.Value)
				: TimeSpan.FromMinutes(5);
		}

		private async Task<int?> GetAutoIntervalPreferenceValue()
		{
			return await _layoutManager.GetValueAsync<int?>("AutoSaveIntervalSec");
		}
    }
}
