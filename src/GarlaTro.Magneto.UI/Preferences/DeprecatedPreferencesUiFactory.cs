/*
 * Registered under an empty key, this factory exists only to refuse: every request to create a
 * controller through it gives back an InvalidOperationException, via FromException, telling
 * callers to resolve a preference-specific factory by its key.
 */
using System;
using BrariVan.Common.Extensions;
using GarlaTro.UI.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using System.Threading.Tasks;

namespace GarlaTro.Magneto.UI.Preferences
{
    internal sealed class DeprecatedPreferencesUiFactory : BaseUiFactory
    {
        public DeprecatedPreferencesUiFactory() : base(UiKey.Empty) {}

        protected override Task<IController> CreateComponentAsync(IUiFactoryComponentContext context)
        {
            return new InvalidOperationException(Message).FromException<IController>();
        }

        private const string Message = "This is obsolete. You should use specific preferences UiKey to resolve appropriate UiFactory.";
    }
}
