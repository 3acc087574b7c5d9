/*
 * Extracts a member name from an expression tree, for use as a parameter name in exception
 * messages such as Guard's. The three public overloads only check their inputs for null, then hand
 * the expression to one shared walker. The walker strips lambda wrappers and conversion nodes
 * until it reaches a member access.
 */
using System;
using System.Linq.Expressions;
using BrariVan.Scaffolding.Properties;

namespace BrariVan.Common {
    public static class ExpressionExtensions {
        public static string GetParameterName(this Expression expression) {
            if (expression == null) {
                throw new ArgumentNullException("expression");
            }

            return GetParameterNameImpl(expression);
        }

        public static string GetParameterName<TTarget, TProperty>(this Expression<Func<TTarget, TProperty>> expression) {
            if (expression == null) {
                throw new ArgumentNullException("expression");
            }

            return GetParameterNameImpl(expression);
        }

        public static string GetParameterName<TProperty>(this Expression<Func<TProperty>> expression, Type targetType) {
            if (expression == null) {
                throw new ArgumentNullException("expression");
            }

            if (targetType == null) {
                throw new ArgumentNullException("targetType");
            }

            return GetParameterNameImpl(expression);
        }

        /// <summary>
        /// Loops instead of recursing: for () =&gt; (object)x.Count it moves from Lambda to Body,
        /// then from Convert to Operand, then returns "Count" at the MemberAccess. Any other node,
        /// such as a method call or a constant, breaks out to the exception.
        /// </summary>
        private static string GetParameterNameImpl(Expression expression) {
            while (true) {
                switch (expression.NodeType) {
                    case ExpressionType.Convert:
                    case ExpressionType.ConvertChecked:
                        // In a Func<object> lambda, boxing a value-type member shows up as a
                        // Convert node, so that node has to be unwrapped.
                        expression = ((UnaryExpression) expression).Operand;
                        continue;
                    case ExpressionType.Lambda:
                        expression = ((LambdaExpression) expression).Body;
                        continue;
                    case ExpressionType.MemberAccess:
                        var memberInfo = ((MemberExpression) expression).Member;
                        return memberInfo.Name;
                }

                break;
            }

            throw new InvalidOperationException(Resources.UnableToRetrieveName);
        }
    }
}
