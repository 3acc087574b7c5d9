/*
 * Reads and writes a saved layout string through observables, gated by enabled and availability
 * flags.
 */
namespace BrariVan.Shell.Contracts {
  using System;
  using BrariVan.Common;

  public interface ILayoutStorage {
    bool Enabled { get; }

    IAvailability Availability { get; }

    IObservable<string> Read();

    IObservable<bool> Write(string layout);
  }
}
