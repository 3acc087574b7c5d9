/*
 * Evaluates a prerequisite expression in synchronous, Task-based or observable form. In each form,
 * the caller supplies the function that evaluates a single prerequisite in the matching shape.
 */
using System;
using System.Threading.Tasks;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Core.Prerequisites
{
    public interface IPrerequisiteExpressionEvaluator
    {
        Task<bool> EvaluateAsync(BasePrerequisiteExpression expression, Func<BasePrerequisite, Task<bool>> prerequisteFunc);

        IObservable<bool> ObservableEvaluate(BasePrerequisiteExpression expression, Func<BasePrerequisite, IObservable<bool>> prerequisteFunc);

        bool Evaluate(BasePrerequisiteExpression expression, Func<BasePrerequisite, bool> prerequisteFunc);
    }
}
