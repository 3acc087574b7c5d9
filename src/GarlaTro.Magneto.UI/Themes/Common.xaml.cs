/*
 * Partial class paired with the Common theme markup; its constructor does no work.
 */
namespace GarlaTro.Magneto.UI.Themes;

partial class Common {
    public Common() {
    }
}
