/*
 * Visitor pair over UI factory close-result prerequisites, which come in two generic shapes, with
 * and without a parameter type. A visitor implements one Visit overload per shape, and each
 * overload needs a reference-type controller implementing IController and a reference-type result.
 */
using BrariVan.Shell.Contracts.Modularity.Controllers;

namespace GarlaTro.UI.Contracts.Prerequisites
{
    public interface IUiFactoryCloseResultPrerequisite
    {
        void Accept(IUiFactoryCloseResultPrerequisiteVisitor prerequisiteVisitor);
    }

    public interface IUiFactoryCloseResultPrerequisiteVisitor
    {
        void Visit<TController, TResult>(UiFactoryCloseResultPrerequisite<TController, TResult> uiFactoryCloseResultPrerequisite) where TController : class, BrariVan.Shell.Contracts.Modularity.Controllers.IController where TResult : class;

        void Visit<TController, TResult, TParam>(UiFactoryCloseResultPrerequisite<TController, TResult, TParam> uiFactoryCloseResultPrerequisite)
            where TController : class, BrariVan.Shell.Contracts.Modularity.Controllers.IController
            where TResult : class;
    }
}
