/*
 * Maps the Parameters value of a user action to a handler that produces log requests for sending.
 * WindowEvents and WindowsEvents both trigger an export of environment events, and LayoutsArchive
 * needs no preparation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.UserActionsService;
using BrariVan.Toolbar.Foundation.Model.EnvironmentEvents;
using BrariVan.Toolbar.Foundation.Model.LogShipping;
using Enumerable = System.Linq.Enumerable;

// ReSharper disable ConvertToLocalFunction

namespace BrariVan.Toolbar.Model.UserActions
{
  public class CustomSendLogsActionsHandler: ICustomSendLogsActionsHandler
  {
    /// <summary>
    /// Keys are matched against Parameters with the default string comparer, so the match is exact
    /// and case-sensitive.
    /// </summary>
    private readonly Dictionary<string, Func<IUserActionDto, Task<IEnumerable<LogRequest>>>> _customSendLogsActions = new Dictionary<string, Func<IUserActionDto, Task<IEnumerable<LogRequest>>>>();
    private readonly IEnvironmentEventsExporter _environmentEventsExporter;

    /// <summary>
    /// Builds a new list of the registered keys on each access.
    /// </summary>
    public List<string> CustomSendLogsActions => Enumerable.ToList(_customSendLogsActions.Keys);

    public CustomSendLogsActionsHandler(IEnvironmentEventsExporter environmentEventsExporter)
    {
      _environmentEventsExporter = environmentEventsExporter;
      _customSendLogsActions["WindowEvents"] = HandleEnvironmentsEventsRequest;
      _customSendLogsActions["WindowsEvents"] = HandleEnvironmentsEventsRequest;
      _customSendLogsActions["LayoutsArchive"] = HandleLayoutsArchiveRequest;
    }
    
    public async Task<IEnumerable<LogRequest>> HandleCustomLogsRequest(IUserActionDto userActionDto)
    {
      // An unknown parameter yields null rather than an empty sequence.
      return _customSendLogsActions.TryGetValue(userActionDto.Parameters, out var handler)
        ? await handler.Invoke(userActionDto)
        : null;
    }
    
    private async Task<IEnumerable<LogRequest>> 
      HandleEnvironmentsEventsRequest(IUserActionDto userActionDto)
    {
      // The last seven days of events are exported before the request is returned, so the shipped
      // log part contains them.
      await _environmentEventsExporter.ExportEnvironmentEvents(DateTime.Now.AddDays(-7), DateTime.Now);
      return new[] { LogRequestHelper.GetToolbarLogRequest(ToolbarLogParts.WindowsEvents) };
    }
    
    private Task<IEnumerable<LogRequest>> 
      HandleLayoutsArchiveRequest(IUserActionDto userActionDto)
    {
      var request = new[] { LogRequestHelper.GetToolbarLogRequest(ToolbarLogParts.LayoutsArchive)};
      return Task.FromResult((IEnumerable<LogRequest>)request);
    }
  }
}
