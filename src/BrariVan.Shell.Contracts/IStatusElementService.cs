/*
 * Accepts status element view models for registration.
 */
namespace BrariVan.Shell.Contracts
{
    public interface IStatusElementService
    {
        void Register(IStatusElementViewModel element);
    }
}
