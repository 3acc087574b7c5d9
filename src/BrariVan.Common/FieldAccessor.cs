/*
 * Builds compiled expression-tree delegates that read or write a named field of TOwner, so
 * repeated access avoids per-call reflection. Both builders resolve the field through GetMember
 * and check type compatibility with Guard before compiling.
 */
using System;
using System.Linq.Expressions;

namespace BrariVan.Common
{
    public static class FieldAccessor
    {
        public static Action<TOwner, TField> GetFieldSetter<TOwner, TField>(string fieldName)
        {
            Guard.ArgumentIsNotNull(fieldName, "fieldName");

            var ownerType = typeof (TOwner);
            var fieldType = typeof (TField);

            var paramExpr = Expression.Parameter(ownerType, "arg");
            var valueExpr = Expression.Parameter(fieldType, "val");

            var fieldExpr = GetMember(fieldName, paramExpr);

            // The setter needs the field to accept a TField value; for example, an object field
            // can take a string, but a string field cannot take an object.
            Guard.IsTrue(((System.Reflection.FieldInfo) fieldExpr.Member).FieldType.IsAssignableFrom(fieldType));

            var assignExpr = Expression.Assign(fieldExpr, valueExpr);

            var expr = Expression.Lambda(typeof (Action<TOwner, TField>), assignExpr, paramExpr, valueExpr);

            return (Action<TOwner, TField>) expr.Compile();
        }

        public static Func<TOwner, TField> GetFieldGetter<TOwner, TField>(string fieldName)
        {
            Guard.ArgumentIsNotNull(fieldName, "fieldName");

            var ownerType = typeof (TOwner);
            
            var paramExpr = Expression.Parameter(ownerType, "arg");

            var targetFieldExpr = GetMember(fieldName, paramExpr);

            var targetFieldInfo = ((System.Reflection.FieldInfo)targetFieldExpr.Member);
            var declaredFieldType = typeof (TField);

            Guard.IsTrue(declaredFieldType.IsAssignableFrom(targetFieldInfo.FieldType));

            Expression resultExpression = targetFieldExpr;

            // A value-type field read as a reference type, such as an int field with TField
            // object, must be boxed explicitly, because the lambda body's type has to fit the
            // return type.
            if (!declaredFieldType.IsValueType && targetFieldInfo.FieldType.IsValueType)
                resultExpression = Expression.Convert(resultExpression, declaredFieldType);

            var expr = Expression.Lambda(typeof (Func<TOwner, TField>), resultExpression, paramExpr);

            return (Func<TOwner, TField>) expr.Compile();
        }

        private static MemberExpression GetMember(string fieldName, ParameterExpression param)
        {
            MemberExpression fieldExpr = null;

            try
            {
                fieldExpr = Expression.Field(param, fieldName);
            }
            catch (ArgumentException)
            {
                // Expression.Field throws ArgumentException when no field has that name; fieldExpr
                // is still null here, so the guard receives false.
                Guard.IsTrue(fieldExpr != null);
            }

            return fieldExpr;
        }
    }
}
