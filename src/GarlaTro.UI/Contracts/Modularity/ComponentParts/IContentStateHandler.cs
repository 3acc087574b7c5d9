/*
 * Reads and writes a content object's state as StateData asynchronously; the content is typed only
 * as object.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using System;
  using System.Threading.Tasks;
  using GarlaTro.UI.Contracts.StateSerialization;

  public interface IContentStateHandler
  {
    Task<StateData> GetStateAsync(Object content);

    Task SetStateAsync(Object content, StateData state);
  }
}
