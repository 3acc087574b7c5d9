/*
 * Translates between application names and application references in both directions.
 */
using BrariVan.Synapse.Model.References;

namespace BrariVan.Toolbar.Opus.Service.Contracts
{
  public interface IApplicationMap
  {
    IApplicationReference MapName(string applicationName);

    string MapName(IApplicationReference reference);
  }
}
