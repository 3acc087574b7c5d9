/*
 * Same shape as the two-type close-result prerequisite, for factories that take a TParam. It is
 * typed for IUiFactory<TResult, TParam> and wraps the prerequisite for IUiFactory<TController,
 * TParam>. That inner prerequisite goes to the base for metadata visiting and is exposed through
 * Prerequisite. Accept passes all three type arguments to the visitor's generic Visit.
 */
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.UI.Contracts.Prerequisites
{
    public class UiFactoryCloseResultPrerequisite<TController, TResult, TParam> :
        UiFactoryCloseResultPrerequisite<IUiFactory<TResult, TParam>>,
        IUiFactoryCloseResultPrerequisite
        where TController : class, IController
        where TResult : class
    {
        private readonly Prerequisite<IUiFactory<TController, TParam>> _prerequisite;

        public UiFactoryCloseResultPrerequisite(Prerequisite<IUiFactory<TController, TParam>> prerequisite)
            : base(prerequisite)
        {
            _prerequisite = prerequisite;
        }

        public Prerequisite<IUiFactory<TController, TParam>> Prerequisite
        {
            get { return _prerequisite; }
        }

        public void Accept(IUiFactoryCloseResultPrerequisiteVisitor prerequisiteVisitor)
        {
            prerequisiteVisitor.Visit<TController, TResult, TParam>(this);
        }
    }
}
