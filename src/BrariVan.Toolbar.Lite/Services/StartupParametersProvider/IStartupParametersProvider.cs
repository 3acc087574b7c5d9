/*
 * Pairs a ReadStartupParameters call with a StartupParameters property of type IStartupParameters.
 */
using BrariVan.Toolbar.Lite.Model.Configuration;

namespace BrariVan.Toolbar.Lite.Services.StartupParametersProvider
{
    public  interface IStartupParametersProvider
    {
        IStartupParameters StartupParameters { get; }

        void ReadStartupParameters();
    }
}
