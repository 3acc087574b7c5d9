/*
 * Produces a GenerateTitleResult title for a window component holding several components.
 */
namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
    internal interface IMultiComponentTitleProvider
    {
        GenerateTitleResult GenerateTitle(IMagnetoWindowComponent forComponent);
    }
}
