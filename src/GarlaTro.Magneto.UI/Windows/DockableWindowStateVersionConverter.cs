/*
 * Upgrades version 1 tabbed container state to version 2. It converts the inner docking area state
 * with the injected converter and wraps the result. The conversion runs inside Create before the
 * task is built, so the returned task is already complete, and an exception from the converter is
 * thrown from Create itself.
 */
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using Xceed.Wpf.AvalonDock.Docking.Contracts;

namespace GarlaTro.Magneto.UI.Windows
{
	internal class DockableWindowStateVersionConverter : IFactory<DefaultMagnetoTabbedContainerViewModelStateV1, Task<DefaultMagnetoTabbedContainerViewModelStateV2>>
	{
		private readonly IDockingAreaStateVersionConverter _areaStateVersionConverter;

		public DockableWindowStateVersionConverter(IDockingAreaStateVersionConverter areaStateVersionConverter)
		{
			Guard.ArgumentIsNotNull<IDockingAreaStateVersionConverter>(areaStateVersionConverter, "areaStateVersionConverter", null);
			_areaStateVersionConverter = areaStateVersionConverter;
		}

		public Task<DefaultMagnetoTabbedContainerViewModelStateV2> Create(DefaultMagnetoTabbedContainerViewModelStateV1 param)
		{
			// For example, a V1 state holding docking area state S returns a V2 state holding
			// Convert(S).
			return ThreadingExtensions.FromValue<DefaultMagnetoTabbedContainerViewModelStateV2>(new DefaultMagnetoTabbedContainerViewModelStateV2(_areaStateVersionConverter.Convert(param.DockingAreaState)));
		}
	}
}
