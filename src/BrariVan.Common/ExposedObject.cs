using System;
using System.Dynamic;
using System.Linq;
using System.Reflection;

namespace BrariVan.Common
{
    using System.Collections.Generic;
    using System.Linq.Expressions;

    using BrariVan.Common.Helpers;

    /// <summary>
    /// Dynamic wrapper exposing an instance's members, including private and inherited ones,
    /// through reflection.
    /// </summary>
    public class ExposedObject : PureDynamicObject
    {
        private readonly Object _obj;
        private readonly Type _type;
        private readonly ExposedUtilities.MembersInfo _membersInfo;

        /// <summary>
        /// Reached only through From, which has already rejected null. Member info comes from the
        /// runtime type, not the declared one.
        /// </summary>
        private ExposedObject(Object obj)
        {
            _obj = obj;
            _type = obj.GetType();
            _membersInfo = ExposedUtilities.GetMembersInfo(_type);
        }

        /// <summary>
        /// The object reference.
        /// </summary>
        public Object Object
        {
            get
            {
                return _obj;
            }
        }

        /// <summary>
        ///     Casts the object wrapped by the specified instance to the requested type.
        /// </summary>
        /// <param name = "target">ExposedObject whose wrapped object is cast.</param>
        /// <returns>The wrapped object cast to <typeparamref name="T"/>.</returns>
        /// <exception cref="System.ArgumentNullException">This exception is thrown when <c>target</c> is null.</exception>
        public static T Cast<T>(ExposedObject target)
        {
            Guard.ArgumentIsNotNull(target, "target");
            // A plain cast, so it throws InvalidCastException when the wrapped object is not a T.
            return (T)(target._obj);
        }

        /// <summary>
        ///     Initializes an instance of object based on specified one.
        /// </summary>
        /// <param name = "target">Object which this instance is based on.</param>
        /// <returns>ExposedObject wrapping specified object.</returns>
        /// <exception cref="System.ArgumentNullException">This exception is thrown when <c>target</c> is null.</exception>
        public static object From(object target)
        {
            Guard.ArgumentIsNotNull(target, "target");
            return new ExposedObject(target);
        }

        /// <summary>
        /// Creates new instance of specified type and initializes it with passed arguments.
        /// </summary>
        /// <typeparam name="T">Type which instance will be created of.</typeparam>
        /// <param name="args">Array of arguments for constructor</param>
        /// <returns>ExposedObject</returns>
        public static object New<T>(params object[] args)
        {
            Guard.ArgumentIsNotNull(args, "args");
            // Returns the created instance itself, not a wrapper around it.
            return New(typeof(T), args);
        }

        /// <summary>
        /// Creates new instance of specified type and initializes it with passed arguments.
        /// </summary>
        /// <param name="typeName">Qualified name of the type.</param>
        /// <param name="args">Array of arguments for constructor</param>
        /// <returns>ExposedObject</returns>
        public static object New(string typeName, params object[] args)
        {
            Guard.ArgumentIsNotNull(typeName, "typeName");
            Guard.ArgumentIsNotNull(args, "args");
            return New(Type.GetType(typeName), args);
        }

        /// <summary>
        /// Creates new instance of specified type and initializes it with passed arguments.
        /// </summary>
        /// <param name="type">Type which instance will be created of. </param>
        /// <param name="args">Array of arguments for constructor</param>
        /// <returns>ExposedObject</returns>
        public static object New(Type type, params object[] args)
        {
            Guard.ArgumentIsNotNull(type, "type");
            Guard.ArgumentIsNotNull(args, "args");

            // Picks the first constructor, public or not, whose argument count matches and whose
            // arguments are all assignable. When several match, GetConstructors order decides.
            // When none match, First throws InvalidOperationException. Constructor exceptions
            // arrive wrapped in TargetInvocationException.
            return type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                       .Where(c => MethodParametersCorrespondArguments(c, args))
                       .First()
                       .Invoke(args);
        }

        #region Overriden PureDynamicObject members

        /// <summary>
        /// Provides implementation for type conversion operations. Classes derived from the <see cref="DynamicObject" />
        /// class can override this method to specify dynamic behavior for operations that convert an object from one type to another.
        /// </summary>
        /// <param name="binder">Provides information about the conversion operation. The binder.Type property provides 
        /// the type to which the object must be converted. For example, for the statement (String)sampleObject in C# 
        /// (CType(sampleObject, Type) in Visual Basic), where sampleObject is an instance of the class derived from the
        /// <see cref="DynamicObject" /> class, binder.Type returns the <see cref="String" /> type. The binder.Explicit
        /// property provides information about the kind of conversion that occurs. It returns true for explicit conversion 
        /// and false for implicit conversion.</param>
        /// <param name="result">The result of the type conversion operation.</param>
        /// <returns>True if the operation is successful, false otherwise. If this method returns false, the run-time binder
        /// of the language determines the behavior.</returns>
        public override bool TryConvert(ConvertBinder binder, out object result)
        {
            Guard.ArgumentIsNotNull(binder, "binder");
            // Every conversion succeeds by handing back the wrapped object, with no check against
            // binder.Type.
            result = _obj;
            return true;
        }

