/*
 * A ribbon controller exposing a single read-only WPF command.
 */
using System.Windows.Input;

namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  public interface IRibbonController
  {
    ICommand NewApplicationsCommand { get; }
  }
}
