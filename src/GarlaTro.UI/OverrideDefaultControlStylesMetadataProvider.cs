/*
 * Supplies a single prerequisite-provider metadata item that creates an
 * OverrideStandardControlStyles instance from the UI task factory and the resources holder, and
 * registers it as an IThemeLoadHandler under the theme-handler key.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using GarlaTro.UI.Contracts;
using GarlaTro.UI.Contracts.Themes;
using GarlaTro.UI.Themes;

using BrariVan.Shell.Contracts;

using GarlaTro.Contracts;
using GarlaTro.Contracts.Builders;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.UI
{
    sealed class OverrideDefaultControlStylesMetadataProvider : IMetadataProvider
    {
        public IEnumerable<BaseMetadata> GetMetadata()
        {
            // GetMetadata is an iterator, so a new metadata object is built on every enumeration;
            // the anonymous context object resolves both dependencies from the prerequisite
            // repository before WithInstance uses them.
            yield return new PrerequisiteProviderBuilder().WithContext( ( IPrerequisiteCallbackContext repository )
                                                                 => new
                                                                 {
                                                                     TaskFactory = repository.Get<TaskFactory>( WellKnownUiPrerequisites.UiTaskFactory ),
                                                                     ResourceHolder = repository.Get<IResourcesHolder>()
                                                                 } )
                                                  .WithInstance( context => new OverrideStandardControlStyles( context.ResourceHolder, context.TaskFactory ) )
                                                  .Handles<IThemeLoadHandler>( WellKnownUiPrerequisites.ThemeHandler )
                                                  .Build();
        }
    }
}
