/*
 * Visitor that does the reverse of FieldConverter: it rebuilds domain fields from deserialized
 * MetadataRepository field objects and leaves the latest one in Result. Each overload turns a null
 * description into an empty string and passes an empty attribute list, so no field attributes come
 * back from this form. A default value is kept only when its Specified flag is set. A collection
 * visits its item with this same converter before wrapping it.
 */
namespace BrariVan.Synapse.Model.Xml.Visitors
{
	using System;
	using System.Linq;

	using BrariVan.Synapse.Model.Attributes;
	using BrariVan.Synapse.Model.Fields;
	using BrariVan.Synapse.Model.References;
	using BrariVan.Synapse.Model.Xml.Helpers;
	using BrariVan.Synapse.Model.Xml.MetadataRepository.Fields;

	internal class FieldObjectConverter : IFieldObjectVisitor
	{
		public IField Result { get; private set; }

		/// <summary>
		/// With DefaultValueSpecified false the default becomes null, even though the XML object
		/// still holds false. The same rule holds for every field below that has a Specified flag.
		/// </summary>
		public void Visit(MetadataRepository.BooleanField field)
		{
			Result = new BooleanField(field.Name, field.Description ?? string.Empty,
						Enumerable.Empty<IFieldAttribute>(), field.DefaultValueSpecified ? field.DefaultValue : (bool?)null);
		}

		/// <summary>
		/// For a field written with no default, DefaultValue reads as 0 with the flag false, which
		/// gives a null default and not 0.
		/// </summary>
		public void Visit(MetadataRepository.IntegerField field)
		{
			Result = new IntegerField(field.Name, field.Description ?? string.Empty,
						Enumerable.Empty<IFieldAttribute>(), field.DefaultValueSpecified ? field.DefaultValue : (int?)null);
		}

		public void Visit(MetadataRepository.LongField field)
		{
			Result = new LongField(field.Name, field.Description ?? string.Empty,
						Enumerable.Empty<IFieldAttribute>(), field.DefaultValueSpecified ? field.DefaultValue : (long?)null);
		}

		public void Visit(MetadataRepository.ByteField field)
        {
			Result = new ByteField(field.Name, field.Description??string.Empty,
						Enumerable.Empty<IFieldAttribute>(), field.DefaultValueSpecified ? field.DefaultValue : (byte?)null);
		}

		public void Visit(MetadataRepository.BlobField field)
		{
			Result = new BlobField(field.Name, field.Description ?? string.Empty, Enumerable.Empty<IFieldAttribute>());
		}

		/// <summary>
		/// The string default is passed through directly, so a missing default arrives as whatever
		/// the deserializer left, with no Specified check.
		/// </summary>
		public void Visit(MetadataRepository.StringField field)
		{
			Result = new StringField(field.Name, field.Description ?? string.Empty, Enumerable.Empty<IFieldAttribute>(), field.DefaultValue);
		}

		public void Visit(MetadataRepository.DoubleField field)
		{
			Result = new DoubleField(field.Name, field.Description ?? string.Empty,
						Enumerable.Empty<IFieldAttribute>(), field.DefaultValueSpecified ? field.DefaultValue : (double?)null);
		}

		public void Visit(MetadataRepository.DateTimeField field)
		{
			Result = new DateTimeField(field.Name, field.Description ?? string.Empty,
						Enumerable.Empty<IFieldAttribute>(), field.DefaultValueSpecified ? field.DefaultValue : (DateTime?)null);
		}

		/// <summary>
		/// The message reference is turned back into a domain reference by
		/// MetadataRepositoryNameHelper.
		/// </summary>
		public void Visit(MetadataRepository.MessageField field)
		{
			Result = new MessageField(field.Name, field.Description ?? string.Empty,
						Enumerable.Empty<IFieldAttribute>(), MetadataRepositoryNameHelper.Convert(field.MessageReference));
		}

		/// <summary>
		/// The enum default is passed through directly, and the enumeration reference is converted
		/// first.
		/// </summary>
		public void Visit(MetadataRepository.EnumField field)
		{
			Result = new EnumField(field.Name, field.Description ?? string.Empty,
						Enumerable.Empty<IFieldAttribute>(),
						MetadataRepositoryNameHelper.Convert(field.EnumerationReference), field.DefaultValue);
		}

		/// <summary>
		/// Item is cast to IFieldObject to visit it, so an item of any other type throws
		/// InvalidCastException. Once the item is visited, Result holds the item field, which
		/// becomes the collection's entry. A null or empty name falls back to
		/// "collection.ItemField".
		/// </summary>
		public void Visit(MetadataRepository.CollectionField field)
		{
			((MetadataRepository.IFieldObject)field.Item).Accept(this);
			var name = string.IsNullOrEmpty(field.Name) ? "collection.ItemField" : field.Name;
			Result = new CollectionField(name, field.Description?? string.Empty, Enumerable.Empty<IFieldAttribute>(), Result);
		}
	}
}
