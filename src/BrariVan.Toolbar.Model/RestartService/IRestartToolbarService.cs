/*
 * Contract for restarting the toolbar for a given shutdown reason, optionally into a new folder or
 * a target version. Callers may choose the shutdown method and pass a confirmation callback and a
 * function that rewrites the restart's argument list.
 */
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.UserSettings;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Model.RestartService
{
	public interface IRestartToolbarService
	{
		Task RestartAsync(ShutdownReason reason, bool useNewFolder, string targetVersion = null, ShutdownMethod shutdownMethod = ShutdownMethod.IfPossibleWithoutUIInteraction, Action< bool > shutdownConfirmedAction = null, Func< List< string >, List< string > > argumentsModificator = null);
	}
}
