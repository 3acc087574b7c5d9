/*
 * Non-generic prerequisite that resolves an IUiComponent by UiKey. Its ProviderKey is the same
 * instance as UiComponentPrerequisite<object>.ProviderKey, so this form and every generic form
 * convert to one provider key.
 */
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.UI.Contracts.Prerequisites
{
    public sealed class UiComponentPrerequisite : KeyedPrerequisite<UiKey, IUiComponent>
    {
        public UiComponentPrerequisite(UiKey componentKey)
            : base(componentKey)
        {
        }

        public static readonly UiComponentPrerequisite<object> ProviderKey = UiComponentPrerequisite<object>.ProviderKey;

        protected override BasePrerequisite ConvertToProviderKey()
        {
            return UiComponentPrerequisite<object>.ProviderKey;
        }
    }
}