        /// <summary>
        /// Provides getting operations for common members.
        /// </summary>
        /// <param name="binder">Defines semantic operation for exposed object.</param>
        /// <param name="result">Member value.</param>
        /// <returns>True if operation was successfull, False otherwise.</returns>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            Guard.ArgumentIsNotNull(binder, "binder");

            // provides access to public and internal properties
            PropertyInfo pi = _obj.GetType().GetPropertyInDepth(binder.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // NonPublic includes private members. Properties win over fields of the same name.
            if (pi != null)
            {
                result = pi.GetValue(_obj, null);
                return true;
            }

            // provides access to public and internal fields
            FieldInfo fi = _obj.GetType().GetFieldInDepth(binder.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (fi != null)
            {
                result = fi.GetValue(_obj);
                return true;
            }

            result = null;
            return false;
        }

        /// <summary>
        /// Provides invoking operations for common members.
        /// </summary>
        /// <param name="binder">Defines semantic operation for exposed object.</param>
        /// <param name="args">Array of arguments for member to invoke.</param>
        /// <param name="result">Invokation result.</param>
        /// <returns>True if operation was successfull, False otherwise.</returns>
        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            Guard.ArgumentIsNotNull(binder, "binder");
            Guard.ArgumentIsNotNull(args, "args");

            Type[] typeArgs = ExposedUtilities.GetTypeArgs(binder);
            // An empty type-argument list counts as no type arguments.
            if (typeArgs != null && typeArgs.Length == 0)
            {
                typeArgs = null;
            }

            // Non-generic overloads are tried before any generic instantiation.
            if (typeArgs == null &&
                _membersInfo.Methods.ContainsKey(binder.Name) && _membersInfo.Methods[binder.Name].ContainsKey(args.Length) &&
                ExposedUtilities.InvokeBestMethod(args, _obj, _membersInfo.Methods[binder.Name][args.Length], out result))
            {
                return true;
            }

            if (_membersInfo.GenMethods.ContainsKey(binder.Name) && _membersInfo.GenMethods[binder.Name].ContainsKey(args.Length))
            {
                var instantiatedMethodsToCall = new System.Collections.Generic.List<MethodInfo>();
                foreach (MethodInfo mi in _membersInfo.GenMethods[binder.Name][args.Length])
                {
                    // A generic method is instantiated only when its type-parameter count equals
                    // the explicit type-argument count.
                    if (mi.GetGenericArguments().Length == (typeArgs != null ? typeArgs.Length : 0))
                    {
                        instantiatedMethodsToCall.Add(typeArgs != null
                                                      ? mi.MakeGenericMethod(typeArgs)
                                                      : mi.MakeGenericMethod(Type.EmptyTypes));
                    }
                }
                if (ExposedUtilities.InvokeBestMethod(args, _obj, instantiatedMethodsToCall, out result))
                {
                    return true;
                }
            }

            // Returning false leaves the dynamic binder to raise its usual missing-member error.
            result = null;
            return false;
        }

        /// <summary>
        /// Provides set operations for common members.
        /// </summary>
        /// <param name="binder">Defines semantic operation for exposed object.</param>
        /// <param name="value">Value to set member to.</param>
        /// <returns>True if operation was successfull, False otherwise.</returns>
        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            Guard.ArgumentIsNotNull(binder, "binder");

            // provides access to public and internal properties
            PropertyInfo pi = _type.GetPropertyInDepth(binder.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // Reflection throws if the value cannot be assigned to the member's type.
            if (pi != null)
            {
                pi.SetValue(_obj, value, null);
                return true;
            }

            // provides access to public and internal fields
            FieldInfo fi = _type.GetFieldInDepth(binder.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (fi != null)
            {
                fi.SetValue(_obj, value);
                return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Determines whether method parameters correspond exactly or near exactly to 
        /// a set of arguments passed.
        /// </summary>
        /// <param name="constructorInfo">Constructor information.</param>
        /// <param name="args">Array of arguments.</param>
        /// <returns>True if parameters correspond with arguments, false otherwise.</returns>
        static bool MethodParametersCorrespondArguments(MethodBase constructorInfo, object[] args)
        {
            var parameters = constructorInfo.GetParameters();

            // The count must match exactly. Optional and params parameters are not expanded, so
            // every argument must be passed explicitly.
            if (parameters.Length != args.Length)
                return false;

            // Zip pairs parameter i with argument i, and all of them must fit.
            return parameters.Zip(args, (p, value) => IsValueConvertableToType(p.ParameterType, value)).All(canConvert => canConvert);
        }

        /// <summary>
        /// Determines whether a value will be convertable to a specific type.
        /// This method doesn't care about implicit conversions, so if value is
        /// null, but specified type is a value type and not a Nullable`1, it will return false.
        /// </summary>
        /// <param name="type">Type to determine whether value can be converted.</param>
        /// <param name="value">Value itself.</param>
        /// <returns>True if value will be convertable to specific type, false otherwise.</returns>
        static bool IsValueConvertableToType(Type type, object value)
        {
            // Null fits reference types and Nullable<T> only. For example, null against an int
            // parameter fails, while against int? it passes.
            if (value == null)
            {
                return !type.IsValueType || (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(Nullable<>)));
            }

            // Only assignability counts. An int argument does not match a long parameter, and
            // user-defined implicit conversions are ignored.
            var isTypeConvertable = type.IsAssignableFrom(value.GetType());

            return isTypeConvertable;
        }
    }
}
