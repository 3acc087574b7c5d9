/*
 * Holds the raw JSON text of a prerequisite the converter could not map. It implements both
 * interfaces so it can sit in the prerequisites list beside typed entries.
 */
using System.Diagnostics.CodeAnalysis;

using BrariVan.Toolbar.DataAccess.MyAppsService;

namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    [SuppressMessage("ReSharper", "ClassNeverInstantiated.Global")]
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
    public class UnknownPrerequisiteDto : IUnknownPrerequisiteDto, ISystemRequirementPrerequisiteDto
    {
        public UnknownPrerequisiteDto(string content)
        {
            Content = content;
        }

        public string Content { get; }
    }
}
