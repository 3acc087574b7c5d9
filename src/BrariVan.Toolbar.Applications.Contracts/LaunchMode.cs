/*
 * Single or multiple instances; SingleInstance, declared first, is the default value 0.
 */
namespace BrariVan.Toolbar.Applications.Contracts
{
    public enum LaunchMode
    {
		SingleInstance,
		MultiInstance
    }
}
