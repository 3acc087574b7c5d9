/*
 * Saves an installed theme and loads the stored one as an observable, gated by an enabled flag.
 */
namespace BrariVan.Shell.Contracts {
  using System;
  using BrariVan.Controls.ThemeSupport;

  public interface IThemeStorage {
    bool Enabled { get; }

    void Save(InstalledTheme theme);

    IObservable<InstalledTheme> Load();
  }
}
