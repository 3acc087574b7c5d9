/*
 * Collects the keys and content sources of one component part and produces a
 * ComponentPartMetadata. The part key and region key are stored without checks. Content and
 * content view are optional prerequisites. CreateMetadata appends whichever are set to the
 * incoming collection and copies the whole collection into an array for the result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using GarlaTro.Contracts.Prerequisites;

namespace BrariVan.Shell.Contracts.Modularity.Builders
{
	internal sealed class ComponentPartBuilderImplementation : BaseBuilderImplementation
	{
		private UiKey _partKey;
		private UiKey _regionKey;
		/// <summary>
		/// Produces content from a controller and an object parameter. The view prerequisite's
		/// factory separately maps an object to a FrameworkElement.
		/// </summary>
		private Prerequisite<IFactory<IController, object, object>> _contentPrerequisite;
		private Prerequisite<IFactory<object, FrameworkElement>> _contentViewPrerequisite;

		internal void SetPartKey(UiKey partKey)
		{
			_partKey = partKey;
		}

		internal void SetRegionKey(UiKey regionKey)
		{
			_regionKey = regionKey;
		}

		internal void SetContent(Prerequisite<IFactory<IController, object, object>> prerequisite)
		{
			Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

			_contentPrerequisite = prerequisite;
		}

		internal void SetContentView(Prerequisite<IFactory<object, FrameworkElement>> prerequisite)
		{
			Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

			_contentViewPrerequisite = prerequisite;
		}

		protected override BaseUiMetadata CreateMetadata(ICollection<BaseComponentItemMetadata> metadata)
		{
			if (_contentPrerequisite != null)
			{
				metadata.Add(new ContentMetadata(_contentPrerequisite));
			}

			if (_contentViewPrerequisite != null)
			{
				metadata.Add(new ContentViewMetadata(_contentViewPrerequisite));
			}

			// ToArray snapshots the items at this point, including any the caller placed in the
			// collection beforehand. Later changes to the collection do not reach the returned
			// metadata.
			return new ComponentPartMetadata(_partKey, _regionKey, metadata.ToArray());
		}
	}
}
