/*
 * Reads broker-facing facts off a model field: its kind through a visitor, whether it has a
 * default, and that default as text through a cached reflection lookup.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using BrariVan.Synapse.Broker;
using BrariVan.Synapse.Model.Fields;
using BrariVan.Synapse.Model.Visitors;

namespace BrariVan.Synapse.BrokerService
{
		/// <summary>
		/// Double dispatch: field.Accept calls the Visit overload for the field's concrete kind,
		/// which records the matching Type1 in Value.
		/// </summary>
		public sealed class FieldTypeVisitor : IFieldVisitor
		{
				public Type1 Value { get; private set; }

				public void Visit(IBooleanField field)
				{
						Value = Type1.BooleanField;
				}

				public void Visit(IDoubleField field)
				{
						Value = Type1.DoubleField;
				}

				public void Visit(IIntegerField field)
				{
						Value = Type1.IntegerField;
				}

				public void Visit(ILongField field)
				{
						Value = Type1.LongField;
				}

				public void Visit(IByteField field)
				{
						Value = Type1.ByteField;
				}

				public void Visit(IStringField field)
				{
						Value = Type1.StringField;
				}

				public void Visit(IEnumField field)
				{
						Value = Type1.EnumField;
				}

				public void Visit(IMessageField field)
				{
						Value = Type1.MessageField;
				}

				public void Visit(ICollectionField field)
				{
						Value = Type1.CollectionField;
				}

				public void Visit(IDateTimeField field)
				{
						Value = Type1.DateTimeField;
				}

				public void Visit(IBlobField field)
				{
						Value = Type1.BlobField;
				}
		}

	public static class Utility
	{
		private static readonly ConcurrentDictionary<Type, MethodInfo> defaultValueMap = new ConcurrentDictionary<Type, MethodInfo>();

		public static Type1 ExtractType(this IField field)
		{
				// A fresh visitor per call, so concurrent callers never share a Value.
				var visitor = new FieldTypeVisitor();

				field.Accept(visitor);

				return visitor.Value;
		}

		public static bool ExtractHasDefaultValue(this IField field)
		{
			// Only scalar fields can report a default; every other kind yields false.
			return field is IScalarField scalarField && scalarField.HasDefaultValue;
		}

		public static string ExtractDefaultValue(this IField field)
		{
			var type = field.GetType();

			// The getter of a public DefaultValue property is looked up once per runtime type and
			// cached, including a null result when the type has no such property.
			var getMethodInfo = defaultValueMap.GetOrAdd(type, CreateGetMethod);

			// No property, a null value and a null ToString all end in the same fixed text, so
			// callers cannot tell these cases apart from the string alone.
			if (getMethodInfo != null)
			{
				var fieldValue = getMethodInfo.Invoke(field, Array.Empty<object>());

				if (fieldValue == null)
				{
					return "default value is not defined";
				}

				return fieldValue.ToString() ?? "default value is not defined";
			}

			return "default value is not defined";
		}

		private static MethodInfo CreateGetMethod(Type type)
		{
			var propertyInfo = type.GetProperty(name: "DefaultValue");

			return propertyInfo != null ? propertyInfo.GetGetMethod() : null;
		}
	}
}
