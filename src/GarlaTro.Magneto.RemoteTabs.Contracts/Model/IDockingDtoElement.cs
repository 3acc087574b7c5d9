/*
 * Entry point for visiting a docking DTO tree with IDockingDtoElementVisitor.
 */
namespace GarlaTro.Magneto.RemoteTabs.Contracts.Model
{
    public interface IDockingDtoElement
    {
        void Accept(IDockingDtoElementVisitor dtoVisitor);
    }
}
