/*
 * Internal copy of the two StageType members used by view models.
 */
namespace GarlaTro.Magneto.ViewModel;

enum StageType
{
    Indefinite,
    Finite
}
