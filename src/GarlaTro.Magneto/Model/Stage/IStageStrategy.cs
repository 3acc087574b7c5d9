/*
 * Compares two stage descriptors and returns an int that orders them.
 */
namespace GarlaTro.Magneto.Model.Stage
{
    interface IStageStrategy
    {
        int Compare(IStageDescriptor left, IStageDescriptor right);
    }
}
