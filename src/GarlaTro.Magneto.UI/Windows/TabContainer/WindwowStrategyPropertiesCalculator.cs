/*
 * Copies a single tab's modal flag, owner option, placement and family key into the container's
 * window strategy part, gated by a latch. Updates for several tabs are ignored. The copy runs
 * synchronously through ExecuteIfNotStale with the update's version, and a completed task is
 * returned.
 */
using System;
using System.Threading.Tasks;

using BrariVan.Common.Extensions;
using BrariVan.Common.Threading;
using BrariVan.Shell.Contracts;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts;
using GarlaTro.UI.Contracts.Constants;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
	#region Class: WindwowStrategyPropertiesCalculator

	internal class WindwowStrategyPropertiesCalculator : IComponentCountObserver, IDisposable
	{
		private readonly Latch _entranceLath = new Latch();

		public Task OnSingleComponent(OwnerTabContainerComponentContext containerComponentContext, int version, IMagnetoTabComponent singleComponent)
		{
			// Once the latch has been entered, later single-tab updates return at once and change
			// nothing.
			if (!_entranceLath.TryEnter())
			{
				return ThreadingExtensions.TrueTask;
			}

			// The family key is read from the tab's metadata, with the tab itself passed in.
			UiKey familyKey = singleComponent.Metadata.GetFamilyKey(singleComponent);
			return UpdateStrategySettings(containerComponentContext, version, singleComponent.IsModal, singleComponent.Owner,
				singleComponent.Placement, familyKey);
		}

		public Task OnMultipleComponents(OwnerTabContainerComponentContext containerComponentContext, int version, IMagnetoTabComponent[] components)
		{
			return ThreadingExtensions.TrueTask;
		}

		public void Dispose()
		{
		}

		private Task UpdateStrategySettings(OwnerTabContainerComponentContext containerComponentContext, int version, bool isModal,
			WindowOwnerOption ownerSpecification, WindowPlacement? windowPlacement, UiKey familyKey)
		{
			// Unlike the UI variants used elsewhere, this is a synchronous call. The returned task
			// is already complete whether or not the version was stale.
			containerComponentContext.ExecuteIfNotStale(c =>
			{
				c.WindowStrategyControllerPart.IsModal = isModal;
				c.WindowStrategyControllerPart.OwnerSpecification = ownerSpecification;
				c.WindowStrategyControllerPart.WindowPlacement = windowPlacement;
				c.WindowStrategyControllerPart.FamilyKey = familyKey;
			}, version);
			return ThreadingExtensions.TrueTask;
		}
	}

	#endregion
}
