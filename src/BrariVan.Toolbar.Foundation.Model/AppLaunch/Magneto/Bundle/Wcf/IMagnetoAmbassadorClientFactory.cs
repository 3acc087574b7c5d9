/*
 * Creates an ambassador client for one bundle instance from that instance's id and name.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle.Wcf
{
    internal interface IMagnetoAmbassadorClientFactory
    {
        IMagnetoAmbassadorClient Create(string bundleInstanceId, string bundleName);
    }
}
