/*
 * Evaluates a boolean tree of prerequisites, built from And, Or, Not, True and leaf prerequisites,
 * in three forms: synchronously, as a Task<bool>, or as an IObservable<bool>. Each public method
 * builds a fresh private visitor that works as a postfix stack machine. A leaf pushes the value
 * the caller's function returns for it, an operator's VisitLeave pops its operands and pushes the
 * combined value, and after Accept the one remaining item is the answer. The task form builds its
 * continuations through a single TaskFactory holding the scheduler and cancellation token given at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using GarlaTro.Contracts.Prerequisites;
using BrariVan.Common;
using BrariVan.Common.Extensions;

namespace GarlaTro.Core.Prerequisites
{
    public sealed class PrerequisiteExpressionEvaluator : IPrerequisiteExpressionEvaluator
    {
        private readonly TaskFactory _factory;

        public PrerequisiteExpressionEvaluator(TaskScheduler scheduler, CancellationToken cancellationToken)
        {
            Guard.ArgumentIsNotNull(scheduler, "scheduler");

            // ExecuteSynchronously and the scheduler become the defaults for every continuation
            // built through this factory, and the token is passed to each one, so cancelling it
            // cancels pending And and Or steps.
            _factory = new TaskFactory(cancellationToken, TaskCreationOptions.None, TaskContinuationOptions.ExecuteSynchronously, scheduler);
        }

        public Task<bool> EvaluateAsync(BasePrerequisiteExpression expression, Func<BasePrerequisite, Task<bool>> prerequisteFunc)
        {
            Guard.ArgumentIsNotNull(prerequisteFunc, "prerequisteFunc");
            Guard.ArgumentIsNotNull(expression, "expression");

            var evaluator = new Evaluator(_factory, prerequisteFunc);
            return evaluator.EvaluateAsync(expression);
        }

        public IObservable<bool> ObservableEvaluate(BasePrerequisiteExpression expression, Func<BasePrerequisite, IObservable<bool>> prerequisteFunc)
        {
            Guard.ArgumentIsNotNull(prerequisteFunc, "prerequisteFunc");
            Guard.ArgumentIsNotNull(expression, "expression");

            var evaluator = new ObservableEvaluator(prerequisteFunc);

            return evaluator.Evaluate(expression);
        }

        public bool Evaluate(BasePrerequisiteExpression expression, Func<BasePrerequisite, bool> prerequisteFunc)
        {
            Guard.ArgumentIsNotNull(prerequisteFunc, "prerequisteFunc");
            Guard.ArgumentIsNotNull(expression, "expression");

            var evaluator = new SyncEvaluator(prerequisteFunc);
            return evaluator.Evaluate(expression);
        }

        private sealed class Evaluator : BasePrerequisiteExpressionVisitor
        {
            private readonly TaskFactory _factory;
            private readonly Func<BasePrerequisite, Task<bool>> _prerequisteFunc;
            /// <summary>
            /// Holds one task per operand not yet consumed; after a well-formed expression exactly
            /// one task remains.
            /// </summary>
            private readonly Stack<Task<bool>> _stack = new Stack<Task<bool>>();

            public Evaluator(TaskFactory factory, Func<BasePrerequisite, Task<bool>> prerequisteFunc)
            {
                _factory = factory;
                _prerequisteFunc = prerequisteFunc;
            }

            public Task<bool> EvaluateAsync(BasePrerequisiteExpression expression)
            {
                expression.Accept(this);
                // Returns the root task, which may still be running; nothing here waits for it.
                return _stack.Pop();
            }

            public override void VisitLeave(AndPrerequisiteExpression prerequisite)
            {
                // Operands come off in reverse: the right operand was pushed last, so it pops
                // first.
                var second = _stack.Pop();
                var first = _stack.Pop();

                // Waits for both operand tasks even when one has already finished false. Reading
                // Result of a faulted operand throws inside the continuation, so the combined task
                // faults too.
                var result = _factory.ContinueWhenAll(new[] { second, first }, tasks => tasks[0].Result && tasks[1].Result);

                _stack.Push(result);
            }

            public override void VisitLeave(OrPrerequisiteExpression prerequisite)
            {
                var second = _stack.Pop();
                var first = _stack.Pop();

                var result = _factory.ContinueWhenAll(new[] { second, first }, tasks => tasks[0].Result || tasks[1].Result);

                _stack.Push(result);
            }

            public override void VisitLeave(NotPrerequisiteExpression prerequisite)
            {
                var task = _stack.Pop();
                // Negates the operand once it completes, passing the shared factory to the
                // continuation helper.
                _stack.Push(task.ContinueWith<bool, bool>(p => !p.Result, _factory));
            }

            public override void Visit(TruePrerequisite prerequisite)
            {
                _stack.Push(ThreadingExtensions.TrueTask);
            }

            public override void Visit(BasePrerequisite prerequisite)
            {
                // Each leaf calls the caller's function at once while the tree is walked, so every
                // leaf's task is requested before any operator combines them.
                var prerequisiteResult = _prerequisteFunc(prerequisite);
                _stack.Push(prerequisiteResult);
            }
        }

        private sealed class SyncEvaluator : BasePrerequisiteExpressionVisitor
        {
            private readonly Func<BasePrerequisite, bool> _prerequisteFunc;
            private readonly Stack<bool> _stack = new Stack<bool>();

            public SyncEvaluator(Func<BasePrerequisite, bool> prerequisteFunc)
            {
                _prerequisteFunc = prerequisteFunc;
            }

            public bool Evaluate(BasePrerequisiteExpression expression)
            {
                expression.Accept(this);
                return _stack.Pop();
            }

            /// <summary>
            /// Example: for And(A, Not(B)) with A true and B true, the stack goes [true], [true,
            /// true], [true, false]; this step then pops false and true and pushes false.
            /// </summary>
            public override void VisitLeave(AndPrerequisiteExpression prerequisite)
            {
                var second = _stack.Pop();
                var first = _stack.Pop();

                // Using & instead of && changes nothing here, since both operands were already
                // computed during the walk.
                _stack.Push(first & second);
            }

            public override void VisitLeave(OrPrerequisiteExpression prerequisite)
            {
                var second = _stack.Pop();
                var first = _stack.Pop();

                _stack.Push(first | second);
            }

            public override void VisitLeave(NotPrerequisiteExpression prerequisite)
            {
                var operand = _stack.Pop();
                _stack.Push(!operand);
            }

            public override void Visit(TruePrerequisite prerequisite)
            {
                _stack.Push(true);
            }

            public override void Visit(BasePrerequisite prerequisite)
            {
                var prerequisiteResult = _prerequisteFunc(prerequisite);
                _stack.Push(prerequisiteResult);
            }
        }

        private sealed class ObservableEvaluator : BasePrerequisiteExpressionVisitor
        {
            private readonly Func<BasePrerequisite, IObservable<bool>> _prerequisteFunc;
            private readonly Stack<IObservable<bool>> _stack = new Stack<IObservable<bool>>();

            public ObservableEvaluator(Func<BasePrerequisite, IObservable<bool>> prerequisteFunc)
            {
                _prerequisteFunc = prerequisteFunc;
            }

            public IObservable<bool> Evaluate(BasePrerequisiteExpression expression)
            {
                expression.Accept(this);

                return _stack.Pop();
            }

            public override void VisitLeave(AndPrerequisiteExpression prerequisite)
            {
                var second = _stack.Pop();
                var first = _stack.Pop();


                // CombineLatest emits only after both sources have produced a value, then again
                // whenever either one produces a value, so the result follows changes in any leaf.
                // The lambda's first parameter receives the value from first.
                var result = first.CombineLatest(second, (right, left) => right & left);

                _stack.Push(result);
            }

            public override void VisitLeave(OrPrerequisiteExpression prerequisite)
            {
                var second = _stack.Pop();
                var first = _stack.Pop();

                var result = first.CombineLatest(second, (right, left) => right | left);

                _stack.Push(result);
            }

            public override void VisitLeave(NotPrerequisiteExpression prerequisite)
            {
                // Select maps each value the operand emits to its negation, keeping the operand's
                // timing.
                _stack.Push(_stack.Pop().Select(x => !x));
            }

            public override void Visit(TruePrerequisite prerequisite)
            {
                // Return(true) emits once and completes; CombineLatest keeps using that last value
                // against later values from the other side.
                _stack.Push(Observable.Return(true));
            }

            public override void Visit(BasePrerequisite prerequisite)
            {
                _stack.Push(_prerequisteFunc(prerequisite));
            }
        }
    }
}
