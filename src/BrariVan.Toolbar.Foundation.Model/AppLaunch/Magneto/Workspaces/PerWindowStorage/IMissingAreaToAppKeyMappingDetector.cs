/*
 * Declares an event that hands subscribers a StorableWindowMappingsValidationResult, the same type
 * that IMappingsValidator.Validate returns.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
	using System;
	using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;

	public interface IMissingAreaToAppKeyMappingDetector
	{
		event Action<StorableWindowMappingsValidationResult> MissingAreaToAppKeyMappings;
	}
}
