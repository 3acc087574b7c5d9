/*
 * Describes one intent action: the application and action it targets, the text shown for it, and
 * its message mappings, one of which MapMessage looks up by message reference.
 */
using System.Collections.Generic;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Toolbar.Opus.Service.Contracts
{
  public interface IAction
  {
    IActionReference ActionReference { get; }
    IApplicationReference ApplicationReference { get; }
    string Description { get; }
    IEnumerable<IMessage> Messages { get; }
    IMessage MapMessage(IMessageReference messageReference);
  }
}
