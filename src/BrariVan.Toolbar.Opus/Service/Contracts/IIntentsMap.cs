/*
 * Lists the configured intent actions and finds one by its application reference and action
 * reference.
 */
using System.Collections.Generic;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Toolbar.Opus.Service.Contracts
{
  public interface IIntentsMap
  {
    IEnumerable<IAction> Actions { get; }

    IAction MapAction(IApplicationReference applicationReference, IActionReference actionReference);
  }
}
