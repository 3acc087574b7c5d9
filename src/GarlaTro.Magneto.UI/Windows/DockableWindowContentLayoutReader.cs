/*
 * Reads the dockable layout from tabbed container state by returning its screen parts holder in an
 * already completed task.
 */
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace GarlaTro.Magneto.UI.Windows
{
	internal sealed class DockableWindowContentLayoutReader : IFactory<DefaultMagnetoTabbedContainerViewModelStateV2, Task<DockableDto>>
	{
		public Task<DockableDto> Create(DefaultMagnetoTabbedContainerViewModelStateV2 param)
		{
			return ThreadingExtensions.FromValue<DockableDto>(param.DockingAreaState.ScreenPartsHolder);
		}
	}
}
