/*
 * Holds one layout entry: a fixed key and name, plus a current flag and counts of running and
 * total views that callers can change after construction.
 */
using BrariVan.Shell.Contracts.Modularity;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage;

public class LayoutStreamItem
{
    public LayoutStreamItem(UiKey id, string name, int viewsCountRunning, int viewsCountTotal)
    {
        Id = id;
        Name = name;
        ViewsCountRunning = viewsCountRunning;
        ViewsCountTotal = viewsCountTotal;
    }

    public UiKey Id { get; }
    public string Name { get; }
    public bool IsCurrent { get; set; }
    public int ViewsCountRunning { get; set; }
    public int ViewsCountTotal { get; set; }
}
