/*
 * Converts between tabbed container view model state and composite layout containers. Writing
 * serializes the state through the state handler and pairs the StateData with the component keys.
 * Reading deserializes the original layout, keeps only its screen parts holder and rebuilds the
 * state around the container's key list. The V2 container also carries an old-to-new key map; a
 * visitor applies it to each tab's AreaId before the state is rebuilt. Every continuation runs on
 * the scheduler given to the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using GarlaTro.UI.Contracts.StateSerialization;
using GarlaTro.UI.Contracts.Windows;
using Xceed.Wpf.AvalonDock.Docking.Contracts;

namespace GarlaTro.Magneto.UI.Windows
{
	internal sealed class DefaultMagnetoTabbedContainerViewModelStateToContainerConverter : IFactory<DefaultMagnetoTabbedContainerViewModelStateV2, Task<CompositeContentLayoutContainer>>, IFactory<CompositeContentLayoutContainer, Task<DefaultMagnetoTabbedContainerViewModelStateV2>>, IFactory<CompositeContentLayoutContainerV2, Task<DefaultMagnetoTabbedContainerViewModelStateV2>>
	{
		private readonly IStateHandler<DefaultMagnetoTabbedContainerViewModelStateV2> _viewModelStateHandler;

		private readonly TaskScheduler _scheduler;

		public DefaultMagnetoTabbedContainerViewModelStateToContainerConverter(IStateHandler<DefaultMagnetoTabbedContainerViewModelStateV2> viewModelStateHandler, TaskScheduler scheduler)
		{
			_viewModelStateHandler = viewModelStateHandler;
			_scheduler = scheduler;
		}

		public Task<CompositeContentLayoutContainer> Create(DefaultMagnetoTabbedContainerViewModelStateV2 param)
		{
			// The written StateData is paired with the docking area's SerializeComponentKeys.
			return _viewModelStateHandler.WriteAsync(param).ContinueSynchronouslyWith((Task<StateData> stateDataTask) => new CompositeContentLayoutContainer(stateDataTask.Result, param.DockingAreaState.SerializeComponentKeys), _scheduler);
		}

		public Task<DefaultMagnetoTabbedContainerViewModelStateV2> Create(CompositeContentLayoutContainer param)
		{
			// The key list stored in the layout is dropped and replaced by the container's
			// ContainedComponentKeys.
			return _viewModelStateHandler.ReadAsync(param.OriginalLayout).ContinueSynchronouslyWith((Task<DefaultMagnetoTabbedContainerViewModelStateV2> layoutTask) => CloneWithNewKeys(layoutTask.Result.DockingAreaState.ScreenPartsHolder, param.ContainedComponentKeys), _scheduler);
		}

		public Task<DefaultMagnetoTabbedContainerViewModelStateV2> Create(CompositeContentLayoutContainerV2 param)
		{
			return _viewModelStateHandler.ReadAsync(param.OriginalLayout).ContinueSynchronouslyWith((Task<DefaultMagnetoTabbedContainerViewModelStateV2> layoutTask) =>
			{
				DockableDto screenPartsHolder = layoutTask.Result.DockingAreaState.ScreenPartsHolder;
				Dictionary<UiKey, UiKey> dictionary = new Dictionary<UiKey, UiKey>();
				// The map is copied into a Dictionary; Add throws if two entries share an old key.
				foreach (KeyValuePair<UiKey, UiKey> updatedContainedComponentKey in param.UpdatedContainedComponentKeys)
				{
					dictionary.Add(updatedContainedComponentKey.Key, updatedContainedComponentKey.Value);
				}
				// The visitor changes the tab DTOs in place inside the holder just read, before it
				// goes into the new state.
				screenPartsHolder.Accept(new AreaIdUpdateVisitor(dictionary));
				// For example, with the map {A→B}, a tab with AreaId A becomes B, a tab with C
				// keeps C, and the new key list is [B] alone.
				return CloneWithNewKeys(screenPartsHolder, dictionary.Values.ToArray());
			}, _scheduler);
		}

		private DefaultMagnetoTabbedContainerViewModelStateV2 CloneWithNewKeys(DockableDto target, UiKey[] newKeys)
		{
			return new DefaultMagnetoTabbedContainerViewModelStateV2(new DockingAreaStateV2(target, newKeys));
		}

		private class AreaIdUpdateVisitor : TabDtoVisitor
		{
			private readonly Dictionary<UiKey, UiKey> _updateMap;

			public AreaIdUpdateVisitor(Dictionary<UiKey, UiKey> updateMap)
			{
				_updateMap = updateMap;
			}

			public override void Visit(TabDto tabDto)
			{
				UiKey newAreaId;
				// Tabs whose AreaId has no entry in the map keep their current AreaId.
				if (_updateMap.TryGetValue(tabDto.AreaId, out newAreaId))
				{
					tabDto.AreaId = newAreaId;
				}
			}
		}
	}
}
