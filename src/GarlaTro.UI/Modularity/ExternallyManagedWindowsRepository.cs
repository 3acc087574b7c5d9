/*
 * Keeps a lock-guarded set of IWindow instances, so callers on different threads can add, remove
 * and query membership without racing on the HashSet.
 */
using System.Collections.Generic;
using GarlaTro.UI.Contracts.Modularity;
using GarlaTro.UI.Windows;

namespace GarlaTro.UI.Modularity
{
    public class ExternallyManagedWindowsRepository : IExternallyManagedWindowsRepository
    {
        /// <summary>
        /// Set semantics: adding a window twice keeps one entry, and removing an absent window does
        /// nothing.
        /// </summary>
        private readonly HashSet<IWindow> _repository = new HashSet<IWindow>( );
        /// <summary>
        /// Every member locks this one private object.
        /// </summary>
        private readonly object _repositoryAccess = new object( );

        public bool Contains( IWindow window )
        {
            lock( _repositoryAccess )
            {
                return _repository.Contains( window );
            }
        }

        public void Add( IWindow window )
        {
            lock( _repositoryAccess )
            {
                _repository.Add( window );
            }
        }

        public void Remove( IWindow window )
        {
            lock( _repositoryAccess )
            {
                _repository.Remove( window );
            }
        }
    }
}
