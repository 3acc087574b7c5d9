/*
 * Holds a settable command of the same type that command controllers expose.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using BrariVan.Common.Commands;

  public interface ICommandComponentPart
  {
    IExecuteNotifyCommand Command { get; set; }
  }
}
