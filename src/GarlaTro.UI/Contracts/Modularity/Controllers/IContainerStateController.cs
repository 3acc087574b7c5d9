namespace GarlaTro.UI.Contracts.Modularity.Controllers
{
  using System;

  /// <summary>
  /// A container controller indicats whether or not the container contains exactly one item.
  /// </summary>
  public interface IContainerStateController : BrariVan.Shell.Contracts.Modularity.Controllers.IController
  {
    /// <summary>
    /// True when the container holds exactly one item.
    /// </summary>
    bool IsSingleComponent { get; set; }

    event EventHandler IsSingleComponentChanged;
  }
}
