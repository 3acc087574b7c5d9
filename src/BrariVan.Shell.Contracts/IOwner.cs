/*
 * Wraps the WPF Window that acts as an owner.
 */
using System.Windows;

namespace BrariVan.Shell.Contracts
{
    public interface IOwner
    {
        Window Window { get; }
    }
}
