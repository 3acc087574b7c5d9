/*
 * Serializable description of a module: name, type name, dependency names, initialization mode,
 * reference and state. Every property except DependsOn has a public setter.
 */
namespace BrariVan.Shell.Contracts.Modularity {

  using System;
  using System.Collections.ObjectModel;

  [Serializable]
  public class ModuleInfo {

    /// <summary>
    /// Two nulls resolve to the two-string constructor, not the params form, so DependsOn starts
    /// empty instead of failing the null guard.
    /// </summary>
    public ModuleInfo() : this(null, null) {
    }

    public ModuleInfo(string name, string type, params string[] dependsOn) {
      Common.Guard.ArgumentIsNotNull(dependsOn, nameof(dependsOn));

      ModuleName = name;
      ModuleType = type;
      DependsOn  = new Collection<string>();
      // The names are copied into a new collection, so later changes to the caller's array are not
      // reflected.
      foreach (var dependency in dependsOn) { DependsOn.Add(dependency); }
    }

    public ModuleInfo(string name, string type) : this(name, type, new string[0]) {
    }

    public string ModuleName { get; set; }

    public string ModuleType { get; set; }

    public Collection<string> DependsOn { get; private set; }

    public InitializationMode InitializationMode { get; set; }

    public string Ref { get; set; }

    public ModuleState State { get; set; }

  }

}
