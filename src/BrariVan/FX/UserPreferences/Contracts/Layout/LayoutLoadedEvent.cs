/*
 * Marker event that carries no data, only its type.
 */
namespace BrariVan.FX.UserPreferences.Contracts.Layout
{
    public class LayoutLoadedEvent
    {
    }
}
