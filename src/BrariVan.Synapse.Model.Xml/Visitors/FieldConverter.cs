/*
 * Visitor that turns domain field definitions into MetadataRepository XML field objects and leaves
 * the latest one in Result. Scalar fields copy the name, the description and any default value.
 * Enum and message fields carry a converted reference. A collection field first visits its entry
 * with this same converter and then wraps the result, so nested collections convert by recursion.
 */
namespace BrariVan.Synapse.Model.Xml.Visitors
{
	using System;

	using BrariVan.Synapse.Model.Fields;
	using BrariVan.Synapse.Model.Visitors;
	using BrariVan.Synapse.Model.Xml.Helpers;

	internal class FieldConverter : IFieldVisitor
	{
		public FieldConverter()
		{
			Result = null;
		}

		public object Result { get; private set; }

		/// <summary>
		/// DefaultValueSpecified follows the XmlSerializer convention: when it is false,
		/// DefaultValue is left out of the XML, so a field with no default is not written with a
		/// value such as false.
		/// </summary>
		public void Visit(IBooleanField field)
		{
			Result = new MetadataRepository.BooleanField
			{
				Name = field.Name,
				Description = field.Description,
				DefaultValue = field.DefaultValue,
				DefaultValueSpecified = field.HasDefaultValue
			};
		}

		public void Visit(IDoubleField field)
		{
			Result = new MetadataRepository.DoubleField
			{
				Name = field.Name,
				Description = field.Description,
				DefaultValue = field.DefaultValue,
				DefaultValueSpecified = field.HasDefaultValue
			};
		}

		public void Visit(IDateTimeField field)
		{
			Result = new MetadataRepository.DateTimeField
			{
				Name = field.Name,
				Description = field.Description,
				DefaultValue = field.DefaultValue,
				DefaultValueSpecified = field.HasDefaultValue
			};
		}

		/// <summary>
		/// Blob fields carry no default value, so only the name and description are copied.
		/// </summary>
		public void Visit(IBlobField field)
		{
			Result = new MetadataRepository.BlobField
			{
				Name = field.Name,
				Description = field.Description,
			};
		}

		public void Visit(IIntegerField field)
		{
			Result = new MetadataRepository.IntegerField
			{
				Name = field.Name,
				Description = field.Description,
				DefaultValue = field.DefaultValue,
				DefaultValueSpecified = field.HasDefaultValue
			};
		}

		public void Visit(ILongField field)
		{
			Result = new MetadataRepository.LongField
			{
				Name = field.Name,
				Description = field.Description,
				DefaultValue = field.DefaultValue,
				DefaultValueSpecified = field.HasDefaultValue
			};
		}

		public void Visit(IByteField field)
		{
			Result = new MetadataRepository.ByteField
			{
				Name = field.Name,
				Description = field.Description,
				DefaultValue = field.DefaultValue,
				DefaultValueSpecified = field.HasDefaultValue
			};
		}

		/// <summary>
		/// No Specified flag is set here. The string default is copied as it is.
		/// </summary>
		public void Visit(IStringField field)
		{
			Result = new MetadataRepository.StringField
			{
				Name = field.Name,
				Description = field.Description,
				DefaultValue = field.DefaultValue
			};
		}

		public void Visit(IEnumField field)
		{
			Result = new MetadataRepository.EnumField
			{
				Name = field.Name,
				Description = field.Description,
				DefaultValue = field.DefaultValue,
				EnumerationReference = MetadataRepositoryNameHelper.Convert(field.Enumeration)
			};
		}

		public void Visit(IMessageField field)
		{
			Result = new MetadataRepository.MessageField
				{
					Name = field.Name,
					Description = field.Description,
					MessageReference = MetadataRepositoryNameHelper.Convert(field.Message)
				};
		}

		/// <summary>
		/// The entry is visited first, so Result holds the converted item when the initializer
		/// reads it. Only then is Result replaced by the collection. For a collection of integers,
		/// Result becomes an IntegerField, then a CollectionField whose Item is that IntegerField.
		/// Swapping these two steps would make Item hold the previous visit's result.
		/// </summary>
		public void Visit(ICollectionField field)
		{
			field.Entry.Accept(this);
			Result = new MetadataRepository.CollectionField
			{
				Name = field.Name,
				Description = field.Description,
				Item = Result
			};
		}
	}
}
