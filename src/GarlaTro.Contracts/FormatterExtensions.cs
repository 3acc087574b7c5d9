/*
 * Renders a Type as a readable C#-like name, recursively replacing the backtick arity suffix of
 * closed generic types with their argument list.
 */
using BrariVan.Common;
using System;
using System.Text;

namespace GarlaTro.Contracts
{
    public static class FormatterExtensions
    {
        public static string Format(this Type type)
        {
            Guard.ArgumentIsNotNull(type, "type");

            var stringBuider = new StringBuilder();
            FormatType(type, stringBuider);

            return stringBuider.ToString();
        }

        private static void FormatType(Type type, StringBuilder stringBuilder)
        {

            Guard.ArgumentIsNotNull(type, "type");

            var name = type.Name;
            if (type.IsGenericType && !type.IsGenericTypeDefinition)
            {
                // For example, Dictionary<string, List<int>> has the Name Dictionary`2 and prints
                // as Dictionary<String,List<Int32>>; open definitions such as List<> skip this
                // branch and keep List`1.
                var i = name.IndexOf('`');
                if (i > 0) name = name.Remove(i);

                stringBuilder.Append(name);
                stringBuilder.Append('<');

                var arguments = type.GetGenericArguments();
                for (var j = 0; j < arguments.Length; j++)
                {
                    if (j != 0) stringBuilder.Append(',');
                    FormatType(arguments[j], stringBuilder);
                }
                stringBuilder.Append('>');
                return;
            }

            stringBuilder.Append(name);
        }
    }
}
