/*
 * Declares a factory that turns app details into a modifiable toolbar app.
 */
using BrariVan.Toolbar.Applications.Contracts.MyApps;

namespace BrariVan.Toolbar.Foundation.Model.MyApps;

public interface IToolbarAppFactory
{
    IModifiableToolbarApp Create(IAppDetails appDetails);       
}
