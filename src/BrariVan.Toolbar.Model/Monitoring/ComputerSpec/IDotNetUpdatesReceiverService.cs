/*
 * Contract returning .NET update records, either all of them or a narrower selection.
 */
using System.Collections.Generic;

namespace BrariVan.Toolbar.Model.Monitoring.ComputerSpec;

public interface IDotNetUpdatesReceiverService
{
	IEnumerable< DotNetUpdateInformation > GetUpdates();
	IEnumerable< DotNetUpdateInformation > GetInterestingUpdates();
}
