/*
 * Close-result prerequisite for a factory without a parameter. It is typed for IUiFactory<TResult>
 * but built from, and keeps, the prerequisite for IUiFactory<TController>. The base stores the
 * same object so metadata visitors reach it. Accept passes TController and TResult to the
 * visitor's generic Visit.
 */
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.UI.Contracts.Prerequisites
{
    public class UiFactoryCloseResultPrerequisite<TController, TResult> :
        UiFactoryCloseResultPrerequisite<IUiFactory<TResult>>, IUiFactoryCloseResultPrerequisite
        where TController : class, IController
        where TResult : class
    {
        private readonly Prerequisite<IUiFactory<TController>> _prerequisite;

        public UiFactoryCloseResultPrerequisite(Prerequisite<IUiFactory<TController>> prerequisite) : base(prerequisite)
        {
            _prerequisite = prerequisite;
        }

        public Prerequisite<IUiFactory<TController>> Prerequisite
        {
            get { return _prerequisite; }
        }

        public void Accept(IUiFactoryCloseResultPrerequisiteVisitor prerequisiteVisitor)
        {
            prerequisiteVisitor.Visit<TController, TResult>(this);
        }
    }
}
