/*
 * Compiles a delegate that takes the dependencies array and a factory context. It calls each
 * dependency's GetValue, closed over that dependency's ParameterType, and passes the results in
 * array order to a chosen constructor. IL emitted into a DynamicMethod is used when the type's
 * visibility allows it; otherwise an expression tree is compiled. The index and value type of each
 * dependency are fixed at build time, so the array passed on each call must match the one given
 * here in length, order and types.
 */
using BrariVan.Common;
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Reflection.Emit;

namespace GarlaTro.Contracts.Builders.RegistrationInstanceBuilders
{
    internal static class InstanceLambdaFactory
    {
        /// <summary>
        /// Signature of the emitted method: argument 0 is the dependencies array and argument 1 is
        /// the context.
        /// </summary>
        private static readonly Type[] MethodParameters = new [] { typeof(IParameterDependency[]), typeof(IFactoryContext) };

        /// <summary>
        /// Open generic GetValue, closed per dependency with MakeGenericMethod.
        /// </summary>
        private static readonly MethodInfo GetValueMethodInfo = typeof(IParameterDependency).GetMethod(nameof(IParameterDependency.GetValue), BindingFlags.Instance | BindingFlags.Public);

        public static Func<IParameterDependency[], IFactoryContext, T> Create<T>(ConstructorInfo constructor, IParameterDependency[] dependencies)
        {
            Guard.ArgumentIsNotNull(constructor, nameof(constructor));
            Guard.ArgumentIsNotNull(dependencies, nameof(dependencies));

            Type type = typeof(T);
            if (!CanGenerateDynamicMethod(type))
                return InstanceLambdaFactory.CreateLambdaMethod<T>(constructor, dependencies);

            return InstanceLambdaFactory.CreateDynamicMethod<T>(type, constructor, dependencies);
        }

        private static Func<IParameterDependency[], IFactoryContext, T> CreateLambdaMethod<T>(ConstructorInfo constructor, IParameterDependency[] dependencies)
        {
            Expression[] arguments = new Expression[dependencies.Length];
            ParameterExpression contextParameter = Expression.Parameter(typeof(IFactoryContext), "context");
            ParameterExpression dependencyParameter = Expression.Parameter(typeof(IParameterDependency[]), "dependencies");

            for (var i = 0; i < dependencies.Length; i++)
            {
                IParameterDependency parameter = dependencies[i];
                Type type = parameter.GetType();
                MethodInfo methodInfo = GetValueMethodInfo.MakeGenericMethod(parameter.ParameterType);
                Expression argumentParameter = Expression.Constant(i);
                // Casts the array element to the dependency's runtime class before calling the
                // interface method on it.
                Expression dependency = Expression.Convert(Expression.ArrayIndex(dependencyParameter, argumentParameter), type);
                arguments[i] = Expression.Call(dependency, methodInfo, contextParameter);
            }

            // Expression.New checks each argument against the constructor's parameter types when
            // the tree is built.
            return Expression.Lambda<Func<IParameterDependency[], IFactoryContext, T>>(Expression.New(constructor, arguments), dependencyParameter, contextParameter).Compile();
        }

        private static Func<IParameterDependency[], IFactoryContext, T> CreateDynamicMethod<T>(Type type, ConstructorInfo constructor, IParameterDependency[] dependencies)
        {
            // The dynamic method is attached to the module of the type it creates.
            var method = new DynamicMethod(type.Name, type, MethodParameters, type.Module);
            ILGenerator generator = method.GetILGenerator();

            for (var i = 0; i < dependencies.Length; i++)
            {
                MethodInfo getValue = GetValueMethodInfo.MakeGenericMethod(dependencies[i].ParameterType);

                // Each iteration leaves one value on the stack: load the array, load index i,
                // fetch the element, load the context, then call GetValue. After the loop the
                // values sit in constructor order for Newobj.
                generator.Emit(OpCodes.Ldarg_0);
                generator.Emit(OpCodes.Ldc_I4, i);
                generator.Emit(OpCodes.Ldelem_Ref);
                generator.Emit(OpCodes.Ldarg_1);
                generator.EmitCall(OpCodes.Callvirt, getValue, null);
            }

            generator.Emit(OpCodes.Newobj, constructor);
            generator.Emit(OpCodes.Ret);

            return (Func<IParameterDependency[], IFactoryContext, T>)method.CreateDelegate(typeof(Func<IParameterDependency[], IFactoryContext, T>));
        }

        private static bool CanGenerateDynamicMethod(Type type)
        {
            // Private or protected nested types use the expression-tree path.
            if (type.IsNestedPrivate || type.IsNestedFamily)
                return false;

            if (!type.IsGenericType)
                return true;

            return CanGenerateDynamicMethodForGenericType(type);
        }

        private static bool CanGenerateDynamicMethodForGenericType(Type type)
        {
            // IsPublic is false for any nested type, so a generic nested type, or a generic whose
            // argument is nested or non-public, takes the expression-tree path. List<int> passes
            // because both List and Int32 are public.
            if (!type.IsPublic)
                return false;

            if (!type.IsGenericType)
                return true;

            Type[] arguments = type.GetGenericArguments();
            foreach (Type argument in arguments)
            {
                if (!CanGenerateDynamicMethodForGenericType(argument))
                    return false;
            }

            return true;
        }
    }
}
