/*
 * Maps one message's fields to setters, and ContainsIntentKeys lets a caller check that the
 * intent's keys fit this message before building it.
 */
using System.Collections.Generic;
using BrariVan.Synapse.Model.References;
using BrariVan.Toolbar.Opus.Service.Contracts.Setters;

namespace BrariVan.Toolbar.Opus.Service.Contracts
{
  public interface IMessage
  {
    IMessageReference MessageReference { get; }

    IEnumerable<ISetter> Setters { get; }

    bool ContainsIntentKeys(IEnumerable<string> keys);

    ISetter MapField(string fieldName);
  }
}
