// Stand-in for the YAXLib library: YAXSerializer, which writes an object's public read/write
// properties to XML and reads them back, as the YAX attributes on the type and its members say
// (element or class attribute, name, custom serializer, collection and dictionary form, format,
// and what a missing member means). Built on System.Xml.Linq.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace YAXLib
{
    public class YAXSerializer
    {
        private static readonly CultureInfo Culture = CultureInfo.InvariantCulture;
        private static readonly char[] WhiteSpace = { ' ', '\t', '\r', '\n' };

        private readonly Type type;
        private readonly YAXExceptionHandlingPolicies exceptionPolicy;

        public YAXSerializer(Type type, YAXExceptionHandlingPolicies exceptionPolicy)
        {
            this.type = type ?? throw new ArgumentNullException(nameof(type));
            this.exceptionPolicy = exceptionPolicy;
        }

        public string Serialize(object obj)
        {
            var root = new XElement(TypeAlias(type));
            if (obj != null)
                WriteMembers(obj, type, root);
            return new XDocument(root).ToString();
        }

        public object Deserialize(string input)
        {
            var root = XDocument.Parse(input).Root;
            return root == null ? null : ReadObject(root, type);
        }

        #region Writing

        private void WriteMembers(object obj, Type objType, XElement element)
        {
            foreach (var member in Members(objType))
            {
                object value = member.Property.GetValue(obj, null);
                if (member.IsAttribute)
                {
                    var attribute = new XAttribute(member.Alias, "");
                    element.Add(attribute);
                    if (member.CustomSerializer != null)
                        member.CallCustom("SerializeToAttribute", value, attribute);
                    else
                        attribute.Value = member.Collection != null && value != null
                            ? JoinSerially(member, (IEnumerable)value)
                            : ToText(value, member.Format);
                }
                else
                {
                    var child = new XElement(member.Alias);
                    element.Add(child);
                    if (member.CustomSerializer != null)
                        member.CallCustom("SerializeToElement", value, child);
                    else
                        WriteValue(child, value, member.Type, member);
                }
            }
        }

        private void WriteValue(XElement element, object value, Type valueType, Member member)
        {
            if (value == null)
                return;
            if (IsBasic(valueType))
            {
                element.Value = ToText(value, member?.Format);
                return;
            }
            if (DictionaryTypes(valueType, out var keyType, out var dictValueType))
            {
                WriteDictionary(element, (IDictionary)value, keyType, dictValueType, member?.Dictionary);
                return;
            }
            var itemType = ItemType(valueType);
            if (itemType != null)
            {
                if (member?.Collection?.SerializationType == YAXCollectionSerializationTypes.Serially)
                {
                    element.Value = JoinSerially(member, (IEnumerable)value);
                    return;
                }
                string itemName = member?.Collection?.EachElementName ?? TypeAlias(itemType);
                foreach (object item in (IEnumerable)value)
                {
                    var itemElement = new XElement(itemName);
                    element.Add(itemElement);
                    WriteValue(itemElement, item, itemType, null);
                }
                return;
            }
            WriteMembers(value, value.GetType(), element);
        }

        private void WriteDictionary(XElement element, IDictionary dictionary, Type keyType, Type valueType, YAXDictionaryAttribute options)
        {
            string pairName = options?.EachPairName ?? "KeyValuePairOf" + TypeAlias(keyType) + TypeAlias(valueType);
            foreach (DictionaryEntry entry in dictionary)
            {
                var pair = new XElement(pairName);
                element.Add(pair);
                WritePairPart(pair, entry.Key, keyType, options?.KeyName ?? "Key", options?.SerializeKeyAs ?? YAXNodeTypes.Element);
                WritePairPart(pair, entry.Value, valueType, options?.ValueName ?? "Value", options?.SerializeValueAs ?? YAXNodeTypes.Element);
            }
        }

        private void WritePairPart(XElement pair, object value, Type valueType, string name, YAXNodeTypes nodeType)
        {
            // Only a basic value can stand as an attribute or as the pair's text; any other is an element.
            if (nodeType == YAXNodeTypes.Attribute && IsBasic(valueType))
                pair.Add(new XAttribute(name, ToText(value, null)));
            else if (nodeType == YAXNodeTypes.Content && IsBasic(valueType))
                pair.Add(new XText(ToText(value, null)));
            else
            {
                var child = new XElement(name);
                pair.Add(child);
                WriteValue(child, value, valueType, null);
            }
        }

        private static string JoinSerially(Member member, IEnumerable items)
        {
            return string.Join(member.Collection.SeparateBy ?? " ", items.Cast<object>().Select(i => ToText(i, member.Format)));
        }

        private static string ToText(object value, string format)
        {
            switch (value)
            {
                case null:
                    return "";
                case string text:
                    return text;
                case DateTime dateTime:
                    return dateTime.ToString(format ?? "o", Culture);
                case double number:
                    return number.ToString(format ?? "R", Culture);
                case float number:
                    return number.ToString(format ?? "R", Culture);
                case Enum _:
                    return value.ToString();
                case IFormattable formattable:
                    return formattable.ToString(format, Culture);
                default:
                    return Convert.ToString(value, Culture);
            }
        }

        #endregion

        #region Reading

        private object ReadObject(XElement element, Type objType)
        {
            object obj = Activator.CreateInstance(objType, true);
            foreach (var member in Members(objType))
            {
                if (member.IsAttribute)
                {
                    var attribute = element.Attribute(member.Alias);
                    if (attribute == null)
                    {
                        Missing(obj, member, $"The attribute '{member.Alias}' of element '{element.Name}' is missing.");
                        continue;
                    }
                    if (member.CustomSerializer != null)
                        Set(obj, member, member.CallCustom("DeserializeFromAttribute", attribute));
                    else
                        SetFromText(obj, member, attribute.Value);
                }
                else
                {
                    var child = element.Element(member.Alias);
                    if (child == null)
                    {
                        Missing(obj, member, $"The element '{member.Alias}' of element '{element.Name}' is missing.");
                        continue;
                    }
                    if (member.CustomSerializer != null)
                        Set(obj, member, member.CallCustom("DeserializeFromElement", child));
                    else if (IsBasic(member.Type) || (member.Collection?.SerializationType == YAXCollectionSerializationTypes.Serially))
                        SetFromText(obj, member, child.Value);
                    else
                        Set(obj, member, ReadValue(child, member.Type, member));
                }
            }
            return obj;
        }

        private object ReadValue(XElement element, Type valueType, Member member)
        {
            if (IsBasic(valueType))
                return FromText(element.Value, valueType, member?.Format);
            if (!element.HasElements && !element.HasAttributes && element.Value.Length == 0 && !valueType.IsValueType
                && ItemType(valueType) == null)
                return null;
            if (DictionaryTypes(valueType, out var keyType, out var dictValueType))
                return ReadDictionary(element, valueType, keyType, dictValueType, member?.Dictionary);
            var itemType = ItemType(valueType);
            if (itemType != null)
            {
                string itemName = member?.Collection?.EachElementName ?? TypeAlias(itemType);
                var items = element.Elements(itemName).Select(e => ReadValue(e, itemType, null));
                return MakeCollection(valueType, itemType, items);
            }
            return ReadObject(element, valueType);
        }

        private object ReadDictionary(XElement element, Type dictType, Type keyType, Type valueType, YAXDictionaryAttribute options)
        {
            var dictionary = (IDictionary)Activator.CreateInstance(dictType.IsInterface
                ? typeof(Dictionary<,>).MakeGenericType(keyType, valueType)
                : dictType);
            string pairName = options?.EachPairName ?? "KeyValuePairOf" + TypeAlias(keyType) + TypeAlias(valueType);
            foreach (var pair in element.Elements(pairName))
            {
                object key = ReadPairPart(pair, keyType, options?.KeyName ?? "Key", options?.SerializeKeyAs ?? YAXNodeTypes.Element);
                object value = ReadPairPart(pair, valueType, options?.ValueName ?? "Value", options?.SerializeValueAs ?? YAXNodeTypes.Element);
                dictionary[key] = value;
            }
            return dictionary;
        }

        private object ReadPairPart(XElement pair, Type valueType, string name, YAXNodeTypes nodeType)
        {
            if (nodeType == YAXNodeTypes.Attribute && IsBasic(valueType))
            {
                var attribute = pair.Attribute(name);
                if (attribute == null)
                    throw new YAXException($"The attribute '{name}' of element '{pair.Name}' is missing.");
                return FromText(attribute.Value, valueType, null);
            }
            if (nodeType == YAXNodeTypes.Content && IsBasic(valueType))
                return FromText(string.Concat(pair.Nodes().OfType<XText>().Select(t => t.Value)), valueType, null);
            var child = pair.Element(name);
            if (child == null)
                throw new YAXException($"The element '{name}' of element '{pair.Name}' is missing.");
            return ReadValue(child, valueType, null);
        }

        private void SetFromText(object obj, Member member, string text)
        {
            object value;
            try
            {
                if (member.Collection?.SerializationType == YAXCollectionSerializationTypes.Serially && ItemType(member.Type) != null)
                {
                    var separators = new List<char>(member.Collection.SeparateBy ?? " ");
                    if (member.Collection.IsWhiteSpaceSeparator)
                        separators.AddRange(WhiteSpace);
                    var itemType = ItemType(member.Type);
                    var items = text.Split(separators.ToArray(), StringSplitOptions.RemoveEmptyEntries)
                        .Select(item => FromText(item, itemType, member.Format));
                    value = MakeCollection(member.Type, itemType, items);
                }
                else
                {
                    value = FromText(text, member.Type, member.Format);
                }
            }
            catch (Exception ex) when (!(ex is YAXException))
            {
                Report(new YAXException($"The value '{text}' of '{member.Alias}' is not a valid {member.Type.Name}.", ex), member.TreatAs);
                if (member.DefaultValue != null)
                    Set(obj, member, member.DefaultValue);
                return;
            }
            Set(obj, member, value);
        }

        private static object FromText(string text, Type valueType, string format)
        {
            var underlying = Nullable.GetUnderlyingType(valueType);
            if (underlying != null)
            {
                if (string.IsNullOrWhiteSpace(text))
                    return null;
                valueType = underlying;
            }
            if (valueType == typeof(string) || valueType == typeof(object))
                return text;
            text = text.Trim();
            if (valueType.IsEnum)
                return Enum.Parse(valueType, text);
            if (valueType == typeof(DateTime))
            {
                // A zone the text names (such as a trailing Z) gives a UTC time with the written
                // clock value, rather than one shifted to this machine's zone.
                if (format != null && DateTime.TryParseExact(text, format, Culture, DateTimeStyles.AdjustToUniversal, out var exact))
                    return exact;
                return DateTime.Parse(text, Culture, DateTimeStyles.RoundtripKind);
            }
            if (format != null && valueType == typeof(DateTimeOffset))
                return DateTimeOffset.ParseExact(text, format, Culture);
            return TypeDescriptor.GetConverter(valueType).ConvertFromInvariantString(text);
        }

        private void Missing(object obj, Member member, string message)
        {
            Report(new YAXException(message), member.TreatAs);
            if (member.DefaultValue != null)
                Set(obj, member, member.DefaultValue);
        }

        /// <summary>
        /// An error that is not thrown is simply dropped here, while YAXLib's serializer also keeps
        /// each reported problem in its ParsingErrors list.
        /// </summary>
        private void Report(YAXException exception, YAXExceptionTypes treatAs)
        {
            bool shouldThrow = exceptionPolicy == YAXExceptionHandlingPolicies.ThrowErrorsOnly
                ? treatAs == YAXExceptionTypes.Error
                : exceptionPolicy == YAXExceptionHandlingPolicies.ThrowWarningsAndErrors && treatAs != YAXExceptionTypes.Ignore;
            if (shouldThrow)
                throw exception;
        }

        private static void Set(object obj, Member member, object value)
        {
            if (value != null && !member.Type.IsInstanceOfType(value))
                value = FromText(ToText(value, null), member.Type, null);
            member.Property.SetValue(obj, value, null);
        }

        private static object MakeCollection(Type collectionType, Type itemType, IEnumerable<object> items)
        {
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
            foreach (object item in items)
                list.Add(item);
            if (collectionType.IsArray)
            {
                var array = Array.CreateInstance(itemType, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            if (collectionType.IsAssignableFrom(list.GetType()))
                return list;
            var collection = Activator.CreateInstance(collectionType);
            var add = collectionType.GetMethod("Add", new[] { itemType });
            foreach (object item in list)
                add.Invoke(collection, new[] { item });
            return collection;
        }

        #endregion

        #region Types and members

        private static bool IsBasic(Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)
                   || t == typeof(DateTimeOffset) || t == typeof(TimeSpan) || t == typeof(Guid);
        }

        private static Type ItemType(Type t)
        {
            if (t == typeof(string))
                return null;
            if (t.IsArray)
                return t.GetElementType();
            var enumerable = t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                ? t
                : t.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return enumerable?.GetGenericArguments()[0];
        }

        private static bool DictionaryTypes(Type t, out Type keyType, out Type valueType)
        {
            var dictionary = t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IDictionary<,>)
                ? t
                : t.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>));
            keyType = dictionary?.GetGenericArguments()[0];
            valueType = dictionary?.GetGenericArguments()[1];
            return dictionary != null;
        }

        private static string TypeAlias(Type t)
        {
            var serializeAs = t.GetCustomAttribute<YAXSerializeAsAttribute>();
            if (serializeAs != null)
                return serializeAs.SerializeAs;
            if (t.IsArray)
                return "ArrayOf" + TypeAlias(t.GetElementType());
            if (!t.IsGenericType)
                return t.Name;
            string name = t.Name.Substring(0, t.Name.IndexOf('`'));
            return name + "Of" + string.Concat(t.GetGenericArguments().Select(TypeAlias));
        }

        /// <summary>
        /// Every public read/write instance property is taken here, including one marked
        /// YAXDontSerialize, which YAXLib leaves out.
        /// </summary>
        private static IEnumerable<Member> Members(Type t)
        {
            return t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 0 && p.GetGetMethod() != null && p.GetSetMethod(true) != null)
                .Select(p => new Member(p));
        }

        private sealed class Member
        {
            public Member(PropertyInfo property)
            {
                Property = property;
                Alias = property.GetCustomAttribute<YAXSerializeAsAttribute>()?.SerializeAs ?? property.Name;
                IsAttribute = property.GetCustomAttribute<YAXAttributeForClassAttribute>() != null;
                Format = property.GetCustomAttribute<YAXFormatAttribute>()?.Format;
                Collection = property.GetCustomAttribute<YAXCollectionAttribute>();
                Dictionary = property.GetCustomAttribute<YAXDictionaryAttribute>();
                var errorIfMissed = property.GetCustomAttribute<YAXErrorIfMissedAttribute>();
                TreatAs = errorIfMissed?.TreatAs ?? YAXExceptionTypes.Error;
                DefaultValue = errorIfMissed?.DefaultValue;
                var customType = property.GetCustomAttribute<YAXCustomSerializerAttribute>()?.CustomSerializerType;
                if (customType != null)
                {
                    CustomInterface = typeof(ICustomSerializer<>).MakeGenericType(property.PropertyType);
                    if (!CustomInterface.IsAssignableFrom(customType))
                        throw new YAXException($"{customType.Name} is not an ICustomSerializer of {property.PropertyType.Name}.");
                    CustomSerializer = Activator.CreateInstance(customType);
                }
            }

            public PropertyInfo Property { get; }
            public Type Type => Property.PropertyType;
            public string Alias { get; }
            public bool IsAttribute { get; }
            public string Format { get; }
            public YAXCollectionAttribute Collection { get; }
            public YAXDictionaryAttribute Dictionary { get; }
            public YAXExceptionTypes TreatAs { get; }
            public object DefaultValue { get; }
            public object CustomSerializer { get; }
            private Type CustomInterface { get; }

            public object CallCustom(string method, params object[] args)
            {
                try
                {
                    return CustomInterface.GetMethod(method).Invoke(CustomSerializer, args);
                }
                catch (TargetInvocationException ex) when (ex.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    throw;
                }
            }
        }

        #endregion
    }
}
